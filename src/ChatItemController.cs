/*
 * Base component holding the content, name and time labels that ChatItem fills.
 */
using UnityEngine;

public class ChatItemController : MonoBehaviour 
{
    public UILabel mContent;
    public UILabel mName;
    public UILabel mTime;
}

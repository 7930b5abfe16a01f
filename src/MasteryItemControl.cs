/*
 * Shows a MasteryItem in the UI: the level as Lv's text and the numeric buildId as Icon's sprite
 * name, each only when that widget is assigned.
 */
using UnityEngine;

public class MasteryItemControl : MonoBehaviour
{
    public UILabel Lv;
    public UISprite Icon;
   
    public  void Init(MasteryItem item)
    {
        if (Lv)
        {
            Lv.text = item.level + string.Empty;
        }
        if (Icon)
        {
            Icon.spriteName = (int)item.buildId + string.Empty;
        }
    }
}

/*
 * Writes the same text into every label in the labels array.
 */
using UnityEngine;

public class MultiInitLabel : MonoBehaviour
{

    public UILabel[] labels;

    public void Init(string content)
    {
        for(int i=0; i < labels.Length; i++)
        {
            labels[i].text = content;
        }
    }
}

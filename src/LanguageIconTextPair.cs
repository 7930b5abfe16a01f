/*
 * Builds a line of NGUI widgets from a localized string split on "[spt]". Pieces alternate between
 * labels and sprites, each cloned from one of two hidden templates under a UITable, and the table
 * is then laid out. Each Refresh destroys the previous widgets first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LanguageIconTextPair : MonoBehaviour {

    public UILabel preLabel;
    public UISprite preIcon;
    public UITable container;

    public bool isMakePerfect = true;

    private List<InnerText> textList_ = new List<InnerText>();

    public void Refresh(string format)
    {
        // The templates stay hidden; only their clones are shown.
        preLabel.gameObject.SetActive(false);
        preIcon.gameObject.SetActive(false);
        
        string text = LanguageManager.GetInstance().GetText(format);

        string[] splitStr = new string[]{"[spt]"};

        // None keeps empty pieces so the alternation stays aligned: "a[spt]coin[spt]b" gives label
        // "a", sprite "coin", label "b", so a string that starts with an icon needs an empty first
        // piece.
        string[] txtArray = text.Split(splitStr, System.StringSplitOptions.None);

        bool isSprite = false;

        foreach(InnerText it in textList_){
            // Destroying at once keeps the old widgets out of the table's next Reposition.
            DestroyImmediate(it.widgetObj_);
        }

        textList_.Clear();

        foreach(string txt in txtArray){
            Debug.Log(isSprite+" txt is "+txt);
            InnerText it = new InnerText(txt, isSprite, isSprite?CreateSprite(txt):CreateText(txt));
            isSprite = !isSprite;
            textList_.Add(it);
        }

        container.Reposition();
    }

    private GameObject CreateSprite(string txt)
    {
        GameObject go = NGUITools.AddChild(container.gameObject, preIcon.gameObject);

        go.SetActive(true);

        UISprite sp = go.GetComponent<UISprite>();
        sp.spriteName = txt;
        // MakePixelPerfect resizes the clone to the sprite's own pixel size.
        if(isMakePerfect){
            sp.MakePixelPerfect();  
        }
        return go;  
    }

    private GameObject CreateText(string txt)
    {
        GameObject go = NGUITools.AddChild(container.gameObject, preLabel.gameObject);

        go.SetActive(true);

        UILabel lb = go.GetComponent<UILabel>();
        lb.text = txt;

        return go;  
    }

    private class InnerText{
        public string text_;
        public bool isSprite_;
        public GameObject widgetObj_;
        public InnerText(string text, bool isSprite, GameObject widgetObj){
            text_ = text;
            isSprite_ = isSprite;
            widgetObj_ = widgetObj;
        }
    }
}

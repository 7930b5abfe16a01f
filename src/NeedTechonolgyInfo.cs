/*
 * Parses a JSON array of technology requirements into NeedTechList. Each item holds a ScienceType
 * read from "type" and a required level read from "level".
 */
using UnityEngine;
using System.Collections.Generic;

public class NeedTechonolgyInfo 
{
    public List<NeedTechonolgyItem> NeedTechList = new List<NeedTechonolgyItem>();
   

    public NeedTechonolgyInfo(JsonValue json)
    {
        // One item is created per array element, in order; an empty array gives an empty list.
        for (int i = 0; i < json.GetLength(); i++)
        {
            NeedTechonolgyItem tNeedTechonolgyItem = new NeedTechonolgyItem(json.Get(i));
            NeedTechList.Add(tNeedTechonolgyItem);
        }
    }
}

public class NeedTechonolgyItem 
{
    public ScienceType needId { get; private set; }
    public int needLevel { get; private set; }
    public NeedTechonolgyItem(JsonValue json)
    {
        needId = (ScienceType)json.Get("type").GetInt();
        needLevel = json.Get("level").GetInt();
    }
}

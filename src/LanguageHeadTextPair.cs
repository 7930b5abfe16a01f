/*
 * Gives LanguageTextPair a HeadLanguageKey enum key, treating null_key as empty and using the enum
 * member's name as the key string.
 */
using UnityEngine;

[System.Serializable]
public class LanguageHeadTextPair : LanguageTextPair
{
    public HeadLanguageKey basicKey;
    protected override bool CheckNull()
    {
        return basicKey == HeadLanguageKey.null_key;
    }
    //获取headtext的key时使用
    public override string GetKeyStr()
    {
        return basicKey.ToString();
    }
}

/*
 * Inspector-serializable binding of a UILabel to a language key enum. Subclasses supply the enum
 * and treat null_key as unset. The Refresh overloads and AddStr look the key up through
 * LanguageManager and leave the label untouched when the key is unset. Replace, Active and SetNull
 * act on the label directly.
 */
using System;

[Serializable]
public abstract class LanguageTextPair
{
    public UILabel label;
    protected abstract bool CheckNull();
    public abstract string GetKeyStr();

    public void Refresh()
    {
        if(CheckNull())
        {
            return;
        }
        label.text = LanguageManager.GetInstance().GetText(GetKeyStr());
    }

    public void Refresh(string arg)
    {
        if(CheckNull())
        {
            return;
        }        
        // The looked-up text is a String.Format pattern, so arg fills {0}; a pattern that uses
        // more placeholders than the arguments given throws FormatException.
        label.text = String.Format(LanguageManager.GetInstance().GetText(GetKeyStr()), arg);
    }

    public void AddStr(string arg)
    {
        if(CheckNull())
        {
            return;
        }        
        label.text = LanguageManager.GetInstance().GetText(GetKeyStr())+arg;
    }

    public void Refresh(string[] args)
    {
        if(CheckNull())
        {
            return;
        }        
        label.text = String.Format(LanguageManager.GetInstance().GetText(GetKeyStr()), args);
    }

    public void Refresh(string arg1, string arg2)
    {
        if(CheckNull())
        {
            return;
        }        
        label.text = String.Format(LanguageManager.GetInstance().GetText(GetKeyStr()), arg1, arg2);
    }
    /// <summary>
    /// Looks up any key passed in and skips the null_key check.
    /// </summary>
    public void Replace(string key)
    {
        label.text = LanguageManager.GetInstance().GetText(key);
    }

    public void Active(bool isActive)
    {
        label.gameObject.SetActive(isActive);
    }

    public void SetNull()
    {
        label.text = string.Empty;
    }
}

[Serializable]
public class LanguageBasicTextPair : LanguageTextPair
{
    public LanguageBasicKey basicKey;

    protected override bool CheckNull()
    {
        return basicKey == LanguageBasicKey.null_key ? true : false;
    }

    public override string GetKeyStr()
    {
        // The enum member's name is the lookup key.
        return basicKey.ToString();
    }
}

[Serializable]
public class LanguageTitleTextPair : LanguageTextPair
{
    public LanguageTitleKey basicKey;

    protected override bool CheckNull()
    {
        return basicKey == LanguageTitleKey.null_key ? true : false;
    }

    public override string GetKeyStr()
    {
        return basicKey.ToString();
    }
}

/*
 * Loads the localized text table for one language from numbered config files and serves lookups by
 * key, as a lazily created singleton. FetchLanguage or SetLanguage must pick the suffix first,
 * because SetLanguageLength and the loaders build file names from it. Init loads across frames as
 * a coroutine, and InitImmediately does the same work at once. Both clear the table, count the
 * language files, read each file, collect name keys for random names and localize the digit
 * strings. UsePreData freezes a copy that the one-argument GetText reads until StopPreData is
 * called.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class LanguageManager : IBaseManager
{    
    public const string LANGUAGE_PREFIX_CONFIG_NAME = "GameConfigLanguage";
    public const string CONFIG_FILE_NAME = "GameConfigConfigFile";

    /// <summary>
    /// Suffixes include the leading underscore and go straight into file names such as
    /// GameConfigLanguage_en_1.
    /// </summary>
    public const string LANGUAGE_SUFFIX_ZH_CN = "_zh";
    public const string LANGUAGE_SUFFIX_TW = "_tw";
    public const string LANGUAGE_SUFFIX_EN = "_en";
    public const string LANGUAGE_SUFFIX_VN = "_vn";

    private static LanguageManager instance_;

    public const string LANGUAGE_ZH_CN = "zh"; 
    public const string LANGUAGE_TW = "tw";
    public const string LANGUAGE_EN = "en";

    //标记当前是否为中文版
    private bool isChinese_;

    private bool usePreData = false;

    /// <summary>
    /// Number of GameConfigLanguage{suffix}_N files read per load, counted by SetLanguageLength().
    /// </summary>
    protected int LanguageLength_ = 0;

    private string languageSuffix_ = LANGUAGE_SUFFIX_EN;

    private Dictionary<string, string> languageDic_ = new Dictionary<string, string>();
    private Dictionary<string, string> preDataDic_ = new Dictionary<string, string>();

    /// <summary>
    /// Keys whose first character is the digit 0, 1 or 2; familyNameList_ gets the 0 keys, and
    /// firstNameList_ gets the 1 and 2 keys.
    /// </summary>
    private List<string> namesList_ = new List<string>();

    private List<string> familyNameList_ = new List<string>();
    private List<string> firstNameList_ = new List<string>();

    /// <summary>
    /// Starts as ASCII digits and is replaced by localized digit text after each load; GetNums maps
    /// through it.
    /// </summary>
    protected string[] mNums = new string[]{"0",
                                            "1",
                                            "2",
                                            "3",
                                            "4",
                                            "5",
                                            "6",
                                            "7",
                                            "8",
                                            "9"
                                            };

    /// <summary>
    /// Language keys for the digits 0 to 9, at the same index as mNums.
    /// </summary>
    protected string[] keys = new string[]{"zero_num",
                                            "one_num",
                                            "two_num",
                                            "three_num",
                                            "four_num",
                                            "five_num",
                                            "six_num",
                                            "seven_num",
                                            "eight_num",
                                            "nine_num"};

    public static LanguageManager GetInstance()
    {
        if (instance_ == null) {
            instance_ = new LanguageManager();                                    
        }
        return instance_;
    }

    /// <summary>
    /// familyNameList_ and firstNameList_ are not cleared here, so each later load appends their
    /// keys again.
    /// </summary>
    public void Clear()
    {   
        languageDic_.Clear();
        namesList_.Clear();    
    }

    /// <summary>
    /// Must run before Init; a fixed platform language overrides the device language.
    /// </summary>
    public void FetchLanguage()
    {
        if(PlatformMetaData.Instance.isFixedLanguage)
        {
            languageSuffix_ = GetLanguageSuffix(PlatformMetaData.Instance.language);
        }
        else
        {
            languageSuffix_ = GetLanguageSuffix(UnityEngine.Application.systemLanguage);
        }
    }

    public string GetLanguageSuffix(UnityEngine.SystemLanguage lan)
    {
        switch (lan)
        {
            case UnityEngine.SystemLanguage.ChineseTraditional:
                return LANGUAGE_SUFFIX_TW;
            case UnityEngine.SystemLanguage.ChineseSimplified:
                return LANGUAGE_SUFFIX_ZH_CN;
            // Generic Chinese names no script, so the platform's isSimpleChinese flag decides
            // between the two; every unlisted language falls back to English.
            case UnityEngine.SystemLanguage.Chinese:{
                if(PlatformMetaData.Instance.isSimpleChinese)
                {
                    return LANGUAGE_SUFFIX_ZH_CN;
                }
                else
                {
                    return LANGUAGE_SUFFIX_TW;
                }
            }
            default :
                return LANGUAGE_SUFFIX_EN;
        }

    }

    /// <summary>
    /// Takes the suffix form with the underscore, such as "_tw", because the value is stored as
    /// given.
    /// </summary>
    public void SetLanguage(string languageName)
    {
        languageSuffix_ = languageName;
    }

    public void UsePreData()
    {
        usePreData = true;
        // A copy, so later Clear calls and reloads of languageDic_ leave the snapshot intact.
        preDataDic_ = new Dictionary<string, string>(languageDic_);

    }

    public void StopPreData()
    {
        usePreData = false;
        // GetText checks usePreData first, so the null dictionary is not read.
        preDataDic_ = null;
    }

    public void InitImmediately()
    {
        SetLanguageLength();
        Clear();
        // With suffix "_en" and a count of 2, this reads GameConfigLanguage_en_1 and then
        // GameConfigLanguage_en_2; files are expected to be numbered from 1 without gaps.
        for(int i = 1 ; i <= LanguageLength_ ; i++){
            RootEntity<List<LanguageEntity>> rootEntity = DorberioDataManager.GetInstance().LoadConfig<RootEntity<List<LanguageEntity>>>(LANGUAGE_PREFIX_CONFIG_NAME + this.GetLanguageSuffix()+ "_" +i);
            if (rootEntity != null && rootEntity.root != null)
            {
                List<LanguageEntity> data = rootEntity.root;    
                for (int j = 0; j < data.Count; j++)
                {
                    LanguageEntity item = data[j];
                    if (string.IsNullOrEmpty(item.key))
                        continue;

                    // The first file that defines a key wins, and later duplicates are ignored.
                    if (!languageDic_.ContainsKey(item.key))
                    {
                        // GetNumericValue returns -1 for a non-digit, so only keys that begin with
                        // 0, 1 or 2 join the name pools.
                        int c = (int)Char.GetNumericValue(item.key[0]); 
                        if (c == 0 || c == 1 || c == 2)
                        {
                            namesList_.Add(item.key);
                            if (c == 0)
                            {
                                familyNameList_.Add(item.key);
                            }
                            else
                            {
                                firstNameList_.Add(item.key);
                            }
                        }
                        // Stored text is unescaped from JavaScript-style escapes.
                        languageDic_.Add(item.key, JsonUtility.UnEscapeJavascriptString(item.name));
                    }
                }
            }
        }

        // Runs after all files are read so each digit key can be found; a missing key keeps the
        // current value.
        for (int i = 0; i < 10; i++)
        {
            mNums[i] = GetText(keys[i], mNums[i]);
        }
    }

    //初始化语言包内容,需要其他manager先初始化
    public IEnumerator Init()
    {
        SetLanguageLength();
        Clear();
        for(int i = 1 ; i <= LanguageLength_ ; i++){
            RootEntity<List<LanguageEntity>> rootEntity = DorberioDataManager.GetInstance().LoadConfig<RootEntity<List<LanguageEntity>>>(LANGUAGE_PREFIX_CONFIG_NAME + this.GetLanguageSuffix()+ "_" +i);
            if (rootEntity != null && rootEntity.root != null)
            {
                List<LanguageEntity> data = rootEntity.root;    
                for (int j = 0; j < data.Count; j++)
                {
                    LanguageEntity item = data[j];
                    if (string.IsNullOrEmpty(item.key))
                        continue;

                    if (!languageDic_.ContainsKey(item.key))
                    {
                        int c = (int)Char.GetNumericValue(item.key[0]); 
                        if (c == 0 || c == 1 || c == 2)
                        {
                            namesList_.Add(item.key);
                            if (c == 0)
                            {
                                familyNameList_.Add(item.key);
                            }
                            else
                            {
                                firstNameList_.Add(item.key);
                            }
                        }
                        languageDic_.Add(item.key, JsonUtility.UnEscapeJavascriptString(item.name));
                    }
                }
            }
            // Yields once per file so a long load is spread over frames.
            yield return 1;
        }

        for (int i = 0; i < 10; i++)
        {
            mNums[i] = GetText(keys[i], mNums[i]);
        }
    }
    
    public void SaveLanguageJsonToFile(string name)
    {
        // The "language_setting" text is itself a JSON array, and each entry's "language" field is
        // compared with name.
        JsonValue languageSet = JsonUtility.ToObjectFromJS(GetInstance().GetText("language_setting"));
        for(int i = 0 ; i < languageSet.GetLength() ; i++)
        {
            JsonValue languageItem = languageSet.Get(i);
            if(name == languageItem.Get("language").GetString())
            {
                // Every matching entry is written to the same "LanguageName" file.
                BJUtility.WriteJsonToFile(languageItem, "LanguageName");
            }
        }
    }

    public string GetRandomName()
    {
        // Joins the text of a family key and a first key with no separator.
        return GetText(GetRandomNameKey(familyNameList_)) + GetText(GetRandomNameKey(firstNameList_));
    }

    public string GetRandomNameKey(List<string> nameList)
    {
        // The integer UnityEngine.Random.Range excludes its upper bound, so the index runs from 0
        // to Count-2.
        return nameList[UnityEngine.Random.Range(0, nameList.Count - 1)];
    }

    public string GetRandomSingleName()
    {
        return namesList_[UnityEngine.Random.Range(0, namesList_.Count - 1)];
    }

    /// <summary>
    /// 获得特定语言资源
    /// </summary>
    /// <param name="key">键</param>
    /// <returns></returns>
    public string GetText(string key)
    {
        // A key missing from the chosen table returns the key itself, so untranslated text shows
        // its key; a null key gives an empty string.
        var contentDic = usePreData ? preDataDic_ : languageDic_;
        if (key == null)
            return string.Empty;
        if (contentDic.ContainsKey(key))
        {
            return contentDic[key];
        }
        else
        {
            return key;
        }
    }

    /// <summary>
    /// Reads the live table and ignores the snapshot; a null key throws from ContainsKey.
    /// </summary>
    public string GetText(string key, string defaultText)
    {
        if (languageDic_.ContainsKey(key))
        {
            return languageDic_[key];
        }
        else
        {
            return defaultText;
        }
    }

    /// <summary>
    /// The key is first mapped by GlobalConfig.GetDialogLocalName; if the mapped key is absent, the
    /// unmapped key is returned.
    /// </summary>
    public string GetDialogText(string key)
    {
        if (languageDic_.ContainsKey(GlobalConfig.GetDialogLocalName(key)))
        {
            return languageDic_[GlobalConfig.GetDialogLocalName(key)];
        }
        else
        {
            return key;
        }
    }

    public string GetLanguageSuffix()
    {
        return languageSuffix_;
    }

    public bool IsChinese()
    {
        // Only simplified Chinese counts, so "_tw" returns false.
        if(languageSuffix_ == LANGUAGE_SUFFIX_ZH_CN)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool IsEnglish
    {
        get{
            return this.languageSuffix_ == LANGUAGE_SUFFIX_EN;
        }
    }

    public SocietyLanguage GetDefaultSocietyLanguage()
    {
        if(languageSuffix_ == LANGUAGE_SUFFIX_ZH_CN)
        {
            return SocietyLanguage.ZH;
        }

        if(languageSuffix_ == LANGUAGE_SUFFIX_TW)
        {
            return SocietyLanguage.TW;
        }

        // Any suffix other than "_zh" or "_tw" maps to EN.
        return SocietyLanguage.EN;
    }

    public string GetLanguage()
    {
        string language = GetLanguageSuffix();

        // "_zh" becomes "zh".
        language = language.Replace("_", string.Empty);

        return language;
    }

    public string GetNums(string nums)
    {
        for (int i = 0; i < 10; i++)
        {
            // Digits are replaced in order from 0 to 9 across the whole string, so "12" becomes
            // mNums[1] followed by mNums[2].
            nums = nums.Replace(i.ToString(), mNums[i]);
        }
        return nums;
    }

    public void SetLanguageLength(int LanguageLength)
    {
        // The next load recomputes this count from the config list and overwrites the value set
        // here.
        LanguageLength_ = LanguageLength;
    }

    public int GetLanguageLength()
    {
        return LanguageLength_;
    }
    private void SetLanguageLength()
    {
        LanguageLength_ = 0;
        // Ids from both LoadJsonConfig and LoadAssetsJsonConfig go into one set, so an id listed
        // in both counts only once.
        HashSet<string> ConfigFileItemSet = new HashSet<string>();

        JsonValue configFile = BJUtility.LoadJsonConfig(CONFIG_FILE_NAME);
        JsonValue configFileJson = configFile.Get("root");
        for(int i = 0; i < configFileJson.GetLength(); ++i)
        {
            ConfigFileItem configFileItem = new ConfigFileItem();
            configFileItem.Init(configFileJson.Get(i));
            ConfigFileItemSet.Add(configFileItem.GetConfigId());
        }

        JsonValue assetsConfigFile = BJUtility.LoadAssetsJsonConfig(CONFIG_FILE_NAME);
        JsonValue assetsConfigFileJson = assetsConfigFile.Get("root");
        for(int i = 0; i < assetsConfigFileJson.GetLength(); ++i)
        {
            ConfigFileItem configFileItem = new ConfigFileItem();
            configFileItem.Init(assetsConfigFileJson.Get(i));
            ConfigFileItemSet.Add(configFileItem.GetConfigId());
        }
        foreach(var item in ConfigFileItemSet)
        {
            // With suffix "_en", the ids GameConfigLanguage_en_1 and GameConfigLanguage_en_2 give
            // a count of 2; the test is Contains, not a prefix match.
            if(item.Contains(LANGUAGE_PREFIX_CONFIG_NAME + LanguageManager.GetInstance().GetLanguageSuffix() + "_"))
            {
                LanguageLength_ ++;
            }
        }

        BJDebug.LogCG("LanguageLength_------------" + LanguageLength_);
    }
}

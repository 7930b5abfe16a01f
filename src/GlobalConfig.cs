/*
 * Reads a table of game tuning values from one config resource and exposes each as a typed,
 * read-only property on a single shared object. GetInstance creates that object on first use. Init
 * is written as a coroutine and must run before any property is read, because until then every
 * property holds its type's default. Init copies the resource's array of key/value entries into a
 * raw string dictionary and into a name-keyed JsonValue, then reads each setting from that
 * JsonValue, usually with an inline fallback literal. Settings stored as JSON array or object
 * strings are parsed into lists, a set, a JsonValue or RewardInfo objects. A few helpers for
 * dialog names, clamped list lookup and Unix time conversion round out the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The class declares no constructor, so new GlobalConfig() compiles anywhere. Code that wants the
/// loaded values must use the object from GetInstance, because a separately created object has its
/// own empty dictionary and default-valued properties.
/// </summary>
public class GlobalConfig : IBaseManager
{
    /// <summary>
    /// Resource name passed to BJUtility.LoadJsonConfig on every Init. Init expects the loaded
    /// document to hold, under ROOT_KEY, an array whose elements each carry a "key" and a "value"
    /// member.
    /// </summary>
    private const string GAME_VALUES_CONFING_PATH = "GameConfigValues";
    /// <summary>
    /// Set on the first GetInstance call and never reset inside this class, so every later Init and
    /// Clear acts on that same object.
    /// </summary>
    private static GlobalConfig instance_;

    /// <summary>
    /// Public so other code can address the same top-level member. Init reads the array of setting
    /// entries from it.
    /// </summary>
    public const string ROOT_KEY = "root";
    public const int FAMILY_NAME_TYPE = 0; //姓氏
    public const int BOY_NAME_TYPE = 1; //名
    public const int GIRL_NAME_TYPE = 2;
    public const float YIELD_DELAY = 0.1f;

    /// <summary>
    /// A public field rather than a property, so code outside the class can reassign it. Init
    /// stores the parsed JSON of the "shareReward" string as a plain JsonValue, without wrapping it
    /// in a RewardInfo the way other reward and cost settings are wrapped.
    /// </summary>
    public JsonValue shareReward; //分享礼物

    /// <summary>
    /// Raw copy of every entry, mapping each key to its value as returned by GetString. It is
    /// filled with the indexer, so a key that appears twice in the resource keeps the value of its
    /// last entry instead of throwing. Clear empties only this map.
    /// </summary>
    Dictionary<string, string> gameConfigValuesContainer_ = new Dictionary<string, string>();

    /// <summary>
    /// Every property from here to the end of the list has a private setter, so within this class
    /// only Init assigns them. Before the first Init each holds its type's default. A second Init
    /// overwrites each with a freshly read value.
    /// </summary>
    public int buildingSpeedUpBuildMoneyCostUnit { private set; get; }
    public int buildingSpeedUpUpgradeMoneyCostUnit { private set; get; }
    public int warehouseInitCapacity { private set; get; }
    public int warehouseMaxCapacity { private set; get; }
    /// <summary>
    /// Read with GetFloat and a fallback of 10f.
    /// </summary>
    public float chatTimeCountDown { private set; get; }
    /// <summary>
    /// Init builds a new list on each run instead of refilling the old one, so a caller that kept a
    /// reference from an earlier load still sees the earlier contents.
    /// </summary>
    public List<int> warehouseUnlockMoney { private set; get; }
    public int buildingProcessCancelReturnRate { private set; get; }
    /// <summary>
    /// Built through RewardInfo.InitCostInfo, the same path as mischiefExtraCost and
    /// ratKingSpeedUpCost. fbLoginReward goes through InitRewardInfo instead.
    /// </summary>
    public RewardInfo studyRoomExtraCost { private set; get; }
    public int dyingTipRatio { private set; get; }
    public int moodScarceThreshold { private set; get; }
    /// <summary>
    /// The water, warmth and bathroom threshold/speed pairs have no config keys of their own. Each
    /// pair comes from a single two-element array string: index 0 supplies the int threshold and
    /// index 1 the float speed.
    /// </summary>
    public int waterScarceThreshold { private set; get; }
    public float waterMoodDownSpeed { private set; get; }
    public int warmthScarceThreshold { private set; get; }
    public float warmthMoodDownSpeed { private set; get; }
    public int bathroomScarceThreshold { private set; get; }
    public float bathroomMoodDownSpeed { private set; get; }
    public int debuffIconChangeSpeed { private set; get; }
    public int tryFindFrequency { private set; get; }
    public int tryFindRange { private set; get; }
    /// <summary>
    /// Not always the raw config number: Init multiplies it by 5 when
    /// PlatformMetaData.Instance.moveSpeedUp is set.
    /// </summary>
    public float personBaseMoveSpeed { private set; get; }
    public int securityWorkHours { private set; get; }
    public int dieToHeaveTime { private set; get; }
    public int lotteryEveryCostMoney { private set; get; }
    public int lotteryBaseCostMoney { private set; get; }
    public string lotteryReplaceRewardInfo { private set; get; }
    public int workerRecruitRefreshCost { private set; get; }
    /// <summary>
    /// Stored as 60 times the configured number, so the fallback of 180 is held as 10800.
    /// </summary>
    public int workerRecruitRefreshTime { private set; get; }
    public int medicalAdditionPerLevel { private set; get; }
    public int effectiveAdditionPerLevel { private set; get; }
    public int effectiveAdditionMaxLevel { private set; get; }
    public int logoSignMax { private set; get; }
    public int logoShapeMax { private set; get; }
    public int logoColorMax { private set; get; }
    public int costMoneyOfCreateSociety { private set; get; }
    public float thiefEscapeDropRate { private set; get; }
    public float catchThiefRate { private set; get; }
    public int maxSocietyMemberCount { private set; get; }
    public int societyCoolDownTime { private set; get; }
    public int workerMoodAddUnit { private set; get; }
    public int workerEnergyAddUnit { private set; get; }
    public int maxSocietyApplyCount { private set; get; }
    public int energyDownPerPatientCure { private set; get; }
    public int chatContentMaxCount { private set; get; }
    public int worldChatCount { private set; get; }
    public int societyChatCount { private set; get; }
    public int rubbishCleanTime { private set; get; }
    public int rubbishCleanExp { private set; get; }
    public int rubbishCleanEnergyCost { private set; get; }
    public float rubbishMoodEffectRate { private set; get; }
    public int lookJournalTime { private set; get; }
    public int drinkWaterTime { private set; get; }
    public int maxWaitQueueCount { private set; get; }
    public int patientSitQueueRate { private set; get; }
    /// <summary>
    /// Parsed from a JSON array string with no fallback literal, like the other list properties.
    /// </summary>
    public List<int> refreshEquipAttrCoinCost { private set; get; }
    /// <summary>
    /// Filled from the config key "buyBuilderCostMoney", not from a key that matches the property
    /// name. Search for that key when editing the resource.
    /// </summary>
    public List<int> refreshBuyBuilderCost { private set; get; }
    public int refreshEquipAttrFreeCount { private set; get; }
    public int record_max { private set; get; }
    public int workerExpAddUnit { private set; get; }
    public int refreshPlayerNameMoneyNum { private set; get; }
    public float cure_rate_warning { private set; get; }
    public int chopperSkillValue { private set; get; }
    public float huaTuoSkillValue { private set; get; }
    public float letterOfThanksRate { private set; get; }
    public int technologySpeedUpMoneyCostUnit { private set; get; }
    public float greedRewardFactor { private set; get; }
    public int greedCostMoney { private set; get; }
    public int emergencyAllRefreshCost { private set; get; }
    public int emergencySingleRefreshCost { private set; get; }
    public int emergencyPatientSpace { private set; get; }
    /// <summary>
    /// Filled from the config key "statePercent". It holds floats, while treeCauseMoodDown and
    /// warmCauseMoodDown below hold ints.
    /// </summary>
    public List<float> statePercentList { private set; get; }
    public List<float> warmStatePercent { private set; get; }
    public int lotteryFreeCount { private set; get; }
    public int maxAdvCount { private set; get; }
    /// <summary>
    /// Int lists parsed from JSON array strings. Each Init replaces them with new list objects.
    /// </summary>
    public List<int> treeCauseMoodDown { private set; get; }
    public List<int> warmCauseMoodDown { private set; get; }
    public float mapScaleChangeRate { private set; get; }
    public int letterOfThanksCountPerDay { private set; get; }
    public int speedUpStudyTimePerDiamond { private set; get; }
    public int maxDailyLikeCount { private set; get; }
    public int speedUpCureTimePerDiamond { private set; get; }
    public float donateCoinBoxProtectRate { private set; get; }
    public int donateCoinBoxProtectTime { private set; get; }
    public float donateCoinBoxTakenRate { private set; get; }
    public int donateStealLogNum { private set; get; }
    public int workerMaxSkillCount { private set; get; }
    public float flashDelayTime { private set; get; }
    public int dontRunWaitThreshold { private set; get; }
    public int patientDeadEffect { private set; get; }
    public int dailyChallangeFreeCount { private set; get; }
    public int deathNoticeTime { private set; get; }
    public int deathExcitedCount { private set; get; }
    public int deathMaxCount { private set; get; }
    public int deathScanFrequency { private set; get; }
    public int deathScanRange { private set; get; }
    public int deathLingerTime { private set; get; }
    public float deathStrollSpeed { private set; get; }
    public float deathChaseSpeed { private set; get; }
    public float deathChaseFrequency { private set; get; }
    public float patientFearMoveSpeed { private set; get; }
    public int deathExecutionRate { private set; get; }
    public int buyChallangeCountMoneyCost { private set; get; }
    public int saviorSpeedUpCostUnit { private set; get; }
    public int pointOutTime { private set; get; }
    public int badGuyFireThrowSpace { private set; get; }
    public int badGuyFireWhenGarbage { private set; get; }
    public int patientBeFireDead { private set; get; }
    public int flameBurningTime { private set; get; }
    public int shitSpace { private set; get; }
    public int shitCount { private set; get; }
    public float shitRunningSpace { private set; get; }
    public int garbageTooMuchCount { private set; get; }
    public int narcolepsySleepSpace { private set; get; }
    public int societySkipTimePerDiamond { private set; get; }
    public int vampireBitePersonRate { private set; get; }
    public float clerkWorkMinTime { private set; get; }
    public string fbShareLinkUrl { private set; get; }
    public string fbImageUrlFormat { private set; get; }
    public float ufoMoveSpeed { private set; get; }
    public float ufoAppearGarbageCount { private set; get; }
    public float medicalShipMatckShowDisUnit { private set; get; }
    public List<int> societyTaskTopRewardMoney { private set; get; }
    public int advMaxAddMoney { private set; get; }
    public int advAddMoneyTimes { private set; get; }
    public int newBuildingFuncTipMaxLevel { private set; get; }
    public int tryFindStoolRange { private set; get; }
    public int extraSocietyTaskCost { private set; get; }
    public int patientBuffGap { private set; get; }
    public int stateReduceSpace { private set; get; }
    public float shitMoodEffectRate { private set; get; }
    public float patientGreenCoefficient { private set; get; }
    public float patientWarmthCoefficient { private set; get; }
    public int patientWantToBathroomRate { private set; get; }
    public int patientShitRate { private set; get; }
    public int patientRubbishRate { private set; get; }
    public int workerMoodDownSpeed { private set; get; }
    public int medicalStaffReduceSpace { private set; get; }
    public int workerEnergyDownSpeed { private set; get; }
    public int cureSuccessMoodEffect { private set; get; }
    public int cureFailedMoodEffect { private set; get; }
    public List<float> patientBuffCountRate { private set; get; }
    public List<float> patientBuffExtraRewardFactor { private set; get; }
    public int rubbshPromoteCount { private set; get; }
    public int strollPromoteCount { private set; get; }
    public int curePromoteCount { private set; get; }
    public int deadPromoteCount { private set; get; }
    public int openPromoteLevel { private set; get; }
    public int patientBuffOpenLevel { private set; get; }
    public int deathOpenLevel { private set; get; }
    public int sitAddFrequency { private set; get; }
    public int examinerExistTime { private set; get; }
    /// <summary>
    /// Filled from the config key "getKnapsackRate", which lacks the "Num" suffix of the property
    /// name.
    /// </summary>
    public List<float> getKnapsackRateNum { private set; get; }
    public float adRewardFactor { private set; get; }
    public int openPromoteGiftLevel { private set; get; }
    public float departmentScoreFactor { private set; get; }
    public float goAwayScoreFactor { private set; get; }
    public float hospitalLevelScoreFactor { private set; get; }
    public float kickOutScoreFactor { private set; get; }
    public float patientCureScoreFactor { private set; get; }
    public float patientDeadScoreFactor { private set; get; }
    public float patientVisitScoreFactor { private set; get; }
    public float workerCountScoreFactor { private set; get; }
    public int cheatCheckerTime { private set; get; }
    public int moreRechargeLevel { private set; get; }
    /// <summary>
    /// Falls back to an empty string, so code that formats it should handle an empty result.
    /// </summary>
    public string bjWebUrlFormat { private set; get; }

    /// <summary>
    /// The inspector settings that follow are partly paired: garbage, cure, death and leave each
    /// have a score and a count, and stroll-man has a score and a float rate. Green and warm have
    /// only a score. The fallback score is 2 for every group except death, whose fallback is 1.
    /// </summary>
    public float inspectorGreenScore { private set; get; }

    public float inspectorWarmScore { private set; get; }

    public int inspectorGarbageCount { private set; get; }

    public float inspectorGarbageScore { private set; get; }

    public float inspectorStrollManScore { private set; get; }

    public float inspectorStrollManRate { private set; get; }

    public float inspectorCureScore { private set; get; }

    public int inspectorCureNum { private set; get; }

    public float inspectorDeathScore { private set; get; }

    public int inspectorDeathNum { private set; get; }

    public float inspectorLeaveScore { private set; get; }

    public int inspectorLeaveNum { private set; get; }

    public float inspectorComePatientRate { private set; get; }

    public int inspectorComePlayTime { private set; get; }

    public int examinerDailyCount { private set; get; }
    public float medicalMatchRefreshInterval { private set; get; }
    public int taskAnimViewCount { private set; get; }
    /// <summary>
    /// The four price-unit strings are format patterns with a {0} slot. For example, string.Format
    /// on the fallback "$ {0}" with 4.99 yields "$ 4.99".
    /// </summary>
    public string priceUnitIndonesia { private set; get; }
    public string priceUnitMalaysia { private set; get; }
    public string priceUnitNormal { private set; get; }
    public string priceUnitChina { private set; get; }
    public int promoteShopOriginalPrice { private set; get; }
    public float chatRequestInterval { private set; get; }
    public float isIOSThirdPay { private set; get; }
    public float isAndroidThirdPay { private set; get; }
    public int waterIncreaseThreshold { private set; get; }
    public int waterMoodUpSpeed { private set; get; }
    public int autoOperateDisplayTime { private set; get; }
    public int autoOperateTime { private set; get; }
    public int medicalTaskPatientTime { private set; get; }
    public float strollStandTime { private set; get; }
    public float medicalPatientPlus { private set; get; }
    public int friendLimit { private set; get; }
    /// <summary>
    /// Built with InitRewardInfo, unlike the cost settings that use InitCostInfo.
    /// </summary>
    public RewardInfo fbLoginReward { private set; get; }
    public int dailyGiftMaxCount { private set; get; }
    public int adVehiclesTipShowLevel { private set; get; }
    public int friendRefrashLimit { private set; get; }
    public int recvFriendGiftMaxCount { private set; get; }
    /// <summary>
    /// A set rather than a list, so duplicate ids in the config array collapse to one entry, and
    /// callers test membership instead of reading by index.
    /// </summary>
    public HashSet<int> cantSkipMainTask { private set; get; }
    public int maxSkipTaskCountPerDay { private set; get; }
    /// <summary>
    /// The fallback is 180 when the key is absent.
    /// </summary>
    public int adsLoadDetectTime { private set; get; }    // 广告不可点击超时时间
    public float valueOfLowEfficencyPatient { private set; get; }
    public float placardTipMoveSpeed { private set; get; }
    public int tapPraiseBuildingId { private set; get; }
    public string tapPraiseUrl { private set; get; }
    public int mischiefDailyCount { private set; get; }
    public RewardInfo mischiefExtraCost { private set; get; }
    /// <summary>
    /// The fallback multiplier is 600. Its cost comes separately from ratKingSpeedUpCost.
    /// </summary>
    public int ratKingSpeedUpUnitTime { private set; get; }  // 鼠王神像加速时长倍数
    public RewardInfo ratKingSpeedUpCost { private set; get; }

    public string wxShareUrl { private set; get; }

    public int mgPayOpenLevel { private set; get; } // 开启mgpay
    public int societyLordSafeTime { private set; get; } // 会长长时间空缺
    public int appointLordRecommendTime { private set; get; } // 帮派推荐

    public int impeachCdTime { private set; get; }
    public int medicalAutoDelMin { private set; get; } // 医疗器械自动清理等级治疗设备最小数量
    public int medicalAutoDelMax { private set; get; } // 医疗器械自动清理等级治疗设备最大数量
    public int medicalAutoDelSpace { private set; get; } // 病房空置数达到此之后开销毁旧设备

    /// <summary>
    /// Creates the shared object on the first call and returns that same object on every later
    /// call. It does not load anything, so the caller still has to run Init (for example through
    /// StartCoroutine) before reading values.
    /// </summary>
    public static GlobalConfig GetInstance()
    {
        // The null check is the only guard. The object is created once and is never replaced by
        // this class.
        if (instance_ == null) 
        {
            instance_ = new GlobalConfig();
        }

        return instance_;
    }

    /// <summary>
    /// Runs all loading and parsing synchronously in the coroutine's first step and reaches its
    /// single yield only at the end. When driven by Unity's StartCoroutine, a caller that yields on
    /// it therefore resumes a frame later with every property already set. If a list-valued or
    /// array-valued setting string fails to parse, the exception stops Init midway, and properties
    /// after that point keep their previous values.
    /// </summary>
    public IEnumerator Init()
    {
        // Clearing first means keys from an earlier load that are missing from this resource do
        // not linger in gameConfigValuesContainer_. The typed properties need no clearing because
        // each is reassigned below.
        Clear();

        // The resource is loaded again on every Init. Only the array stored under "root" is used,
        // and each element of that array is one setting.
        JsonValue json = BJUtility.LoadJsonConfig(GAME_VALUES_CONFING_PATH).Get(ROOT_KEY);
        // A fresh name-keyed object is built for each load. It lets the reads below find a setting
        // by its key regardless of where the entry sits in the array.
        JsonValue resultJson = new JsonValue();
        // Walks the entries in array order. Each entry must expose "key" and "value" for the two
        // GetString calls inside the loop.
        for(int i = 0; i < json.GetLength(); ++i)
        {
            JsonValue entry = json.Get(i);
            string key = entry.Get("key").GetString();
            string value = entry.Get("value").GetString();
            // Indexer assignment rather than Add, so a key repeated in the resource overwrites the
            // earlier value instead of raising an exception.
            gameConfigValuesContainer_[key] = value;
            // Stores the original value node rather than its string copy, so GetInt and GetFloat
            // below read the node directly. The list settings instead take its string form and
            // parse it again.
            resultJson.Add(key, entry.Get("value"));
        }

        // The scalar reads follow one pattern: the resultJson object, the setting key, and a
        // literal that GetInt, GetFloat or GetString uses as the fallback for that key. Here the
        // fallback is 300.
        buildingSpeedUpBuildMoneyCostUnit = JsonUtility.GetInt(resultJson, "buildingSpeedUpBuildMoneyCostUnit", 300);
        buildingSpeedUpUpgradeMoneyCostUnit = JsonUtility.GetInt(resultJson, "buildingSpeedUpUpgradeMoneyCostUnit", 300);
        warehouseInitCapacity = JsonUtility.GetInt(resultJson, "warehouseInitCapacity", 2);
        warehouseMaxCapacity = JsonUtility.GetInt(resultJson, "warehouseMaxCapacity", 14);
        // List settings carry no fallback literal. The value is a string holding a JSON array,
        // ToObjectFromJS parses it, and CopyJsonToIntList copies the elements into the fresh list,
        // so a value of "[100,200]" gives a list of 100 and 200.
        warehouseUnlockMoney = new List<int>();
        JsonUtility.CopyJsonToIntList(
            JsonUtility.ToObjectFromJS(resultJson.Get("warehouseUnlockMoney").GetString()), 
            warehouseUnlockMoney);
        
        buildingProcessCancelReturnRate = JsonUtility.GetInt(
            resultJson,
            "buildingProcessCancelReturnRate",
            70
            );
        dyingTipRatio =  JsonUtility.GetInt(
                resultJson,
                "dyingTipRatio",
                20);
        moodScarceThreshold = JsonUtility.GetInt(
            resultJson,
            "moodScarceThreshold",
            20
            );
        // The three threshold/speed settings share one layout: a string holding a two-element
        // array. A value of "[30,0.5]" would set waterScarceThreshold to 30 and waterMoodDownSpeed
        // to 0.5. No fallback is passed for these reads.
        JsonValue array = JsonUtility.ToObjectFromJS(resultJson.Get("waterScarceThresholdAndMoodDownSpeed").GetString());
        waterScarceThreshold = array.Get(0).GetInt();
        waterMoodDownSpeed = array.Get(1).GetFloat();

        // The array variable is reused. The warmth pair overwrites the water pair, whose two
        // elements have already been copied out.
        array = JsonUtility.ToObjectFromJS(resultJson.Get("warmthScarceThresholdAndMoodDownSpeed").GetString());
        warmthScarceThreshold = array.Get(0).GetInt();
        warmthMoodDownSpeed = array.Get(1).GetFloat();

        // The bathroom pair is parsed into array here, but its two elements are copied out only
        // after the taskAnimViewCount read below.
        array = JsonUtility.ToObjectFromJS(resultJson.Get("bathroomScarceThresholdAndMoodDownSpeed").GetString());
        taskAnimViewCount = JsonUtility.GetInt(
            resultJson,
            "taskAnimViewCount",
            30);
        // array still holds the bathroom pair parsed above, because the GetInt call in between
        // does not reassign it.
        bathroomScarceThreshold = array.Get(0).GetInt();
        bathroomMoodDownSpeed = array.Get(1).GetFloat();
        debuffIconChangeSpeed = JsonUtility.GetInt(
            resultJson,
            "debuffIconChangeSpeed",
            3
            );
        securityWorkHours =  JsonUtility.GetInt(
                resultJson,
                "securityWorkHours",
                8
                );
        tryFindFrequency = JsonUtility.GetInt(
                resultJson,
                "tryFindFrequency",
                10
                );
        tryFindRange = JsonUtility.GetInt(
                resultJson,
                "tryFindRange",
                10
                );
        // The fallback 1.0f is used when the key is absent, before the platform factor below is
        // applied.
        personBaseMoveSpeed =  JsonUtility.GetFloat(
                resultJson,
                "personBaseMoveSpeed",
                1.0f
                );
        // Applied after the read, so the flag turns the fallback 1.0 into 5.0. The base value is
        // re-read from the config on every Init, so running Init twice does not compound the
        // factor to 25.
        if (PlatformMetaData.Instance.moveSpeedUp)
        {
            personBaseMoveSpeed *= 5.0f;
        }
        dieToHeaveTime = JsonUtility.GetInt(
                resultJson,
                "dieToHeaveTime",
                3
                );

        lotteryEveryCostMoney = JsonUtility.GetInt(resultJson, "lotteryEveryCostMoney", 1);
        lotteryBaseCostMoney = JsonUtility.GetInt(resultJson, "lotteryBaseCostMoney", 7);
        // The fallback is JSON text, but the setting is stored only as a string. This class never
        // parses it, so whoever reads lotteryReplaceRewardInfo has to.
        lotteryReplaceRewardInfo = JsonUtility.GetString(resultJson, "lotteryReplaceRewardInfo", "{\"type\":101,\"num\":4000,\"weight\":1}");

        workerRecruitRefreshCost = JsonUtility.GetInt(
                resultJson,
                "workerRecruitRefreshCost",
                30
                );
        workerRecruitRefreshTime = JsonUtility.GetInt(
                resultJson,
                "workerRecruitRefreshTime",
                180
                );
        // Scaling happens after the read, so after Init the property is always 60 times the
        // configured or fallback number: the fallback 180 becomes 10800, and a config of 2 becomes
        // 120.
        workerRecruitRefreshTime *= 60;

        medicalAdditionPerLevel = JsonUtility.GetInt(
                resultJson,
                "medicalAdditionPerLevel",
                10
                );
        effectiveAdditionPerLevel = JsonUtility.GetInt(
                resultJson,
                "effectiveAdditionPerLevel",
                5
                );
        effectiveAdditionMaxLevel = JsonUtility.GetInt(
                resultJson,
                "effectiveAdditionMaxLevel",
                7
                );

        // A new RewardInfo is created on each Init. InitCostInfo receives the JSON parsed from the
        // "studyRoomExtraCost" string, and there is no fallback object if the key is missing.
        studyRoomExtraCost = new RewardInfo();
        studyRoomExtraCost.InitCostInfo(JsonUtility.ToObjectFromJS(resultJson.Get("studyRoomExtraCost").GetString()));

        // Three logo limits, with fallbacks of 168, 15 and 4 respectively.
        logoSignMax = JsonUtility.GetInt(resultJson, "logoSignMax", 168);
        logoShapeMax = JsonUtility.GetInt(resultJson, "logoShapeMax", 15);
        logoColorMax = JsonUtility.GetInt(resultJson, "logoColorMax", 4);

        // The fallback price for creating a society is 10000 when the key is absent.
        costMoneyOfCreateSociety = JsonUtility.GetInt(
                resultJson,
                "costMoneyOfCreateSociety",
                10000
                );

        // Float settings such as this one fall back to fractions like 0.5f, while some other rates
        // below are ints in the tens, so check a setting's type and fallback before comparing it
        // with another.
        thiefEscapeDropRate = JsonUtility.GetFloat(
                resultJson,
                "thiefEscapeDropRate",
                0.5f
                );
        catchThiefRate = JsonUtility.GetFloat(
                resultJson,
                "catchThiefRate",
                0.3f
                );

        maxSocietyMemberCount = JsonUtility.GetInt(
                resultJson,
                "maxSocietyMemberCount",
                30
                );

        // Read as a plain int with a fallback of 300. Unlike workerRecruitRefreshTime, it is not
        // rescaled.
        societyCoolDownTime = JsonUtility.GetInt(
                resultJson,
                "societyCoolDownTime",
                300
                );

        workerMoodAddUnit = JsonUtility.GetInt(
               resultJson,
               "workerMoodAddUnit",10);

        workerEnergyAddUnit = JsonUtility.GetInt(
                resultJson,
                "workerEnergyAddUnit",
                10
                );
        maxSocietyApplyCount = JsonUtility.GetInt(
                resultJson,
                "maxSocietyApplyCount",
                10
                );

        // The fallback of 1 is the amount per cure when the key is absent.
        energyDownPerPatientCure = JsonUtility.GetInt(
                resultJson,
                "energyDownPerPatientCure",
                1);

        chatContentMaxCount = JsonUtility.GetInt(
                resultJson,
                "chatContentMaxCount",
                1);

        worldChatCount = JsonUtility.GetInt(
                resultJson,
                "worldChatCount",
                30);

        societyChatCount = JsonUtility.GetInt(
                resultJson,
                "societyChatCount",
                30);
        rubbishCleanTime = JsonUtility.GetInt(
                resultJson,
                "rubbishCleanTime",
                15
                );

        rubbishCleanExp = JsonUtility.GetInt(
                resultJson,
                "rubbishCleanExp",
                10
                );

        rubbishCleanEnergyCost = JsonUtility.GetInt(
                resultJson,
                "rubbishCleanEnergyCost",
                5);

        // Float fallback of 0.2f, read in the same way as shitMoodEffectRate later, whose fallback
        // is 0.25f.
        rubbishMoodEffectRate = JsonUtility.GetFloat(
             resultJson, "rubbishMoodEffectRate", 0.2f);

        lookJournalTime = JsonUtility.GetInt(
                resultJson,
                "lookJournalTime",
                10
                );
        drinkWaterTime = JsonUtility.GetInt(
                resultJson,
                "drinkWaterTime",
                5
                );
        maxWaitQueueCount = JsonUtility.GetInt(
                resultJson,
                "maxWaitQueueCount",
                6
                );
        patientSitQueueRate = JsonUtility.GetInt(
                resultJson,
                "patientSitQueueRate",
                80
                );
        // Same list pattern as warehouseUnlockMoney: a new list, filled from a JSON array string
        // with no fallback.
        refreshEquipAttrCoinCost = new List<int>();
        JsonUtility.CopyJsonToIntList(
                JsonUtility.ToObjectFromJS(resultJson.Get("refreshEquipAttrCoinCost").GetString()),
                refreshEquipAttrCoinCost);

        // Reads the key "getKnapsackRate" into getKnapsackRateNum with the float copier, so
        // fractional entries survive.
        getKnapsackRateNum = new List<float>();
        JsonUtility.CopyJsonToFloatList(
                JsonUtility.ToObjectFromJS(resultJson.Get("getKnapsackRate").GetString()),
                getKnapsackRateNum);

        // The config key "buyBuilderCostMoney" feeds refreshBuyBuilderCost. The names differ, so
        // renaming either side needs care.
        refreshBuyBuilderCost = new List<int>();
        JsonUtility.CopyJsonToIntList(
                JsonUtility.ToObjectFromJS(resultJson.Get("buyBuilderCostMoney").GetString ()),
                refreshBuyBuilderCost);

        getKnapsackRateNum = new List<float>();
        JsonUtility.CopyJsonToFloatList(
                JsonUtility.ToObjectFromJS(resultJson.Get("getKnapsackRate").GetString()),
                getKnapsackRateNum);
        refreshEquipAttrFreeCount = JsonUtility.GetInt(
                resultJson,
                "refreshEquipAttrFreeCount",
                2
                );

        record_max = JsonUtility.GetInt(
                resultJson,
                "record_max",
                30
                );
        workerExpAddUnit = JsonUtility.GetInt(
                resultJson,
                "workerExpAddUnit",
                10
                );
        refreshPlayerNameMoneyNum = JsonUtility.GetInt(
                resultJson,
                "refreshPlayerNameMoneyNum",
                10
                );

        // The key keeps the same snake_case spelling as the property, unlike the camelCase keys
        // around it.
        cure_rate_warning = JsonUtility.GetFloat(
                resultJson,
                "cure_rate_warning",
                0.5f
                );

        chopperSkillValue = JsonUtility.GetInt(
                resultJson,
                "chopperSkillValue",
                10
                );

        huaTuoSkillValue = JsonUtility.GetFloat(
                resultJson,
                "huaTuoSkillValue",
                1.5f
                );

        letterOfThanksRate = JsonUtility.GetFloat(
                resultJson,
                "letterOfThanksRate",
                0.3f
                );
        technologySpeedUpMoneyCostUnit = JsonUtility.GetInt(
                resultJson,
                "technologySpeedUpMoneyCostUnit",
                300
                );
        // greedRewardFactor falls back to 1 through GetFloat and greedCostMoney to 1 through
        // GetInt. The int literal 1 converts to 1f for the float read.
        greedRewardFactor = JsonUtility.GetFloat(
                resultJson,
                "greedRewardFactor",
                1);
        greedCostMoney = JsonUtility.GetInt(
                resultJson,
                "greedCostMoney",
                1);
        emergencySingleRefreshCost = JsonUtility.GetInt(
                resultJson,
                "emergencySingleRefreshCost",
                1);
        emergencyAllRefreshCost = JsonUtility.GetInt(
                resultJson,
                "emergencyAllRefreshCost",
                1);
        emergencyPatientSpace = JsonUtility.GetInt(
                resultJson,
                "emergencyPatientSpace",
                6
                );
        maxAdvCount = JsonUtility.GetInt(
                resultJson,
                "maxAdvCount",
                10
                );
        // The fallback 10f applies when the key is absent.
        chatTimeCountDown = JsonUtility.GetFloat(
                resultJson,
                "chatTimeCountDown",
                10f
                );

        lotteryFreeCount = JsonUtility.GetInt(
                resultJson,
                "lotteryFreeCount",
                1
                );

        // The key "statePercent" feeds statePercentList. Like warmStatePercent below, it is parsed
        // with CopyJsonToFloatList, so fractional entries are kept.
        statePercentList = new List<float>();
        JsonUtility.CopyJsonToFloatList(
            JsonUtility.ToObjectFromJS(resultJson.Get("statePercent").GetString()),
            statePercentList
            );

        warmStatePercent = new List<float>();
        JsonUtility.CopyJsonToFloatList(
            JsonUtility.ToObjectFromJS(resultJson.Get("warmStatePercent").GetString()),
            warmStatePercent
        );

        // These two mood lists use CopyJsonToIntList, unlike the two percent lists just above, so
        // their config arrays are expected to hold whole numbers.
        treeCauseMoodDown = new List<int>();
        JsonUtility.CopyJsonToIntList(
            JsonUtility.ToObjectFromJS(resultJson.Get("treeCauseMoodDown").GetString()),
            treeCauseMoodDown);

        warmCauseMoodDown = new List<int>();
        JsonUtility.CopyJsonToIntList(
            JsonUtility.ToObjectFromJS(resultJson.Get("warmCauseMoodDown").GetString()),
            warmCauseMoodDown);

        // A small float fallback of 0.01f.
        mapScaleChangeRate = JsonUtility.GetFloat(
                resultJson,
                "mapScaleChangeRate",
                0.01f
                );

        letterOfThanksCountPerDay = JsonUtility.GetInt(
                resultJson,
                "letterOfThanksCountPerDay",
                5
                );

        speedUpStudyTimePerDiamond = JsonUtility.GetInt(
                resultJson,
                "speedUpStudyTimePerDiamond",
                300
                );

        maxDailyLikeCount = JsonUtility.GetInt(
                resultJson,
                "maxDailyLikeCount",
                5
                );

        speedUpCureTimePerDiamond = JsonUtility.GetInt(
                resultJson,
                "speedUpCureTimePerDiamond",
                300
                );

        donateCoinBoxProtectRate = JsonUtility.GetFloat(
                resultJson,
                "donateCoinBoxProtectRate",
                0.2f
                );
        // An int fallback of 600, read alongside the two float rates on either side of it, whose
        // fallbacks are 0.2f and 0.5f.
        donateCoinBoxProtectTime = JsonUtility.GetInt(
                resultJson,
                "donateCoinBoxProtectTime",
                600
                );
        donateCoinBoxTakenRate = JsonUtility.GetFloat(
                resultJson,
                "donateCoinBoxTakenRate",
                0.5f
                );

        donateStealLogNum = JsonUtility.GetInt(
                resultJson,
                "donateStealLogNum",
                10
                );

        workerMaxSkillCount = JsonUtility.GetInt(
                resultJson,
                "workerMaxSkillCount",
                4
                );

        flashDelayTime = JsonUtility.GetFloat(
                resultJson, "flashDelayTime", 
                0.5f
            );
        dontRunWaitThreshold = JsonUtility.GetInt(
                resultJson,
                "dontRunWaitThreshold",
                2
            );
        patientDeadEffect = JsonUtility.GetInt(
                resultJson,
                "patientDeadEffect",
                1
            );
        // The fallback is 4 when the key is absent.
        dailyChallangeFreeCount = JsonUtility.GetInt(
                resultJson,
                "dailyChallangeFreeCount",
                4
            );
        // Death
        deathNoticeTime = JsonUtility.GetInt(
                resultJson,
                "deathNoticeTime",
                1000
            );
        // Death group: the count settings are ints (fallbacks 3 and 1), while the motion settings
        // further down are floats.
        deathExcitedCount = JsonUtility.GetInt(
                resultJson,
                "deathExcitedCount",
                3
            );
        deathMaxCount = JsonUtility.GetInt(
                resultJson,
                "deathMaxCount",
                1
            );
        deathScanFrequency = JsonUtility.GetInt(
                resultJson,
                "deathScanFrequency",
                5
            );
        deathScanRange = JsonUtility.GetInt(
                resultJson,
                "deathScanRange",
                3
            );
        deathLingerTime = JsonUtility.GetInt(
                resultJson,
                "deathLingerTime",
                60
            );
        // With the fallbacks, deathChaseSpeed (2.0) is 2.5 times deathStrollSpeed (0.8).
        deathStrollSpeed = JsonUtility.GetFloat(
                resultJson,
                "deathStrollSpeed",
                0.8f
            );
        deathChaseSpeed = JsonUtility.GetFloat(
                resultJson,
                "deathChaseSpeed",
                2.0f
            );
        deathChaseFrequency = JsonUtility.GetFloat(
                resultJson,
                "deathChaseFrequency",
                1f
            );
        // An int rate with a fallback of 80, on the same scale as patientSitQueueRate and
        // vampireBitePersonRate, not on the 0-to-1 scale of the float rates.
        deathExecutionRate = JsonUtility.GetInt(
                resultJson,
                "deathExecutionRate",
                80
            );
        patientFearMoveSpeed = JsonUtility.GetFloat(
                resultJson,
                "patientFearMoveSpeed",
                1.5f
            );

        buyChallangeCountMoneyCost = JsonUtility.GetInt(
                resultJson,
                "buyChallangeCountMoneyCost",
                4
            );
        saviorSpeedUpCostUnit = JsonUtility.GetInt(
                resultJson,
                "saviorSpeedUpUnitTime",
                60
             );

        pointOutTime = JsonUtility.GetInt(
                resultJson,
                "pointOutTime",
                3
            );
        // The badGuy and patientBeFireDead settings fall back to 60, 80 and 80, and
        // flameBurningTime to 60.
        badGuyFireThrowSpace = JsonUtility.GetInt(
                resultJson,
                "badGuyFireThrowSpace",
                60
            );
        badGuyFireWhenGarbage = JsonUtility.GetInt(
                resultJson,
                "badGuyFireWhenGarbage",
                80
            );
        patientBeFireDead = JsonUtility.GetInt(
                resultJson,
                "patientBeFireDead",
                80
               );
        flameBurningTime = JsonUtility.GetInt(
                resultJson,
                "flameBurningTime",
                60
            );
        // shitSpace and shitCount are ints, but shitRunningSpace right after is a float with a
        // fallback of 1.1f.
        shitSpace = JsonUtility.GetInt(
                resultJson,
                "shitSpace",
                60
               );
        shitCount = JsonUtility.GetInt(
                resultJson,
                "shitCount",
                4
               );
        shitRunningSpace = JsonUtility.GetFloat(
                resultJson,
                "shitRunningSpace",
                1.1f
               );
        garbageTooMuchCount = JsonUtility.GetInt(
                resultJson,
                "garbageTooMuchCount",
                10
               );
        narcolepsySleepSpace = JsonUtility.GetInt(
                resultJson,
                "narcolepsySleepSpace",
                10
               );
        societySkipTimePerDiamond = JsonUtility.GetInt(
                resultJson,
                "societySkipTimePerDiamond",
                450
               );
        vampireBitePersonRate = JsonUtility.GetInt(
                resultJson,
                "vampireBitePersonRate",
                80
               );
        clerkWorkMinTime = JsonUtility.GetFloat(
                resultJson,
                "clerkWorkMinTime",
                1.0f
               );
        // The fallback is string.Empty rather than null, so a missing key gives callers an empty
        // string that they must check before building a link from it.
        fbShareLinkUrl = JsonUtility.GetString(
                resultJson,
                "fbShareLinkUrl",
                string.Empty
               );
        fbImageUrlFormat = JsonUtility.GetString(
                resultJson,
                "fbImageUrlFormat",
                string.Empty);
        // ufoMoveSpeed falls back to 50.0f, far larger than personBaseMoveSpeed's 1.0f, so the two
        // speeds are on different scales.
        ufoMoveSpeed =  JsonUtility.GetFloat(
                resultJson,
                "ufoMoveSpeed",
                50.0f
               );
        ufoAppearGarbageCount =  JsonUtility.GetInt(
                resultJson,
                "ufoAppearGarbageCount",
                20
               );
        // The float fallback is 5000.0f.
        medicalShipMatckShowDisUnit = JsonUtility.GetFloat(
                resultJson,
                "medicalShipMatckShowDisUnit",
                5000.0f
            );

        // The same list pattern again: a new int list on each load, filled from a JSON array
        // string.
        societyTaskTopRewardMoney = new List<int>();
        JsonUtility.CopyJsonToIntList(
                JsonUtility.ToObjectFromJS(resultJson.Get("societyTaskTopRewardMoney").GetString()),
                societyTaskTopRewardMoney);
        
        // advMaxAddMoney falls back to 5 and advAddMoneyTimes to 4.
        advMaxAddMoney = JsonUtility.GetInt(
            resultJson,
            "advMaxAddMoney",
            5
            );

        advAddMoneyTimes = JsonUtility.GetInt(
            resultJson,
            "advAddMoneyTimes",
            4
        );

        newBuildingFuncTipMaxLevel =  JsonUtility.GetInt(
                resultJson,
                "newBuildingFuncTipMaxLevel",
                15
            );

        tryFindStoolRange = JsonUtility.GetInt(
                resultJson,
                "tryFindStoolRange",
                10
            );

        extraSocietyTaskCost = JsonUtility.GetInt(
                resultJson,
                "extraSocietyTaskCost",
                10
            );
        // The fallback is 20 when the key is absent.
        stateReduceSpace = JsonUtility.GetInt(
                resultJson,
                "stateReduceSpace",
                20
            );
        shitMoodEffectRate = JsonUtility.GetFloat(
                resultJson,
                "shitMoodEffectRate",
                0.25f);

        // The green and warmth coefficients both fall back to 0.5f.
        patientGreenCoefficient = JsonUtility.GetFloat(
                resultJson,
                "patientGreenCoefficient",
                0.5f);

        patientWarmthCoefficient = JsonUtility.GetFloat(
                resultJson,
                "patientWarmthCoefficient",
                0.5f);

        // Three int rates, each falling back to 50.
        patientWantToBathroomRate = JsonUtility.GetInt(
                resultJson,
                "patientWantToBathroomRate",
                50);

        patientShitRate = JsonUtility.GetInt(
                resultJson,
                "patientShitRate",
                50);

        patientRubbishRate = JsonUtility.GetInt(
                resultJson,
                "patientRubbishRate",
                50);
        workerMoodDownSpeed = JsonUtility.GetInt(
                resultJson,
                "workerMoodDownSpeed",
                1);

        cureSuccessMoodEffect = JsonUtility.GetInt(
                resultJson,
                "cureSuccessMoodEffect",
                2);

        // The fallback is negative (-1), whereas cureSuccessMoodEffect just above falls back to a
        // positive 2.
        cureFailedMoodEffect = JsonUtility.GetInt(
                resultJson,
                "cureFailedMoodEffect",
                -1);

        medicalStaffReduceSpace = JsonUtility.GetInt(
                resultJson,
                "medicalStaffReduceSpace",
                30);


        patientBuffGap = JsonUtility.GetInt(
                resultJson,
                "patientBuffGap",
                50);

        // Both patient buff lists are float lists parsed from JSON array strings without
        // fallbacks, and they are replaced on each Init.
        patientBuffCountRate = new List<float>();
        JsonUtility.CopyJsonToFloatList(
            JsonUtility.ToObjectFromJS(resultJson.Get("patientBuffCountRate").GetString()),
            patientBuffCountRate
        );

        patientBuffExtraRewardFactor = new List<float>();
        JsonUtility.CopyJsonToFloatList(
            JsonUtility.ToObjectFromJS(resultJson.Get("patientBuffExtraRewardFactor").GetString()),
            patientBuffExtraRewardFactor
        );

        rubbshPromoteCount = JsonUtility.GetInt(
                resultJson,
                "rubbshPromoteCount",
                3);

        strollPromoteCount = JsonUtility.GetInt(
                resultJson,
                "strollPromoteCount",
                3);

        curePromoteCount = JsonUtility.GetInt(
                resultJson,
                "curePromoteCount",
                3);

        deadPromoteCount = JsonUtility.GetInt(
                resultJson,
                "deadPromoteCount",
                3);

        // The level gates openPromoteLevel, patientBuffOpenLevel and deathOpenLevel fall back to
        // 3, 5 and 20 respectively.
        openPromoteLevel = JsonUtility.GetInt(
                resultJson,
                "openPromoteLevel",
                3);

        patientBuffOpenLevel = JsonUtility.GetInt(
                resultJson,
                "patientBuffOpenLevel",
                5);

        workerEnergyDownSpeed = JsonUtility.GetInt(
                resultJson,
                "workerEnergyDownSpeed",
                1);

        deathOpenLevel = JsonUtility.GetInt(
                resultJson,
                "deathOpenLevel",
                20);

        // The int literal 1 is the fallback for a float setting, so the property becomes 1f when
        // the key is absent.
        adRewardFactor = JsonUtility.GetFloat(
                resultJson,
                "adRewardFactor",
                1);

        sitAddFrequency = JsonUtility.GetInt(
                resultJson,
                "sitAddFrequency",
                10);

        openPromoteGiftLevel =  JsonUtility.GetInt(
                resultJson,
                "openPromoteGiftLevel",
                5);

        // The score factors that follow are all floats, with fallbacks ranging from 0.1f for
        // kickOutScoreFactor to 5f for hospitalLevelScoreFactor.
        departmentScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "departmentScoreFactor",
                2.6f);

        goAwayScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "goAwayScoreFactor",
                0.2f);

        hospitalLevelScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "hospitalLevelScoreFactor",
                5f);

        kickOutScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "kickOutScoreFactor",
                0.1f);

        patientDeadScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "patientDeadScoreFactor",
                0.65f);

        patientCureScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "patientCureScoreFactor",
                0.39f);

        patientVisitScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "patientVisitScoreFactor",
                0.2f);

        workerCountScoreFactor = JsonUtility.GetFloat(
                resultJson,
                "workerCountScoreFactor",
                1.2f);

        // The fallback is 10 when the key is absent.
        cheatCheckerTime = JsonUtility.GetInt(
                resultJson,
                "cheatCheckerTime",
                10);

        // 购买等级限制，小于等于此等级可以反复购买
        moreRechargeLevel = JsonUtility.GetInt(
                resultJson,
                "moreRechargeLevel",
            100);

        // Falls back to an empty string, like the other URL and format settings.
        bjWebUrlFormat = JsonUtility.GetString(
                resultJson,
                "bjWebUrlFormat",
                string.Empty
            );

        // The inspector scores are read as floats, and their counts (for example
        // inspectorGarbageCount, fallback 8) are read as ints.
        inspectorGreenScore = JsonUtility.GetFloat(resultJson, "inspectorGreenScore", 2);

        inspectorWarmScore = JsonUtility.GetFloat(resultJson, "inspectorWarmScore", 2);

        inspectorGarbageScore = JsonUtility.GetFloat(resultJson, "inspectorGarbageScore", 2);

        inspectorGarbageCount = JsonUtility.GetInt(resultJson, "inspectorGarbageCount", 8);

        inspectorStrollManScore = JsonUtility.GetFloat(resultJson, "inspectorStrollManScore", 2);

        inspectorStrollManRate = JsonUtility.GetFloat(resultJson, "inspectorStrollManRate", 0.4f);

        inspectorCureScore = JsonUtility.GetFloat(resultJson, "inspectorCureScore", 2);

        inspectorCureNum = JsonUtility.GetInt(resultJson, "inspectorCureNum", 10);

        inspectorDeathScore = JsonUtility.GetFloat(resultJson, "inspectorDeathScore", 1);

        inspectorDeathNum = JsonUtility.GetInt(resultJson, "inspectorDeathNum", 1);

        inspectorLeaveScore = JsonUtility.GetFloat(resultJson, "inspectorLeaveScore", 2);

        inspectorLeaveNum = JsonUtility.GetInt(resultJson, "inspectorLeaveNum", 10);

        inspectorComePatientRate = JsonUtility.GetFloat(resultJson, "inspectorComePatientRate", 0.7f);

        // The fallback is 3600, the same as impeachCdTime's fallback below.
        inspectorComePlayTime = JsonUtility.GetInt(resultJson, "inspectorComePlayTime", 3600);

        examinerDailyCount = JsonUtility.GetInt(resultJson, "examinerDailyCount", 1);

        medicalMatchRefreshInterval = JsonUtility.GetFloat(resultJson, "medicalMatchRefreshInterval", 4f);

        // Read here, away from where its property is declared. The order does not matter, because
        // each read depends only on resultJson.
        examinerExistTime = JsonUtility.GetInt(resultJson, "examinerExistTime", 1200);

        // Parsed with no fallback and kept as a raw JsonValue in the public field.
        shareReward = JsonUtility.ToObjectFromJS(resultJson.Get("shareReward").GetString());

        // Each price format falls back to a pattern with a {0} slot that is meant to be filled by
        // string formatting.
        priceUnitIndonesia = JsonUtility.GetString(resultJson, "priceUnitIndonesia", "Rp. {0}");

        priceUnitMalaysia = JsonUtility.GetString(resultJson, "priceUnitMalaysia", "RM {0}");

        priceUnitNormal = JsonUtility.GetString(resultJson, "priceUnitNormal", "$ {0}");

        priceUnitChina = JsonUtility.GetString(resultJson, "priceUnitChina", "￥ {0}");
        
        // The int fallback is 27.
        promoteShopOriginalPrice = JsonUtility.GetInt(resultJson, "promoteShopOriginalPrice", 27);

        chatRequestInterval = JsonUtility.GetFloat(resultJson, "chatRequestInterval", 10f);

        isIOSThirdPay = JsonUtility.GetInt(resultJson, "isIOSThirdPay", 0);

        isAndroidThirdPay = JsonUtility.GetInt(resultJson, "isAndroidThirdPay", 0);

        waterIncreaseThreshold = JsonUtility.GetInt(resultJson, "waterIncreaseThreshold", 88);

        waterMoodUpSpeed = JsonUtility.GetInt(resultJson, "waterMoodUpSpeed", 2);

        // autoOperateDisplayTime falls back to 5 and autoOperateTime to 10.
        autoOperateDisplayTime = JsonUtility.GetInt(resultJson, "autoOperateDisplayTime", 5);
        autoOperateTime = JsonUtility.GetInt(resultJson, "autoOperateTime", 10);

        medicalTaskPatientTime = JsonUtility.GetInt(resultJson, "medicalTaskPatientTime", 6);

        // The int literal 1 is the fallback for a float setting.
        strollStandTime = JsonUtility.GetFloat(resultJson, "strollStandTime", 1);

        medicalPatientPlus = JsonUtility.GetFloat(resultJson, "medicalPatientPlus", 1.0f);

        friendLimit = JsonUtility.GetInt(resultJson, "friendLimit", 50);

        // A new RewardInfo on each load, filled through InitRewardInfo from the parsed
        // "fbLoginReward" string.
        fbLoginReward = new RewardInfo();
        fbLoginReward.InitRewardInfo(JsonUtility.ToObjectFromJS(resultJson.Get("fbLoginReward").GetString()));
        
        dailyGiftMaxCount = JsonUtility.GetInt(resultJson, "dailyGiftMaxCount", 5);

        adVehiclesTipShowLevel = JsonUtility.GetInt(resultJson, "adVehiclesTipShowLevel", 3);

        friendRefrashLimit = JsonUtility.GetInt(resultJson, "friendRefrashLimit", 5);

        recvFriendGiftMaxCount = JsonUtility.GetInt(resultJson, "recvFriendGiftMaxCount", 5);

        // The array is copied into a new HashSet, so repeated ids collapse to one entry.
        cantSkipMainTask = new HashSet<int>();
        JsonUtility.CopyJsonToIntSet(JsonUtility.ToObjectFromJS(resultJson.Get("cantSkipMainTask").GetString()), cantSkipMainTask);

        maxSkipTaskCountPerDay = JsonUtility.GetInt(resultJson, "maxSkipTaskCountPerDay", 1);

        // The fallback is 180 when the key is absent.
        adsLoadDetectTime =  JsonUtility.GetInt(
                resultJson,
                "adsLoadDetectTime",
                180
            );

        valueOfLowEfficencyPatient = JsonUtility.GetFloat(resultJson, "valueOfLowEfficencyPatient", 0.5f);

        placardTipMoveSpeed = JsonUtility.GetFloat(resultJson, "placardTipMoveSpeed", 100f);

        // Both the building id (fallback 0) and the URL (fallback empty) must be present in the
        // config for these settings to hold non-default values.
        tapPraiseBuildingId = JsonUtility.GetInt(resultJson, "tapPraiseBuildingId", 0);
        tapPraiseUrl = JsonUtility.GetString(resultJson, "tapPraiseUrl", string.Empty);

        mischiefDailyCount = JsonUtility.GetInt(resultJson, "mischiefDailyCount", 3);
        // Built through InitCostInfo, like studyRoomExtraCost, from the parsed "mischiefExtraCost"
        // string.
        mischiefExtraCost = new RewardInfo();
        mischiefExtraCost.InitCostInfo(JsonUtility.ToObjectFromJS(resultJson.Get("mischiefExtraCost").GetString()));

        ratKingSpeedUpUnitTime = JsonUtility.GetInt(resultJson, "ratKingSpeedUpUnitTime", 600);
        // Also a cost built through InitCostInfo. It pairs with ratKingSpeedUpUnitTime just above.
        ratKingSpeedUpCost = new RewardInfo();
        ratKingSpeedUpCost.InitCostInfo(JsonUtility.ToObjectFromJS(resultJson.Get("ratKingSpeedUpCost").GetString()));

        // The fallback is an empty string when the key is absent.
        wxShareUrl = JsonUtility.GetString(resultJson, "wxShareUrl", string.Empty);
        
        mgPayOpenLevel = JsonUtility.GetInt(resultJson, "mgPayOpenLevel", 10);

        societyLordSafeTime = JsonUtility.GetInt(resultJson, "societyLordSafeTime", 7);
        appointLordRecommendTime = JsonUtility.GetInt(resultJson, "appointLordRecommendTime", 3);

        // The fallback is 3600.
        impeachCdTime = JsonUtility.GetInt(resultJson, "impeachCdTime", 3600);
        // The fallbacks keep medicalAutoDelMin (80) below medicalAutoDelMax (300). Nothing here
        // checks that order when both values come from the config.
        medicalAutoDelMin = JsonUtility.GetInt(resultJson, "medicalAutoDelMin", 80);
        medicalAutoDelMax = JsonUtility.GetInt(resultJson, "medicalAutoDelMax", 300);
        medicalAutoDelSpace = JsonUtility.GetInt(resultJson, "medicalAutoDelSpace", 10);

        // The only yield, reached after every setting is assigned. Under StartCoroutine this
        // yielded value pauses the coroutine until the next frame before it ends.
        yield return 0;
    }

    /// <summary>
    /// A static helper that needs no loaded config. It prefixes the id, so "42" becomes
    /// "dialog_42", and a null id yields just "dialog_" because string concatenation treats null as
    /// empty.
    /// </summary>
    public static string GetDialogLocalName(string id){
        return "dialog_" + id;
    }

    /// <summary>
    /// Empties only the raw string map. The typed properties keep their last loaded values until
    /// Init reassigns them.
    /// </summary>
    public void Clear()
    {
        gameConfigValuesContainer_.Clear();
    }

    /// <summary>
    /// Parses the string stored under key as a JSON array and appends each element as an int. The
    /// list is not cleared first, so calling this twice on the same list doubles its contents.
    /// </summary>
    private void InitListValue(JsonValue json, string key, List<int> list)
    {
        string listString = json.Get(key).GetString();
        JsonValue jsonOfArray = JsonUtility.ToObjectFromJS(listString);
        for(int i = 0; i < jsonOfArray.GetLength(); ++i)
        {
            list.Add(jsonOfArray.Get(i).GetInt());
        }
    }

    /// <summary>
    /// Returns a clamped lookup: 0 for an empty list, the last element when index runs past the
    /// end, and otherwise values[index]. For values [10,20,30], index 1 gives 20 and index 5 gives
    /// 30.
    /// </summary>
    private int GetArrayValue(List<int> values, int index)
    {
        // An empty list yields 0 rather than an exception.
        if (values.Count <= 0) {
            return 0;
        }

        // For [10,20,30], any index of 3 or more returns 30. A negative index is not clamped, so
        // values[index] throws ArgumentOutOfRangeException.
        if (index >= values.Count) {
            return values[values.Count - 1];
        }
        return values[index];
    }

    /// <summary>
    /// Converts seconds since the Unix epoch to local time. The epoch itself is shifted to local
    /// time first, and then unixtime seconds are added.
    /// </summary>
    public DateTime ConvertUnixTimeToDateTime(long unixtime)
    {
        DateTime datetime = DateTime.MinValue;
        // The epoch DateTime has Unspecified kind, which TimeZone.ToLocalTime converts as if it
        // were UTC. With a UTC+8 zone, an input of 3600 gives 09:00 on the epoch day, and a
        // negative input gives a time before the epoch.
        datetime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(unixtime);
        return datetime;
    }
}

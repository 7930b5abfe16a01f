using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour that tracks active effect runes, with a dictionary keyed by effect type for
/// lookups and a list for per-frame expiry checks. Awake publishes the static instance and
/// subscribes to the player-info fetch event, whose payload replaces every rune. AddARune either
/// applies an instant effect or starts a timed rune, and Update drops runes whose end time has
/// passed from both collections.
/// </summary>
public class RuneManager : MonoBehaviour
{
    public static RuneManager instance;
    private Dictionary<GoodsEffectType, RuneInfo> _mRune = new Dictionary<GoodsEffectType, RuneInfo>();
    private List<RuneInfo> _mRuneList = new List<RuneInfo>();
    
    private void Awake()
    {
        instance = this;
        BaseInit();
    }

    public void BaseInit()
    {
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", _NetInit);
    }

    private void _NetInit(JsonValue json)
    {
        // Both collections are emptied first so the server's list fully replaces local runes.
        _mRune.Clear();
        _mRuneList.Clear();

        JsonValue runeJson = json.Get("runeInfo");
        for (int i = 0; i < runeJson.GetLength(); i++)
        {
            RuneInfo info = new RuneInfo(runeJson.Get(i));
            // The indexer overwrites, so if the server sends two runes of one effect type the
            // dictionary keeps the last while the list keeps both.
            _mRune[info.config.effectType] = info;
            _mRuneList.Add(info);
        }
    }

    public void AddARune(GoodsConfig config)
    {
        // Energy-drink and garbage-cleaning goods take effect at once and are not stored; every
        // other effect type becomes a timed rune.
        switch(config.effectType)
        {
            case GoodsEffectType.ClerkMoodAndEnergyMax:
                VirtualHospitalManagerSystem.HospitalManagerSystem.instance.MaxAllClerkMoodEnergy();
                UseEnergyDrinkController.Create();
                break;
            case GoodsEffectType.CleanGarbage:
                VirtualHospitalManagerSystem.HospitalManagerSystem.instance.CleanAllGarbage();
                UseWhirlwindController.Create();
                break;
            default:
                RuneInfo info = new RuneInfo(config);
                MainUIController.instance.isNewRune = true;
                // Dictionary.Add throws when a rune of this effect type is already active, so a
                // second rune of the same type must not reach this line while the first is still
                // running.
                _mRune.Add(config.effectType, info);
                _mRuneList.Add(info);
                UseContinuedRuneController.Create(info);
                break;
        }
    }
    
    public bool HasRune(GoodsEffectType type)
    {
        return _mRune.ContainsKey(type);
    }

    public RuneInfo GetRune(GoodsEffectType type)
    {
        // Throws KeyNotFoundException when no rune of that type is active; check HasRune first.
        return _mRune[type];
    }

    private void Update()
    {
        for (int i = 0; i < _mRuneList.Count; i++)
        {
            if (_mRuneList[i].endTime <= GameManager.GetInstance().GetCurrentTime())
            {
                _mRune.Remove(_mRuneList[i].config.effectType);
                _mRuneList.RemoveAt(i);
                // Stepping the index back after RemoveAt keeps the element that slid into this
                // slot from being skipped.
                i--;
            }
        }
    }
}

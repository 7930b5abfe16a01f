/*
 * Shows a visited player's hospital summary from FriendManager.instance and handles its four
 * buttons. Start fills the labels and the experience bar, wires the clicks and starts the avatar
 * download. The info, like and back handlers share btnProtect, which blocks a second click while a
 * request or scene change is pending; the reply callbacks release it. Going back waits for a
 * transition and sends a login request. _SyncBasicOver then rebroadcasts the login data before
 * loading the main scene, and its fetch_player_info broadcast is the event
 * FriendPanelManager.NetLoadInfo listens to. GateConfig, in the same file, parses one level's id,
 * reward and preceding level id from JSON.
 */
using System.Collections;
using System.Collections.Generic;
using QuavaNix;
using UnityEngine;

public class FriendPanelController : MonoBehaviour
{

  public UITexture playerIcon;
  public UISlider progress;
  public UILabel level;
  public UILabel score;
  public UILabel good;
  public UILabel worker;
  public UILabel mName;
  public GameObject infoBtn;
  public GameObject goodBtn;
  public GameObject backBtn;
  public GameObject thiefBtn;
  public UISprite backLabel;
  public UISprite thiefLabel;

  private JsonValue _detailJ;

  /// <summary>
  /// Set when a guarded click starts and cleared by its callback or early return. _ThiefClick
  /// ignores it, and after _BackClick nothing in this class clears it.
  /// </summary>
  private bool btnProtect;

  public void Start()
  {
    // The bar is kept between 0.066 and 0.926 of the slider; e.g. 50 of 100 exp into the level
    // gives 0.86 * 0.5 + 0.066 = 0.496. At the top level _GetCurTotalExp returns 0, so the bar is
    // shown full.
    int curTotalExp = _GetCurTotalExp();
    progress.value = curTotalExp == 0 ? 0.926f : 0.86f * (FriendManager.instance.exp - PlayerInfo.GetInstance().GetLevelConfigByLevel(FriendManager.instance.level).totalExp) / curTotalExp + 0.066f;
    level.text = FriendManager.instance.level.ToString();
    score.text = FriendManager.instance.score.ToString();
    good.text = FriendManager.instance.likeCount.ToString();
    worker.text = FriendManager.instance.builderCount.ToString() + "/" + FriendManager.instance.builderCount.ToString();
    // Names longer than 30 characters are shown as an empty label rather than cut short.
    mName.text = FriendManager.instance.name.Length > 30 ? string.Empty : FriendManager.instance.name.ToString();

    UIEventListener.Get(infoBtn).onClick = _InfoClick;
    UIEventListener.Get(goodBtn).onClick = _GoodClick;
    UIEventListener.Get(backBtn).onClick = _BackClick;
    UIEventListener.Get(thiefBtn).onClick = _ThiefClick;

    backLabel.spriteName = "ZJM-Return" + LanguageManager.GetInstance().GetLanguageSuffix();
    thiefLabel.spriteName = "ZJM_ZG" + LanguageManager.GetInstance().GetLanguageSuffix();
    backLabel.MakePixelPerfect();
    thiefLabel.MakePixelPerfect();

    RefreshIcon(FriendManager.instance.icon);
  }

  private void RefreshIcon(string url)
  {
    // A null or empty URL leaves playerIcon with whatever texture it already has; otherwise the
    // downloaded bytes are applied at 93 by 93.
    if (!string.IsNullOrEmpty(url))
    {
      IconManager.Instance.LoadIcon(url, delegate (byte[] bytes)
      {
        IconManager.Instance.SetIconTexture(playerIcon, bytes, 93, 93);
      });
    }
  }

  /// <summary>
  /// 获得当前等级所需经验值
  /// </summary>
  /// <returns></returns>
  private int _GetCurTotalExp()
  {
    // Returns 0 at the top level, where Start shows the bar full.
    if (FriendManager.instance.level + 1 > PlayerInfo.GetInstance().GetMaxLevel())
    {
      return 0;
    }
    // Example: if level 3 starts at 200 total exp and level 4 at 350, this returns 150, the exp
    // span of the current level.
    return PlayerInfo.GetInstance().GetLevelConfigByLevel(FriendManager.instance.level + 1).totalExp - PlayerInfo.GetInstance().GetLevelConfigByLevel(FriendManager.instance.level).totalExp;
  }

  private void _InfoClick(GameObject noUse)
  {
    if (btnProtect) return;
    btnProtect = true;
    // With no cached detail the visit request is sent with _DisplayDetail as its callback; either
    // path ends in _DisplayDetail, which releases btnProtect.
    if (_detailJ == null)
    {
      FriendManager.Visit(FriendManager.instance.gpId, 1, _DisplayDetail);
    }
    else
    {
      _DisplayDetail(_detailJ);
    }
  }

  private void _DisplayDetail(JsonValue json)
  {
    btnProtect = false;
    ChatMemberController.Create().InitChatInfo(null, json);
  }

  private void _GoodClick(GameObject noUse)
  {
    if (btnProtect) return;
    btnProtect = true;
    // Two checks run in turn, each releasing btnProtect before returning: first the local player's
    // liked-hospital total, then whether this hospital was already liked (myLikedCount above 0).
    // Both show the same like_count_max text.
    if (PlayerInfo.GetInstance().IsLikedHospitalCountMax())
    {
      BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("like_count_max"));
      btnProtect = false;
      return;
    }

    if (FriendManager.instance.myLikedCount > 0)
    {
      WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("like_count_max"));
      btnProtect = false;
      return;
    }

    SocketNetCommand command = new SocketNetCommand((short)JsonProtoc.LikeHospital, _LikeSuccess);
    command.AddField("targetGpId", FriendManager.instance.gpId);
    SocketDelayManager.Instance.SendDelay(command, true);
  }

  private void _LikeSuccess(JsonValue json)
  {
    // Local state takes the server's counts rather than incrementing, so the label below shows the
    // server's likeCount.
    FriendManager.instance.UpdateGoods();

    btnProtect = false;
    PlayerInfo.GetInstance().SetLikedHospitalCount(json.Get("likedHospitalCount").GetInt());
    FriendManager.instance.likeCount = json.Get("likeCount").GetInt();
    MainLineManager.GetInstance().AddMainLineValue((int)MainLineType.PraistHospital);
    MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.praise);
    good.text = FriendManager.instance.likeCount.ToString();
    WeakTip.CreateTip(TipOffset.Center, LanguageManager.GetInstance().GetText("get_one_like"));
  }

  private void _BackClick(GameObject noUse)
  {
    if (btnProtect) return;
    btnProtect = true;
    // stopQuavaNixUpdate is set before the transition starts, and btnProtect stays set for the
    // rest of this panel's life.
    GameManager.GetInstance().stopQuavaNixUpdate = true;
    StartCoroutine(_BackToMainScene());
  }

  private void _ThiefClick(GameObject noUse)
  {
    TrickyManager.GetInstance().CreateSendThiefPanel(FriendManager.instance.gpId);
  }

  private IEnumerator _BackToMainScene()
  {
    LoadCloudController.Create().PlayForward();
    // Patient spawning is banned and module data cleared only after 2.5 seconds of the cloud
    // transition. The login command is marked as a config request, and its reply goes to
    // _SyncBasicOver.
    yield return new WaitForSeconds(2.5f);
    PatientManager.banPatientSpawn = true;
    GameModuleManager.GetInstance().ClearData();
    SocketNetCommand loginCommand = new SocketNetCommand((short)JsonProtoc.LoginMessage, _SyncBasicOver);
    loginCommand.SetIsConfigRequest(true);
    SocketDelayManager.Instance.SendDelay(loginCommand, true);
  }

  private void _EmptyIntFunc(int noUse)
  {
  }

  private void _SyncBasicOver(JsonValue json)
  {
    // exist is read with 1 as its fallback, so a reply without the key counts as existing; any
    // other value ends here with no broadcasts and no scene load.
    int exist = JsonUtility.GetInt(json, "exist", 1);
    if (exist == 1)
    {
      if (json.HasKey("offlineInfo")) //如果有离线信息
      {
        EventNotificationCenter.GetInstance().Broadcast("off_linei_nfo", json.Get("offlineInfo"));
      }
      // Broadcasts go out in this order before MainScene is built. fetch_player_info carries only
      // the gameProfile object, which FriendPanelManager.NetLoadInfo reads gift counts and friend
      // lists from.
      EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", json.Get("gameProfile"));
      EventNotificationCenter.GetInstance().Broadcast("Activity_Manager_First_pay", json);
      EventNotificationCenter.GetInstance().Broadcast("login_over", json);
      MainScene scene = new MainScene(true);
      scene.Init();
      HTSceneManager.GetInstance().LoadScene(scene);
    }
  }
}


/// <summary>
/// 关卡配置
/// </summary>
public class GateConfig
{
  /// <summary>
  /// 构造函数
  /// </summary>
  public GateConfig()
  {
  }

  /// <summary>
  /// 关卡ID
  /// </summary>
  /// <value>The m identifier.</value>
  public int mId { get; private set; }
  /// <summary>
  /// 奖励
  /// </summary>
  /// <value>The m reward.</value>
  public RewardInfo mReward { get; private set; }

  public int mPreId { get; private set; }

  /// <summary>
  /// Init the specified json.
  /// </summary>
  /// <param name="json">Json.</param>
  public void Init(JsonValue json)
  {
    mId = json.Get("id").GetInt();

    mReward = new RewardInfo();
    // rewardInfo holds JSON as a string, so it is read as text and converted to an object before
    // RewardInfo parses it.
    mReward.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
    mPreId = json.Get("preId").GetInt();
  }

}

/*
 * Drives the lottery panel: a ring of prize slots, a start button that charges `costKnap`, and a
 * reset button. A start sends command 22500. On success, `StartSuccess` charges the costs at once
 * and stores the reward. It then chains `PlayLotteryAnim`, `PlayShineReward` and `PlayScrollLabs`,
 * and ends with the reward item sliding in and `NetEvening` cleared. `NetEvening` blocks new
 * requests, button press visuals and the idle twinkle while a request or animation runs. The
 * reward is granted when the player clicks the reward item, starts the next draw, or closes the
 * panel. Reset sends command 22501 and rebuilds the ring from the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LotteryPanelController : MonoBehaviour {

    private const string PREFAB_PATH = "GuiPrefab/Lottery/Panel_Lottery";

    #region property
    /// <summary>
    /// Target x for the idle scroll tween: the strip moves left by the printed width of the first
    /// label plus 68.
    /// </summary>
    private float LAB_WIDTH {

        get {
            return -68 - mScrollingLabs[0].printedSize.x;
        }

    }

    /// <summary>
    /// Built anew on each access, so it always reflects the current `GetDiamondCost`.
    /// </summary>
    private KnapsackItem costKnap {

        get {
            return new KnapsackItem(KnapsackType.Diamond, LotteryManager.GetDiamondCost);
        }

    }

	private AudioClip _lotteryEffect;

	/// <summary>
	/// Loaded from Resources on first use and cached afterwards.
	/// </summary>
	private AudioClip lotteryEffect
	{
		get
		{
			if(_lotteryEffect == null)
			{
				_lotteryEffect = Resources.Load<AudioClip>("Audio/sound_effect/ding");
			}
			return _lotteryEffect;
		}
	}

	private AudioClip _lotteryFin;

	private AudioClip lotteryFin
	{
		get
		{
			if (_lotteryFin == null)
			{
				_lotteryFin = Resources.Load<AudioClip>("Audio/sound_effect/lottery_fin");
			}
			return _lotteryFin;
		}
	}

    #endregion


    #region variable

    public UILabel[] mStartLab = new UILabel[2]; 
	public UILabel[] mResetLab = new UILabel[2];
    public GameObject mStartBtn;
    public GameObject mResetBtn;
    public GameObject mDescBtn;
    public GameObject mCloseBtn;

    public GameObject mDescPanel;
    public GameObject mDescThings;
    public GameObject mMainPanel;
    public UILabel mDescLab;

    public KnapsackItemController[] mStartCost = new KnapsackItemController[2];
    public GameObject mKnapChild;
    public GameObject mListParent;

    /// <summary>
    /// `mKnaps` finds a slot's view by lottery id. `mKnapsByIndex` maps a ring position back to its
    /// id so the animation can find where to stop.
    /// </summary>
    private Dictionary<string, KnapsackItemController> mKnaps = new Dictionary<string, KnapsackItemController>();
	private Dictionary<int, string> mKnapsByIndex = new Dictionary<int, string>();

    public GameObject mScrollingParent;

    public UILabel[] mScrollingLabs = new UILabel[3];

    public KnapsackItemController mRewardItem;

    public GameObject[] mTwinkle = new GameObject[2];
    public GameObject mPlate;

	private List<UIToggle> ChildTogs = new List<UIToggle>();

    private TweenAlpha ScrollLabTween;
    private TweenPosition ScrollLabPosTween;
	private int ScrollTweenTimeMax = 20;
    private int ScrollTweenTime = 0;
	/// <summary>
	/// The reward from the latest draw, kept until `GetRewardTip` grants it.
	/// </summary>
	private RewardInfo mResultReward_;
	private RewardInfo mResultCost_;
	/// <summary>
	/// Set true only when the reward item finishes sliding in, so clicks on it before then are
	/// ignored.
	/// </summary>
	private bool openRewardClick = false;
    public GameObject energyFillSprite;//抽纪念碑背后能量罩上升
    #endregion
    public UISprite canRefreshIcon;// 刷新按钮的图标
    public GameObject resetButton;// 刷新按钮
    public UILabel label;
    public GameObject[] mLigiht = new GameObject[3];
    /// <summary>
    /// True while a draw's light and energy effects should keep running. `PlayScrollLabs` clears it
    /// to end them.
    /// </summary>
    private bool isContinue = true;

    /// <summary>
    /// Holds the equipment part of a reply when the reward is equipment. It is set to null when the
    /// reward is not equipment.
    /// </summary>
    private JsonValue addEquipJson = new JsonValue();//奖励装备进背包

    /// <summary>
    /// Hides the building tip, instantiates the panel prefab under the UI anchor, and initialises
    /// it.
    /// </summary>
    public static LotteryPanelController Create()
	{
		BuildingFuncTipController.instance.HideTip(FixBuildingType.Lottery);

		GameObject temp = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;

		NGUIUtility.SetParent(temp, UIManager.GetInstance().GetUIAnchor());

		LotteryPanelController instance = temp.GetComponent<LotteryPanelController>();

		instance.Init();

		return instance;
	}

    /// <summary>
    /// Labels and slots must be built before the idle twinkle starts, because that twinkle calls
    /// `NormalScrollLab`, which measures the label width.
    /// </summary>
    private void Init()
    {
        RefreshBtnLab();

        InitChild();

        UIEventListener.Get(mStartBtn).onClick = OnStart;
        UIEventListener.Get(mResetBtn).onClick = OnReset;
        UIEventListener.Get(mDescBtn).onPress = OnDesc;
        UIEventListener.Get(mCloseBtn).onClick = OnClose;

        // The start button has both a click handler and a press handler; the press handler only
        // swaps its Up and Down visuals.
        UIEventListener.Get(mStartBtn).onPress = OnPress;
        UIEventListener.Get(mResetBtn).onPress = OnPress;
		UIEventListener.Get(mRewardItem.gameObject).onClick = OnGetReward;

        StartCoroutine(NormalTwinkle());
    }

	/// <summary>
	/// Grants the pending reward once and hides the reward item. `CallStart` also calls this with
	/// null, so an unclaimed reward is granted before the next draw.
	/// </summary>
	private void OnGetReward(GameObject go)
	{
		if(!openRewardClick)
		{
			return;
		}
		GetRewardTip();
		mRewardItem.gameObject.SetActive(false);
		openRewardClick = false;
	}

	/// <summary>
	/// Clearing `mResultReward_` at the end means later calls from click, close or the next start
	/// grant nothing twice.
	/// </summary>
	private void GetRewardTip()
	{
		if(mResultReward_ == null)
        {
			return;
		}
        // Equipment rewards go through the raw "addEquips" JSON and the main-line equipment check.
        // Other rewards go through the `RewardInfo`.
        if (null != addEquipJson)
        {
            KnapsackManager.GetInstance().ProcessCurrency(addEquipJson, false);//装备奖励进入背包
            MainLineManager.GetInstance().AddMainLineNewEquip(addEquipJson);// 主线任务判断是否有获得新装备
            WeakTip.CreateRewardAndCostTip(mResultReward_);
        }
        else
        {
            KnapsackManager.GetInstance().ProcessCurrency(mResultReward_, true);
        }
        mResultReward_ = null;
	}

    /// <summary>
    /// The start label reads "free" when the next draw costs 0 diamonds. The reset button is only
    /// greyed out here; `RefreshItemsShow` is what re-enables it.
    /// </summary>
    private void RefreshBtnLab()
    {
        if(costKnap.num > 0)
        {
            mStartLab[0].text = mStartLab[1].text = GetText("start_lab");
        }
        else
        {
            mStartLab[0].text = mStartLab[1].text = GetText("free");
        }

		mResetLab[0].text = mResetLab[1].text = GetText("reset_lab");

        mDescLab.text = GetText("lottery_desc");

        mStartCost[0].Refresh(costKnap, 0);
        mStartCost[1].Refresh(costKnap, 0);

        if (LotteryManager.GetInstance().remainLotteryResetCount == 0)
        {
            canRefreshIcon.spriteName = "CJXT-Button-normal-GR";
            resetButton.GetComponent<BoxCollider>().enabled = false;
            label.effectColor = new Color(0.4f,0.4f,0.4f);
        }
    }

    /// <summary>
    /// If the panel closes after the server picked a slot but before `RefreshItemsShow` ran, the
    /// won slot is still replaced, so the manager's list matches the server.
    /// </summary>
    private void OnClose(GameObject go)
    {
		if(NetEvening && !string.IsNullOrEmpty(pickLotteryId))
		{
			LotteryManager.CallStart(pickLotteryId);
		}
        
		GetRewardTip();

        gameObject.GetComponent<UIComponent>().End();
    }

    /// <summary>
    /// Button children named "Up" and "Down" show the released and pressed states. These are left
    /// unchanged while a request is in flight.
    /// </summary>
    private void OnPress(GameObject go, bool isPress)
    {
        if(NetEvening)
        {
            return;
        }

        GameObject up = go.transform.Find("Up").gameObject;
        GameObject down = go.transform.Find("Down").gameObject;

        up.SetActive(!isPress);
        down.SetActive(isPress);
    }

    /// <summary>
    /// Builds one toggle per slot in the dictionary's enumeration order. That order defines ring
    /// positions 0, 1, 2 and so on, which the spin animation walks through.
    /// </summary>
    private void InitChild()
    {
		NGUIUtility.ClearChildren(mListParent, 0);

		ChildTogs.Clear();
		mKnaps.Clear();
		mKnapsByIndex.Clear();

        int index = 0;
        foreach (KeyValuePair<string, KnapsackItem> pair in LotteryManager.GetLotteryItems())
        {
            KnapsackItem temp = pair.Value;

            GameObject child = NGUITools.AddChild(mListParent, mKnapChild);
			KnapsackItemController knapChild = child.GetComponent<KnapsackItemController>();
			ChildTogs.Add(child.GetComponent<UIToggle>());
			
			knapChild.RefreshLotteryItem(temp, 0);
			mKnaps[pair.Key] = knapChild;

			mKnapsByIndex[index] = pair.Key;

			index++;
        }
		// Selects the first slot so the ring starts with a highlighted item.
		if (ChildTogs.Count > 0)
		{
			ChildTogs[0].value = true;
		}

        mListParent.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// `isContinue` is set before the cost check so the effects started by `StartSuccess` keep
    /// running.
    /// </summary>
    private void OnStart(GameObject go)
    {
        isContinue = true;
        KnapsackManager.GetInstance().IsItemEnough(costKnap, true, (GameObject g) => 
        {
            CallStart();
        });
    }
    /// <summary>
    /// 闪灯光
    /// </summary>
    /// <returns></returns>
    private IEnumerator LightLightting()
    {
        // Each tenth of a second lights one lamp picked at random from indices 0–2. After the draw
        // ends, it waits one second and lights all lamps.
        while (isContinue)
        {
            int ra = Random.Range(0,3);
            for (int i = 0; i < mLigiht.Length; i ++ )
            {
                if (i == ra)
                {
                    mLigiht[i].SetActive(true);
                }
                else
                {
                    mLigiht[i].SetActive(false);
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < mLigiht.Length; i++)
        {
            mLigiht[i].SetActive(true);
        }
    }

    /// <summary>
    /// 上升背后罩子能量
    /// </summary>
    /// <returns></returns>
    private IEnumerator EnergyUPPPPP()
    {
        // Every 0.1 s it tweens the fill to a random value in [whereFrom, speed) and back. The
        // window grows from [0, 0.1): the upper bound reaches its cap of 0.7 after 24 steps (0.1 +
        // 0.025 * 24), and the lower bound reaches its cap of 0.4 after 32 steps. When
        // `isContinue` turns false, reverse play moves the fill from 0.6 back toward 1.
        float speed = 0.1f;
        float whereFrom = 0.0f; 
        while (isContinue)
        {
            float i = Random.Range(whereFrom, speed);
            energyFillSprite.GetComponent<TweenFillAmount>().to = i;
            energyFillSprite.GetComponent<TweenFillAmount>().PlayForward();
            speed += 0.025f;
            whereFrom += 0.0125f;
            if (speed > 0.7f)
            {
                speed = 0.7f;
            }
            if (whereFrom > 0.4f)
            {
                whereFrom = 0.4f;
            }
            yield return new WaitForSeconds(0.1f);
            energyFillSprite.GetComponent<TweenFillAmount>().from = i;
            energyFillSprite.GetComponent<TweenFillAmount>().PlayReverse();
        }
        energyFillSprite.GetComponent<TweenFillAmount>().to = 0.6f;
        energyFillSprite.GetComponent<TweenFillAmount>().from = 1f;
        energyFillSprite.GetComponent<TweenFillAmount>().PlayReverse();
    }
        /// <summary>
        /// 发送 请求抽奖
        /// </summary>
    private void CallStart()
    {
        // Ignores the request while another is in flight; the flag stays set until the reward item
        // has slid in, or until `Fail` runs.
        if(NetEvening)
        {
            return;
        }
        NetEvening = true;
		// Grants any reward from the previous draw that the player has not clicked yet.
		OnGetReward(null);

        SocketNetCommand command = new SocketNetCommand(22500, StartSuccess, Fail);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

	private bool NetEvening = false;

	/// <summary>
	/// Id of the slot the server picked. It is non-null only from `StartSuccess` until
	/// `RefreshItemsShow` applies the replacement.
	/// </summary>
	private string pickLotteryId;

    private void StartSuccess(JsonValue json)
    {
        StartCoroutine(LightLightting());
        StartCoroutine(EnergyUPPPPP());
        MainLineManager.GetInstance().AddMainLineValue(MainLineType.LOTT_COUNT);
        MedicalShipManager.GetInstance().AddMedicalShipTask(MedicalShipTaskAllType.useLottery,0,1);

        // Equipment rewards are rebuilt from the first "addEquips" entry as one item with its
        // config id. Other rewards take the reply's totals minus the costs.
        mResultReward_ = new RewardInfo();
        if (!json.Get("addEquips").IsNull())
        {
            addEquipJson = new JsonValue();
            addEquipJson.Add("addEquips", json.Get("addEquips"));
            
            //装备奖励格式转化
            EquipInfo equipinfo = new EquipInfo(json.Get("addEquips").Get(0));
            mResultReward_.AddRewardItem(new KnapsackItem(equipinfo.configId, 1));
        }
        else
        {
            addEquipJson = null;
		    mResultReward_.InitTotalInfo(json);
		    mResultReward_.RemoveCost();
        }

		// Costs are charged immediately, while the reward waits for the click. The draw count is
		// raised afterwards, so `RefreshBtnLab` below shows the price of the next draw.
		mResultCost_ = new RewardInfo();
		mResultCost_.InitTotalInfo(json);
		mResultCost_.RemoveReward();
		KnapsackManager.GetInstance().ProcessCurrency(mResultCost_, true);
		mResultCost_ = null;
		LotteryManager.AddLotteryCount();

        pickLotteryId = json.Get("pickLotteryId").GetString();

        RefreshBtnLab();

		StartCoroutine(PlayLotteryAnim(pickLotteryId));
    }

    /// <summary>
    /// Spins the highlight around the ring and stops it on the server's slot.
    /// </summary>
    private IEnumerator PlayLotteryAnim(string id)
    {
		// Finds the ring position of the picked id through the map built by `InitChild`.
		int finIndex = -1;
		for (int i = 0; i < mKnapsByIndex.Count; i++)
		{
			if(mKnapsByIndex[i] == id)
			{
				finIndex = i;
				break;
			}
		}

        int lotteryIndex = 0;

		// Trace with the defaults: laps run at playTime 4, 3, 2 and 1. At playTime 2 the step
		// delay rises from 0.05 to 0.065 and playTimeMax becomes 2. At playTime 1 the delay rises
		// to 0.0845 and playTimeMax becomes 1. A final partial run then stops just before the
		// target.
		int playTimeMax = 4;
		int playTime = playTimeMax;

		int speedDownCount = 7;

		float animSpeedTime = 0.05f;

		float totalDownSpeed = 0.5f;
		const float TIME_SPEED_DOWN = 1.3f;
		while(playTime > 0)
		{
			if(playTime <= playTimeMax * totalDownSpeed)
			{
				animSpeedTime *= TIME_SPEED_DOWN;
				playTimeMax = Mathf.CeilToInt(playTimeMax * totalDownSpeed);
			}

			// Every lap except the last walks the whole ring at a constant delay.
			if(playTime > 1)
			{
				while(lotteryIndex < ChildTogs.Count)
				{
					ChildTogs[lotteryIndex].value = true;
					lotteryIndex++;
					Audio2DManager.instance.PlaySound(lotteryEffect);
					yield return new WaitForSeconds(animSpeedTime);
				}
			}
			else
			{
				// When the target sits in the first 7 positions, the last lap starts slowing 7 -
				// finIndex steps before its end. This keeps the total slowdown over the final 7
				// steps roughly continuous across the lap boundary.
				int finDownSpeedCount = 0;
				if(finIndex < speedDownCount)
				{
					finDownSpeedCount = speedDownCount - finIndex;
				}
				while(lotteryIndex < ChildTogs.Count)
				{
					if(lotteryIndex > ChildTogs.Count - 1 - finDownSpeedCount)
					{
						animSpeedTime *= TIME_SPEED_DOWN;
					}
					ChildTogs[lotteryIndex].value = true;
					lotteryIndex++;
					Audio2DManager.instance.PlaySound(lotteryEffect);
					yield return new WaitForSeconds(animSpeedTime);
				}
			}
			playTime--;
			lotteryIndex = 0;
		}
        
		// The final run walks up to, but not including, finIndex. It multiplies the delay by 1.3
		// on each of its last 6 steps. `PlayShineReward` then selects the target itself.
		lotteryIndex = 0;
		while(lotteryIndex < finIndex)
		{
			if(finIndex - lotteryIndex < speedDownCount)
			{
				animSpeedTime *= TIME_SPEED_DOWN;
			}
			ChildTogs[lotteryIndex].value = true;
			lotteryIndex++;
			Audio2DManager.instance.PlaySound(lotteryEffect);
			yield return new WaitForSeconds(animSpeedTime);
		}
        
		// Both coroutines start together: the slot blinks while the banner flashes.
		StartCoroutine(PlayShineReward(finIndex, id));
		StartCoroutine(PlayScrollLabs(id));

		yield return 1;
    }

    /// <summary>
    /// Stops the idle scroll, then flashes the banner 7 times. Seven is odd, so it ends hidden
    /// until it is forced on. It then reveals the reward, replaces the slot, and slides the reward
    /// item in.
    /// </summary>
    private IEnumerator PlayScrollLabs(string id)
    {
        ScrollLabPosTween.enabled = false;

        mScrollingParent.transform.localPosition = Vector3.zero;

        mScrollingLabs[0].text = GetText("good_luck_lab");
        mScrollingLabs[1].text = string.Empty;
        mScrollingLabs[2].text = string.Empty;

		Audio2DManager.instance.PlaySound(lotteryFin);

        int shineTime = 7;
        int shineIndex = 0;
        float shineSpeed = 0.2f;
        while(shineIndex < shineTime)
        {
            mScrollingParent.SetActive(!mScrollingParent.activeSelf);
            shineIndex++;
            yield return new WaitForSeconds(shineSpeed);
        }

        mScrollingParent.SetActive(true);

        RefreshItemsShow(id);

		TweenPosition posTween = mRewardItem.GetComponent<TweenPosition>();
		mRewardItem.transform.localPosition = posTween.from;

		mRewardItem.gameObject.SetActive(true);

		posTween.ResetToBeginning();
		// When the slide ends, the plate rocks from a fresh 10-degree swing, the reward becomes
		// clickable, and new requests are allowed again.
		posTween.SetOnFinished(()=>
                               { 
            args1 = new Vector3(0, 0, 10);
            PlateAnim();
			openRewardClick = true;
			NetEvening = false;
		});
		posTween.PlayForward();

		yield return 1;


		// Stopping here ends the lamp and energy loops one frame after the reward slide begins.
		isContinue = false; // 停止闪动


    }

    /// <summary>
    /// Shows the won item at scale 0.4 before the slot is swapped. The slot's own view is then
    /// redrawn with its replacement item.
    /// </summary>
    void RefreshItemsShow(string id)
    {
		float scale = 0.4f;
		mRewardItem.Refresh(LotteryManager.GetLotteryItems()[id], scale, false, KnapsackItemController.NumMod.MiniX);

		LotteryManager.CallStart(id);
		// Cleared so that `OnClose` does not replace the same slot a second time.
		pickLotteryId = null;
		mKnaps[id].RefreshLotteryItem(LotteryManager.GetLotteryItems()[id], 0);

        canRefreshIcon.spriteName = "CJXT-Button-normal-B";// 更改为蓝色重置按钮
        resetButton.GetComponent<BoxCollider>().enabled = true;
        label.effectColor = new Color(0.0588f, 0.4627f, 0.8509f);
    }
	/// <summary>
	/// State for the plate's rocking: the tween duration, the angle it starts from, and the next
	/// target angle.
	/// </summary>
	float args0 = 0.1f;
	Vector3 startPos = Vector3.zero;
	Vector3 args1 = new Vector3(0,0,10);
	TweenRotation plateTween;

	/// <summary>
	/// Tweens the plate from `startPos` to `args1`, then records that target as the next starting
	/// angle. When the tween finishes, `PlayPlateAnim` chooses the next target.
	/// </summary>
	void PlateAnim()
	{
		plateTween = UITweener.Begin<TweenRotation>(mPlate, args0, 0);
		plateTween.duration = args0;
        plateTween.from = startPos;
		plateTween.to = args1;
		plateTween.style = UITweener.Style.Once;

		plateTween.SetOnFinished(()=> 
		{
			PlayPlateAnim();
		});

		plateTween.PlayForward();
		startPos = plateTween.to;
	}

	/// <summary>
	/// Alternates the swing direction and shrinks it by 0.8 on each negative-to-positive turn. The
	/// targets go 10, -10, 8, -8, 6.4 and so on.
	/// </summary>
	void PlayPlateAnim()
	{
		if (plateTween.to.Equals(startPos))
		{
            if (args1.z > 0)
            {
                args1 = new Vector3(0, 0, -args1.z);
            }
            else
            {
                args1 = new Vector3(0,0,-args1.z * 0.8f);
            }

			
		}

		// Once the next swing would be under 1 degree, the target becomes the current angle, which
		// holds the plate where it is.
		if (Mathf.Abs(args1.z) < 1)
		{
			args1 = startPos;
		}

		PlateAnim();
	}

    /// <summary>
    /// Swaps the two twinkle groups and flips the winning slot's first activated object 7 times at
    /// 0.2 s. It then leaves that object on, with the slot selected.
    /// </summary>
    private IEnumerator PlayShineReward(int finIndex, string id)
    {
        DefaultTwinkle();

        int shineTime = 7;
        int shineIndex = 0;
        float shineSpeed = 0.2f;
        bool change = true;

        GameObject go = null;
        ChildTogs[finIndex].value = true;
		yield return 1;

        while (shineIndex < shineTime)
        {
			mTwinkle[0].SetActive(change);
			mTwinkle[1].SetActive(!change);

			change = !change;

			go = ChildTogs[finIndex].GetComponent<UIToggledObjects>().activate[0];

			go.SetActive(!go.activeSelf);
            shineIndex++;
            yield return new WaitForSeconds(shineSpeed);
        }

        if(go)
        {
            go.SetActive(true);
        }
		ChildTogs[finIndex].value = true;

        mTwinkle[0].SetActive(true);
        mTwinkle[1].SetActive(false);
		PlayAnimEnd(id);
    }

    private string GSprite = "CJXT-light-g";
    private string BSprite = "CJXT-light-b";

	/// <summary>
	/// Needs at least three UISprite children: the first and third are set green, the second blue.
	/// </summary>
	void DefaultTwinkle()
	{
        UISprite[] sprites = mTwinkle[0].GetComponentsInChildren<UISprite>();
        sprites[0].spriteName = sprites[2].spriteName = GSprite;
        sprites[1].spriteName = BSprite;

		mTwinkle[0].SetActive(true);
		mTwinkle[1].SetActive(false);
	}

    /// <summary>
    /// Moves the green light across the first three sprites once per second, until a request sets
    /// `NetEvening`.
    /// </summary>
    private IEnumerator NormalTwinkle()
    {
		DefaultTwinkle();
		NormalScrollLab();

        UISprite[] twChilds = mTwinkle[0].GetComponentsInChildren<UISprite>();
        int index = 0;
        while(!NetEvening)
        {
            for (int i = 0; i < twChilds.Length; i++)
            {
                twChilds[i].spriteName = BSprite;
            }

            twChilds[index].spriteName = GSprite;
            yield return new WaitForSeconds(1);
            index++;

            if(index >= 3)
            {
                index = 0;
            }
        }
    }

    private void NormalScrollLab()
    {
        mScrollingParent.transform.localPosition = Vector3.zero;

        mScrollingLabs[0].text = GetText("wish_luck");
        mScrollingLabs[1].text = GetText("wish_luck");
        mScrollingLabs[2].text = GetText("wish_luck");

        // Loops a 5-second slide of the "wish_luck" strip to `LAB_WIDTH`.
        ScrollLabPosTween = TweenPosition.Begin(mScrollingParent, 5.0f, new Vector3(LAB_WIDTH, 0, 0));

        // At the end of a loop, the tween turns itself off if a request is in flight.
        EventDelegate.Add(ScrollLabPosTween.onFinished, ()=>
                          {
                              if(NetEvening)
                              {
                                  ScrollLabPosTween.enabled = false;
                              }
                          });
		ScrollLabPosTween.style = UITweener.Style.Loop;
        ScrollLabPosTween.PlayForward();
    }
	
    /// <summary>
    /// Refreshes the cost icons so they show the next draw's price, which `AddLotteryCount` has
    /// raised, and restarts the idle twinkle.
    /// </summary>
    private void PlayAnimEnd(string id)
    {
        mStartCost[0].Refresh(costKnap, 0);
        mStartCost[1].Refresh(costKnap, 0);

        StartCoroutine(NormalTwinkle());
    }

    /// <summary>
    /// Shows a tip and sends nothing when the manager has no reset left.
    /// </summary>
    private void OnReset(GameObject go)
    {
		if (!LotteryManager.CanReset())
		{
			WeakTip.CreateTip(TipOffset.Bottom, GetText("need_not_reset"));
			return;
		}

        mDescThings.transform.SetParent(transform);

        CallReset();
    }

    private void CallReset()
    { 
        if(NetEvening)
        {
            return; 
        }
		NetEvening = true;

        SocketNetCommand command = new SocketNetCommand(22501, ResetSuccess, Fail);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    /// <summary>
    /// Zeroes the reset allowance and greys the button. It then rebuilds the manager's slots and
    /// this ring from the reply, so `mKnapsByIndex` matches the new order.
    /// </summary>
    private void ResetSuccess(JsonValue json)
    {
		NetEvening = false;
        StartCoroutine(NormalTwinkle());

        LotteryManager.ResetLotteryCount();
        canRefreshIcon.spriteName = "CJXT-Button-normal-GR";
        resetButton.GetComponent<BoxCollider>().enabled = false;
        label.effectColor = new Color(0.4f, 0.4f, 0.4f);
		LotteryManager.GetInstance().InitInfo(json);
		InitChild();
		RefreshBtnLab();
    }

    /// <summary>
    /// The description shows only while the button is held down; releasing it brings back the main
    /// panel.
    /// </summary>
    private void OnDesc(GameObject go, bool isPress)
    {
        mDescPanel.SetActive(isPress);
        mMainPanel.SetActive(!isPress);
    }

    /// <summary>
    /// Clears the in-flight flag so the player can retry. It also shows the localized message for
    /// the server code, for example code 3 looks up "server_sc_3".
    /// </summary>
    private void Fail(JsonValue json)
    {
		NetEvening = false;
        int sc = json.Get("sc").GetInt();
		ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}

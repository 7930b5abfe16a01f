/*
 * Draws one inventory-style slot (background, icon, frame, count, name, description, attribute)
 * for a KnapsackItem or an EquipInfo. Each Refresh variant stores the item, runs CommonRefresh to
 * record scale and count mode and set widget visibility, then runs InitKnap to fill sprites and
 * labels. RefreshCost and RefreshAdd also set a "-" or "+" prefix and the reward-tip flags that
 * InitKnap reads when choosing the background. When isTipDesc is set, pressing the slot shows the
 * desc object above it with the item's name and description.
 */
using UnityEngine;

public class KnapsackItemController : MonoBehaviour
{

    const int normalItemSize = 34;
    const int otherItemSize = 52;

    public UISprite IconBG;
    public UISprite Icon;
    public UISprite FrameBG;
    public UILabel Num;
    public UILabel Name;
    public UILabel Desc;
    public UILabel Attr;
    public GameObject effects;

    public GameObject desc;
    /// <summary>
    /// Read only in Awake, so it must already be true when the object wakes for the press tooltip
    /// to be hooked up.
    /// </summary>
    public bool isTipDesc = false;
    /// <summary>
    /// isRewardTip and isAdd are written only by RefreshCost and RefreshAdd, and they keep their
    /// values across later Refresh calls until one of those two runs again.
    /// </summary>
    private bool isRewardTip = false;
    private bool isAdd = false;

    /// <summary>
    /// Chooses the prefix SetNumMod puts before the count: none, "+", "-", "x" or "X".
    /// </summary>
    public enum NumMod
    {
        None = 0,
        Add = 1,
        Sub = 2,
        MiniX = 3,
        X = 4,
    }

    public KnapsackItem mItem;
    public EquipInfo mEquip;
    bool mNotEnoughRed;
    NumMod mMod;
    public UILabel numLabel;

    /// <summary>
    /// An all-zero color means "not captured yet". InitKnap copies the Num label's first colors
    /// into these fields so they can be restored after showing red.
    /// </summary>
    Color NormalColor =new Color(0,0,0,0);
    Color NormalEffectColor = new Color(0, 0, 0, 0);

    private string numModStr = string.Empty;

    float itemSize = 1.0f;
    /// <summary>
    /// Applied to the icon transform only when InitKnap's size ratio comes out as zero.
    /// </summary>
    private float itemScale = 1;
    void Awake()
    {
        if (isTipDesc)
        {
            UIEventListener.Get(this.gameObject).onPress = onPress;
        }
    }

    void onPress(GameObject go, bool ispress)
    {
        // Each press reparents the tooltip under this slot and places it 80 units above; it shows
        // while pressed and hides on release.
        desc.SetActive(ispress);
        desc.transform.SetParent(this.transform);
        desc.transform.localPosition = new Vector3(0f, 80f, 0f);
        RefreshInfo();
    }
	public void SetNumMod(NumMod mod)
	{
		// Sub is the only mode that hides the effects object; every other mode shows it when it
		// exists.
		switch(mod)
		{
		case NumMod.None:
			{
				numModStr = string.Empty;
				if (effects != null)
				{
					effects.SetActive(true);
				}
				break;
			}
		case NumMod.Add:
			{
				numModStr = "+";
				if (effects != null)
				{
					effects.SetActive(true);
				}
				break;
			}
		case NumMod.Sub:
			{
				numModStr = "-";
				if (effects != null)
				{
					effects.SetActive(false);
				}
				break;
			}
		case NumMod.MiniX:
			{
				numModStr = "x";
				if (effects != null)
				{
					effects.SetActive(true);
				}
				break;
			}
		case NumMod.X:
			{
				numModStr = "X";
				if (effects != null)
				{
					effects.SetActive(true);
				}
				break;
			}
		}
    }

    void RefreshInfo()
    {
        Name.text = mItem.GetName();
        Desc.text = mItem.GetDesc();
    }

    public void RefreshCost(KnapsackItem item_,float scale_ = 0f, bool isRewardTip_ = false)
    {
        isRewardTip = isRewardTip_;
        isAdd = false;
        // Red is set after Refresh because InitKnap resets Num.color to the captured normal color.
        Refresh(item_,scale_, false, NumMod.Sub);
        Num.color = Color.red;
    }

    public void RefreshAdd(KnapsackItem item_,float scale_ = 0f, bool isRewardTip_ = false)
    {
        isRewardTip = isRewardTip_;
        isAdd = true;
        Refresh(item_,scale_,false,NumMod.Add);
    }

    void CommonRefresh(KnapsackItem item,float scale_ = 0f, bool notEnouthRed = false, NumMod mod = NumMod.None)
    {
        if (Icon)
        {
            Icon.gameObject.SetActive(true);
        }

        mNotEnoughRed = notEnouthRed;
        mNotEnoughRed = false;

        itemScale = scale_;

        mMod = mod;

        SetNumMod(mod);

        // HideAll reads mItem, which every caller assigns before calling CommonRefresh, to decide
        // whether child widgets are shown.
        HideAll(mItem);
        if (item == null)
            return;
    }

    public void Refresh(KnapsackItem item,float scale_ = 0f, bool notEnouthRed = false, NumMod mod = NumMod.None,bool isSmall_ = false)
    {
        mEquip = null;
        mItem = item;
        // isSmall is written onto the passed KnapsackItem object itself, not onto a per-slot copy.
        mItem.isSmall = isSmall_;
        CommonRefresh(item, scale_, notEnouthRed, mod);
        InitKnap(false);
    }


    public void RefreshLotteryItem(KnapsackItem item, float scale_ = 0f, bool notEnouthRed = false, NumMod mod = NumMod.None){
        mEquip = null;
        mItem = item;
        CommonRefresh(item, scale_, notEnouthRed, mod);
        // Lottery mode forces the background and frame on, even for coin, diamond and exp items.
        InitKnap (true);
    }

    public void Refresh(EquipInfo equip, bool notEnouthRed = false, NumMod mod = NumMod.None)
    {
        mItem = null;
        mEquip = equip;

        // Equipment is shown through a count-1 KnapsackItem built from its config id; mEquip is
        // kept so InitKnap can use its attribute text.
        mItem = new KnapsackItem(equip.configId, 1);
        CommonRefresh(mItem, 0f, notEnouthRed, mod);
        InitKnap();

    }

    /// <summary>
    /// Hides every widget present, leaving a blank cell; the next Refresh reactivates whatever it
    /// fills.
    /// </summary>
    public void RefreshEmpty()
    {
        if (IconBG)
        {
            IconBG.gameObject.SetActive(false);
        }

        if (Icon)
        {
            Icon.gameObject.SetActive(false);
        }

        if (FrameBG)
        {
            FrameBG.gameObject.SetActive(false);
        }

        if (Num)
        {
            Num.gameObject.SetActive(false);
        }

        if (Desc)
        {
            Desc.gameObject.SetActive(false);
        }

        if (Name)
        {
            Name.gameObject.SetActive(false);
        }


        if (Attr)
        {
            Attr.gameObject.SetActive(false);
        }

        if (numLabel)
        {
            numLabel.gameObject.SetActive(false);
        }
    }

    public void RefreshNor()
    {
        Icon.gameObject.GetComponent<UISprite>().MakePixelPerfect();
    }

    void InitKnap(bool isLottery = false)
    {
        if (IconBG)
        {
            IconBG.gameObject.SetActive(true);
            IconBG.type = UIBasicSprite.Type.Sliced;

            // Outside lottery and reward tips, coin, diamond and exp items get no background
            // sprite.
            if (!isLottery && !isRewardTip)
            {
                IconBG.enabled = !isExpCoinDiamond(mItem.type);
            }
            else
            {
                IconBG.enabled = true;
            }

            // In a reward tip, cost entries use the fixed "Floor-0" background and added entries
            // use the type's reward variant.
            if (isRewardTip)
            {
                if (!isAdd)
                {
                    IconBG.spriteName = "Floor-0";
                }
                else
                {
                    IconBG.spriteName = GlobalFormat.GetKnapBGName((int)mItem.type, true);
                }
            }
            else
            {
                IconBG.spriteName = GlobalFormat.GetKnapBGName((int)mItem.type, false);
            }
        }

        if (Icon)
        {
            // The current x scale and height are captured before MakePixelPerfect resizes the
            // widget to the new sprite.
            float scale = Icon.transform.localScale.x;
            int targetSize = Icon.height;
           
            Icon.gameObject.SetActive(true);
            Icon.spriteName = mItem.GetIconName();
            Icon.MakePixelPerfect();

            int width = Icon.width;
            int height = Icon.height;
            // Fits the new sprite to the old height while keeping its aspect. For example, with a
            // 40-high slot and an 80x60 sprite, s = 40/60, so the icon becomes 53x40. The saved x
            // scale is then applied on top.
            float s = 1.0f * targetSize / height;
            if (s != 0)
            {
                Icon.width = Mathf.RoundToInt(width * s);
                Icon.height = Mathf.RoundToInt(height * s);
            }
            else
            {
                Icon.transform.localScale = new Vector3(itemScale,itemScale,1);
            }

            Icon.transform.localScale *= scale;

        }

        if (FrameBG)
        {
			
			if (isLottery) {
				FrameBG.enabled = true;
			} else {
				FrameBG.enabled = !isExpCoinDiamond(mItem.type);
			}
			
        }

        if (Num)
        {
            Num.gameObject.SetActive(true);
            // A negative count disables the number label while its object stays active.
            Num.enabled = mItem.num >= 0;          

            if (numLabel != null)
            {
                numLabel.text = LanguageManager.GetInstance().GetText("number_view");
                if (FrameBG)
                {
                    FrameBG.gameObject.SetActive(true);
                }
            }
            // For example, mode Sub with num 5 gives "-5".
            Num.text = numModStr + mItem.num.ToString() + string.Empty;

            // Captured only on the first pass, so a later red state is never stored as the normal
            // color.
            if (NormalColor == new Color(0, 0, 0, 0))
            {
                NormalColor = Num.color;
            }
            if (NormalEffectColor == new Color(0, 0, 0, 0))
            {
                NormalEffectColor = Num.effectColor;
            }
            if (mNotEnoughRed == true)
            {
                bool isEnough = KnapsackManager.GetInstance().IsItemEnough(mItem);

                if (isEnough == false)
                {
                    Num.color = Color.red;
                    // The outline uses a dark red, 109/255 on the red channel and 12/255 on green
                    // and blue, to go with the red text.
                    Num.effectColor = new Color(109f / 255f, 12 / 255f, 12 / 255f, 1);
                }
                else
                {
                    Num.color = NormalColor;
                    Num.effectColor = NormalEffectColor;
                }
            }
            else
            {
                Num.color = NormalColor;
                Num.effectColor = NormalEffectColor;
            }
        }

        if (Name)
        {
            Name.gameObject.SetActive(true);
            Name.text = mItem.GetName();

        }

        if (Desc)
        {
            Desc.gameObject.SetActive(true);
            Desc.text = mItem.GetDesc();
        }

        if (Attr)
        {
            Attr.gameObject.SetActive(true);
            if (mEquip != null)
            {
                Attr.text = mEquip.GetAttr();
            }
            else
            {
                Attr.text = mItem.GetAttr();
            }
        }

    }

    /// <summary>
    /// The three currency-like types that lose their background and frame outside lottery and
    /// reward-tip views.
    /// </summary>
    bool isExpCoinDiamond(KnapsackType type_)
    {
        return type_ == KnapsackType.Coin ||
                type_ == KnapsackType.Diamond ||
                type_ == KnapsackType.Exp;
    }

    public void  SetNameCorlor(Color col)
    {
        if (Name)
        {
            Name.color = col;
        }
    }

    void HideAll(KnapsackItem item)
    {
        if (Attr)
        {
            Attr.gameObject.SetActive(item != null);
        }

        if (Icon)
        {
            Icon.gameObject.SetActive(item != null);
        }

        if (Num)
        {
            Num.gameObject.SetActive(item != null);
        }

        if (Name)
        {
            Name.gameObject.SetActive(item != null);
        }

        if (Desc)
        {
            Desc.gameObject.SetActive(item != null);
        }

        if (numLabel)
        {
            numLabel.gameObject.SetActive(item != null);
        }
    }
}

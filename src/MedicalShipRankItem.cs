/*
 * Builds and fills one row of the ranking list from a rank record and its 0-based position. The
 * static Create method instantiates the row prefab under a parent, and Init then runs Refresh and
 * wires the trophy button. Refresh can be called again to repaint the same row with new data. It
 * picks the row background and position label, builds the guild badge sprite names, and shows the
 * rank-change arrow and the trophy sprite. Clicking the trophy opens the showCup popup at the
 * button and fills its labels from the record's prize list.
 */
using UnityEngine;
using SmileUtil;

public class MedicalShipRankItem : MonoBehaviour {
    public GameObject showCup;
    public UISprite[] showCupSpr = new UISprite[3];
    public UILabel[] showCupLab = new UILabel[3];
    public GameObject cupBtn;
    public GameObject showGoOther;
    public GameObject showGoOtherBtn;

    public UISprite rankBg;
    public UISprite mSocietyBg;
    public UISprite mSocietyIcon;

    public UISprite upDownIcon;
    public UILabel firstLab;
    public UILabel secondLab;
    public UILabel thirdLab;
    public UILabel otherLab;
    public UILabel roleNameLab;
    public UILabel gradeNumLab;
    public UILabel upLab;
    public UILabel equipLab;
    public UILabel downLab;
    public UILabel goOtherab;

    MedicakShipRankInfo mPlayerInfo;
    int mRankIndex;


    GameObject mCloseObj;
    /// <summary>
    /// Clones the prefab, attaches it under parent, activates it and initialises it. The prefab
    /// must carry a MedicalShipRankItem component, or item is null and Init throws.
    /// </summary>
    public static MedicalShipRankItem Create(GameObject preItem, GameObject parent,MedicakShipRankInfo currentInfo,int rankIndex)
    {
        GameObject tmpGameObject = MonoBehaviour.Instantiate(preItem) as GameObject;
        NGUIUtility.SetParent(tmpGameObject, parent);
        tmpGameObject.SetActive(true);
        MedicalShipRankItem item= tmpGameObject.GetComponent<MedicalShipRankItem>();
        item.Init(currentInfo, rankIndex);
        return item;
    }

    /// <summary>
    /// Init is private and runs only through Create, so the trophy click handler is registered once
    /// per row. Later repaints go through Refresh and do not register it again.
    /// </summary>
    void Init(MedicakShipRankInfo playerInfo,int rankIndex)
    {
        Refresh(playerInfo,rankIndex);
       
        UIEventListener.Get(cupBtn).onClick = OnCup;
       
    }
    /// <summary>
    /// rankIndex is 0-based. Positions 0, 1 and 2 get their own background and label, and every
    /// later position uses the grey background with a number label.
    /// </summary>
    public void Refresh(MedicakShipRankInfo playerInfo, int rankIndex)
    {
        goOtherab.text = GetText("visit_lab");
        mPlayerInfo = playerInfo;
        mRankIndex = rankIndex;

        if (mRankIndex == 0)
        {
            rankBg.spriteName = "PHB-floor-y";
            firstLab.gameObject.SetActive(true);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mRankIndex == 1)
        {
            rankBg.spriteName = "PHB-floor-b";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(true);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(false);
        }
        else if (mRankIndex == 2)
        {
            rankBg.spriteName = "PHB-floor-g";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(true);
            otherLab.gameObject.SetActive(false);
        }
        else
        {
            rankBg.spriteName = "PHB-floor-gr";
            firstLab.gameObject.SetActive(false);
            secondLab.gameObject.SetActive(false);
            thirdLab.gameObject.SetActive(false);
            otherLab.gameObject.SetActive(true);
            // The shown rank is 1-based, so position 5 is displayed as "6".
            otherLab.text = (mRankIndex + 1) + "";
        }

        // 公会图标
        string tmpStr = "";
        // Left-pads the guild sign with zeros to four characters. Sign 7 becomes "0007" and gives
        // "badge_icon_0007", and sign 123 becomes "0123". A sign of four or more digits is used
        // unchanged.
        for (int i = 0; i < 4 - mPlayerInfo.sign.ToString().Length; i++)
        {
            tmpStr += "0";
        }
        tmpStr += mPlayerInfo.sign.ToString();
        mSocietyIcon.spriteName = string.Format("badge_icon_{0}", tmpStr);
        mSocietyBg.spriteName = string.Format("badge_{0}_{1}", mPlayerInfo.shape, mPlayerInfo.color);

        // Names longer than 15 characters are not shown. The row shows the localized default name
        // with the 1-based rank appended instead, so a long name at position 2 shows the default
        // name followed by "3".
        if (mPlayerInfo.name.Length <= 15)
        {
            roleNameLab.text = mPlayerInfo.name;
        }
        else
        {
            roleNameLab.text = LanguageManager.GetInstance().GetText("default_name") + (mRankIndex + 1);
        }

        gradeNumLab.text = mPlayerInfo.score + "";

        //升降图标
        if (mPlayerInfo.rankDelta > 0)
        {
            // A positive delta shows the up arrow with a leading plus, zero shows the flat icon
            // with "0", and a negative delta shows the down arrow. Its minus sign comes from the
            // number itself, so -2 prints as "-2".
            upDownIcon.spriteName = "upgrade";
            upLab.gameObject.SetActive(true);
            upLab.text = "+" + mPlayerInfo.rankDelta;
            equipLab.gameObject.SetActive(false);
            downLab.gameObject.SetActive(false);
        }
        else if (mPlayerInfo.rankDelta == 0)
        {
            upDownIcon.spriteName = "YSJBS-Flat";
            upLab.gameObject.SetActive(false);
            equipLab.gameObject.SetActive(true);
            equipLab.text = mPlayerInfo.rankDelta + "";
            downLab.gameObject.SetActive(false);
        }
        else if (mPlayerInfo.rankDelta < 0)
        {
            upDownIcon.spriteName = "YSJBS-decline";
            upLab.gameObject.SetActive(false);
            equipLab.gameObject.SetActive(false);
            downLab.gameObject.SetActive(true);
            downLab.text = string.Empty + mPlayerInfo.rankDelta;
        }

        //是否显示奖杯
        if (mPlayerInfo.prizeInfo == null)
        {
            // With no prize data the trophy is hidden. Otherwise GetPriSpi chooses gold for 1,
            // silver for 2 and copper for 3, and hides the trophy for 0. Any other value leaves
            // the button as the previous Refresh left it.
            cupBtn.gameObject.SetActive(false);
        }
        else
        {
            if (mPlayerInfo.GetPriSpi() == 1)
            {
                cupBtn.gameObject.SetActive(true);
                cupBtn.GetComponent<UISprite>().spriteName = "GY-Trophy-gold";
            }
            else if (mPlayerInfo.GetPriSpi() == 2)
            {
                cupBtn.gameObject.SetActive(true);
                cupBtn.GetComponent<UISprite>().spriteName = "GY-Trophy-silver";
            }
            else if (mPlayerInfo.GetPriSpi() == 3)
            {
                cupBtn.gameObject.SetActive(true);
                cupBtn.GetComponent<UISprite>().spriteName = "GY-Trophy-Trophy-copper";
            }
            else if (mPlayerInfo.GetPriSpi() == 0)
            {
                cupBtn.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Moves the popup to the trophy button's world position so it appears over the row that was
    /// clicked.
    /// </summary>
    private void OnCup(GameObject go)
    {
        BJDebug.Log("OnCup");
        showCup.SetActive(true);
        showCup.transform.position = cupBtn.transform.position;
        // Each prize entry fills the label at the same index with its "num" field.
        for (int i = 0; i < mPlayerInfo.prizeInfo.GetLength(); i++)
        {
            showCupLab[i].text = mPlayerInfo.prizeInfo.Get(i).Get("num").GetInt().ToString();
        }
    }
    public void OnGoOtherObj(GameObject go)
    {
        BJDebug.Log("访问");
    }

    private void OnShowSociety(GameObject go)
    {
        BJDebug.Log("OnShowSociety");
        showGoOther.SetActive(true);
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}

/*
 * Holds one shop good read from a JsonValue. Init reads every field by key, and only itemName is
 * checked for null first. The remaining days and the bought ids are set separately rather than
 * read from JSON, and the money gift can be overwritten after parsing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoodsInfo
{
    private int id_;
    private string name_;
    private string itemName_;
    private string desc_;
    private float price_;
    private int money_;
    private int moneyGift_;
    private int type_;
    private int icon_;
    private string iapId_;
    private int remainDay_;
    private string localIap_;
    private int normalPrice;
    private int buyTimes;
    /// <summary>
    /// Starts empty, and SetBoughtGoodIds stores the caller's list itself, so later changes to that
    /// list show through here.
    /// </summary>
    private List<int> boughtGoodIds_ = new List<int>();

    public GoodsInfo() {
    }

    public void Init(JsonValue jsonData)
    {
        id_ = jsonData.Get("id").GetInt();
        name_ = jsonData.Get("name").GetString();
		// Only itemName may be missing, and it then stays null.
		if (!jsonData.Get ("itemName").IsNull ())
			itemName_ = jsonData.Get ("itemName").GetString ();
        desc_ = jsonData.Get("desc").GetString();
        price_ = jsonData.Get("price").GetFloat();
        normalPrice = jsonData.Get ("normalPrice").GetInt ();
        buyTimes = jsonData.Get ("buyTimes").GetInt ();
        money_ = jsonData.Get("money").GetInt();
        moneyGift_ = jsonData.Get("moneyGift").GetInt();
        type_ = jsonData.Get("type").GetInt();
        icon_ = jsonData.Get("icon").GetInt();
        iapId_ = jsonData.Get("iapId").GetString();
        localIap_ = jsonData.Get ("localIap").GetString();
    }

    public int GetID()
    {
        return id_;
    }

    public string GetName()
    {
        return name_;
    }

	public string GetItemName() {
		return itemName_;
	}

    public string GetDesc()
    {
        return desc_;
    }
    public float GetPrice()
    {
        return price_;
    }
    public int GetMoney()
    {
        return money_;
    }
    public int GetMoneyGift()
    {
        return moneyGift_;
    }
    /// <summary>
    /// Replaces the moneyGift value parsed in Init.
    /// </summary>
    public void SetMoneyGift(int moneyGift)
    {
        moneyGift_ = moneyGift;
    }
    /// <summary>
    /// Returns the int type code, and hides object.GetType when called through a GoodsInfo
    /// reference.
    /// </summary>
    public int GetType()
    {
        return type_;
    }
    public int GetIcon()
    {
        return icon_;
    }
    public string GetIapId()
    {
        return iapId_;
    }
    /// <summary>
    /// Init never sets this, so it reads 0 until assigned.
    /// </summary>
    public void SetRemainDay(int day)
    {
        remainDay_ = day;
    }
    public int GetRemainDay()
    {
        return remainDay_;
    }
    public int GetBuyTimes()
    {
        return buyTimes;
    }
    public int GetNormalPrice()
    {
        return normalPrice;
    }

    public string GetLocalIap()
    {
        return localIap_;
    }

    public void SetBoughtGoodIds(List<int> bought)
    {
        boughtGoodIds_ = bought;
    }
    public List<int> GetBoughtGoodIds()
    {
        return boughtGoodIds_;
    }
}

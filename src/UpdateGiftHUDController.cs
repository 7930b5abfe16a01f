/*
 * HUD icon for gifts: a Timer on this object calls Refresh, which shows the icon only while no
 * friend is being visited and the shop has a gift. Clicking the icon opens the gift panel.
 */
using UnityEngine;
using QuavaNix;

public class UpdateGiftHUDController : MonoBehaviour
{
    public static UpdateGiftHUDController Instance;
    public GameObject ob;
   public QuavaNixCustomClick tipObj;

    void Awake()
    {
        tipObj.onClick = OnUpdateGift;
        Timer.Create(gameObject, Refresh,0,1).StartTimer();
        Instance = this;
    }

    void Refresh(float f)
    {
        if (!FriendManager.instance.IsVisiting() &&
      ShopManager.GetInstance().IsHaveGift())
        {
            ob.SetActive(true);
        }
        else
        {
            ob.SetActive(false);
        }
    }

    void OnUpdateGift()
    {
        UpdateGiftController.Create();
    }

}

/*
 * Shows a localized tip only once the player's level reaches a configured threshold, and hides it
 * without subscribing on the domestic platform or while visiting a friend. Start sets the text,
 * reads the threshold, subscribes Refresh to level-up events and applies it once.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class AdVehiclesTipUIController : MonoBehaviour
{
    public Text tipText;

    private int adVehiclesTipShowLevel;

    void Start()
    {
        if(GamePlatform.GetInstance().IsDomesticPlayform())
        {
            gameObject.SetActive(false);
            return;
        }

        if(QuavaNix.FriendManager.instance.IsVisiting())
        {
            gameObject.SetActive(false);
            return;
        }

        tipText.text = LanguageManager.GetInstance().GetText("ad_vehicles_tip");
        adVehiclesTipShowLevel = GlobalConfig.GetInstance().adVehiclesTipShowLevel;
        // The listener is removed in OnDestroy rather than on disable, so a tip that Refresh has
        // hidden keeps listening and can reappear after a later level-up.
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", Refresh);
        Refresh();
    }

    private void Refresh()
    {
        bool show = PlayerInfo.GetInstance().GetLevel() >= adVehiclesTipShowLevel;
        if(gameObject.activeInHierarchy != show)
        {
            gameObject.SetActive(show);
        }
    }

    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", Refresh);
    }
}

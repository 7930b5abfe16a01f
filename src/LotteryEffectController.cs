/*
 * Shows or hides the object `ob` according to the lottery state. It is visible only when the
 * player's level has reached the lottery building's open level, the player is not visiting a
 * friend, and the next draw costs no diamonds. `Refresh` runs at start, on every "upgrade_level"
 * event, and when the lottery manager calls it through `Instance` after a draw.
 */
using UnityEngine;

public class LotteryEffectController : MonoBehaviour {

    public static LotteryEffectController Instance;
    public GameObject ob;

	void Awake () {
        Instance = this;
	}

	void Start () {
        // Removing before adding keeps a single registration if `Start` runs more than once for
        // the same delegate.
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", Refresh);
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", Refresh);
        Refresh();
    }

	void OnDestroy () {
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", Refresh);
	}

   public void Refresh()
   {
        int openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Lottery).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openLevel)
        {
            ob.SetActive(false);
        }
        else if (!QuavaNix.FriendManager.instance.IsVisiting() && LotteryManager.GetDiamondCost == 0)
        {
            ob.SetActive(true);
        }
        else
        {
            ob.SetActive(false);
        }
    }
}

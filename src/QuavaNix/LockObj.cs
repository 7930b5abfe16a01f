/*
 * Shows the lock marker over one locked building area and lets the player open the unlock dialog
 * for it. Start loads the area's config and then calls Refresh, which picks the lock sprite and
 * tip from the unlock list and the level. On the player's own hospital Refresh runs again on each
 * "upgrade_level" notification. Once the area shows up as unlocked, the object hides itself and
 * unsubscribes. Drag events go on to QuavaNixObjManager, so a drag that starts on the lock still
 * moves the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 解锁地板
/// </summary>
namespace QuavaNix
{
    public class LockObj : MonoBehaviour, EventInterface
    {
        public int areaId;
        public Image lockImage;//未解锁时显示的锁
        public GameObject canUnlockTip;
        /// <summary>
        /// Filled in Start from areaId before the first Refresh; Refresh and OnEventClick both read
        /// unlockLevel from it, so neither may run before Start.
        /// </summary>
        public BuildingAreaConfig config;
        /// <summary>
        /// Set once Refresh has removed the listener, so OnDestroy does not try to remove it a
        /// second time.
        /// </summary>
        bool isRemove;

        // Use this for initialization
        private void Start()
        {
            config = BuildingManager.GetInstance().GetBuildingAreaConfigById(areaId);
            Refresh();
            EventNotificationCenter.GetInstance().AddListener("upgrade_level", Refresh);
        }

        public void Refresh()
        {
            // While visiting a friend, only the friend's unlock list counts, the tip stays hidden
            // and the listener is left in place.
            if (FriendManager.instance.IsVisiting())
            {
                if (FriendManager.instance.IsUnlockArea(areaId))
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    lockImage.sprite = QuavaNixUtility.GetSprite("UI", "Open-ground-lock");
                    canUnlockTip.SetActive(false);
                }
                return;
            }

            if (PlayerInfo.GetInstance().GetUnlockArea().Contains(areaId))
            {
                gameObject.SetActive(false);
                EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", Refresh);
                isRemove = true;
            }
            else
            {
                // Example: unlockLevel 5 and player level 5 give the "Open-ground-lock1" sprite
                // with the tip; level 4 gives the plain lock and no tip.
                if (PlayerInfo.GetInstance().GetLevel() >= config.unlockLevel)
                {
                    lockImage.sprite = QuavaNixUtility.GetSprite("UI", "Open-ground-lock1");
                    canUnlockTip.SetActive(true);
                }
                else
                {
                    lockImage.sprite = QuavaNixUtility.GetSprite("UI", "Open-ground-lock");
                    canUnlockTip.SetActive(false);
                }
            }
        }


        #region 响应事件 - interface
        public void OnEventClick(GameObject obj)
        {
            // Visitors cannot unlock a friend's area, so taps are ignored.
            if (FriendManager.instance.IsVisiting())
                return;
            if (PlayerInfo.GetInstance().GetLevel() >= config.unlockLevel)
            {
                UnlockMapController.Create(config, this);
            }
            else
            {
                // The localized text is a format string whose {0} receives the required level.
                BasicWidgetFactory.GetInstance()
                    .CreateWeakTip(string.Format(LanguageManager.GetInstance().GetText("level_cant_unlock_area"), config.unlockLevel));
            }
        }

        public void OnEventUp(PointerEventData eventData) { }

        public void OnEventDown(PointerEventData eventData) { }
        #endregion

        private void OnDestroy()
        {
            if (!isRemove)
                EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", Refresh);
        }

        public void OnEventBeginDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
        }

        public void OnEventDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventDrag(eventData);
        }

        public void OnEventEndDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventEndDrag(eventData);
        }
    }
}

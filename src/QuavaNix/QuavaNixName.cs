/*
 * Label showing the hospital name. While visiting it shows the friend's name; otherwise
 * PlayerInfo.SetNameLab fills it with the player's own. Tapping opens the hospital name dialog,
 * but only on the player's own hospital. Drags are passed to QuavaNixObjManager, so the scene can
 * still be moved from the label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 医院名字
/// </summary>
namespace QuavaNix
{
    public class QuavaNixName : MonoBehaviour, EventInterface
    {
        public Text mName;

        private void Start()
        {
            if (FriendManager.instance.IsVisiting())
            {
                if (!string.IsNullOrEmpty(FriendManager.instance.name))
                {
                    // A name equal to the friend's gpId, or longer than 30 characters, is shown as
                    // blank instead.
                    mName.text = (FriendManager.instance.gpId == FriendManager.instance.name ||
                                  FriendManager.instance.name.Length > 30) ? string.Empty : FriendManager.instance.name;
                }
                else
                {
                    // Reached only for a null or empty name, which is passed through unchanged.
                    mName.text = FriendManager.instance.name;
                }
            }
            else
            {
                PlayerInfo.GetInstance().SetNameLab(mName, string.Empty);
            }
        }

        #region 响应事件 - interface

        public void OnEventClick(GameObject obj)
        {
            // Visitors cannot rename a friend's hospital, so the dialog only opens at home.
            if (FriendManager.instance.IsVisiting())
                return;
            HospitalNameController.Create();
        }

        public void OnEventUp(PointerEventData eventData) { }

        public void OnEventDown(PointerEventData eventData) { }

        public void cr(GameObject go) { }

        public void crl(GameObject go) { }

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

        #endregion
    }
}

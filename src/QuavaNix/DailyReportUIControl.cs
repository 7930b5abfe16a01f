/*
 * Displays the count returned by PatientManager.GetLastPatientNum, refreshing it on start and
 * whenever a daily_report event fires. The click and pointer handlers are empty, but drag events
 * are passed to QuavaNixObjManager so a drag begun on this label still reaches the object manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
    public class DailyReportUIControl : MonoBehaviour, EventInterface
    {
        public Text mNum;

        void Start()
        {
            EventNotificationCenter.GetInstance().AddListener("daily_report", OnRefresh);
            OnRefresh();
        }

        void OnRefresh()
        {
            mNum.text = PatientManager.GetInstance().GetLastPatientNum() + "";
        }

        public void OnEventClick(GameObject obj)
        {

        }

        public void OnEventUp(UnityEngine.EventSystems.PointerEventData eventData)
        {

        }

        public void OnEventDown(UnityEngine.EventSystems.PointerEventData eventData)
        {

        }

        public void cr(GameObject go)
        {

        }

        public void crl(GameObject go)
        {

        }

        public void OnEventBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
        }

        public void OnEventDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventDrag(eventData);
        }

        public void OnEventEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventEndDrag(eventData);
        }
    }
}

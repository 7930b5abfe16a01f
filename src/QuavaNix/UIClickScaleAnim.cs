using UnityEngine;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    /// <summary>
    /// Plays its Animation on click and forwards drag events to QuavaNixObjManager so dragging over
    /// this object still moves the map.
    /// </summary>
    public class UIClickScaleAnim : MonoBehaviour, EventInterface
    {
        public Animation anim;
        void Awake()
        {
            anim = GetComponent<Animation>();
        }

        public void OnEventBeginDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
        }

        public void OnEventClick(GameObject obj)
        {
            anim.Play();
        }

        /// <summary>
        /// Up and down are required by EventInterface but need no action here.
        /// </summary>
        public void OnEventUp(PointerEventData  eventData )
        {
            
        }

        public void OnEventDown(PointerEventData eventData)
        {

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

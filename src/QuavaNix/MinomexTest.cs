/*
 * An EventTrigger that zooms the camera with the scroll wheel and, on start, logs the runtime type
 * of a new A.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace QuavaNix
{
    public class MinomexTest : EventTrigger
    {
        object _path;

        public void Start()
        {
            DebugSome(new A());
        }

        public void DebugSome(ITest test)
        {
            Debug.Log(test.GetType());
        }

        public override void OnScroll(PointerEventData eventData)
        {
            // Each unit of vertical scroll changes the camera size by 0.1, so a delta of -3 passes
            // -0.3.
            QuavaNixObjManager.instance.ChangeCameraSize(eventData.scrollDelta.y * 0.1f);
        }

        private bool YouCheckFunction(Vector2 pos)
        {
            return true;
        }
    }

    public class A : ITest
    {
        
    }
}

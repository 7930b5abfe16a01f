/*
 * Creates a UFO creature at a random birth position, stores it in the static instance and
 * broadcasts a "show_point_out" event. On awake it takes its animation controller from a fixed
 * child path and uses a pooled UFOBehavior as its AI.
 */
using UnityEngine;
using BehaviorTree;

namespace QuavaNix
{
    public class UFO : QuavaNixCreature
    {
        public Anim2DController gasAnim;
        
        public Garbage target;

        public static UFO instance;

        public override Identity identity => Identity.UFO;

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();

            animCtrl = transform.Find("GameObject").Find("24004").GetComponent<Anim2DController>();

            mainAI = PoolManager.instance.GetOrCreateInstance<UFOBehavior, UFO>(this);
        }

        protected override void OnBehaviorStart()
        {
            base.OnBehaviorStart();
            
            depthParent = QuavaNixObjManager.instance;
        }
        
        public static void Create()
        {
            var ufo = QuavaNixUtility.CreateObj("Others/UFO", QuavaNixObjManager.instance.objParent,
                QuavaNixDataManager.instance.GetRandomBornPos());
            ufo.name = "UFO";
            // Each Create call replaces instance, so it always refers to the newest UFO.
            instance = (UFO) ufo;
            
            // 广播
            EventNotificationCenter.GetInstance().Broadcast("show_point_out", 13);
        }
    }
}

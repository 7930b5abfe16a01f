/*
 * A police creature kept as a single static instance, set on behaviour awake and cleared on
 * destroy, and driven by a pooled PoliceBehavior tree.
 */
using UnityEngine;
using BehaviorTree;

namespace QuavaNix
{
    public class Police : QuavaNixCreature
    {
        public static Police instance { get; private set; }
        public override Identity identity
        {
            get
            {
                return Identity.Police;
            }
        }


        #region Override function
        protected override void OnBehaviorAwake()
        {
            // Assigned before base awake runs, so code reached from there can already find
            // Police.instance.
            instance = this;
            base.OnBehaviorAwake();
            mainAI = PoolManager.instance.GetOrCreateInstance<PoliceBehavior, Police>(this);
        }

        protected override void OnBehaviorStart()
        {
            depthParent = QuavaNixObjManager.instance;
        }

        protected override void OnObjDestroy()
        {
            base.OnObjDestroy();
            instance = null;
        }
        #endregion

        public override void OnEventClick(GameObject obj)
        {
            // Opens the panel only while the security cooldown end time lies in the future; once
            // it has passed, clicks do nothing.
            if (TrickyManager.GetInstance().securityCdTime - GameManager.GetInstance().GetCurrentTime() > 0)
            {
                TrickyPanelController.Create();
            }
        }


    }
}

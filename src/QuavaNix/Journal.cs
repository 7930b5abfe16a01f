/*
 * Journal building set to its server state locally, running the callback at once, with a pooled
 * LookJournal behavior as its AI.
 */
using BehaviorTree;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace QuavaNix {
    public class Journal : QuavaNixUsefulBuilding {
        public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null) {
            QuavaNixHUDManager.instance.Unlock (this);
            QuavaNixHUDManager.instance.RegisterBuilding (null);
            SetBuildingBuildState (false);
            if (onServerStartOver != null) {
                onServerStartOver ();
            }
        }

        public override BaseBehavior GetBuildingAI () {
            return PoolManager.instance.GetOrCreateInstance<LookJournal> ();
        }
    }
}

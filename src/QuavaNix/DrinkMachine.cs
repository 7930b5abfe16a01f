/*
 * Drink machine building whose server state is set locally and whose AI is a pooled DrinkWater
 * behavior bound to this machine.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;
using BehaviorTree;

namespace QuavaNix {
    public class DrinkMachine : QuavaNixUsefulBuilding {
        /// <summary>
        /// The callback runs synchronously; no request is sent.
        /// </summary>
        public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null) {
            QuavaNixHUDManager.instance.Unlock (this);
            QuavaNixHUDManager.instance.RegisterBuilding (null);
            SetBuildingBuildState (false);
            if (onServerStartOver != null) {
                onServerStartOver ();
            }
        }

        public override BaseBehavior GetBuildingAI () {
            return PoolManager.instance.GetOrCreateInstance<DrinkWater, DrinkMachine> (this);
        }

    }
}

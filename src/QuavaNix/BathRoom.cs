/*
 * Bathroom wall building with three stalls, each tied to one user interaction slot whose start
 * closes that stall's door and whose end opens it again. It needs no operator, its AI is a pooled
 * MoveBowels behavior, and entering the server state only updates the HUD and build state locally
 * before running the callback.
 */
using UnityEngine;
using LitJson;
using BehaviorTree;

namespace QuavaNix {
    public class BathRoom : QuavaNixWallBuilding {
        public GameObject openDoor0, closeDoor0, openDoor1, closeDoor1, openDoor2, closeDoor2;
        public override QuavaNixObjType needOperatorTyp {
            get {
                return QuavaNixObjType.None;
            }
        }
        protected override void OnBehaviorAwake () {
            base.OnBehaviorAwake ();
            // Interaction slots 0 to 2 must exist; each pairs with the door objects of the same
            // number.
            GetUserInteractionData (0).onInteractionRun = () => {
                openDoor0.SetActive (false);
                closeDoor0.SetActive (true);
            };
            GetUserInteractionData (0).onInteractionEnd = () => {
                openDoor0.SetActive (true);
                closeDoor0.SetActive (false);
            };
            GetUserInteractionData (1).onInteractionRun = () => {
                openDoor1.SetActive (false);
                closeDoor1.SetActive (true);
            };
            GetUserInteractionData (1).onInteractionEnd = () => {
                openDoor1.SetActive (true);
                closeDoor1.SetActive (false);
            };
            GetUserInteractionData (2).onInteractionRun = () => {
                openDoor2.SetActive (false);
                closeDoor2.SetActive (true);
            };
            GetUserInteractionData (2).onInteractionEnd = () => {
                openDoor2.SetActive (true);
                closeDoor2.SetActive (false);
            };
        }

        /// <summary>
        /// No server request is made here; the callback, if given, runs synchronously.
        /// </summary>
        public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null) {
            QuavaNixHUDManager.instance.Unlock (this);
            QuavaNixHUDManager.instance.Refresh (this);
            SetBuildingBuildState (false);
            if (onServerStartOver != null) {
                onServerStartOver ();
            }
        }

        public override BaseBehavior GetBuildingAI () {
            return PoolManager.instance.GetOrCreateInstance<MoveBowels> ();
        }
    }
}

/*
 * Garbage variant whose awake runs only the litter-count check, skipping Garbage's sprite setup,
 * and which is parented to the object manager when placed.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;

namespace QuavaNix {
    public class HolyShit : Garbage {

        protected override void OnBehaviorAwake () {
            Garbage.GarbageTooMuch ();
        }

        public override void DownBuilding (bool ignoreCanBuild = false) {
            base.DownBuilding (ignoreCanBuild);
            depthParent = QuavaNixObjManager.instance;
        }
    }
}

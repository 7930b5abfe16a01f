/*
 * Closed sign building that opens the hospital info panel when clicked and plays a short bounce.
 */
using UnityEngine;
using DG.Tweening;

namespace QuavaNix {
    public class ClosedSign : QuavaNixBuilding {

        protected override void OnBehaviorAwake () {
            base.OnBehaviorAwake ();
        }

        /// <summary>
        /// Map, sort and block-list entries are removed only if the sign was placed; the HUD is
        /// always released and the object destroyed.
        /// </summary>
        public override void DeleteBuilding () {
            QuavaNixHUDManager.instance.Unlock (this);
            QuavaNixHUDManager.instance.RegisterBuilding (null);
            if (isDown) {
                QuavaNixDataManager.instance.RemoveFromSortedDic (this);
                QuavaNixDataManager.instance.RemoveFromMap (this);
                if (isBlock) {
                    depthParent.RemoveFromBlockList (this);
                }
            }
            depthParent = null;
            DestroyThisObj (true);
        }

        public override void DownBuilding (bool ignoreCanBuild = false) {
            // Placement always passes true, so the sign goes down regardless of the caller's
            // ignoreCanBuild value.
            base.DownBuilding (true);
        }

        public override void OnEventClick (GameObject obj) {
            ClickAnim ();
            HospitalInfoPanelController.Create (HospitalInfoPanelController.HospitalPanel.Hospital);
        }

        public override void ClickAnim () {
            // clickProtect ignores further clicks until the scale to 1.2 and its single ping-pong
            // return complete.
            if (!clickProtect) {
                Audio2DManager.instance.PlaySound ("click_build");
                clickProtect = true;
                LeanTween.scale (gameObject, new Vector3 (1.2f, 1.2f, 1.2f), 0.15f).setLoopPingPong (1).setOnComplete (() => {
                    clickProtect = false;
                });
            }
        }
    }
}

/*
 * A fire on the map that either burns out on its own or is put out with its button. Placing it
 * registers it and makes every patient re-evaluate its grid position; tapping the button sets its
 * info state to Delete, and DeleteBuilding plays the quench animation and destroys the fire once
 * that animation's length has passed. If flameBurningTime passes first, it is removed without
 * animation. The usual building actions are no-ops.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace QuavaNix {
    public class Fire : QuavaNixBuilding {

        public GameObject topBtn;
        public Anim2DController quenchFire;

        private float _deleteTime;
        private float _deleteTimeCounter;
        private float _totalDeleteCounter;

        /// <summary>
        /// True from DeleteBuilding on; it stops the burn-out timer and keeps the button from
        /// starting a second deletion.
        /// </summary>
        public bool _isDeleting {
            get;
            private set;
        }

        public override bool isBlock {
            get {
                return false;
            }
        }

        public override BuildingInfo InitMyInfo (JsonValue json = null) {
            FireInfo data = new FireInfo (this);
            return data;
        }

        protected override void UpdateOperate () {
            base.UpdateOperate ();
            // Example: with flameBurningTime 30, a fire not deleted within 30 s of operate ticks
            // is removed immediately.
            _totalDeleteCounter += Time.deltaTime;
            if (!_isDeleting && _totalDeleteCounter >= GlobalConfig.GetInstance ().flameBurningTime) {
                depthParent = null;
                _DeleteImmediately ();
            } else if (_isDeleting) {
                _deleteTimeCounter += Time.deltaTime;
                if (_deleteTimeCounter >= _deleteTime) {
                    depthParent = null;
                    DestroyThisObj (true);
                }
            }
        }

        protected override void OnBehaviorAwake () {
            base.OnBehaviorAwake ();
            QuavaNixEventListener.Add (topBtn).onClick = _OnDelete;
        }

        public override void DownBuilding (bool ignoreCanBuild = false) {
            QuavaNixDataManager.instance.AddAFire (this);
            QuavaNixDataManager.instance.AddToSortedDic (this);
            depthParent = QuavaNixObjManager.instance;
            List<QuavaNixObj> objList = QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Person);
            for (int i = 0; i < objList.Count; i++) {
                // The cast expects every Person to be a QuavaNixCreature; only patients are
                // notified of the new fire.
                if ((objList[i] as QuavaNixCreature).identity == QuavaNixCreature.Identity.Patient) {
                    objList[i].OnGridPosUpdate ();
                }
            }
        }

        public override void DeleteBuilding () {
            topBtn.SetActive (false);
            QuavaNixDataManager.instance.RemoveAFire (this);
            QuavaNixDataManager.instance.RemoveFromSortedDic (this);
            _PlayDeleteAnim ();
            _isDeleting = true;
            // The delay is frame count times frame time, e.g. 12 frames at 0.08 s give 0.96 s, so
            // the object lasts until the quench animation ends.
            _deleteTime = quenchFire.GetAnimData (Anim2DState.Action).frameImage.Count * quenchFire.GetAnimData (Anim2DState.Action).frameTime;
        }

        /// <summary>
        /// These no-ops keep the base build, upgrade, lock, drag and server-sync behavior from
        /// applying to a fire.
        /// </summary>
        public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null) { }

        public override void StopServerState (BaseOperationCache.OnOperationComplete onServerStopOver = null) { }

        public override void CreateFunc () { }

        public override void StartBuildBuilding () { }

        public override void UpgradeBuilding () { }

        public override void UpBuilding () { }

        public override void LockTheBuilding () { }

        public override void UnlockTheBuilding () { }

        public override void StartDrag () { }

        public override void ConfirmDrag (bool ignoreCanBuild = false) { }

        private void _PlayDeleteAnim () {
            quenchFire.ChangeState (Anim2DState.Action, false);
        }
        private void _OnDelete (GameObject noUse) {
            if (_isDeleting) {
                return;
            }
            data.UpdateState (QuavaNixObjState.Delete);
        }
        private void _DeleteImmediately () {
            QuavaNixDataManager.instance.RemoveAFire (this);
            QuavaNixDataManager.instance.RemoveFromSortedDic (this);
            DestroyThisObj (true);
        }
    }
}

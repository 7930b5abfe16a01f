/*
 * Litter on the map that a cleaner removes through the pooled CleanGarbage AI. On awake it checks
 * the total litter count and picks one of five random trash sprites; placing registers it as
 * garbage, server sync goes through HospitalManagerSystem, and deleting unregisters and destroys
 * it. The usual build, upgrade, lock and drag actions are no-ops.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using BehaviorTree;

namespace QuavaNix {
    public class Garbage : QuavaNixUsefulBuilding {
        /// <summary>
        /// Shared by every instance and subclass, so each trash sprite is fetched only once per
        /// name.
        /// </summary>
        protected static Dictionary<string, Sprite> _imageCache = new Dictionary<string, Sprite> ();
        public Image garbageImage;

        public override QuavaNixObjType needOperatorTyp {
            get {
                return QuavaNixObjType.Cleaner;
            }
        }

        public override bool isBlock {
            get {
                return false;
            }
        }

        protected override void OnBehaviorAwake () {
            base.OnBehaviorAwake ();
            GarbageTooMuch ();
            // Random.Range with int bounds excludes the upper bound, so the sprite is trash_1 to
            // trash_5.
            garbageImage.sprite = GetTrashSprite ("trash_" + UnityEngine.Random.Range (1, 6));
        }

        /// <summary>
        /// Counts garbage plus shit objects, a missing list counting as zero. Both thresholds are
        /// strict: with garbageTooMuchCount 10, eleven items broadcast Rubbish_much and ten do not.
        /// A UFO is created only if the UFO guest is owned and none exists yet.
        /// </summary>
        public static void GarbageTooMuch () {
            int total = 0;
            if (QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Garbage) != null) {
                total += QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Garbage).Count;
            }
            if (QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Shit) != null) {
                total += QuavaNixDataManager.instance.GetObjListByType (QuavaNixObjType.Shit).Count;
            }
            if (total > GlobalConfig.GetInstance ().garbageTooMuchCount) {
                EventNotificationCenter.GetInstance ().Broadcast (MsgType.Rubbish_much.ToString ());
            }
            if (ShopManager.GetInstance ().IsHaveGuest (SpecialGuest.UFO) && UFO.instance == null && total > GlobalConfig.GetInstance ().ufoAppearGarbageCount) {
                UFO.Create ();
            }

        }

        protected Sprite GetTrashSprite (string name) {
            if (!_imageCache.ContainsKey (name)) {
                _imageCache[name] = QuavaNixUtility.GetSprite ("Others_1", name);
            }
            return _imageCache[name];
        }

        public override void DownBuilding (bool ignoreCanBuild = false) {
            QuavaNixDataManager.instance.AddAGarbage (this);
            QuavaNixDataManager.instance.AddToSortedDic (this);
        }

        public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null) {
            // Adding and removing the server record go through HospitalManagerSystem, which
            // receives the completion callback.
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.AddABuildingToData (this, onServerStartOver);
        }

        public override void StopServerState (BaseOperationCache.OnOperationComplete onServerStopOver = null) {
            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.RemoveABuildingFromData (this, onServerStopOver);
        }

        public override void DeleteBuilding () {
            QuavaNixDataManager.instance.RemoveAGarbage (this);
            QuavaNixDataManager.instance.RemoveFromSortedDic (this);
            depthParent = null;
            DestroyThisObj (true);
        }

        public override BaseBehavior GetBuildingAI () {
            return PoolManager.instance.GetOrCreateInstance<CleanGarbage> ();
        }

        /// <summary>
        /// Litter is not built, upgraded, locked or dragged, so these hooks do nothing.
        /// </summary>
        public override void CreateFunc () { }

        public override void StartBuildBuilding () { }

        public override void UpgradeBuilding () { }

        public override void UpBuilding () { }

        public override void LockTheBuilding () { }

        public override void UnlockTheBuilding () { }

        public override void StartDrag () { }

        public override void ConfirmDrag (bool ignoreCanBuild = false) { }

    }
}

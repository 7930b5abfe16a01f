/*
 * Clickable ad vehicle that shows one of three indicators, an ad-ready tip, a diamond reward or a
 * money reward, and drives the watch-ad and claim flow. It is hidden on domestic platforms and
 * shows nothing while visiting a friend; otherwise a coroutine keeps the indicators in step with
 * AdsManager. A click either claims a pending reward with command 24001 or plays an ad whose
 * completion sends command 24000; both responses reload the ad info and recompute the indicators.
 */
using UnityEngine;
using LitJson;
using QuavaNix;

namespace QuavaNix {
    public class AdvertisingVehicles : QuavaNixClickableObj {
        private static AdvertisingVehicles instance = null;
        public GameObject hasTip;
        public GameObject hasDiamond;
        public GameObject hasMoney;
        protected override void OnBehaviorAwake () {
            base.OnBehaviorAwake ();
            if (GamePlatform.GetInstance ().IsDomesticPlayform ()) {
                gameObject.SetActive (false);
            }
        }
        protected override void OnBehaviorStart () {
            base.OnBehaviorStart ();
            // Only the first started instance becomes the static instance returned by GetInstance.
            if (instance == null) {
                instance = this;
            }
            if (FriendManager.instance.IsVisiting ()) {
                hasTip.SetActive (false);
                hasDiamond.SetActive (false);
                hasMoney.SetActive (false);
            } else {
                StartCoroutine (CheckAD ());
            }
        }
        public static AdvertisingVehicles GetInstance () {
            return instance;
        }
        protected override void UpdateOperate () {
            base.UpdateOperate ();
            // Forwards each operate tick so AdsManager advances along with this object's updates.
            AdsManager.GetInstance ().OnUpdate ();
        }

        private System.Collections.IEnumerator CheckAD () {
            if (hasTip) {
                // At most one indicator is lit: the tip needs both reward checks false, and the
                // two reward checks split on IsMax.
                hasTip.SetActive (CheckActiveAD () && !CanReward () && !CanGetMoneyReward ());
            }
            if (hasDiamond) {
                hasDiamond.SetActive (CanReward ());
            }
            if (hasMoney) {
                hasMoney.SetActive (CanGetMoneyReward ());
            }
            // While an ad has been watched, the loop checks every frame and leaves the indicators
            // as last set, since GetReward's response refreshes them; otherwise it refreshes once
            // per second.
            while (true) {
                if (AdsManager.GetInstance ().watchedAdv) {
                    yield return 1;
                    continue;
                }
                if (hasTip) {
                    hasTip.SetActive (CheckActiveAD () && !CanReward () && !CanGetMoneyReward ());
                }
                if (hasDiamond) {
                    hasDiamond.SetActive (CanReward ());
                }
                if (hasMoney) {
                    hasMoney.SetActive (CanGetMoneyReward ());
                }
                yield return new WaitForSeconds (1f);
            }
        }
        private bool CheckActiveAD () {
            return AdsManager.GetInstance ().IsRewardVideoReady () || AdsManager.GetInstance ().IsVideoReady ();
        }
        private bool CanReward () {
            return AdsManager.GetInstance ().watchedAdv && !AdsManager.GetInstance ().IsMax ();
        }

        private bool CanGetMoneyReward () {
            return AdsManager.GetInstance ().watchedAdv && AdsManager.GetInstance ().IsMax ();
        }
        public override void OnEventClick (GameObject obj) {
            if (FriendManager.instance.IsVisiting ()) {
                return;
            }
            // A pending reward takes priority over watching another ad; the ad is offered only
            // while the tip indicator is visible.
            if (CanReward () || CanGetMoneyReward ()) {
                GetReward ();
            } else if (hasTip.activeSelf) {
                AdsManager.GetInstance ().ShowAd (AdsManager.ADType.WhatAD, WhatchADEnd);
            }
        }

        private void GetReward () {
            // The indicators are recomputed only after the server reply has been processed.
            SocketNetCommand cmd = new SocketNetCommand (24001, (JsonValue json) => {
                KnapsackManager.GetInstance ().ProcessCurrency (json, true);
                AdsManager.GetInstance ().NetLoadInfo (json);
                if (hasTip) {
                    hasTip.SetActive (CheckActiveAD () && !CanReward () && !CanGetMoneyReward ());
                }
                if (hasDiamond) {
                    hasDiamond.SetActive (CanReward ());
                }
                if (hasMoney) {
                    hasMoney.SetActive (CanGetMoneyReward ());
                }
            }, null);
            SocketDelayManager.Instance.SendDelay (cmd, true);
        }
        public void WhatchADEnd () {
            SocketNetCommand cmd = new SocketNetCommand (24000, (JsonValue json) => {
                // Counts one watched ad toward the medical ship's watchAds task before the ad info
                // is reloaded.
                MedicalShipManager.GetInstance ().AddMedicalShipTask (MedicalShipTaskAllType.watchAds, 0, 1);
                AdsManager.GetInstance ().NetLoadInfo (json);
                WeakTip.CreateTip (LanguageManager.GetInstance ().GetText ("thank_whatching"));
                if (hasTip) {
                    hasTip.SetActive (CheckActiveAD () && !CanReward () && !CanGetMoneyReward ());
                }
                if (hasDiamond) {
                    hasDiamond.SetActive (CanReward ());
                }
                if (hasMoney) {
                    hasMoney.SetActive (CanGetMoneyReward ());
                }
            }, null);
            SocketDelayManager.Instance.SendDelay (cmd, true);
        }
    }
}

/*
 * An ambulance that drives into place once the player reaches the building's open level, then
 * periodically spawns emergency patients. If the level is already met at start it drives out at
 * once. Otherwise it listens for level-ups and drops that listener as soon as the level is reached
 * or the object is destroyed, with isAdd recording whether it is registered. When the drive-in
 * tween ends, isPrepare lets clicks open the rescue task panel and lets UpdateOperate run the
 * spawn timer.
 */
using UnityEngine;
using DG.Tweening;

namespace QuavaNix
{
    public class Ambulance : QuavaNixClickableObj
    {
        private int _openLevel;

        private bool isPrepare;
        private bool isAdd;

        /// <summary>
        /// Starts huge so the first emergency patient appears on the first eligible update.
        /// </summary>
        private float timeCounter = 99999;

        public static Ambulance instance;

        protected override void OnBehaviorStart()
        {
            base.OnBehaviorStart();

            instance = this;

            _openLevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Ambulance).openLevel_;

            if(PlayerInfo.GetInstance().GetLevel() >= _openLevel)
            {
                _OutAnim();
            }
            else
            {
                isAdd = true;
                EventNotificationCenter.GetInstance().AddListener("upgrade_level", _CheckLevelCanOpen);
            }
        }

        public override void OnEventClick(GameObject obj)
        {
            ClickAnim();

            if(FriendManager.instance.IsVisiting() == true)
            {
                return;
            }

            if(isPrepare == true)
            {
                RescueTaskPanelController.Create();
            }
        }

        protected override void UpdateOperate()
        {
            base.UpdateOperate();

            if(isPrepare == true && PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0
            && PatientManager.GetInstance().emergencyInfo.currentInfo.restCount > 0 && PatientManager.banPatientSpawn == false)
            {
                timeCounter += Time.deltaTime;
                // A patient level of 0 would divide by zero below, so spawning is skipped then.
                if((int)OverviewManager.GetInstance().GetPatientLv() != 0)
                {
                    // The interval is emergencyPatientSpace / (level / 100): with a space of 10,
                    // level 200 gives 10 / 2 = 5 s and level 50 gives 20 s.
                    if(timeCounter >= GlobalConfig.GetInstance().emergencyPatientSpace/((int)OverviewManager.GetInstance().GetPatientLv()/100f))
                    {
                        timeCounter = 0;
                        PatientManager.GetInstance().CreateEmergencyPatient();
                    }
                }
            }
        }

        protected override void OnBehaviorDestroy()
        {
            base.OnBehaviorDestroy();
            if(isAdd == true)
            {
                EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", _CheckLevelCanOpen);
            }
        }

        private void _OutAnim()
        {
            // Moves minomexPos.x to 35 over 2 seconds with an accelerating ease, keeping y;
            // isPrepare is set only when the tween finishes.
            DOTween.To(() => minomexPos, (Vector2 r) => { minomexPos = r; }, new Vector2(35, minomexPos.y), 2).SetEase(Ease.InCubic).OnComplete(()=>{
                isPrepare = true;
            });
        }

        private void _CheckLevelCanOpen()
        {
            if(PlayerInfo.GetInstance().GetLevel() >= _openLevel)
            {
                isAdd = false;
                EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", _CheckLevelCanOpen);
                _OutAnim();
            }
        }
    }
}

/*
 * Composite that keeps a scalper strolling while it looks for a patient to approach. The children
 * chain on indefinitely through the move callback. OnUpdate picks the nearest eligible patient
 * from the scalper's target list, removes it from the waitlist and sends COME_HERE_BABY about it
 * to the scalper itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorTree
{
    public class ScalperStroll : BehaviorComposite, ISoluble
    {
        private QuavaNix.Scalper _scalper;

        private float _timeCounter;
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.DeathStroll; }
        }

        public override void ResetData()
        {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate()
        {
            _scalper = (QuavaNix.Scalper)Parm["operator"];
            _timeCounter = 0;
            _AddChild();
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        private void _AddChild()
        {
            var moveHandle = PoolManager.instance.GetOrCreateInstance<MoveHandle>();
            // When this first move ends, four more children are appended, so the stroll repeats
            // until End removes them.
            moveHandle.onBehaviorEnd = () => 
            {_AddChild(); };
            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(moveHandle);
            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
        }

        protected override void OnUpdate()
        {
            List<PatientInfo> path = _scalper.data.targetList;
            // The target list is sorted in place on each update, nearest first, with entries that
            // have no patient moved to the end.
            path.Sort((PatientInfo a, PatientInfo b) => {
                if (a.patient == null)
                    return 1;

                if (b.patient == null)
                    return -1;

                var dist1 = Vector2.Distance(_scalper.minomexPos, a.patient.minomexPos);
                var dist2 = Vector2.Distance(_scalper.minomexPos, b.patient.minomexPos);
                if (dist1 > dist2)
                    return 1;
                if (dist1 < dist2)
                    return -1;
                return 0;
            });


            for (int i = 0; i < path.Count; i++)
            {
                var one = path[i].patient;
                if (one == null)
                    continue;
                // VIPs, dead patients and patients that already have a follower are passed over.
                // The first patient left is taken, and the loop stops after it.
                if (one.isVip || (one.data.healthInfo != null && one.data.healthInfo.currentState == QuavaNixObjState.Dead) ||
                    one.myFollower != null)
                    continue;
                VirtualHospitalManagerSystem.HospitalManagerSystem.instance.RemoveAPatientFromWaitlist
                    (one, false);
                _scalper.target = one;
                BehaviorMessageCenter.instance.SendMessage(_scalper, new BehaviorMessageData(BehaviorMsgType.COME_HERE_BABY, one),
                    true);
            break;
            }

        }
    }
}

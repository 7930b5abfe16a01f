/*
 * Decides whether a patient waits for a building by standing in a queue or sitting on a nearby
 * stool, then queues the matching child behaviors. Activate rolls a random number against the
 * configured sit rate and tries to reserve a stool. A RE_QUEUE message switches a sitting patient
 * to the standing steps.
 */
using System.Collections.Generic;

using UnityEngine;

namespace BehaviorTree {
    public class QueueDecision : BehaviorComposite, ISoluble {
        private QuavaNix.QuavaNixPatient        _operator;
        private QuavaNix.QuavaNixUsefulBuilding _targetBuilding;

        protected override BehaviorType mBehavior {
            get { return BehaviorType.QueueDecision; }
        }

        public override void ResetData() {
            base.ResetData();
        }

        public override void ClearData() { }

        public override void Activate() {
            _operator       = (QuavaNix.QuavaNixPatient) Parm["operator"];
            _targetBuilding = (QuavaNix.QuavaNixUsefulBuilding)Parm["targetBuilding"];
            // Random.Range with int bounds excludes the upper one, so rand runs from 1 to 100.
            // With patientSitQueueRate at 30, rolls of 1 to 30 (30 percent) try to sit.
            var rand = Random.Range(1, 100+1);
            if (rand > GlobalConfig.GetInstance().patientSitQueueRate) {
                _ToStandWait();
            } else {
                var stool = _TryFindStool();
                if (stool == null) {
                    _ToStandWait();
                } else {
                    _ToSitWait(stool);
                }
            }
        }

        protected override void End() {
            TerminateNowAndRemoveAll();
        }

        private void _ToStandWait() {
            // The steps run in order: find a standing spot, walk there, turn, then stand in the
            // queue.
            _operator.sitState = QuavaNix.QuavaNixCreature.WaitState.Queue;
            AddChild(PoolManager.instance.GetOrCreateInstance<FindStandWaitPos>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>()); 
            AddChild(PoolManager.instance.GetOrCreateInstance<ChangeDirection>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StandQueue>());
        }

        private void _ToSitWait(QuavaNix.QuavaNixObj stool) {
            // The queue building is kept under waitTargetBuilding because targetBuilding is
            // overwritten with the stool for ToSit.
            Parm["waitTargetBuilding"] = _targetBuilding;
            Parm["targetBuilding"] = stool;
            AddChild(PoolManager.instance.GetOrCreateInstance<ToSit>());
        }



        protected override bool CompositeHandleMessage(BehaviorMessageData data) {
            switch (data.type) {
                case BehaviorMsgType.RE_QUEUE:
                    // Drops the sitting steps and starts the standing queue steps, aimed at the
                    // queue building again rather than a stool.
                    TerminateNowAndRemoveAll();
                    Parm["targetBuilding"] = _targetBuilding;
                    _ToStandWait();
                    return true;
                default:
                    return false;
            }
        }


        private QuavaNix.QuavaNixObj _TryFindStool() {
            var stoolList = QuavaNix.QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Stool);
            if (stoolList != null) {
                stoolList = QuavaNix.QuavaNixUtility.CopyList(stoolList);
                if (stoolList.Count != 0) {
                    stoolList.Sort((a, b) => {
                        var dist1 = Vector2.Distance(_operator.minomexPos, a.minomexPos);
                        var dist2 = Vector2.Distance(_operator.minomexPos, b.minomexPos);
                        if (dist1 > dist2)
                            return 1;
                        if (dist1 < dist2)
                            return -1;
                        return 0;
                    });

                    // The list is sorted nearest first, so the first stool outside
                    // tryFindStoolRange ends the search. Full stools and stools whose AddAPerson
                    // refuses the patient are skipped.
                    for (int i = 0; i < stoolList.Count; i++) {
                        if (Vector2.Distance(_operator.minomexPos, stoolList[i].minomexPos) < GlobalConfig.GetInstance().tryFindStoolRange) {
                            if (((QuavaNix.QuavaNixUsefulBuilding)stoolList[i]).IsUserMax()) {
                                continue;
                            }

                            if (!((QuavaNix.QuavaNixUsefulBuilding) stoolList[i]).AddAPerson(_operator))
                                continue;
                            // The returned stool already holds this patient through AddAPerson, so
                            // the seat is reserved before ToSit starts.
                            return stoolList[i];
                        }
                        break;
                    }
                }
            }
            return null;
        }
    }
}

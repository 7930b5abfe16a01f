/*
 * Runs a clerk in a treatment room that can hold several patients at once. While listening, each
 * update calls in one waiting patient when the room allows it; the PATIENT_COME_IN message then
 * appends that patient's sequence of cure-data setup, walk to the activation position and
 * AutoCurePatient. Each AutoCurePatient reopens the listener when it ends, so the next patient can
 * be called while earlier ones are still being treated. No message clears the queued children;
 * only End terminates them.
 */
using BehaviorTree;
using QuavaNix;
using System;
using System.Collections.Generic;
using VirtualHospitalManagerSystem;
namespace BehaviorTree {
	public class MultiTreatmentRoomOperator : BehaviorComposite, ISoluble {

        private QuavaNixClerk _operator;

        /// <summary>
        /// 是否在等病人
        /// </summary>
        private bool _waiterListener = false;
        public MultiTreatmentRoomOperator()
        {
        }
        #region Behavior子类实现
        protected override BehaviorType mBehavior
        {
            get
            {
                return BehaviorType.MultiTreatmentRoomOperator;
            }
        }
        public override void ResetData()
        {
            base.ResetData();
            //每次激活后清空
            _waiterListener = false;
            // worktargetDic is emptied together with the listener flag so a reused operator starts
            // with no seat assignments.
            worktargetDic.Clear();
        }
        public override void ClearData()
        {

        }
        /// <summary>
        /// 激活时，意味着树一旦创建，这里就可以放
        /// </summary>
        public override void Activate()
        {
            //访问容器的参数，修改操作者
            _operator = (QuavaNixClerk)Parm[ParmKey.Operator];

            //正常情况下直接开启监听
            _StartWaiterListener();
            //将医生状态改为工作状态
            _operator.data.UpdateState(QuavaNixObjState.Work);
            //记录医生的工作房间id
            _operator.data.myBuildId = _operator.mBuilding.data.uid;

            // banNetWhenDown skips ClerkManager.StartWork for exactly one activation: when it is
            // set, it is only cleared; otherwise StartWork runs.
            if (_operator.data.banNetWhenDown)
            {
                _operator.data.banNetWhenDown = false;
            }
            else
            {
                ClerkManager.GetInstance().StartWork(_operator);
            }
        }
        protected override void End()
        {
            //调用这个方法会清空所有master节点
            TerminateNowAndRemoveAll();
            //体检后是启动过,再次清除记录的状态
            _operator.data.banNetWhenDown = false;
            // End always clears the flag and calls StopWork, whether or not this activation called
            // StartWork.
            ClerkManager.GetInstance().StopWork(_operator);
        }
        #endregion

        #region 消息方法

        /// <summary>
        /// Returns true for the four handled message types and false for all others. Unlike
        /// NormalTreatmentRoomOperation, no case terminates the queued children, so sequences for
        /// several patients can be queued at the same time.
        /// </summary>
        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                //候诊大厅，病人来到工作点，开启治疗
                case BehaviorMsgType.PATIENT_COME_IN:
                    {
                        _ToStartCureOperation(data.parm);
                        return true;
                    }
                //病人  治疗成功/ 直接治好/ 失败
                case BehaviorMsgType.CURE_END:                    
                    {
                        // The finished patient and false go to CureEndOperation; the listener is
                        // not reopened here, because each AutoCurePatient's onBehaviorEnd callback
                        // does that.
                        _operator.CureEndOperation((QuavaNixPatient)data.parm[0],false);
                        return true;
                    }
                //病人离开去了别的医生哪里/2.病人死亡
                case BehaviorMsgType.PATIENT_LEAVE:
                case BehaviorMsgType.PATIENT_DIE:
                {
                    // A leaving or dead patient frees a place, so listening resumes; any queued
                    // children are left in place.
                    _StartWaiterListener();
                    return true;
                }
            }
            return false;
        }
        protected override BaseBehavior GetDefualtBehavior()
        {
            // Supplies a pooled Stroll that shares this node's Parm dictionary, so it reads the
            // same operator.
            var stroll = PoolManager.instance.GetOrCreateInstance<Stroll>();
            stroll.Parm = this.Parm;
            return stroll;
        }


        private void _StartWaiterListener()
        {
            _waiterListener = true;
        }
        /// <summary>
        /// Checked on every update while listening: one waiter is called in only when there is at
        /// least one and the building allows it, and listening then stops, so exactly one call is
        /// made until something reopens the listener.
        /// </summary>
        protected override void OnUpdate()
        {
            if (_waiterListener)
            {
                if ((_operator.mBuilding.GetWaiterCount() > 0) && _operator.mBuilding.TestCanCallPatientIn())
                {
					HospitalManagerSystem.instance._CallAWaiterIn(_operator.mBuilding);
                    _waiterListener = false;
                }
            }
        }

        /// <summary>
        /// 开始治疗操作
        /// </summary>
        /// <param name="parm"></param>
        private void _ToStartCureOperation(object[] parm)
        {
            QuavaNixPatient waitTarget = (QuavaNixPatient)parm[0];
            // The seat index is the position of the patient's interaction data in the building's
            // list; IndexOf gives -1 when the data isn't there, and a repeated index replaces the
            // earlier patient in the dictionary.
            int building_seat_index = _operator.mBuilding.GetUserInteractionList().IndexOf(waitTarget.mBuildingInteractionData);
            worktargetDic[ building_seat_index] = waitTarget;

            var initParm = PoolManager.instance.GetOrCreateInstance<InitMultiCureData>();
            initParm.workTarget = waitTarget; 
            var behavior = PoolManager.instance.GetOrCreateInstance<AutoCurePatient>();
            // Reopening the listener when this cure behavior ends lets the next waiter be called
            // while earlier patients may still be in treatment.
            behavior.onBehaviorEnd = _StartWaiterListener;

            // Children are appended in order: the cure data for this patient first, then the walk
            // to the activation position, then the cure start, which reads the patient set on
            // InitMultiCureData.
            AddChild(initParm);
            AddChild(PoolManager.instance.GetOrCreateInstance<ToBuildingActivatePos>());
            AddChild(behavior);
        }
        Dictionary<int, QuavaNixPatient> worktargetDic = new Dictionary<int, QuavaNixPatient>();
        #endregion
    }
}

/*
 * Composite that keeps the Death wandering and watches for a patient to take. Activate queues a
 * find-target, move and stand cycle twice, and the first move's end callback queues a fresh batch,
 * so the cycle keeps repeating. Every deathScanFrequency seconds, OnUpdate scans square rings
 * outward from the Death's grid cell. On the first strolling patient it finds, it removes that
 * patient from the waiting list and sends the Death a TO_KILL_PATIENT message with the patient.
 */
namespace BehaviorTree
{
    using UnityEngine;
    using QuavaNix;

    /**
     * @brief 死神漫步
     */
    public class DeathStroll : BehaviorComposite,ISoluble
    {
        private Death _death;       //死神
        private float _timeCounter; //计时器

        public DeathStroll()
        {
        }
        /**
         * @brif 对应的行为
         */
        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.DeathStroll; }
        }
        /**
         * @brief 重置数据
         */
        public override void ResetData()
        {
            base.ResetData();
        }
        /**
         * @brief 清除数据
         */
        public override void ClearData()
        {
        }
        /**
         * @brief 激活
         */
        public override void Activate()
        {
            _death = (Death)Parm["operator"];
            // The counter is reset so the first scan comes a full period after activation.
            _timeCounter = 0.0f;

            _AddChild();
        }
        /**
         * @brief 结束时处理
         */
        protected override void End()
        {
            // Ending the stroll drops every queued child, including batches added by the callback.
            TerminateNowAndRemoveAll();
        }
        private void _AddChild()
        {
            MoveHandle moveHandle = PoolManager.instance.GetOrCreateInstance<MoveHandle>();

            // Only the first MoveHandle of each batch carries the callback. When that move ends,
            // six more children are appended, which keeps the queue from running empty.
            moveHandle.onBehaviorEnd = _AddChild;

            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(moveHandle);
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
        }
        /**
         * @brief 更新
         */
        protected override void OnUpdate()
        {
            _timeCounter += UnityEngine.Time.deltaTime;

            if(_timeCounter >= GlobalConfig.GetInstance().deathScanFrequency)                       //到达扫描频率
            {

                _timeCounter = 0.0f;
                // Ring i is the border of a square of side 2i+1 centred on the Death. Because i
                // starts at 1, the Death's own cell is skipped, and the largest ring is
                // deathScanRange − 1. For example, i = 2 gives side 5 with its corner at gridPos −
                // (2,2).
                for (int i = 1; i < GlobalConfig.GetInstance().deathScanRange; i++)
                {
                    Vector2i range = Vector2i.one * (i * 2 + 1);                  //扫描面积
                    Vector2i leftUpPos = _death.gridPos - Vector2i.one * i;  //左上坐标

                    // Top and bottom rows across the full width, corners included.
                    for (int j = 0; j < range.x; j++)
                    {
                        // Scanning stops at the first match, so at most one patient is claimed per
                        // scan.
                        if (_CheckTarget(new Vector2i(leftUpPos.x + j, leftUpPos.y))) return;
                        if (_CheckTarget(new Vector2i(leftUpPos.x + j, leftUpPos.y + range.y - 1))) return;
                    }

                    // Left and right columns without their end cells, which the row loop already
                    // checked.
                    for (int j = 1; j < range.y - 1; j++)
                    {
                        if (_CheckTarget(new Vector2i(leftUpPos.x, leftUpPos.y + j))) return;
                        if (_CheckTarget(new Vector2i(leftUpPos.x + range.x - 1, leftUpPos.y + j))) return;
                    }
                }
            }
            
        }

        private bool _CheckTarget(Vector2i pos)
        {
            QuavaNixObj pObj = QuavaNixDataManager.instance.GetObjFromPosRecorder(pos);

            if (pObj == null || !(pObj is QuavaNixPatient))
                return false;

            QuavaNixPatient target = (QuavaNixPatient)pObj;

            // A patient qualifies only if its data state and its AI both say Stroll, it is not
            // dead, and no follower is attached to it.
            if (target.data == null || target.data.currentState != QuavaNixObjState.Stroll || target.mainAI == null || target.mainAI.currentState != BehaviorType.Stroll ||       //检验漫步
                (target.data.healthInfo != null && target.data.healthInfo.currentState == QuavaNixObjState.Dead) || 
                target.myFollower != null)
                return false; 

            VirtualHospitalManagerSystem.HospitalManagerSystem.instance.RemoveAPatientFromWaitlist(target,false);
            BehaviorMessageCenter.instance.SendMessage(_death, new BehaviorMessageData(BehaviorMsgType.TO_KILL_PATIENT, new object[] { target }),true);

            return true;
        }
    }
}

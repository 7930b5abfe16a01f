/*
 * Drives a NAMEKUJI operator that wanders between stroll targets. Every shitRunningSpace seconds
 * it tries to drop a mess at its grid cell. The children repeat find-target, move, stand twice,
 * and the first MoveHandle's end callback calls _AddChild again, so six more steps are queued
 * while the walk continues. After more than shitCount intervals, the composite sends
 * YOU_BUILDING_UP to its own operator.
 */
using QuavaNix;

namespace BehaviorTree
{
    /***
    * 特殊建筑：逛逛（拉屎）
    */
    public class ShitStroll : BehaviorComposite, ISoluble
    {
        NAMEKUJI _shitMan;
        float _timeCounter;

        /// <summary>
        /// Counts elapsed intervals whether or not a drop happened. Only ResetData sets it back to
        /// zero.
        /// </summary>
        private int _shitCounter;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.ShitStroll; }
        }

        public override void ResetData()
        {
            base.ResetData();
            _shitCounter = 0;
        }

        public override void ClearData()
        {

        }

        public override void Activate()
        {
            _shitMan = (NAMEKUJI)Parm["operator"];
            _timeCounter = 0;
            _AddChild();
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        void _AddChild()
        {
            MoveHandle moveHandle = PoolManager.instance.GetOrCreateInstance<MoveHandle>();
            moveHandle.onBehaviorEnd = _AddChild;
            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(moveHandle);
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());

            AddChild(PoolManager.instance.GetOrCreateInstance<FindStrollTarget>());
            AddChild(PoolManager.instance.GetOrCreateInstance<MoveHandle>());
            AddChild(PoolManager.instance.GetOrCreateInstance<StandBehavior>());
        }

        protected override void OnUpdate()
        {
            _timeCounter += UnityEngine.Time.deltaTime;
            if (_timeCounter >= GlobalConfig.GetInstance().shitRunningSpace)
            {
                _timeCounter = 0;
                // A drop needs a cell with no building on it that the data manager also accepts as
                // usable.
                if (!QuavaNixDataManager.instance.IsBuildingMapContain(_shitMan.gridPos) && QuavaNixDataManager.instance.CheckPosIsAble(_shitMan.gridPos))
                {
                    _shitMan.HolyShit();
                }
                _shitCounter++;
            }

            // Checked every frame, so once the count passes the limit the message is sent again on
            // each update while this behavior runs.
            if (_shitCounter > GlobalConfig.GetInstance().shitCount)
            {
                BehaviorMessageCenter.instance.SendMessage(_shitMan, new BehaviorMessageData(BehaviorMsgType.YOU_BUILDING_UP), true);
            }
        }
    }
}

/*
 * Picks the concrete move behavior for the operator and drives it. A FlashMan gets Flash, a clerk
 * whose data is null gets FastMove, a UFO gets UFOMove, and every other creature gets Move. The
 * mover receives this handle's Parm, is updated from Process and is terminated in End.
 */
using QuavaNix;

namespace BehaviorTree
{
    public class MoveHandle : BaseBehavior, ISoluble
    {
        QuavaNixCreature _operator;
        BaseBehavior _mover;
        public MoveHandle()
        {
        }
        public override BehaviorType behavior
        {
            get
            {
                return BehaviorType.MoveHandle;
            }
        }
        public override void ResetData()
        {
            base.ResetData();
            _mover = null;
        }
        public override void ClearData()
        {
        }
        public override void Activate()
        {
            _operator = (QuavaNixCreature)Parm["operator"];
            // Checks run in order, and the first matching type wins.
            if (_operator is FlashMan)
            {
                _mover = PoolManager.instance.GetOrCreateInstance<Flash>();
            }
            else if (_operator is QuavaNixClerk && ((QuavaNixClerk)_operator).data == null)
            {
                _mover = PoolManager.instance.GetOrCreateInstance<FastMove>();
            }
            else if(_operator is UFO)
            {
                _mover = PoolManager.instance.GetOrCreateInstance<UFOMove>();
            }
            else
            {
                _mover = PoolManager.instance.GetOrCreateInstance<Move>();
            }
            // The mover reads operator and endPos from the Parm given here.
            _mover.Parm = Parm;
        }
        protected override void Process()
        {
            _mover.Update();
            // Any mover state other than Running or Standing, Failed included, ends the handle
            // with Success.
            if (_mover.state != BehaviorState.Running && _mover.state != BehaviorState.Standing)
            {
                state = BehaviorState.Success;
            }
        }
        protected override void End()
        {
            _mover.Terminate();
        }
        public override bool HandleMessage(BehaviorMessageData data)
        {
            // A message before activation runs Activate first, so a mover exists to receive it.
            if (_mover == null)
            {
                Activate();
                isActivate = true;
            }
            return _mover.HandleMessage(data);
        }
    }
}

using QuavaNix;
using System.Collections.Generic;

namespace BehaviorTree
{
    /// <summary>
    /// Behaviour root for Death. It appears (DeathComing), then strolls looking for a victim
    /// (DeathStroll). TO_KILL_PATIENT sends it after that patient (DieMotherFvcker); after the
    /// strike it vanishes and is removed. EIAAAAAA_DONT_RUN (the victim was lost some other way)
    /// lets the patient go and returns to strolling. With no victim for deathLingerTime seconds it
    /// vanishes as well.
    /// </summary>
    public class DeathBehavior : BehaviorComposite, ISoluble<Death>
    {
        protected Death _death;
        protected float _lingerCounter;

        protected override BehaviorType mBehavior
        {
            get { return BehaviorType.DeathBehavior; }
        }

        public void ResetData(Death death)
        {
            base.ResetData();
            _death = death;
            _lingerCounter = 0;

            Parm = new Dictionary<string, object>();
            Parm["operator"] = death;
        }

        public override void ClearData()
        {
        }

        public override void Activate()
        {
            currentState = BehaviorType.DeathComing;
            AddChild(PoolManager.instance.GetOrCreateInstance<DeathComing>());
        }

        protected override void End()
        {
            TerminateNowAndRemoveAll();
        }

        protected override bool CompositeHandleMessage(BehaviorMessageData data)
        {
            switch (data.type)
            {
                case BehaviorMsgType.TO_KILL_PATIENT:
                    TerminateNowAndRemoveAll();
                    _ToKill((QuavaNixPatient)data.parm[0]);
                    return true;
                case BehaviorMsgType.EIAAAAAA_DONT_RUN:
                    TerminateNowAndRemoveAll();
                    _LetGo();
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Strolls and scans while nothing else is queued.
        /// </summary>
        protected override BaseBehavior GetDefualtBehavior()
        {
            currentState = BehaviorType.DeathStroll;
            DeathStroll behavior = PoolManager.instance.GetOrCreateInstance<DeathStroll>();
            behavior.Parm = Parm;
            return behavior;
        }

        /// <summary>
        /// Only time spent strolling without a victim counts toward leaving.
        /// </summary>
        protected override void OnUpdate()
        {
            if (banMessage || currentState != BehaviorType.DeathStroll || !IsChildEmpty())
            {
                return;
            }
            _lingerCounter += UnityEngine.Time.deltaTime;
            if (_lingerCounter >= GlobalConfig.GetInstance().deathLingerTime)
            {
                _Leave();
            }
        }

        protected void _ToKill(QuavaNixPatient target)
        {
            currentState = BehaviorType.DieMotherFvcker;
            _death.target = target;
            AddChild(PoolManager.instance.GetOrCreateInstance<DieMotherFvcker>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Disappear>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>());
        }

        protected void _LetGo()
        {
            _death.target = null;
            _lingerCounter = 0;
        }

        /// <summary>
        /// banMessage makes the exit final.
        /// </summary>
        protected void _Leave()
        {
            currentState = BehaviorType.Disappear;
            banMessage = true;
            AddChild(PoolManager.instance.GetOrCreateInstance<Disappear>());
            AddChild(PoolManager.instance.GetOrCreateInstance<Destroy>());
        }
    }
}

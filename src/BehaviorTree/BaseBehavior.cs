using System.Collections.Generic;

namespace BehaviorTree
{
    /// <summary>
    /// If you wanna use behavior component,you need make a class extend it.
    /// 
    /// Step1.rewrite mbehavior and let it return your BehaviorType.
    /// 
    /// Setp3.you should rewrite Activate to do something in your first frame running.
    /// 
    /// Setp4.you should rewrite End,you can do something at it.
    /// </summary>
   public abstract class BaseBehavior : IBaseSoluble
    {
       public delegate void OnBehaviorEnd();
       public Dictionary<string, object> Parm;
       public abstract BehaviorType behavior { get; }
       protected bool isActivate;
       public OnBehaviorEnd onBehaviorEnd;
     
        private BehaviorState _state;
        /// <summary>
        /// Reaching Failed or Success fires onBehaviorEnd on each such assignment. ResetData writes
        /// the field directly, so no callback fires there.
        /// </summary>
        public BehaviorState state
        {
            get { return _state; }
            protected set
            {
                _state = value;
                if (value == BehaviorState.Failed ||value == BehaviorState.Success) {
                    if (onBehaviorEnd != null)
                {
                        onBehaviorEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Activate runs lazily, only once before the first Process after a reset.
        /// </summary>
        public void Update()
        {
            if (!isActivate)
            {
                Activate();
                isActivate = true;
            }

            Process();
        }

   
        /// <summary>
        /// Returns the instance to its unstarted state for pool reuse. It also drops the callback
        /// and the parameter dictionary.
        /// </summary>
        public virtual void ResetData() {
            isActivate = false;
            _state = BehaviorState.Standing;
            onBehaviorEnd = null;
            Parm = null;
            
            
        }

        
        public abstract void ClearData();

        /// <summary>
        /// End only runs for a behaviour that was activated, so a queued step that never started
        /// needs no teardown.
        /// </summary>
        public void Terminate()
        {
            if (isActivate) {
            End();
            }
        }

   
        public abstract void Activate();

  

        /// <summary>
        /// Override this method to implement the behavior that this node should have when running
        /// </summary>
        protected abstract void Process();
        protected abstract void End();

        public virtual bool HandleMessage(BehaviorMessageData data)
        {
            return false;
        }

    }
}

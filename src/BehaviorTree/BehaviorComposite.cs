/*
 * Runs one queued child behavior at a time for a character's AI, and falls back to a default
 * behavior when the queue is empty. Each Process first drops finished children from the front of
 * the queue, terminating and recycling them to the pool. It then updates the new front child, or
 * creates and updates the default, or reports Success when there is no default. HandleMessage
 * clears finished children the same way, lets the front child try the message, and otherwise
 * passes it to the subclass's CompositeHandleMessage. Subclasses fill the queue with AddChild,
 * which hands every child the composite's own Parm dictionary.
 */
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
    public abstract class BehaviorComposite : BaseBehavior
    {
        /// <summary>
        /// Subclasses set this to the behavior type they just queued; nothing in this class reads
        /// it.
        /// </summary>
        public BehaviorType currentState;
        protected abstract BehaviorType mBehavior { get; }

        /// <summary>
        /// Pending children in run order. Only the front one is updated or sent messages, and
        /// _ClearChildren removes it once it has finished.
        /// </summary>
        private Queue<BaseBehavior> _children = new Queue<BaseBehavior>();
        private BaseBehavior _defualtBehavior;

        /// <summary>
        /// Reports the front child's type, else the default behavior's, else the composite's own
        /// mBehavior. It peeks without clearing, so a child that has just finished still counts
        /// until the next Process or HandleMessage.
        /// </summary>
        public sealed override  BehaviorType behavior
        {
            get
            {
                if (IsChildEmpty())
                {
                    if (_defualtBehavior != null)
                    {
                        return _defualtBehavior.behavior;
                    }
                    return mBehavior;
                }
                return _children.Peek().behavior;
            }
        }
        protected bool banMessage;

        /// <summary>
        /// base.ResetData nulls Parm and onBehaviorEnd. Every child still queued is then recycled
        /// without Terminate being called on it.
        /// </summary>
        public override void ResetData()
        {
            base.ResetData();
            _defualtBehavior = null;
            banMessage = false;
            while (!IsChildEmpty())
            {
                PoolManager.instance.Recycle(_children.Dequeue()); 
            }
        }

        /// <summary>
        /// Don't touch this.
        /// </summary>
        protected sealed override void Process()
        {
            // Finished children must go first so that the Peek below reaches a live one. For
            // example, with a queue of [Success, Running], the first child is terminated and
            // recycled and the second is updated this frame.
            _ClearChildren();

            if (!IsChildEmpty())
            {
                // While real children exist, the default behavior is stopped and dropped, so the
                // two never run in the same frame.
                state = BehaviorState.Running;
                if (_defualtBehavior != null)
                {
                    _defualtBehavior.Terminate();
                    _defualtBehavior = null;
                }
                //货架和灶台处行为树没加上导致行为树子节点为空SendCakeEnd 的时候重置
                if (!IsChildEmpty() && _children.Peek() != null)
                    _children.Peek().Update();
            }
            else
            {
                // The default is created lazily and kept across frames until a child is queued.
                if (_defualtBehavior == null)
                {
                    _defualtBehavior = GetDefualtBehavior();
                }
                if (_defualtBehavior != null)
                {
                    _defualtBehavior.Update();
                }
                else {
                    // With no children and no default, the state setter fires onBehaviorEnd.
                    state = BehaviorState.Success;
                }
                }
            // The subclass hook runs every frame after either branch.
            OnUpdate();
        }   



        public bool IsChildEmpty()
        {
            return _children.Count == 0;
        }

        /// <summary>
        /// With banMessage set, every message is dropped. Otherwise the front child sees the
        /// message first and can claim it. With no children, the default behavior sees the message,
        /// but its answer is ignored and CompositeHandleMessage still decides.
        /// </summary>
        public sealed override bool HandleMessage(BehaviorMessageData data)
        {
            _ClearChildren();
            if (banMessage)
            {
                return false;
            }
            if (!IsChildEmpty())
            {
                if (_defualtBehavior != null)
                {
                    _defualtBehavior.Terminate();
                    _defualtBehavior = null;
                }
                if (_children.Peek().HandleMessage(data))
                {
                    return true;
                }
            }
            else
            {
                if (_defualtBehavior != null)
                {
                    _defualtBehavior.HandleMessage(data);
                }
            }
            return CompositeHandleMessage(data);
        }
        /// <summary>
        /// Children share the same dictionary object, so keys the subclass writes to Parm after
        /// this call are still visible to them.
        /// </summary>
        protected void AddChild(BaseBehavior behav) {
            behav.Parm = Parm;
            _children.Enqueue(behav);
        }

        protected virtual BaseBehavior GetDefualtBehavior()
        {
            return null;
        }

        /// <summary>
        /// Activates first if needed, so that a later Update does not run Activate on top of the
        /// children a handler is about to queue. Only the front child can have started, so it alone
        /// is terminated; the rest are recycled without being terminated.
        /// </summary>
        protected void TerminateNowAndRemoveAll()
        {
            if (!isActivate)
            {
                Activate();
                isActivate = true;
            }
            _ClearChildren();
            if (!IsChildEmpty())
            {
                var ss = _children.Dequeue();
                ss.Terminate();
                PoolManager.instance.Recycle(ss); 
                while (!IsChildEmpty())
                { 
                    PoolManager.instance.Recycle(_children.Dequeue()); 
                }
            }
        }

        protected virtual bool CompositeHandleMessage(BehaviorMessageData data)
        {
            return false;
        }

        /// <summary>
        /// Terminate calls End only on a child that was activated. The loop stops at the first
        /// child that is neither Success nor Failed.
        /// </summary>
        private void _ClearChildren()
        {
            while (!IsChildEmpty() &&
                (_children.Peek().state == BehaviorState.Failed ||
                _children.Peek().state == BehaviorState.Success))
            {
                var dd = _children.Dequeue();
                dd.Terminate();
                PoolManager.instance.Recycle(dd); 
            }
        }

        /// <summary>
        /// 实现每帧需要做的工作
        /// </summary>
        protected virtual void OnUpdate() {}
    }
}

/*
 * Serialises network calls through a queue guarded by lock_. SubmitAndManage enqueues a call and,
 * when no drain is running, starts one pool thread that dequeues and runs calls until the queue is
 * empty. Each result is posted to Loom's main-thread queue, where pending_ is decremented and the
 * handler runs, so HasTask stays true until every submitted call has reached its handler.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Executors
{
    /// <summary>
    /// Runs submitted network calls one at a time, in order, on a worker thread, and hands each
    /// outcome back to its handler on the main thread (through Loom): success or failure, then the
    /// final step.
    /// </summary>
    public class ExecutionManager
    {
        private static ExecutionManager instance_;

        private readonly Queue<KeyValuePair<NetCallable, NetCallableHandler>> tasks_ = new Queue<KeyValuePair<NetCallable, NetCallableHandler>>();

        protected readonly object lock_ = new object();

        /// <summary>
        /// True while a Drain loop is scheduled or running. It keeps to a single worker thread,
        /// which is what keeps calls in submission order.
        /// </summary>
        private bool running_;

        /// <summary>
        /// Counts the calls that are queued, running, or waiting on the main thread for their
        /// handler.
        /// </summary>
        protected int pending_;

        public static ExecutionManager GetInstance()
        {
            if (instance_ == null)
            {
                instance_ = new ExecutionManager();
            }
            return instance_;
        }

        public void Init()
        {
            Loom.noop();
        }

        public virtual void SubmitAndManage(NetCallable callable, NetCallableHandler handler)
        {
            lock (lock_)
            {
                tasks_.Enqueue(new KeyValuePair<NetCallable, NetCallableHandler>(callable, handler));
                pending_++;
                if (running_)
                {
                    return;
                }
                running_ = true;
            }
            ThreadPool.QueueUserWorkItem(Drain);
        }

        /// <summary>
        /// True while a submitted call has not yet been handed back.
        /// </summary>
        public bool HasTask()
        {
            lock (lock_)
            {
                return pending_ > 0;
            }
        }

        /// <summary>
        /// Drops the calls that have not started yet.
        /// </summary>
        public void Clear()
        {
            lock (lock_)
            {
                // Only queued calls are subtracted. The call in flight and results already posted
                // still reach their handlers and decrement pending_ themselves.
                pending_ -= tasks_.Count;
                tasks_.Clear();
            }
        }

        private void Drain(object state)
        {
            while (true)
            {
                KeyValuePair<NetCallable, NetCallableHandler> task;
                lock (lock_)
                {
                    if (tasks_.Count == 0)
                    {
                        // running_ is cleared under the same lock as the empty check. A concurrent
                        // submit therefore either enqueues before this check and is drained here,
                        // or sees running_ false and starts a new drain, so no task is left
                        // waiting.
                        running_ = false;
                        return;
                    }
                    task = tasks_.Dequeue();
                }
                // The call runs outside the lock, so submits are not blocked during the network
                // call.
                Execute(task.Key, task.Value);
            }
        }

        protected void Execute(NetCallable callable, NetCallableHandler handler)
        {
            NetResponse response = null;
            string error = null;
            try
            {
                response = callable.Call();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            Loom.QueueOnMainThread(() =>
            {
                lock (lock_)
                {
                    pending_--;
                }
                // A null response with no exception also counts as a failure, and it is logged
                // with a null error.
                if (response != null)
                {
                    handler.SuccessCallback(response);
                }
                else
                {
                    BJDebug.Log("[ExecutionManager] " + callable.GetRequest().Code + " failed: " + error);
                    handler.FailCallback();
                }
                handler.FinalCallback();
            });
        }
    }
}

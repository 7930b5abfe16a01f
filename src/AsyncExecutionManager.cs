using System.Threading;

namespace Executors
{
    /// <summary>
    /// Runs each submitted network call at once on its own worker, without waiting for the others.
    /// </summary>
    public class AsyncExecutionManager : ExecutionManager
    {
        private static AsyncExecutionManager instance_;

        public static new AsyncExecutionManager GetInstance()
        {
            if (instance_ == null)
            {
                instance_ = new AsyncExecutionManager();
            }
            return instance_;
        }

        public override void SubmitAndManage(NetCallable callable, NetCallableHandler handler)
        {
            lock (lock_)
            {
                pending_++;
            }
            ThreadPool.QueueUserWorkItem(state => Execute(callable, handler));
        }
    }
}

/*
 * Queues actions on the thread pool one after another. The first Continue starts a task, and each
 * later call chains the new action after the previous task under a fresh token.
 */
using System;
using System.Threading.Tasks;

namespace MELVOLIN.Common.Threading
{
    public class CancellationTask
    {
        private Task Task;
        private System.Threading.CancellationTokenSource CancellationTokenSource;

        public static CancellationTask StartNew(Action<object> function, object param)
        {
            var task = new CancellationTask();
            task.Continue(function, param);

            return task;
        }

        public void Continue(Action<object> function, object param = null)
        {
            if (Task == null)
            {
                CancellationTokenSource = new System.Threading.CancellationTokenSource();
                Task = System.Threading.Tasks.Task.Factory.StartNew(function, param, CancellationTokenSource.Token);
            }
            else
            {
                // Cancelling the old source drops a queued action that has not yet started, while
                // an action already running keeps going.
                CancellationTokenSource.Cancel();

                // 기존 Task를 끝낼 필요는 없다.
                CancellationTokenSource = new System.Threading.CancellationTokenSource();
                // With default continuation options, the action runs whether the previous task
                // finished, faulted or was cancelled.
                Task = Task.ContinueWith((t) => function(param), CancellationTokenSource.Token);
            }
        }
    }
}

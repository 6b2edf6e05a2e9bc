using System.Windows.Threading;

namespace MELVOLIN.Common.Threading
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Processes the queued work of the current dispatcher, down to background priority.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}

using MELVOLIN.Common.Framework;
using MELVOLIN.Common.Framework.Service;

namespace MELVOLIN.Assistor.Lite
{
    public static class LogExtensions
    {
        /// <summary>
        /// Appends an entry to the program's log context.
        /// </summary>
        public static void AppendLog(this object source, LogType logType, LogSubType logSubType, AssistorLogType assistorLogType, string comment = "", string reserved = "")
        {
            // Works from any object, but an AssistorLiteContextManager must be the manager
            // GetContextManager finds. The source itself is not used.
            ContextManager.GetContextManager<AssistorLiteContextManager>().LogContext.Append(logType, logSubType, assistorLogType, comment, reserved);
        }
    }
}

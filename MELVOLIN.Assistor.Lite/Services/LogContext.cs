using System;
using MELVOLIN.Common.Framework;
using MELVOLIN.Common.Framework.Service;

namespace MELVOLIN.Assistor.Lite.Services
{
    /// <summary>
    /// Sends the program's log entries to the log service.
    /// </summary>
    public class LogContext : IContext
    {
        private readonly LogService _logService = new LogService();

        public event EventHandler Loaded;

        public IContextManager Owner { get; private set; }

        /// <summary>
        /// Keeps the owning manager and raises Loaded. Nothing else is set up, so Append works even
        /// before this runs.
        /// </summary>
        public void Initialize(IContextManager contextManager)
        {
            Owner = contextManager;
            if (Loaded != null) Loaded(this, EventArgs.Empty);
        }

        public void Append(LogType logType, LogSubType logSubType, AssistorLogType assistorLogType, string comment, string reserved)
        {
            // The assistor log type is passed to the service as its integer value.
            _logService.AppendLog(logType, logSubType, (int)assistorLogType, comment, reserved);
        }
    }
}

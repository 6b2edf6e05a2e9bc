using MELVOLIN.Assistor.Lite.Services;
using MELVOLIN.Common.Framework;

namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// The program's contexts: the log, the tools and the settings.
    /// </summary>
    public class AssistorLiteContextManager : ContextManager
    {
        /// <summary>
        /// The log and tool contexts are handed to the base; the LogContext and Tool properties
        /// look them up there by type.
        /// </summary>
        public AssistorLiteContextManager()
            : base(new LogContext(), new ToolContext())
        {
            Settings = new AssistorLiteSettings();
        }

        public LogContext LogContext { get { return GetContext<LogContext>(); } }

        public ToolContext Tool { get { return GetContext<ToolContext>(); } }

        public AssistorLiteSettings Settings { get; private set; }

        /// <summary>
        /// Saves the settings before the base disposes the contexts.
        /// </summary>
        public override void Dispose()
        {
            Settings.Save();
            base.Dispose();
        }
    }
}

using System.Resources;

namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded Resources.resx, or every lookup throws.
        /// </summary>
        private static readonly ResourceManager ResourceManager = new ResourceManager("MELVOLIN.Assistor.Lite.Resources", typeof(Resources).Assembly);

        internal static string ExceptionReceived
        {
            get { return ResourceManager.GetString("ExceptionReceived"); }
        }
    }
}

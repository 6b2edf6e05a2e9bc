using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MELVOLIN.Common
{
    public enum PlatformType
    {
        Windows = 0,
        Linux = 1,
        Mac = 2
    }

    public class Platform
    {
        /// <summary>
        ///     Get the Current OSPlatform
        /// </summary>
        public static PlatformType RunningPlatform
        {
            get
            {
                // Only Unix and MacOSX are told apart; every other PlatformID value is treated as
                // Windows.
                switch (Environment.OSVersion.Platform)
                {
                    // Unix counts as Mac only when all four root folders exist. The
                    // non-short-circuit & checks each folder, but the result matches &&.
                    case PlatformID.Unix:
                        // Well, there are chances MacOSX is reported as Unix instead of MacOSX.
                        // Instead of platform check, we'll do a feature checks (Mac specific root folders)
                        if (Directory.Exists("/Applications")
                            & Directory.Exists("/System")
                            & Directory.Exists("/Users")
                            & Directory.Exists("/Volumes"))
                        {
                            return PlatformType.Mac;
                        }
                        return PlatformType.Linux;
                    case PlatformID.MacOSX:
                        return PlatformType.Mac;
                    default:
                        return PlatformType.Windows;
                }
            }
        }
    }
}

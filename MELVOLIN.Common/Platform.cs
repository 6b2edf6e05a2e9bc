/*
 * Identifies the host operating system family and a readable name for it. RunningPlatform maps
 * Environment.OSVersion.Platform to PlatformType, and GetOSName uses that result to pick a source:
 * system_profiler output on Mac, a WMI query on Windows, and the runtime's version string
 * otherwise.
 */
using System;
using System.IO;
using System.Management;
using System.Text;

namespace MELVOLIN.Common
{
    public class Platform
    {
        public Platform()
        {
        }

        public static PlatformType RunningPlatform
        {
            get
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Unix:
                        // Well, there are chances MacOSX is reported as Unix instead of MacOSX.
                        // Instead of platform check, we'll do a feature checks (Mac specific root folders)
                        if (Directory.Exists("/Applications") & Directory.Exists("/System") & Directory.Exists("/Users") & Directory.Exists("/Volumes")) return PlatformType.Mac;

                        return PlatformType.Linux;
                    case PlatformID.MacOSX:
                        return PlatformType.Mac;
                    // Any other PlatformID value, not only the Win32 ones, is reported as Windows.
                    default:
                        return PlatformType.Windows;
                }
            }
        }

        public static string GetOSName()
        {
            var platformType = RunningPlatform;
            if (platformType == PlatformType.Mac)
            {
                string softwareProfile = CommandLineHelper.Execute("system_profiler SPSoftwareDataType", string.Empty, null);
                var lines = softwareProfile.Split('\n');
                var versionBuilder = new StringBuilder();
                foreach (var line in lines)
                {
                    if (line.Contains("System Version"))
                    {
                        // Each line containing "System Version" adds the text after its first tab
                        // plus "||"; a line with no tab gives IndexOf -1, so the whole line is
                        // kept.
                        versionBuilder.Append(line.Substring(line.IndexOf('\t') + 1) + "||");
                    }
                }
                // With no matching line this is an empty string, not the fallback version string.
                return versionBuilder.ToString();
            }
            
            if (platformType == PlatformType.Windows)
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                using (var results = searcher.Get())
                {
                    // Only the first instance's Caption is returned; if the query yields none,
                    // control falls through to the version string.
                    foreach (ManagementObject os in results)
                    {
                        return os["Caption"] as string;
                    }
                }
            }

            return Environment.OSVersion.VersionString;
        }
    }

    public enum PlatformType
    {
        Windows,
        Linux,
        Mac
    }
}

using System;
using Microsoft.Win32;

namespace MELVOLIN.Common.Diagnostics
{
    public static class CLRVersionUtil
    {
        private const string SetupKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        /// <summary>
        /// True when any of the given versions is installed, as the framework setup keys record it.
        /// </summary>
        public static bool IsInstalled(CLRVersion version)
        {
            return (version.HasFlag(CLRVersion.Net2) && IsInstalled("v2.0.50727", 0))
                || (version.HasFlag(CLRVersion.Net2ServicePack1) && IsInstalled("v2.0.50727", 1))
                || (version.HasFlag(CLRVersion.Net2ServicePack2) && IsInstalled("v2.0.50727", 2))
                || (version.HasFlag(CLRVersion.Net3) && IsInstalled("v3.0", 0))
                || (version.HasFlag(CLRVersion.Net3ServicePack1) && IsInstalled("v3.0", 1))
                || (version.HasFlag(CLRVersion.Net3ServicePack2) && IsInstalled("v3.0", 2))
                || (version.HasFlag(CLRVersion.Net35) && IsInstalled("v3.5", 0))
                || (version.HasFlag(CLRVersion.Net35ServicePack1) && IsInstalled("v3.5", 1))
                || (version.HasFlag(CLRVersion.Net4Full) && IsInstalled(@"v4\Full", 0))
                || (version.HasFlag(CLRVersion.Net4Client) && IsInstalled(@"v4\Client", 0));
        }

        private static bool IsInstalled(string subKey, int servicePack)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(SetupKey + subKey))
                {
                    return key != null
                        && Convert.ToInt32(key.GetValue("Install", 0)) == 1
                        && Convert.ToInt32(key.GetValue("SP", 0)) >= servicePack;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

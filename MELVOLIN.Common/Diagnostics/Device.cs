using System;
using System.Linq;
using System.Net.NetworkInformation;
using MELVOLIN.Common.Extension;

namespace MELVOLIN.Common.Diagnostics
{
    public static class Device
    {
        /// <summary>
        /// A stable id of this machine: the hash of its name and first physical address. Never
        /// throws; without readable adapters the name alone is hashed.
        /// </summary>
        public static string GetDeviceId()
        {
            string address = string.Empty;
            try
            {
                address = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().ToString())
                    .FirstOrDefault(a => a.Length > 0) ?? string.Empty;
            }
            catch (Exception)
            {
            }
            return (Environment.MachineName + address).GetMD5Hash();
        }
    }
}

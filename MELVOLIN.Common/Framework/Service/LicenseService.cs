/*
 * Asks the LicenseService backend which devices are bound to a license, identifying this machine
 * by a device id read once when the type is initialized.
 */
using System;
using MELVOLIN.Common.Diagnostics;

namespace MELVOLIN.Common.Framework.Service
{
    /// <summary>
    /// Holder for license details returned to callers.
    /// </summary>
    public class LicenseInformation
    {
        public string Name { get; set; }

        public string Email { get; set; }

        public DateTime ExpiredDate { get; set; }

        public string ActivationCode { get; set; }
    }

    public class LicenseService : ServiceBase
    {
        public LicenseService()
            : base("LicenseService")
        { }

#region Temporary Code
        static string DeviceId = Device.GetDeviceId();
#endregion

        public LicenseInformation Login(string userId, string password)
        {
            var result = InvokeMethod(string.Empty);

            return GetActivationInfo("");
        }

        public LicenseInformation GetActivationInfo(string activationCode)
        {
            return null;
        }

        /// <summary>
        /// Sends LM_E_DEV with the license and this device's id; any reply is ignored.
        /// </summary>
        public void EnsureDevice(int licenseId)
        {
            InvokeMethod(CreateCommand("LM_E_DEV", licenseId, DeviceId));
        }

        public bool IsValidDevice(int licenseId)
        {
            var result = InvokeMethod(CreateCommand("LM_V_DEV", licenseId, DeviceId));

            bool value;
            // A reply that bool.TryParse cannot read counts as a valid device; only a parsed false
            // rejects.
            if (bool.TryParse(result, out value) == false)
            {
                return true;
            }

            return value;
        }
    }
}

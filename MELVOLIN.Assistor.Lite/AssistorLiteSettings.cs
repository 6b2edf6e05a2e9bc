using System.ComponentModel;
using MELVOLIN.Common.Settings;

namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// The program's settings, saved as soon as one changes.
    /// </summary>
    public class AssistorLiteSettings : SettingsBase
    {
        public AssistorLiteSettings()
            : base(true)
        {
        }

        [AutoSave]
        [DefaultValue(false)]
        public bool IsUseDeviceViewer { get { return GetValue(() => IsUseDeviceViewer); } set { SetValue(() => IsUseDeviceViewer, value); } }

        [AutoSave]
        [DefaultValue(null)]
        public string DeviceViewerName { get { return GetValue(() => DeviceViewerName); } set { SetValue(() => DeviceViewerName, value); } }

        /// <summary>
        /// The activated licence key file's content.
        /// </summary>
        [AutoSave]
        [DefaultValue(null)]
        public string LicenseKeyData { get { return GetValue(() => LicenseKeyData); } set { SetValue(() => LicenseKeyData, value); } }
    }
}

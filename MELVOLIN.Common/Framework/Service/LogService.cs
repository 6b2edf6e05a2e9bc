/*
 * Sends usage logs to the LogService backend inside a server-side session identified by an
 * integer, where -1 means no session. A session is opened on demand by AppendLog, or explicitly by
 * OpenSession, and carries the device id, license id and OS name. Changing LicenseId while a
 * session is open re-reports the license on that session. OpenSessionMessage and LogMessage are
 * the data-contract payloads, and their DataMember names set the serialized keys.
 */
using System;
using System.Runtime.Serialization;
using MELVOLIN.Common.Diagnostics;

namespace MELVOLIN.Common.Framework.Service
{
    public class LogService : ServiceBase
    {
        public const int DEFAULT_LICENSE_IDENTIFIER = 10000000;

        public LogService(int licenseId = -1)
            : base("LogService")
        {
            // Set before LicenseId so the setter below sees no open session and sends nothing
            // during construction.
            _sessionId = -1;

            LicenseId = licenseId;
        }

        int _licenseId;

        public int LicenseId
        {
            get { return _licenseId; }
            set
            {
                // Assigning the current value does nothing; _licenseId starts at 0, so passing 0
                // to the constructor takes this path.
                if (_licenseId == value)
                {
                    return;
                }

                _licenseId = value;

                // With an open session the server is told about the new license at once; otherwise
                // the new id is sent only with the next OpenSession.
                if (IsSessionOpened == true)
                {
                    ReferenceLicense();
                }
            }
        }

        int _sessionId;
        public int SessionId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _sessionId; }
            private set { _sessionId = value; }
        }

        public bool IsSessionOpened
        {
            get { return (SessionId != -1); }
        }

        public bool OpenSession()
        {
            try {
                // Any existing session is closed first, so at most one session is held; a failure
                // while closing also lands in the catch and returns false.
                if( IsSessionOpened == true )
                    CloseSession();

                OpenSessionMessage message = new OpenSessionMessage
                    {
                        Device = Device.GetDeviceId(),
                        LicenseId = LicenseId,
                        OS = Platform.GetOSName()
                    };

                // The integer the server returns becomes the session id; a reply of -1 leaves
                // IsSessionOpened false.
                SessionId = InvokeMethod<int>("OPEN_SESSION", message);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ReferenceLicense()
        {
            if (IsSessionOpened == false)
            {
                return;
            }

            InvokeMethod(CreateCommand("REFERENCE_LICENSE", SessionId, LicenseId));
        }

        public void CloseSession()
        {
            if (SessionId == -1)
            {
                return;
            }

            // The id is reset only after the server call returns, so if CLOSE_SESSION throws, the
            // session still counts as open.
            InvokeMethod(CreateCommand("CLOSE_SESSION", SessionId));
            SessionId = -1;
        }

        public void AppendLog(LogType logType, LogSubType logSubType, int productLogType, string comment, string reserved)
        {
            // Opens a session lazily on first use; if that fails, the entry is dropped without an
            // error.
            if (SessionId == -1 && OpenSession() == false)
            {
                return;
            }

            LogMessage message = new LogMessage()
            {
                SessionId = SessionId,
                Type = (int)logType,
                SubType = (int)logSubType,
                ProductLogType = productLogType,
                Comment = comment,
                Reserved = reserved
            };

            // The enum arguments were cast to int above for the payload; no result from this
            // asynchronous call is used.
            InvokeMethodAsync("APPEND_LOG", message);
        }
    }

    [DataContract]
    public class OpenSessionMessage
    {
        [DataMember(Name = "license_id")]
        public int LicenseId { get; set; }

        [DataMember(Name = "os")]
        public string OS { get; set; }

        [DataMember(Name = "device")]
        public string Device { get; set; }
    }

    [DataContract]
    public class LogMessage
    {
        [DataMember(Name = "session_id")]
        public int SessionId { get; set; }

        [DataMember(Name = "type")]
        public int Type { get; set; }

        [DataMember(Name = "sub_type")]
        public int SubType { get; set; }

        [DataMember(Name = "product_log_type")]
        public int ProductLogType { get; set; }

        [DataMember(Name = "comment")]
        public string Comment { get; set; }

        [DataMember(Name = "reserved")]
        public string Reserved { get; set; }
    }
}

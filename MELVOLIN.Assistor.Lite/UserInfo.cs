/*
 * Holds license and user details decoded from one encoded license string and decides whether that
 * license currently applies. CreateFromlicenseKeyData builds an instance from such data, decoding
 * nine fields in a fixed order, and returns null instead of throwing. IsValid then checks the
 * trial flag, the decoded field count, the product name and the date window against a time the
 * caller supplies.
 */
using System;
using MELVOLIN.Common.Seruciry;
using System.ComponentModel;
using System.Globalization;

namespace MELVOLIN.Assistor.Lite
{
    public class UserInfo : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        

        public string LicenseKeyData { get; private set; }

        public string UserId { get; internal set; }
        public string Password { get; internal set; }
        public string UserName { get; internal set; }
        public string UserEmail { get; internal set; }
        public string ProductName { get; internal set; }
        public int LicenseId { get; internal set; }
        public string LicenseKey { get; internal set; }
        public DateTime ExpiredDate { get; internal set; }
        public DateTime CreateDate { get; internal set; }

        public bool IsLocalVerification { get { return string.IsNullOrEmpty(this.Password); } }
        public bool IsTrialLicense { get { return this.UserId == "TrialUser"; } }

        /// <summary>
        /// The field order is fixed: id, password, name, email, product, numeric license id, key,
        /// expiry and creation. Fewer than nine decoded parts throws IndexOutOfRangeException, and
        /// a bad number or date also throws; the factory turns each of these into null.
        /// </summary>
        private UserInfo(string licenseKeyData)
        {
            this.LicenseKeyData = licenseKeyData;
            string[] temp = Encrypt.DecodeKeyString(this.LicenseKeyData);
            this.UserId = temp[0];
            this.Password = temp[1];
            this.UserName = temp[2];
            this.UserEmail = temp[3];
            this.ProductName = temp[4];
            this.LicenseId = int.Parse(temp[5]);
            this.LicenseKey = temp[6];
            // Dates are parsed with the invariant culture, so the same data decodes the same way
            // whatever the machine's regional settings are.
            this.ExpiredDate = DateTime.Parse(temp[7], CultureInfo.InvariantCulture);
            this.CreateDate = DateTime.Parse(temp[8], CultureInfo.InvariantCulture);            
        }

        internal UserInfo()
        {
        }

        /// <summary>
        /// A trial user is valid at any time without further checks. Otherwise the stored data is
        /// decoded again and must yield at least nine parts, and the product name must match
        /// exactly, case included. Now must also fall in the inclusive range from CreateDate to
        /// ExpiredDate, so a now equal to ExpiredDate still passes. Any exception gives false.
        /// </summary>
        public bool IsValid(DateTime now)
        {
            try
            {
                if(this.IsTrialLicense) return true;
                if (IsEncoded(this.LicenseKeyData) == false) return false;
                return 
                    this.ProductName == "assistor" &&
                    this.CreateDate <= now && 
                    now <= this.ExpiredDate;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 암호화된 license Data로 부터 유저정보를 생성합니다.
        /// </summary>
        /// <param name="licenseKeyData">license Data입니다.</param>
        /// <returns>예외가 발생하거나, 잘못된 값을 받으면 null 값을 리턴하며, 그렇지 않은 경우에 디코딩 된 유저 정보를 생성하여 리턴합니다.</returns>
        public static UserInfo CreateFromlicenseKeyData(string licenseKeyData)
        {
            try
            {
                UserInfo result = new UserInfo(licenseKeyData);
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private static bool IsEncoded(string data)
        {
            return Encrypt.DecodeKeyString(data).Length >= 9;
        }
    }
}

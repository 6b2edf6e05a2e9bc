/*
 * Reports connectivity by sending one ping to a fixed address; only a reply with Success status
 * counts as connected.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace MELVOLIN.Common.Net
{
    public static class NetworkHelper
    {
        public static bool IsInternetConnected()
        {
            try
            {
                using (Ping myPing = new Ping())
                {
                    string pingAddress = "8.8.8.8";
                    var pingReply = myPing.Send(IPAddress.Parse(pingAddress));

                    if (pingReply != null && pingReply.Status == IPStatus.Success)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}

/*
 * Fetches the current time from the CommonService backend and caches it, falling back to the local
 * clock when offline or on any failure.
 */
using System;
using MELVOLIN.Common.Net;

namespace MELVOLIN.Common.Framework.Service
{
    public class CommonService : ServiceBase
    {
        public CommonService()
            : base("CommonService")
        {
        }

        DateTime _networrkTime = DateTime.MinValue;
        DateTime _localTimeWhenNetworkTime = DateTime.MinValue;
        public DateTime GetDateTime()
        {
            // Within 5 seconds of the last fetch, in either direction, the cached value is
            // returned without adding elapsed time: fetched at 10:00:00, a call at 10:00:03 still
            // gets 10:00:00. The MinValue defaults force a fetch on the first call.
            if (System.Math.Abs((DateTime.Now - _localTimeWhenNetworkTime).TotalSeconds) < 5)
            {
                return _networrkTime;
            }

            try
            {
                if (NetworkHelper.IsInternetConnected() == false)
                {
                    return DateTime.Now;
                }

                var message = InvokeMethod(CreateCommand("GET_REALTIME"));
                // The reply must be a long for DateTime.FromBinary, which carries ticks and Kind;
                // a non-numeric reply throws and falls through to DateTime.Now.
                var value = long.Parse(message);

                _networrkTime = DateTime.FromBinary(value);
                _localTimeWhenNetworkTime = DateTime.Now;

                return _networrkTime;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }


    }
}

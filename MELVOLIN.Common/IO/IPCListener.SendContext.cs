namespace MELVOLIN.Common.IO
{
    public partial class IPCListener
    {
        private sealed partial class SendContext
        {
            /// <summary>
            /// Runs on the listener's synchronization context: hands the request to the Received
            /// handlers and keeps their answer as the response.
            /// </summary>
            public void InvokeReceived(object state)
            {
                responseBytes = owner._dataReceived((byte[])state) ?? new byte[0];
            }
        }
    }
}

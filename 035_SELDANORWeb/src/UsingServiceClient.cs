/*
 * Runs one piece of work on a WCF client proxy and always releases the proxy: Close when the work
 * succeeded, Abort when it threw or the channel faulted.
 */
using System;
using System.ServiceModel;

namespace SELDANOR.Web
{
    public static class UsingServiceClient
    {
        /// <summary>
        /// Runs work(client), then closes the client; on an exception (from the work or from Close)
        /// aborts the client and lets the exception go on to the caller.
        /// </summary>
        public static void Do<T>(T client, Action<T> work) where T : ICommunicationObject
        {
            bool closed = false;
            try
            {
                work(client);
                if (client.State != CommunicationState.Faulted)
                {
                    client.Close();
                    closed = true;
                }
            }
            finally
            {
                if (!closed)
                    client.Abort();
            }
        }
    }
}

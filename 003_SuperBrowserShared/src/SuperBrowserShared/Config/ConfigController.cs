using System;

namespace SuperBrowserShared.Config
{
    public static class ConfigController
    {
        public static class Monitor
        {
            /// <summary>
            /// A one-time ticket of this client for the API-key request: device id and time.
            /// </summary>
            public static string GetTicket()
            {
                return ClientIdentification.GetId() + ":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
        }
    }
}

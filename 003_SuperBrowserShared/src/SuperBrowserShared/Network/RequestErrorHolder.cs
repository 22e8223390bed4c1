using System.Collections.Generic;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Keeps the failed requests and the server's error messages of this run.
    /// </summary>
    public class RequestErrorHolder
    {
        public static readonly List<string> History = new List<string>();

        public void AddErrorRequestHistory(string url, string method, string requestBody)
        {
            lock (History)
                History.Add(method + " " + url + " " + requestBody);
        }

        public void AddErrorMessage(string url, string method, string error)
        {
            lock (History)
                History.Add(method + " " + url + " error: " + error);
        }
    }
}

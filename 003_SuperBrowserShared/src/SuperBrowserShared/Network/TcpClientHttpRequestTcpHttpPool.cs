/*
 * Keeps a static dictionary of TcpClientHttpRequest pools keyed by string, with a limit of 5 set
 * in the static constructor. Init and AddClient do nothing, and GetClient and getKey return null.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace SuperBrowserShared.Network
{
    public class TcpClientHttpRequestTcpHttpPool
    {
        private static Dictionary<string, TcpHttpPoolOne> pool;
        private static int poolLimit;


        public static void Init()
        {
        }

        public static TcpClientHttpRequest GetClient(string url)
        {
            return null;
        }


        public static void AddClient(TcpClientHttpRequest client)
        {
        }

        private class TcpHttpPoolOne
        {
            public List<TcpClientHttpRequest> list;
            public int number;
            public int request;
        }

        private static string getKey(object uri)
        {
            return null;
        }

        static TcpClientHttpRequestTcpHttpPool()
        {
            pool = new Dictionary<string, TcpHttpPoolOne>();
            poolLimit = 5;
        }
    }
}

/*
 * Gives each browser ID its own loopback TCP port between 8000 and 50000 and keeps it in a static
 * map, so GetUsablePort can look it up and DisposePort can free it. CreatePort asks the OS for a
 * free port by binding to port 0, repeats until the port is in range and not already assigned,
 * then records it. All three methods lock on the same interned string literal. Failures and
 * lookups that find nothing fall back to 8088.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SuperBrowserCommonShared.Browser
{
    public static class DebuggingPortManager
    {
        /// <summary>
        /// Browser ID to port; CreatePort's ContainsValue check keeps the ports distinct.
        /// </summary>
        private static Dictionary<string, int> sDebuggingPortMap;

        public static int CreatePort(string browserID)
        {
            // String literals are interned, so this is the same object the other methods lock on.
            object key = "openBrowserAsync";
            bool lockTaken = false;
            int result;
            try
            {
                Monitor.Enter(key, ref lockTaken);
                // Repeats until a port is recorded, with no overall time limit.
                for (; ; )
                {
                    int tick = Environment.TickCount;
                    IPEndPoint ipendPoint;
                    do
                    {
                        // Port 0 lets the OS choose a free port; the listener stops at once, so
                        // the port is only known to be free at that moment.
                        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                        listener.Start();
                        ipendPoint = (IPEndPoint)listener.LocalEndpoint;
                        listener.Stop();
                    }
                    while (Environment.TickCount - tick <= 500 && (ipendPoint.Port < 8000 || ipendPoint.Port > 50000));
                    // If the window ends on an out-of-range port, the loop sleeps and opens a new
                    // window.
                    if (ipendPoint.Port >= 8000 && ipendPoint.Port <= 50000)
                    {
                        if (DebuggingPortManager.sDebuggingPortMap.ContainsValue(ipendPoint.Port))
                        {
                            Thread.Sleep(100);
                            continue;
                        }

                        // Add throws if this browser ID already has a port; the catch then returns
                        // a fallback port.
                        DebuggingPortManager.sDebuggingPortMap.Add(browserID, ipendPoint.Port);
                        Console.WriteLine("CreatePort:" + browserID + "," + ipendPoint.Port);
                        result = ipendPoint.Port;
                        break;
                    }

                    Thread.Sleep(100);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("CreatePort error :" + ex.ToString());
                // The fallback is 8088 plus the value Util.NextSecureInt returns for the map
                // count, and it is not recorded in the map.
                result = 8088 + Util.NextSecureInt(DebuggingPortManager.sDebuggingPortMap.Count);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(key);
                }
            }

            return result;
        }

        public static void DisposePort(string browserID)
        {
            try
            {
                // DisposePort and GetUsablePort take the same lock as CreatePort when using the map.
                lock ("openBrowserAsync")
                {
                    // An empty map means there is nothing to remove.
                    if (DebuggingPortManager.sDebuggingPortMap.Count <= 0)
                    {
                        return;
                    }

                    int port = -1;
                    if (DebuggingPortManager.sDebuggingPortMap.TryGetValue(browserID, out port))
                    {
                        DebuggingPortManager.sDebuggingPortMap.Remove(browserID);
                        Console.WriteLine("DisposePort:" + browserID + "," + port);
                    }
                }
            }
            catch (Exception e7)
            {
                Console.WriteLine(e7);
            }
        }

        public static int GetUsablePort(string browserID)
        {
            try
            {
                // With no ports recorded, returns 8088 at once without waiting.
                if (DebuggingPortManager.sDebuggingPortMap.Count <= 0)
                {
                    return 8088;
                }

                int tick = Environment.TickCount;
                // Polls for up to 3000 ms so a CreatePort running on another thread can record the
                // port; the lock is held only for each check.
                while (Environment.TickCount - tick <= 3000)
                {
                    int portByBrowserID;
                    lock ("openBrowserAsync")
                    {
                        if (DebuggingPortManager.sDebuggingPortMap.TryGetValue(browserID, out portByBrowserID) && portByBrowserID > 0)
                        {
                            return portByBrowserID;
                        }
                    }

                    Thread.Sleep(100);
                }
            }
            catch (Exception arg)
            {
                Console.WriteLine("GetUsablePort error :" + arg);
            }

            // Reached on timeout or error.
            return 8088;
        }

        static DebuggingPortManager()
        {
            sDebuggingPortMap = new Dictionary<string, int>();
        }
    }
}

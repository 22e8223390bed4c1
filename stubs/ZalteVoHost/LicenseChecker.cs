// Stand-in for the licence server's seat check that every ZalteVo browser launch asks first. Like any
// licence server stand-in it always refuses: CheckHaveMore answers false, so no launch gets a seat.
using System;
using System.Collections.Generic;

namespace RaltaTiaBllRelease
{
    public static class LicenseChecker
    {
        /// <summary>The profiles that took a seat.</summary>
        public static readonly HashSet<string> RunningIds = new HashSet<string>();

        /// <summary>Whether a seat is free for the profile: never here.</summary>
        public static void CheckHaveMore(string browserId, Action<bool> result)
        {
            Console.Error.WriteLine("LicenseChecker: no seat for " + browserId + " (the licence server refuses)");
            result(false);
        }

        public static void AddRunningId(string browserId)
        {
            lock (RunningIds)
                RunningIds.Add(browserId);
        }
    }
}

using System;
using System.Threading.Tasks;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// A lock the WebDAV server granted on a path: its token and the server's active-lock reply, when it was
    /// taken, and whether it still holds.
    /// </summary>
    public class ServerLockInfo
    {
        public ServerLockInfo(string remoteStoragePath, string lockToken, string lockScope, string owner, string timeout, string depth, string lockType, DateTime lockedUtc, bool exclusive)
        {
            RemoteStoragePath = remoteStoragePath;
            LockToken = lockToken;
            LockScope = lockScope;
            Owner = owner;
            Timeout = timeout;
            Depth = depth;
            LockType = lockType;
            LockedUtc = lockedUtc;
            Exclusive = exclusive;
        }

        public string RemoteStoragePath { get; }
        public string LockToken { get; }
        public string LockScope { get; }
        public string Owner { get; }
        public string Timeout { get; }
        public string Depth { get; }
        public string LockType { get; }
        public DateTime LockedUtc { get; }
        public bool Exclusive { get; }

        /// <summary>
        /// Still in force: the timeout ("Second-N" or "Infinite") has not run out.
        /// </summary>
        public bool IsWorking => Timeout == null || !Timeout.StartsWith("Second-") || LockedUtc.AddSeconds(double.Parse(Timeout.Substring(7))) > DateTime.UtcNow;
    }

    internal static class ServerLockInfoExtensions
    {
        /// <summary>
        /// UNLOCK of the path with the lock's token.
        /// </summary>
        public static Task<WebDavResponse> UnlockAsync(this WebDavClient client, string remoteStoragePath, ServerLockInfo lockInfo)
        {
            return client.UnlockAsync(remoteStoragePath, lockInfo.LockToken);
        }
    }
}

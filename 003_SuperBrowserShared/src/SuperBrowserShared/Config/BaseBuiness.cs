using System;
using SuperBrowserShared.Network;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The business decorator: BaseHttpDecorator's packing, and a random jitter for speed ranks.
    /// </summary>
    public abstract class BaseBuiness : BaseHttpDecorator
    {
        private static readonly Random random = new Random();

        public static int RandomText
        {
            get
            {
                lock (random)
                    return random.Next(1000);
            }
        }
    }
}

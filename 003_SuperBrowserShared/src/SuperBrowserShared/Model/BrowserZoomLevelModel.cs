/*
 * Computes a zoom factor for an integer zoom step and browser core type: level 0 is 1.0, and each
 * step up multiplies by 1.25 while each step down divides by 1.25. Factors are cached in one
 * static doubly linked chain of zoomConfig nodes. GetZoomLevel walks that chain from the root,
 * creating missing neighbours and per-core-type values as it goes, under a static lock because the
 * walk extends shared nodes.
 */
using System;
using System.Collections.Generic;
using SuperBrowserCommonShared.Browser;

namespace SuperBrowserShared.Model
{
    public class BrowserZoomLevelModel
    {
        /// <summary>
        /// One node per level, holding a factor for each core type; pre and next are typed object
        /// and cast back to zoomConfig when read.
        /// </summary>
        class zoomConfig
        {
            public int level;

            public Dictionary<CoreType, double> valuePairs;

            public object pre;

            public object next;

            public zoomConfig(int level)
            {
                this.level = level;
                this.valuePairs = new Dictionary<CoreType, double>();
            }

            public zoomConfig AddZoomValue(double value, CoreType coreType)
            {
                // Dictionary.Add throws on a core type already present, which is why Pre and Next
                // check ContainsKey before adding.
                valuePairs.Add(coreType, value);
                return this;
            }

            public double GetValue(CoreType coreType)
            {
                return valuePairs[coreType];
            }

            /// <summary>
            /// The level argument is this node's own level; a neighbour that already exists but is
            /// not one level lower makes it throw.
            /// </summary>
            public zoomConfig Pre(int level, CoreType coreType)
            {
                if (pre == null)
                {
                    pre = new zoomConfig(level - 1).AddZoomValue(valuePairs[coreType] / 1.25, coreType);
                    ((zoomConfig)pre).next = this;
                }
                zoomConfig config = pre as zoomConfig;
                if (config.level != level - 1)
                {

                    throw new Exception();
                }
                if (!config.valuePairs.ContainsKey(coreType))
                {
                    config.AddZoomValue(valuePairs[coreType] / 1.25, coreType);
                }
                return config;
            }

            public zoomConfig Next(int level, CoreType coreType)
            {
                if (next == null)
                {
                    next = new zoomConfig(level + 1).AddZoomValue(valuePairs[coreType] * 1.25, coreType);
                    ((zoomConfig)next).pre = this;
                }
                zoomConfig config = next as zoomConfig;
                if (config.level != level + 1)
                {
                    throw new Exception();
                }
                if (!config.valuePairs.ContainsKey(coreType))
                {
                    config.AddZoomValue(valuePairs[coreType] * 1.25, coreType);
                }
                return config;
            }
        }

        static zoomConfig zooms;
        static zoomConfig zoomLinks
        {
            get
            {
                return zooms;
            }
        }

        static object lockobj = new object();
        /// <summary>
        /// Only one loop runs: level 2 gives 1.25 × 1.25 = 1.5625, returned as 1.6, and level -3
        /// gives 1 / 1.953125 = 0.512, returned as 0.5. A core type not added at the root fails on
        /// the dictionary lookup.
        /// </summary>
        public static double GetZoomLevel(int level, CoreType coreType)
        {
            lock (lockobj)
            {
                var zoomconfig = zoomLinks;
                for (int i = 0; i < level; i++)
                {
                    zoomconfig = zoomconfig.Next(i, coreType);
                }
                for (int i = 0; i > level; i--)
                {
                    zoomconfig = zoomconfig.Pre(i, coreType);
                }
                // Only the returned value is rounded; cached nodes keep exact factors, so later
                // steps compound without drift.
                return Math.Round(zoomconfig.GetValue(coreType), 1);
            }
        }

        static BrowserZoomLevelModel()
        {
            zooms = new zoomConfig(0).AddZoomValue(1.0, CoreType.FireFox)
                .AddZoomValue(1, CoreType.Blink)
                .AddZoomValue(1,CoreType.Safari);
        }
    }
}

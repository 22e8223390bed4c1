/*
 * Breaks a user-agent string into the browser core type and version, plus the Windows version,
 * platform text, architecture, WOW64 flag and mobile flag it declares, then turns these into
 * client-hints style JSON. Instances come only from Parse, because the private constructor does
 * all the regex work at once and fills the public fields. SetUserAgentInfo reads uaVersion,
 * bitness and isMobile from that parse, but takes the platform version from the running operating
 * system rather than from the user agent.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Helper;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace SuperBrowserShared.Model
{
    public class BrowserVersionModel
    {
        public string uaString;

        public Version uaVersion;

        public Version systemVersion;

        public string platform;

        public string bitness;

        public bool wow64;

        public bool isMobile;

        public string model;

        public CoreType coreType;

        public static BrowserVersionModel Parse(string uaString)
        {
            var model = new BrowserVersionModel(uaString);
            return model;
        }

        public string SysPlatform;

        private BrowserVersionModel(string uaString)
        {
            this.uaString = uaString;

            #region Parse from UA
            // Chrome is tried first and Firefox only if that fails; the Chrome pattern needs a
            // space after the version, so "Chrome/120.0.6099.109 Safari/537.36" yields
            // "120.0.6099.109". If neither matches, coreType keeps its default value.
            if (!this.uaString.ParseValueFromRegex(@"Chrome/(?<ver>[^ ]+) ", out string strver))
            {
                if (this.uaString.ParseValueFromRegex(@"Firefox/(?<ver>[^ ]+)", out strver))
                {
                    coreType = CoreType.FireFox;
                }
            }
            else
            {
                // Every Chrome user agent (Edge's too) also carries "Safari": all are Blink.
                coreType = CoreType.Blink;
            }

            if (strver != null)
            {
                // Version.Parse accepts two to four dot-separated integers, so "115.0" becomes
                // 115.0 with Build and Revision left at -1; other text makes it throw.
                uaVersion = Version.Parse(strver);
            }
            else
            {
                uaVersion = new Version();
            }

            // A single pattern yields the NT version, the platform text, the architecture and the
            // WOW flag. The same pattern is reused below with different group indexes (.NET numbers the
            // two unnamed groups first: platform 4, arch 5, wow 6, model 7), so it must stay identical in all four calls.
            if (this.uaString.ParseValueFromRegex(@"\(Windows NT (?<ver>(\d{1,2}\.\d{1,2}|\d{2}))(?<platform>[^;|\)]*);(?<arch>[^_|;|\)]*)[^;|\)]*;(?<wow>[^;|\)]*)(\)|;)", out strver, RegexOptions.IgnoreCase))
            {
                // For "(Windows NT 10.0; Win64; x64)" the groups give version "10.0", platform ""
                // (nothing between the version and the first ';'), bitness "Win64" and wow "x64",
                // so wow64 is false.
                systemVersion = Version.Parse(strver);
                platform = this.uaString.ParseValueFromRegex(@"\(Windows NT (?<ver>(\d{1,2}\.\d{1,2}|\d{2}))(?<platform>[^;|\)]*);(?<arch>[^_|;|\)]*)[^;|\)]*;(?<wow>[^;|\)]*)(\)|;)", 4).Trim();
                bitness = this.uaString.ParseValueFromRegex(@"\(Windows NT (?<ver>(\d{1,2}\.\d{1,2}|\d{2}))(?<platform>[^;|\)]*);(?<arch>[^_|;|\)]*)[^;|\)]*;(?<wow>[^;|\)]*)(\)|;)", 5).Trim();
                wow64 = this.uaString.ParseValueFromRegex(@"\(Windows NT (?<ver>(\d{1,2}\.\d{1,2}|\d{2}))(?<platform>[^;|\)]*);(?<arch>[^_|;|\)]*)[^;|\)]*;(?<wow>[^;|\)]*)(\)|;)", 6).Trim().ToLowerInvariant().Equals("wow64");
                // Compares the whole trimmed platform text, lower-cased, against three exact
                // values; anything else, including an empty platform, leaves isMobile false.
                isMobile = platform.ToLowerInvariant().Equals("(rim tablet os") || platform.ToLowerInvariant().Equals("мобильная") || platform.ToLowerInvariant().Equals("compatible");
            }
            else
            {
                // Without a Windows NT section the version is 0.0 and platform and bitness stay
                // null, so SetUserAgentInfo later writes a null architecture.
                systemVersion = new Version();
            }
            // Case-sensitive, unlike the lower-cased check above; the model pattern extends the
            // same prefix to a second parenthesised part whose contents are group 7.
            if (platform == "(rim tablet os")
            {
                model = this.uaString.ParseValueFromRegex(@"\(Windows NT (?<ver>(\d{1,2}\.\d{1,2}|\d{2}))(?<platform>[^;|\)]*);(?<arch>[^_|;|\)]*)[^;|\)]*;(?<wow>[^;|\)]*);[^/]*\((?<model>[^;|\)]*)(\)|;)", 7).Trim();
            }

            #endregion

            Trace.WriteLine($"Detailed From UA,Version = {uaVersion},Platform = {platform},Bitness = {bitness}");
        }

        /// <summary>
        /// platformVersion comes from Environment.OSVersion, not the user agent: 5.1 gives "6.1",
        /// 5.2 gives "6.2", and every other version gives "10.0".
        /// </summary>
        public JObject SetUserAgentInfo()
        {
            string ver;
            switch (Environment.OSVersion.Version.Major)
            {
                case 5:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 1:
                            ver = "6.1";
                            break;
                        case 2:
                            ver = "6.2";
                            break;
                        default:
                            ver = "10.0";
                            break;
                    }
                    break;
                default:
                    ver = "10.0";
                    break;
            }

            var data = new JObject();
            JArray brands = new JArray();
            // The brand is "Google Chrome" whatever coreType was detected; the four-part format
            // prints missing parts as -1, so a parsed "115.0" becomes "115.0.-1.-1".
            brands.Add(new JObject() {
                {"brand","Google Chrome" },
                {"version",String.Format("{0}.{1}.{2}.{3}",
                uaVersion.Major,
                uaVersion.Minor,
                uaVersion.Build,
                uaVersion.Revision) }
            });

            data.Add("brands", brands);

            data.Add("fullVersion", String.Format("{0}.{1}.{2}.{3}",
                uaVersion.Major,
                uaVersion.Minor,
                uaVersion.Build,
                uaVersion.Revision));
            data.Add("platform", "Windows");
            data.Add("platformVersion", ver);
            data.Add("architecture", bitness);
            data.Add("model", "");
            data.Add("mobile", isMobile);
            return data;
        }
    }
}

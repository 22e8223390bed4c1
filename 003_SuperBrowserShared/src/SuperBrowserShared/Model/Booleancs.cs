using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public struct Booleancs
    {
        public static readonly Booleancs True = new Booleancs(true);
        public static readonly Booleancs False = new Booleancs(false);

        public readonly bool Value;

        public Booleancs(bool value)
        {
            Value = value;
        }

        /// <summary>
        /// Lets a bool be passed where Booleancs is expected. There is no conversion back, so read
        /// Value; default(Booleancs) holds false.
        /// </summary>
        public static implicit operator Booleancs(bool value) => new Booleancs(value);
    }
}

using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Run state of a VPN profile together with its Fleck WebSocket server.
    /// </summary>
    public class VPNProfile
    {
        public bool IsStart { get; set; }
        public Fleck.WebSocketServer WebsocketServer { get; set; }
    }
}

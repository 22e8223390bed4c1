using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.IPC
{
    /// <summary>
    /// Gets the messages that plugins and the remote peer send to PluginWSChannel; a returned object is sent back as the reply.
    /// </summary>
    public interface IPluginWSChannelObserver
    {
        JObject OnMessage(Client client, JObject msgInfo);
    }
}

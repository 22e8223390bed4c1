// Stand-in for the Titanium.Web.Proxy package (not served): only the two types that
// IntermediaryChannel names. Its intermediary (MITM) proxy has empty bodies,
// so nothing is called on them.
namespace Titanium.Web.Proxy
{
    public class ProxyServer
    {
    }
}

namespace Titanium.Web.Proxy.EventArguments
{
    public class SessionEventArgsBase
    {
    }
}

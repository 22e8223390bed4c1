// Stand-in for the WebDAV client library the 006 remote names (namespace WebDav; no WebDAV client package is
// served): the members 006 calls, over System.Net.Http (PROPFIND, PROPPATCH, GET with a range, PUT, MKCOL, MOVE,
// DELETE, LOCK/UNLOCK), the multistatus and lock replies read with System.Xml.Linq.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace WebDav
{
    public class WebDavResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public bool IsSuccessful => (int)StatusCode >= 200 && (int)StatusCode < 300;
        public string Description { get; set; }
        public string ETag { get; set; }
    }

    /// <summary>One resource of a PROPFIND reply.</summary>
    public class WebDavResource
    {
        public string Uri { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public bool IsCollection { get; set; }
        public string ETag { get; set; }
        /// <summary>The client's own (dead) properties, by name.</summary>
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>The href of the folder holding the resource ("/a/" for "/a/b" and "/a/b/").</summary>
        public string GetParentUri() => Uri.Substring(0, Uri.TrimEnd('/').LastIndexOf('/') + 1);
    }

    public class PropfindResponse : WebDavResponse
    {
        /// <summary>The status as a number (the shape the folder listing compares).</summary>
        public new int StatusCode => (int)base.StatusCode;
        public List<WebDavResource> Resources { get; } = new List<WebDavResource>();
        public WebDavResource this[int index] => Resources[index];
    }

    public class WebDavStreamResponse : WebDavResponse
    {
        public Stream Stream { get; set; }
        public HttpResponseMessage Response { get; set; }
    }

    public class GetFileParameters
    {
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }

    public static class DocumentPropertiesOld
    {
        public enum LockScopes { Exclusive, Shared }
    }

    public class ActiveLock
    {
        public XmlElement Lockscope { get; set; }
        public XmlElement Owner { get; set; }
        public string Timeout { get; set; }
        public string Depth { get; set; }
        public string Locktype { get; set; }
    }

    public class LockInfo
    {
        public ActiveLock ActiveLock { get; set; }
    }

    public class LockToken
    {
        public string Token { get; set; }
    }

    /// <summary>The lock a LOCK was granted: its token and the server's active lock.</summary>
    public class WebDavSession
    {
        public LockToken LockToken { get; set; }
        public LockInfo LockInfo { get; set; }
    }

    public class LockResponse : WebDavResponse
    {
        public WebDavSession WebDavSession { get; set; }
    }

    /// <summary>A WebDAV property to write with PROPPATCH: a name under the client's namespace and its value.</summary>
    public class PropertySet
    {
        public PropertySet(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    /// <summary>What a PROPFIND asks for besides all properties: the client's own properties and their namespaces (prefix, uri).</summary>
    public class PropfindParameters
    {
        public IReadOnlyCollection<XName> CustomProperties { get; set; }
        public IDictionary<string, string> Namespaces { get; set; }
    }

    public class WebDavClientParams
    {
        public Uri BaseAddress { get; set; }
    }

    public class WebDavClient : IDisposable
    {
        internal static readonly XNamespace D = "DAV:";
        /// <summary>Namespace of the client's own (dead) properties.</summary>
        public const string PropertyNamespace = "urn:virtualfile:";
        private readonly HttpClient http;

        public WebDavClient(Uri baseAddress, ICredentials credentials = null)
        {
            http = new HttpClient(new HttpClientHandler { Credentials = credentials, PreAuthenticate = credentials != null }) { BaseAddress = baseAddress };
        }

        public Uri BaseAddress => http.BaseAddress;

        public WebDavClientParams Params => new WebDavClientParams { BaseAddress = http.BaseAddress };

        protected async Task<HttpResponseMessage> SendAsync(string method, string uri, HttpContent content = null, IDictionary<string, string> headers = null, HttpCompletionOption option = HttpCompletionOption.ResponseContentRead)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), uri) { Content = content };
            foreach (var header in headers ?? new Dictionary<string, string>())
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return await http.SendAsync(request, option);
        }

        private static async Task<T> Answer<T>(HttpResponseMessage response) where T : WebDavResponse, new()
        {
            return new T { StatusCode = response.StatusCode, Description = response.ReasonPhrase, ETag = response.Headers.ETag?.Tag };
        }

        // The server's charset may be quoted ("utf-8"), which ReadAsStringAsync refuses: the body is UTF-8 XML.
        private static async Task<string> Text(HttpResponseMessage response) => Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());

        private static StringContent Xml(XElement body) => new StringContent(new XDocument(body).ToString(), Encoding.UTF8, "application/xml");

        /// <summary>PROPFIND of a resource (depth 0) or a folder and its children (depth 1), with all properties.</summary>
        public Task<PropfindResponse> PropfindAsync(string uri, int depth = 0) => PropfindAsync(uri, depth, new XElement(D + "propfind", new XElement(D + "allprop")));

        /// <summary>PROPFIND of a folder and its children (depth 1), with all properties and the client's own ones.</summary>
        public Task<PropfindResponse> Propfind(string uri, PropfindParameters parameters) => PropfindAsync(uri, 1, new XElement(D + "propfind",
            parameters.Namespaces?.Select(n => new XAttribute(XNamespace.Xmlns + n.Key, n.Value)), new XElement(D + "allprop"),
            new XElement(D + "include", parameters.CustomProperties?.Select(p => new XElement(p)))));

        private async Task<PropfindResponse> PropfindAsync(string uri, int depth, XElement body)
        {
            using (var response = await SendAsync("PROPFIND", uri, Xml(body), new Dictionary<string, string> { ["Depth"] = depth.ToString() }))
            {
                var result = await Answer<PropfindResponse>(response);
                if (response.StatusCode != (HttpStatusCode)207)
                    return result;
                foreach (var item in XDocument.Parse(await Text(response)).Root.Elements(D + "response"))
                {
                    var href = (string)item.Element(D + "href");
                    var resource = new WebDavResource { Uri = href, Name = Uri.UnescapeDataString(href.TrimEnd('/').Split('/').Last()) };
                    foreach (var prop in item.Elements(D + "propstat").Where(p => ((string)p.Element(D + "status") ?? "").Contains(" 200 ")).SelectMany(p => p.Element(D + "prop").Elements()))
                    {
                        if (prop.Name == D + "getcontentlength") resource.Size = long.Parse(prop.Value);
                        else if (prop.Name == D + "creationdate") resource.CreationDate = DateTime.Parse(prop.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                        else if (prop.Name == D + "getlastmodified") resource.LastModifiedDate = DateTime.Parse(prop.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                        else if (prop.Name == D + "resourcetype") resource.IsCollection = prop.Element(D + "collection") != null;
                        else if (prop.Name == D + "getetag") resource.ETag = prop.Value;
                        else if (prop.Name.NamespaceName == PropertyNamespace) resource.Properties[prop.Name.LocalName] = prop.Value;
                    }
                    result.Resources.Add(resource);
                }
                return result;
            }
        }

        /// <summary>GET of length bytes from offset (the whole resource when length is 0 or less).</summary>
        public async Task<WebDavStreamResponse> GetAsync(string uri, long offset = 0, long length = 0, IDictionary<string, string> headers = null)
        {
            headers = new Dictionary<string, string>(headers ?? new Dictionary<string, string>());
            if (offset > 0 || length > 0)
                headers["Range"] = "bytes=" + offset + "-" + (length > 0 ? (offset + length - 1).ToString() : "");
            var response = await SendAsync("GET", uri, null, headers);
            var result = await Answer<WebDavStreamResponse>(response);
            result.Stream = await response.Content.ReadAsStreamAsync();
            return result;
        }

        /// <summary>PUT of the content; with ifMatch the server writes only over that ETag (412 otherwise).</summary>
        public async Task<WebDavResponse> PutAsync(string uri, Stream content, string ifMatch = null, string lockToken = null)
        {
            var headers = new Dictionary<string, string>();
            if (ifMatch != null) headers["If-Match"] = ifMatch;
            if (lockToken != null) headers["If"] = "(<" + lockToken + ">)";
            using (var response = await SendAsync("PUT", uri, new StreamContent(content ?? new MemoryStream()), headers))
                return await Answer<WebDavResponse>(response);
        }

        public Task<WebDavResponse> PutFile(string uri, Stream content) => PutAsync(uri, content);

        public Task<WebDavResponse> PutFile(string uri, byte[] content) => PutAsync(uri, new MemoryStream(content));

        public Task<WebDavResponse> Mkcol(string uri) => MkcolAsync(uri);

        /// <summary>PROPPATCH setting the client's own properties; a multistatus whose property failed is a failure.</summary>
        public async Task<WebDavResponse> PropPatch(string uri, IEnumerable<PropertySet> properties)
        {
            XNamespace ns = PropertyNamespace;
            var body = new XElement(D + "propertyupdate", new XElement(D + "set", new XElement(D + "prop", properties.Select(p => new XElement(ns + p.Name, p.Value)))));
            using (var response = await SendAsync("PROPPATCH", uri, Xml(body)))
            {
                var result = await Answer<WebDavResponse>(response);
                if (response.StatusCode == (HttpStatusCode)207 && !(await Text(response)).Contains(" 200 "))
                    result.StatusCode = HttpStatusCode.Conflict;
                return result;
            }
        }

        public async Task<WebDavResponse> MkcolAsync(string uri)
        {
            using (var response = await SendAsync("MKCOL", uri))
                return await Answer<WebDavResponse>(response);
        }

        public async Task<WebDavResponse> MoveAsync(string sourceUri, string destUri, bool overwrite = false)
        {
            var headers = new Dictionary<string, string> { ["Destination"] = new Uri(http.BaseAddress, destUri).AbsoluteUri, ["Overwrite"] = overwrite ? "T" : "F" };
            using (var response = await SendAsync("MOVE", sourceUri, null, headers))
                return await Answer<WebDavResponse>(response);
        }

        public async Task<WebDavResponse> DeleteAsync(string uri)
        {
            using (var response = await SendAsync("DELETE", uri))
                return await Answer<WebDavResponse>(response);
        }

        /// <summary>GET with the parameters' headers (a Range among them), the body left to read.</summary>
        public async Task<WebDavStreamResponse> DownloadFileAsync(string uri, GetFileParameters parameters, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            foreach (var header in parameters.Headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            var response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            var result = await Answer<WebDavStreamResponse>(response);
            result.Response = response;
            result.Stream = await response.Content.ReadAsStreamAsync();
            return result;
        }

        private static XmlElement Element(XElement element) => element == null ? null : (XmlElement)new XmlDocument().ReadNode(element.CreateReader());

        /// <summary>LOCK of a resource (depth 0) for timeoutSeconds.</summary>
        public async Task<LockResponse> LockAsync(string uri, DocumentPropertiesOld.LockScopes scope, uint timeoutSeconds)
        {
            var body = new XElement(D + "lockinfo",
                new XElement(D + "lockscope", new XElement(D + (scope == DocumentPropertiesOld.LockScopes.Exclusive ? "exclusive" : "shared"))),
                new XElement(D + "locktype", new XElement(D + "write")),
                new XElement(D + "owner", Environment.UserName));
            var headers = new Dictionary<string, string> { ["Timeout"] = "Second-" + timeoutSeconds, ["Depth"] = "0" };
            using (var response = await SendAsync("LOCK", uri, Xml(body), headers))
            {
                var result = await Answer<LockResponse>(response);
                if (!result.IsSuccessful)
                    return result;
                var active = XDocument.Parse(await Text(response)).Descendants(D + "activelock").First();
                result.WebDavSession = new WebDavSession
                {
                    LockToken = new LockToken { Token = response.Headers.TryGetValues("Lock-Token", out var token) ? token.First().Trim('<', '>') : (string)active.Element(D + "locktoken")?.Element(D + "href") },
                    LockInfo = new LockInfo
                    {
                        ActiveLock = new ActiveLock
                        {
                            Lockscope = Element(active.Element(D + "lockscope")),
                            Owner = Element(active.Element(D + "owner")),
                            Timeout = (string)active.Element(D + "timeout"),
                            Depth = (string)active.Element(D + "depth"),
                            Locktype = active.Element(D + "locktype")?.Elements().FirstOrDefault()?.Name.LocalName
                        }
                    }
                };
                return result;
            }
        }

        public async Task<WebDavResponse> UnlockAsync(string uri, string lockToken)
        {
            using (var response = await SendAsync("UNLOCK", uri, null, new Dictionary<string, string> { ["Lock-Token"] = "<" + lockToken + ">" }))
                return await Answer<WebDavResponse>(response);
        }

        public void Dispose() => http.Dispose();
    }
}

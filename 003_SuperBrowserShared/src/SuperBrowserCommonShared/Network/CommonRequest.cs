/*
 * Holds the HTTP verb and one request's settings; the constructor copies each of its eight
 * arguments into the matching public field, without checks or defaults, so a null path, body,
 * callback or headers value is stored just as given.
 */
using System;

namespace SuperBrowserCommonShared.Network
{
    public enum HttpMethod
    {
        GET,
        POST,
    }

    /// <summary>
    /// A queued request to a vendor server: path, callback, body and how it is sent.
    /// </summary>
    public class CommonRequest
    {
        public string Path;
        public Action<bool, string> Callback;
        public string Body;
        public HttpMethod Method;
        public object Headers;
        public int Timeout;
        public int Flags;
        public bool Encrypt;

        /// <summary>
        /// The class only keeps these values; sending the request and reading Timeout, Flags or
        /// Encrypt happen elsewhere.
        /// </summary>
        public CommonRequest(string path, Action<bool, string> callback, string body, HttpMethod method, object headers, int timeout, int flags, bool encrypt)
        {
            Path = path;
            Callback = callback;
            Body = body;
            Method = method;
            Headers = headers;
            Timeout = timeout;
            Flags = flags;
            Encrypt = encrypt;
        }
    }
}

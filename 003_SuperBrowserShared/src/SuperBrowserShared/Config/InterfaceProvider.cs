/*
 * Builds a fresh WebClient per call with the given headers and content type, then picks download
 * or upload by method.
 */
using System;
using System.Net;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Sends one request to an absolute address (Url + path) and returns the answer's bytes.
    /// </summary>
    public class InterfaceProvider
    {
        public string Url { get; set; }

        public byte[] Invoker(string url, string method, WebHeaderCollection headers, string contentType, byte[] body, int timeout)
        {
            using (var client = new WebClient())
            {
                if (headers != null)
                    client.Headers.Add(headers);
                if (contentType != null)
                    client.Headers[HttpRequestHeader.ContentType] = contentType;
                // A relative url throws UriFormatException here.
                var uri = new Uri(url, UriKind.Absolute);
                // A null method or "GET" downloads; any other verb, such as "POST", uploads body
                // with it.
                return method == null || method == "GET" ? client.DownloadData(uri) : client.UploadData(uri, method, body);
            }
        }
    }
}

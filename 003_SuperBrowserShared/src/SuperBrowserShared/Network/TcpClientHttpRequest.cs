/*
 * Models an HTTP exchange over a raw TCP stream. The outer class holds the request settings, the
 * client and stream, and the parsed response. HttpResponse turns raw head bytes into headers, a
 * status code and a length, and its SetStream decodes a chunked and gzip-encoded body. Utils
 * parses header text and searches byte arrays, while GZip and Deflate wrap the framework
 * compressors. RequestProxy, ResponseProxy and IRequestProxy let another sender carry a request as
 * serializable data and return raw bytes. Close and Dispose release the stream before the client.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.IO;
using System.IO.Compression;

namespace SuperBrowserShared.Network
{
    public class TcpClientHttpRequest : IDisposable
    {
        /// <summary>
        /// Leaves every field at its default, so strings and references start null and numbers
        /// start at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TcpClientHttpRequest()
        {
        }

        private TcpClient _client;

        private Stream _stream;

        private Uri _remote;

        private object _close_lock;

        private string _method;

        private string _action;

        private string _charset;

        private string _head;

        private string _data;

        private string _proxyConnection;

        private int _autoSendError;

        private int _timeout;

        private int _maximumAutomaticRedirections;

        private CookieContainer _cookieContainer;

        internal object _cookieContainer_lock;

        private TcpClientHttpRequest.IRequestProxy _proxy;

        private TcpClientHttpRequest.HttpResponse _response;

        private NameValueCollection _headers;

        public long TimeUsed;

        /// <summary>
        /// Closes the stream before the client that produced it, and sets each field to null, so a
        /// second Close or Dispose call does nothing more.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            if (this._stream != null)
            {
                this._stream.Close();
                this._stream = null;
            }
            if (this._client != null)
            {
                this._client.Close();
                this._client = null;
            }
        }

        public string Method
        {
            get
            {
                return this._method;
            }
            set
            {
                this._method = value;
            }
        }

        /// <summary>
        /// Copied into every HttpResponse, which uses it as the URI scheme, so it holds a scheme
        /// name such as "http".
        /// </summary>
        public string Action
        {
            get
            {
                return this._action;
            }
            set
            {
                this._action = value;
            }
        }

        public Uri Address
        {
            get
            {
                return this._remote;
            }
        }

        /// <summary>
        /// Copied into every HttpResponse, but the head, body and Xml text there are always decoded
        /// as UTF-8 whatever this holds.
        /// </summary>
        public string Charset
        {
            get
            {
                return this._charset;
            }
            set
            {
                this._charset = value;
            }
        }

        public string Head
        {
            get
            {
                return this._head;
            }
        }

        public string ProxyConnection
        {
            get
            {
                return this._proxyConnection;
            }
            set
            {
                this._proxyConnection = value;
            }
        }

        public int MaximumAutomaticRedirections
        {
            get
            {
                return this._maximumAutomaticRedirections;
            }
            set
            {
                this._maximumAutomaticRedirections = value;
            }
        }

        public int Timeout
        {
            get
            {
                return this._timeout;
            }
            set
            {
                this._timeout = value;
            }
        }

        public CookieContainer CookieContainer
        {
            get
            {
                return this._cookieContainer;
            }
            set
            {
                this._cookieContainer = value;
            }
        }

        public TcpClientHttpRequest.IRequestProxy Proxy
        {
            get
            {
                return this._proxy;
            }
            set
            {
                this._proxy = value;
            }
        }

        public TcpClientHttpRequest.HttpResponse Response
        {
            get
            {
                return this._response;
            }
        }

        public NameValueCollection Headers
        {
            get
            {
                return this._headers;
            }
        }

        /// <summary>
        /// Dispose only calls Close, so a using block releases the connection the same way an
        /// explicit Close does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Stateless helpers used by HttpResponse: one parses head text into a header collection,
        /// the other finds a byte sequence in a buffer.
        /// </summary>
        public class Utils
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static NameValueCollection ParseHttpRequestHeader(string head)
            {
                // Splitting the whole head into at most three parts gives the first token, the
                // second token and everything else. Only the second token is tested.
                string[] array = head.Split(new char[]
                {
                    ' '
                }, 3);
                NameValueCollection nameValueCollection = new NameValueCollection();
                if (3 == array.Length)
                {
                    // The match stops before the first slash after "://". Splitting it on '/'
                    // gives the scheme with its colon, an empty part and the authority, so
                    // urlParts[2] is the host with any port.
                    Match match = Regex.Match(array[1], "^[A-Za-z][A-Za-z0-9+-.]*://[^/]+");
                    if (match.Success)
                    {
                        string[] urlParts = match.Value.Split(new char[]
                        {
                            '/'
                        }, 4);
                        nameValueCollection.Add("remote_addr", urlParts[2]);
                    }
                }
                // Each non-empty CRLF-separated line is tried as a header, and empty lines such as
                // the blank line ending a head are dropped by RemoveEmptyEntries.
                foreach (string text in head.Split(new string[]
                {
                    "\r\n"
                }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Splits only at the first colon, so "Host: a:80" gives "Host" = "a:80". Lines
                    // without a colon, such as a status line, are skipped. A repeated name is
                    // added again, and NameValueCollection returns it comma-joined.
                    string[] items = text.Split(new char[]
                    {
                        ':'
                    }, 2);
                    if (2 == items.Length)
                    {
                        nameValueCollection.Add(items[0].Trim(), items[1].Trim());
                    }
                }
                return nameValueCollection;
            }

            /// <summary>
            /// Returns the index of the first occurrence of find in source at or after startIndex.
            /// It returns -1 when there is no occurrence or when a partial match reaches the end of
            /// source. find must hold at least one byte, because find[0] is read without a check.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static int findBytes(byte[] source, byte[] find, int startIndex)
            {
                if (startIndex < source.Length)
                {
                    for (int i = startIndex; i < source.Length; i++)
                    {
                        // A candidate start is any byte equal to find[0]. The inner loop then
                        // compares the remaining bytes one by one.
                        if (find[0] == source[i])
                        {
                            int matchLength = 1;
                            while (find.Length > matchLength)
                            {
                                if (i + matchLength >= source.Length)
                                {
                                    return -1;
                                }
                                if (find[matchLength] != source[i + matchLength])
                                {
                                    // On a mismatch the outer loop resumes at i + 1, so candidates
                                    // that overlap the failed one are still checked.
                                    break;
                                }
                                matchLength++;
                            }
                            // For source "ab\r\nc" and find "\r\n", the outer loop stops at i = 2,
                            // matchLength rises to 2, and 2 is returned.
                            if (find.Length <= matchLength)
                            {
                                return i;
                            }
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Compresses and decompresses whole buffers in gzip format. HttpResponse.SetStream uses
        /// Decompress for a gzip-encoded body.
        /// </summary>
        public static class GZip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Decompress(Stream stream)
            {
                // The GZipStream is created without leaveOpen, so disposing it also closes the
                // caller's stream.
                using (GZipStream gzipStream = new GZipStream(stream, CompressionMode.Decompress))
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        // Reads the compressed data to its end, so the whole decompressed result
                        // is held in memory. Invalid gzip data throws here.
                        gzipStream.CopyTo(output);
                        return output.ToArray();
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Decompress(byte[] bt)
            {
                // Wraps bt in a MemoryStream. The inner Decompress closes it and the using block
                // disposes it again, which a MemoryStream tolerates.
                using (MemoryStream memoryStream = new MemoryStream(bt))
                {
                    return GZip.Decompress(memoryStream);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Compress(string text)
            {
                // The text is encoded as UTF-8 before compression, so the decompressed bytes must
                // be decoded as UTF-8 to get the same text back.
                return GZip.Compress(Encoding.UTF8.GetBytes(text));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Compress(byte[] bt)
            {
                return GZip.Compress(bt, 0, bt.Length);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Compress(byte[] bt, int startIndex, int length)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // leaveOpen keeps the MemoryStream usable after the GZipStream is disposed.
                    // Disposing it writes the gzip footer, which must happen before ToArray.
                    using (GZipStream gzipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                    {
                        // Writes length bytes starting at startIndex, so that range must lie
                        // inside bt.
                        gzipStream.Write(bt, startIndex, length);
                    }
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Same interface as GZip, but it produces and reads raw deflate data without the gzip
        /// header and checksum, so the two formats cannot be mixed.
        /// </summary>
        public static class Deflate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Decompress(Stream stream)
            {
                // Disposing the DeflateStream also closes the passed stream.
                using (DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        // Invalid deflate data throws while it is copied out.
                        deflateStream.CopyTo(output);
                        return output.ToArray();
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Decompress(byte[] bt)
            {
                // Same wrapping as GZip.Decompress(byte[]): the inner call closes the MemoryStream
                // before the using block disposes it.
                using (MemoryStream memoryStream = new MemoryStream(bt))
                {
                    return Deflate.Decompress(memoryStream);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Compress(string text)
            {
                // UTF-8 encoding, as in GZip.Compress(string).
                return Deflate.Compress(Encoding.UTF8.GetBytes(text));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Compress(byte[] bt)
            {
                return Deflate.Compress(bt, 0, bt.Length);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] Compress(byte[] bt, int startIndex, int length)
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Same pattern as GZip.Compress: the DeflateStream must be disposed first so
                    // that all compressed data is flushed into the MemoryStream.
                    using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress, true))
                    {
                        deflateStream.Write(bt, startIndex, length);
                    }
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Serializable request settings handed to an IRequestProxy.
        /// </summary>
        [Serializable]
        public class RequestProxy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RequestProxy()
            {
            }

            /// <summary>
            /// Holds the outer request's method, action, charset, head, data, connection, timeout
            /// and redirect settings as plain values, so they can be serialized.
            /// </summary>
            private string _method;

            private string _action;

            private string _charset;

            private string _head;

            private string _data;

            private string _connection;

            private int _timeout;

            private int _maximumAutomaticRedirections;

            public string Method
            {
                get
                {
                    return this._method;
                }
                set
                {
                    this._method = value;
                }
            }

            public string Action
            {
                get
                {
                    return this._action;
                }
                set
                {
                    this._action = value;
                }
            }

            public string Charset
            {
                get
                {
                    return this._charset;
                }
                set
                {
                    this._charset = value;
                }
            }

            public string Head
            {
                get
                {
                    return this._head;
                }
                set
                {
                    this._head = value;
                }
            }

            public string Data
            {
                get
                {
                    return this._data;
                }
                set
                {
                    this._data = value;
                }
            }

            public string Connection
            {
                get
                {
                    return this._connection;
                }
                set
                {
                    this._connection = value;
                }
            }

            public int Timeout
            {
                get
                {
                    return this._timeout;
                }
                set
                {
                    this._timeout = value;
                }
            }

            public int MaximumAutomaticRedirections
            {
                get
                {
                    return this._maximumAutomaticRedirections;
                }
                set
                {
                    this._maximumAutomaticRedirections = value;
                }
            }
        }

        /// <summary>
        /// Serializable result from an IRequestProxy, with the response head and body kept as raw
        /// bytes.
        /// </summary>
        [Serializable]
        public class ResponseProxy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public ResponseProxy()
            {
            }

            /// <summary>
            /// The request's method, action and head are carried alongside the raw response bytes,
            /// so one ResponseProxy describes both sides of a single exchange.
            /// </summary>
            private string _requestMethod;

            private string _requestAction;

            private string _requestHead;

            /// <summary>
            /// Unparsed head bytes, in the form the HttpResponse constructor accepts. The body
            /// bytes in Response are in the form SetStream accepts.
            /// </summary>
            private byte[] _responseHead;

            private byte[] _response;

            public string RequestMethod
            {
                get
                {
                    return this._requestMethod;
                }
                set
                {
                    this._requestMethod = value;
                }
            }

            public string RequestAction
            {
                get
                {
                    return this._requestAction;
                }
                set
                {
                    this._requestAction = value;
                }
            }

            public string RequestHead
            {
                get
                {
                    return this._requestHead;
                }
                set
                {
                    this._requestHead = value;
                }
            }

            public byte[] ResponseHead
            {
                get
                {
                    return this._responseHead;
                }
                set
                {
                    this._responseHead = value;
                }
            }

            public byte[] Response
            {
                get
                {
                    return this._response;
                }
                set
                {
                    this._response = value;
                }
            }
        }

        /// <summary>
        /// Parsed view of one response. The constructor reads the head, SetStream then decodes and
        /// stores the body, and the other members read the result. GetStream returns null until
        /// SetStream has run, and Save and Xml also depend on the stored body.
        /// </summary>
        public class HttpResponse
        {
            /// <summary>
            /// Copied from the request's Action. Address and TranslateUrlToAbsolute use it as the
            /// URI scheme.
            /// </summary>
            private string _action;

            private string _method;

            private string _charset;

            private string _head;

            private string _contentEncoding;

            private int _contentLength;

            /// <summary>
            /// Set from the decoded body length in SetStream, and only when that body is non-empty.
            /// </summary>
            private int _received;

            private string _contentType;

            private string _server;

            private NameValueCollection _headers;

            private HttpStatusCode _statusCode;

            /// <summary>
            /// Body bytes after de-chunking and gzip decoding. It is null until SetStream runs.
            /// </summary>
            private byte[] _stream;

            /// <summary>
            /// Cache for the Xml property. Once filled, it is never recomputed, even if SetStream
            /// stores a new body.
            /// </summary>
            private string _xml;

            /// <summary>
            /// Decodes the head as UTF-8 and copies method, action and charset from the request, so
            /// later changes to the request do not reach this response.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public HttpResponse(TcpClientHttpRequest ie, byte[] headBytes)
            {
                string @string = Encoding.UTF8.GetString(headBytes);
                this._method = ie.Method;
                this._action = ie.Action;
                this._charset = ie.Charset;
                this._head = @string;
                // Reuses the request-head parser. remote_addr is set only when the head's second
                // token is an absolute URL, which a status line such as "HTTP/1.1 200 OK" does not
                // have.
                NameValueCollection nameValueCollection = TcpClientHttpRequest.Utils.ParseHttpRequestHeader(@string);
                this._headers = nameValueCollection;
                // NameValueCollection lookups here ignore case, so a "content-encoding" line
                // matches too. A missing header gives null.
                this._contentEncoding = nameValueCollection["Content-Encoding"];
                // Convert.ToInt32 returns 0 for a missing (null) header and throws for non-numeric
                // text.
                this._contentLength = Convert.ToInt32(nameValueCollection["Content-Length"]);
                this._contentType = nameValueCollection["Content-Type"];
                this._server = nameValueCollection["Server"];
                // "HTTP/1.1 404 Not Found" splits into three parts, and its second token, 404,
                // becomes HttpStatusCode.NotFound.
                string[] statusLine = @string.Split(new char[]
                {
                    ' '
                }, 3);
                int statusCode;
                // If the status line has no numeric second token, StatusCode keeps its default
                // value of 0.
                if (statusLine.Length > 1 && int.TryParse(statusLine[1], out statusCode))
                {
                    // Any integer is cast, including codes that have no named HttpStatusCode
                    // member.
                    this._statusCode = (HttpStatusCode)statusCode;
                }
                this._stream = null;
            }

            /// <summary>
            /// Stores the response body. It de-chunks the body, then un-gzips it, in that order,
            /// because the chunk framing wraps the compressed bytes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetStream(byte[] bodyBytes)
            {
                // Reads the parsed header, so it is null when the head has no Transfer-Encoding
                // line.
                string transferEncoding = this.TransferEncoding;
                if (transferEncoding != null)
                {
                    // The match is exact and case-sensitive, so only the lowercase value "chunked"
                    // is decoded. Any other value leaves the body as it is.
                    if (transferEncoding == "chunked")
                    {
                        MemoryStream memoryStream = new MemoryStream();
                        // CRLF as bytes. Utils.findBytes searches for it to find the end of each
                        // size line.
                        byte[] lineEnd = Encoding.UTF8.GetBytes("\r\n");
                        int cursor = 0;
                        for (; ; )
                        {
                            // Each pass reads a hex size line that ends in CRLF. A missing CRLF, a
                            // zero size or a negative size ends decoding with whatever has been
                            // copied so far.
                            int sizeLineEnd = Utils.findBytes(bodyBytes, lineEnd, cursor);
                            // Once the cursor passes the end of the body, findBytes returns -1 and
                            // the loop ends. Anything after the zero-size chunk, such as trailers,
                            // is never copied.
                            if (sizeLineEnd < 0)
                                break;

                            string @string = Encoding.UTF8.GetString(bodyBytes, cursor, sizeLineEnd - cursor);
                            // Parses the size as hex, so "1a" means 26 bytes. A size line with
                            // extensions or other non-hex text throws FormatException.
                            int chunkSize = Convert.ToInt32(@string, 16);
                            if (0 == chunkSize) // Terminate with the 0-length chunk
                                break;
                            // Convert.ToInt32 with base 16 reads "ffffffff" as -1, so a size with
                            // its top bit set stops decoding here.
                            if (chunkSize < 0)
                                break;

                            // Caps the chunk size to the bytes left after the size line, so a
                            // truncated body copies only what arrived. For
                            // "5\r\nhello\r\n0\r\n\r\n" the first pass finds CRLF at 1, reads size
                            // 5, copies bytes 3 to 7 ("hello") and moves the cursor to 1 + 2 + 5 +
                            // 2 = 10.
                            chunkSize = Math.Min(chunkSize, Math.Max(0, bodyBytes.Length - sizeLineEnd - 2));
                            memoryStream.Write(bodyBytes, sizeLineEnd + 2, chunkSize);
                            // The next size line starts after this chunk's data and its trailing
                            // CRLF.
                            cursor = sizeLineEnd + 2 + chunkSize + 2;
                        }
                        bodyBytes = memoryStream.ToArray();
                    }
                }
                // Without chunked encoding, the body is stored exactly as given.
                this._stream = bodyBytes;
                // ContentLength is reset to the actual byte count, so it no longer reflects the
                // header value.
                if (this._contentLength != this._stream.Length)
                {
                    this._contentLength = this._stream.Length;
                }
                // Clears Transfer-Encoding in the header collection, so a second SetStream call
                // does not try to de-chunk the already decoded bytes.
                this.TransferEncoding = null;
                // Only an exact "gzip" value is decompressed. Afterwards the head text is
                // rewritten so that it no longer claims gzip and its Content-Length matches the
                // decompressed size.
                if ("gzip" == this._contentEncoding)
                {
                    // Invalid gzip data throws here, after _stream, ContentLength and
                    // TransferEncoding have already been updated.
                    this._stream = TcpClientHttpRequest.GZip.Decompress(this._stream);
                    this._contentLength = this._stream.Length;
                    this._head = this._head.Replace("Content-Encoding: gzip", "");
                    // Every "Content-Length: digits" match is rewritten, so a 120-byte gzip body
                    // that inflates to 500 bytes changes "Content-Length: 120" to "Content-Length:
                    // 500". Only the Head text changes, and the Headers collection keeps the
                    // values parsed by the constructor.
                    this._head = Regex.Replace(this._head, "Content-Length: [0-9]*", "Content-Length: " + this._contentLength);
                }
                // Cleared after handling, so ContentEncoding is null after any SetStream call,
                // whether or not the body was decoded.
                this._contentEncoding = null;
                // Received is left unchanged for an empty body.
                if (this._stream != null && this._stream.Length > 0)
                {
                    this.Received = this._stream.Length;
                }
            }

            /// <summary>
            /// Returns the stored array itself, so changes made by the caller show up in later
            /// reads and in Save.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] GetStream()
            {
                return this._stream;
            }

            /// <summary>
            /// Writes the body to filename, replacing any existing file. An extension of exactly
            /// ".zip", compared case-sensitively, takes the first branch, which writes _stream as
            /// it is. Any other name takes the second branch, which writes an empty file when there
            /// is no body.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Save(string filename)
            {
                string extension = Path.GetExtension(filename);
                FileStream fileStream = null;
                if (extension == ".zip")
                {
                    fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                    fileStream.Write(this._stream, 0, this._stream.Length);
                    fileStream.Flush();
                    fileStream.Close();
                    return;
                }
                byte[] array = this._stream;
                if (this._stream == null)
                {
                    array = new byte[0];
                }
                fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
                fileStream.Write(array, 0, array.Length);
                fileStream.Flush();
                fileStream.Close();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string TranslateUrlToAbsolute(string url)
            {
                if (!(url == "") && !Regex.Match(url, "^[a-zA-Z]*://([0-9A-Za-z][0-9A-Za-z-]*.?)*(/[0-9A-Za-z./?%&=-]*)?").Success)
                {
                    if (url.StartsWith("/"))
                    {
                        return string.Concat(new string[]
                        {
                            this._action,
                            "://",
                            this._headers["remote_addr"],
                            url
                        });
                    }
                    string text = this._action + "://" + this._headers["remote_addr"];
                    if (-1 != url.IndexOf('/'))
                    {
                        if (url.Substring(url.IndexOf('/')).Contains('/'))
                        {
                            string[] array = (this._headers["remote_addr"] ?? "").Split(new char[]
                            {
                                '/'
                            }, 2);
                            if (2 == array.Length)
                            {
                                text = text + "/" + array[1];
                            }
                            if (!text.EndsWith("/"))
                            {
                                text += "/";
                            }
                        }
                        // A url that already begins with the slash-terminated base is returned as
                        // it is, rather than having the base added a second time.
                        if (url.StartsWith(text))
                        {
                            return url;
                        }
                    }
                    if (!text.EndsWith("/"))
                    {
                        text += "/";
                    }
                    return text + url;
                }
                return url;
            }

            public string Xml
            {
                get
                {
                    // The decoded text is cached on first access. Later calls return it only if it
                    // starts with the XML declaration, and return null otherwise.
                    if (this._xml == null)
                    {
                        // HtmlDecode turns entities such as &lt; into characters before the
                        // declaration check, so an entity-encoded XML document is returned in
                        // decoded form.
                        this._xml = WebUtility.HtmlDecode(Encoding.UTF8.GetString(this._stream));
                    }
                    if (this._xml.StartsWith("<?xml"))
                    {
                        return this._xml;
                    }
                    return null;
                }
            }

            public string Method
            {
                get
                {
                    return this._method;
                }
            }

            public string Action
            {
                get
                {
                    return this._action;
                }
            }

            /// <summary>
            /// Builds a new Uri on every read. Without a remote_addr, the text has no host, and the
            /// Uri constructor throws UriFormatException.
            /// </summary>
            public Uri Address
            {
                get
                {
                    // Action is used as the URI scheme, so it must be a scheme name such as
                    // "http".
                    return new Uri(this._action + "://" + this._headers["remote_addr"]);
                }
            }

            public string Charset
            {
                get
                {
                    return this._charset;
                }
            }

            public string Head
            {
                get
                {
                    return this._head;
                }
            }

            public string ContentEncoding
            {
                get
                {
                    return this._contentEncoding;
                }
            }

            /// <summary>
            /// Before SetStream, this is the Content-Length header value, or 0 when the header is
            /// absent. After SetStream, it is the length of the decoded body.
            /// </summary>
            public int ContentLength
            {
                get
                {
                    return this._contentLength;
                }
            }

            /// <summary>
            /// The internal setter means only code in this assembly, such as SetStream, can change
            /// it.
            /// </summary>
            public int Received
            {
                get
                {
                    return this._received;
                }
                internal set
                {
                    this._received = value;
                }
            }

            public string ContentType
            {
                get
                {
                    return this._contentType;
                }
            }

            public string Server
            {
                get
                {
                    return this._server;
                }
            }

            /// <summary>
            /// This is the live collection, not a copy. SetStream clears its Transfer-Encoding
            /// entry, and Address and TranslateUrlToAbsolute read remote_addr from it.
            /// </summary>
            public NameValueCollection Headers
            {
                get
                {
                    return this._headers;
                }
            }

            public HttpStatusCode StatusCode
            {
                get
                {
                    return this._statusCode;
                }
            }

            /// <summary>
            /// Assigning null keeps the key in Headers, but the getter then returns null, which
            /// SetStream relies on to skip de-chunking.
            /// </summary>
            public string TransferEncoding
            {
                get
                {
                    return this._headers["Transfer-Encoding"];
                }
                set
                {
                    // Writes straight into the parsed header collection, so Headers reflects the
                    // change.
                    this._headers["Transfer-Encoding"] = value;
                }
            }
        }

        /// <summary>
        /// Pluggable sender that takes a serializable request description and returns the raw
        /// response head and body bytes.
        /// </summary>
        public interface IRequestProxy
        {
            TcpClientHttpRequest.ResponseProxy Send(TcpClientHttpRequest.RequestProxy request);
        }
    }
}

/*
 * Adapts HTTP traffic by overriding BaseHttpDecorator hooks: it adds shared header parameters,
 * remaps URLs to test or rotating hosts, wraps POST bodies in an encrypted envelope and decrypts
 * responses. The two body hooks pair up. DecorateRequestBody sends a fresh AES session key,
 * TEA-encrypted, alongside the encrypted token. DecorateResponseBody TEA-decrypts a key taken from
 * a response header and uses it to AES-decrypt the body. Each POST also writes its padding mode
 * into static AESCryptoUtil state, and failed requests are recorded through RequestErrorHolder.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;

namespace SuperBrowserShared.Network
{
    public  class BuryHttpDecorator : BaseHttpDecorator
    {
        private static readonly string TAG = "BuryHttpDecorator";

        public override string[][] DecorateRequestHeaders(string[][] headers, string absoluteUrl)
        {
            return NetHeaderParam.AddHeader(headers);
        }

        public override string DecorateUrl(string url, string method,string oldUrl=null)
        {
            // The test-host rewrite applies when no host list exists or the list is empty; only a
            // non-empty list turns it off and enables host rotation below.
            bool useTest = true;
            // The method name is upper-cased before lookup, so "post" and "POST" reach the same
            // host list.
            var hosts = NetHeaderHost.getHostsIgnoreNull(method.ToUpper());
            if (hosts != null)
                useTest = hosts.isEmpty();
            if (useTest)
            {
                var host = NetUrlHost.TEST_HOST;
                // Replace leaves a URL that does not contain TEST_HOST unchanged.
                url = url.Replace(host, NetUrlHost.USE_LOGON_TEST_HOST ? NetUrlHost.LOGON_TEST_HOST : NetUrlHost.FORMAL_ADVERTISE_HOST);
            }
            url = StringUtil.fixHttpFormat(url);
            if (hosts != null && (!hosts.isEmpty()))
            {
                // Only a non-negative index from the host list triggers the host swap.
                int index = hosts.getUrlindex(url);
                if (index >= 0)
                {
                    // Everything before the first '/' is taken as the host part; a URL with no '/'
                    // makes IndexOf return -1 and Substring throw ArgumentOutOfRangeException.
                    string host = url.Substring(0, url.IndexOf('/'));
                    url = url.Replace(host, hosts.getnextUrl(index));
                    url = hosts.RecodeFmodURL(url, index);
                }
            }
            return url;
        }
        private static string SpecialAESEncryptString(object data, object key)
        {
            // The casts throw InvalidCastException if either argument is not a string.
            return AESCryptoUtil.EncryptS((string)data, (string)key);
        }
        public override string DecorateRequestBody(string url, string method, string body, ref string data, string[][] heads, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            bool post = method.Equals(CSharpHttpMethod.Post);
            if (post)
            {
                // An empty or null POST body becomes "{}", so there is always a payload to
                // encrypt.
                if (body.IsNullOrEmpty())
                    body = "{}";//空包
                AESCryptoUtil.SecKey seckey = new AESCryptoUtil.SecKey();

                // NowMode is static, so this padding choice stays in effect for later callers too.
                AESCryptoUtil.NowMode = paddingMode;
                // The per-request SecKey encrypts the body, then the result is encrypted again
                // with SPECIAL_KEY to form the token.
                string encrypt = seckey.set(body);
                string token = SpecialAESEncryptString(encrypt, AESCryptoUtil.SPECIAL_KEY);
                Dictionary<string, dynamic> args = new Dictionary<string, dynamic>();
                args[V100PostBodyIndex.TOKEN_INDEX] = token;
                // The session key travels beside the token, TEA-encrypted and encoded, so the
                // server can recover it; the JSON body then holds only these two fields.
                args[V100SecKeyDefine.SECKEY] = TeaCrypto.TeaHelpers.blockTEAEncryptAndEncode(seckey.get(), TEA_KEY);
                body = JsonConvert.SerializeObject(args);

            }
            else
            {
                // Non-POST requests carry no body, whatever the caller passed.
                body = "";
            }

            return base.DecorateRequestBody(url,method,body,ref data,heads, paddingMode);
        }

        public override string DecorateResponseBody(string url, string method, string[][] requestHeaders, string requestBody, string responseBody, string responseStatusCode, string[][] responseHeaders)
        {
            if (responseHeaders != null)
            {
                foreach (String[] responseHeader in responseHeaders)
                {
                    // For non-POST methods this loop decrypts nothing, but the 404 check below
                    // still runs.
                    bool post = method.Equals(CSharpHttpMethod.Post);
                    if (post)
                    {
                        if (responseHeader[0].Equals(V100SecKeyDefine.SECKEY_INDEX))
                        {
                            string decodedSeckey;
                            try
                            {
                                decodedSeckey = TeaCrypto.TeaHelpers.blockTEADecrypt(responseHeader[1], TEA_KEY);
                            }
                            catch (Exception) { return responseBody; }
                            if (!decodedSeckey.IsNullOrEmpty())
                            {
                                // The body is URL-decoded before AES decryption.
                                responseBody = HttpUtility.UrlDecode(responseBody);
                                try
                                {
                                    responseBody = AESCryptoUtil.DecryptS(responseBody, decodedSeckey);
                                    return responseBody;
                                }
                                catch (Exception e)
                                {
                                    // A failed decryption is only logged; the loop goes on and the
                                    // body falls through to the checks below.
                                    Logs.e(e);
                                }
                            }

                        }
                    }
                }
                // Each header becomes "name value", so the prefixed lookups below can search a
                // single string array.
                var headerList = new List<string>();
                foreach (var responseHeader in responseHeaders)
                {
                    headerList.Add(responseHeader[0] + " " + responseHeader[1]);
                }
                string responseStatusMaessage = StringUtil.extractString("Status:", "", headerList.ToArray());
                string httpXCache = StringUtil.extractString("X-Cache:", "", headerList.ToArray());
                string httpServer = StringUtil.extractString("Server:", "", headerList.ToArray());
                // A 404 whose Status, X-Cache and Server headers all contain these exact values is
                // replaced by a fixed JSON response with an empty body.
                if (responseStatusCode == "404" && responseStatusMaessage.Contains("File not found." )
                    && httpXCache.Contains("MISS from node001") && httpServer.Contains("AIF-ROI"))
                {
                    return "{\"headers\": {\"Status\": 404},\"body\": {},\"request\": {\"method\": \"GET\"}}";
                }
            }

            return responseBody;
        }

        public override void OnRequestError(string url, string method, string requestBody, string message, bool timeout,
            bool isConnectInternet)
        {
            var requestHolder = new RequestErrorHolder();
            requestHolder.AddErrorRequestHistory(url, method, requestBody);
            // The error message is wrapped twice in JsonEx before "msg" is read; only a non-empty
            // msg is stored as an error message.
            var httpObj = new JsonEx(new JsonEx(message));
            string error = httpObj.getString("msg");
            if (!error.IsNullOrEmpty())
                requestHolder.AddErrorMessage(url, method, error);
        }

        public override SecKeyType SecKeyType()
        {
            return Network.SecKeyType.V100;
        }


        public override bool UsedRust(string url)
        {
            // Returns true for every URL.
            return true;
        }
    }
}

// Stand-in for BestHTTP v2 (HTTPRequest, HTTPMethods, AsyncHTTPException): requests are sent with System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect }

    public sealed class AsyncHTTPException : Exception
    {
        public AsyncHTTPException(int statusCode, string message, string content) : base(message)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public int StatusCode { get; }
        public string Content { get; }
    }

    public sealed class HTTPRequest
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All })
        {
            Timeout = TimeSpan.FromSeconds(60)
        };

        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType)
        {
            Uri = uri;
            MethodType = methodType;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; set; }
        public byte[] RawData { get; set; }
        public bool DisableCache { get; set; }

        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        // Answers the body of a 2xx response; anything else throws AsyncHTTPException (status 0 when no answer came). The
        // answer comes back later, never within the call (as BestHTTP's callbacks come on a later frame), however fast the server.
        public async Task<string> GetAsStringAsync(CancellationToken token = default)
        {
            await Task.Yield();
            using (var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri))
            {
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                foreach (var header in headers)
                {
                    if (string.Equals(header.Key, "Accept-Encoding", StringComparison.OrdinalIgnoreCase)) continue;
                    // With RawData null, a content header such as Content-Type is silently dropped
                    // here, whereas BestHTTP sends every header added to the request.
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                if (DisableCache) message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };

                HttpResponseMessage response;
                try
                {
                    response = await Client.SendAsync(message, token).ConfigureAwait(false);
                }
                catch (Exception e) when (!token.IsCancellationRequested && (e is HttpRequestException || e is TaskCanceledException))
                {
                    throw new AsyncHTTPException(0, "Request Finished with Error! " + e.Message, null);
                }
                using (response)
                {
                    var content = await response.Content.ReadAsStringAsync(token).ConfigureAwait(false);
                    var code = (int)response.StatusCode;
                    if (code < 200 || code > 299)
                        throw new AsyncHTTPException(code, $"Request Finished Successfully, but the server sent an error. Status Code: {code}-{response.ReasonPhrase} Message: {content}", content);
                    return content;
                }
            }
        }
    }
}

namespace BestHTTP.Core { }
namespace BestHTTP.SignalRCore { }
namespace BestHTTP.SignalRCore.Messages { }
namespace BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509.Qualified { }

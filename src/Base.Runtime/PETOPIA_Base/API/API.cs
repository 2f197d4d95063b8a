/*
 * A base HTTP client for game services that sends JSON requests through BestHTTP and returns
 * either the raw response text, a parsed JObject or a typed value picked out of it. Subclasses
 * supply the target by overriding BaseUrl and an optional header through Authorization. Typed
 * calls flow Request<T> to RequestJObject to RequestRawString, which prefixes BaseUrl; the
 * parallel RequestRaw<T>, RequestJObjectRaw and RequestRaw chain takes an absolute URL instead.
 * Static shared service instances and helpers for post bodies and SHA-256 hex digests live here
 * too.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading;
using BestHTTP;
using BestHTTP.Core;
using UnityEngine.Networking;
using System.Net;


/// <summary>
/// Matches a response envelope with a status flag, message, error code and a typed payload under
/// "data".
/// </summary>
public class RestfulDataWrapper<T>
{
    public bool status;
    public string message;
    public string error_code;

    public T data;
}

public class API
{
    /// <summary>
    /// Shared service clients, each created once when API is first initialised; APIMiraiID is not
    /// readonly, so it can be replaced at runtime.
    /// </summary>
    public static readonly APIGame APIGame = new APIGame();
    public static APIMiraiID APIMiraiID = new APIMiraiID();
    public static readonly APIMiraiHub APIMiraiHub = new APIMiraiHub();
    public static readonly APIQuest APIQuest = new APIQuest();
    public static readonly APITracking Tracking = new APITracking();
    public static readonly APIArena Arena = new APIArena();

    /// <summary>
    /// Read as "HeaderName:value" and split on ':'. For example "Authorization:abc" sends header
    /// Authorization with value abc. Null or empty sends no header, and so does a value with a
    /// second colon, since that splits into more than two parts.
    /// </summary>
    protected virtual string Authorization => null;

    /// <summary>
    /// Concatenated in front of the relative path in RequestRawString; the null default leaves only
    /// the path.
    /// </summary>
    protected virtual string BaseUrl => null;

    /// <summary>
    /// Same token selection as Request&lt;T&gt;, but the path must already be an absolute URL.
    /// </summary>
    protected async UniTask<T> RequestRaw<T>(
          string path,
          string selectToken = "",
          object data = null,
          HTTPMethods method = HTTPMethods.Options,
          CancellationToken cancellationToken = default)
    {
        JObject jsonResponse = await RequestJObjectRaw(path, data, method, cancellationToken);
        // An empty selectToken maps the whole object. Otherwise SelectToken looks up a path such
        // as "data", and a missing path gives null.
        JToken selectedToken = string.IsNullOrEmpty(selectToken) ? jsonResponse : jsonResponse.SelectToken(selectToken);
        // A missing token yields default(T) (null or zero) rather than throwing.
        return selectedToken == null ? default(T) : selectedToken.ToObject<T>();
    }

    protected async UniTask<JObject> RequestJObjectRaw(
        string path,
        object data = null,
        HTTPMethods method = HTTPMethods.Options,
        CancellationToken cancellationToken = default)
    {
        string response = await RequestRaw(path, data, method, cancellationToken);
        // JObject.Parse throws if the body is not a JSON object, for example a top-level array or
        // plain text.
        return JObject.Parse(response);
    }


    /// <summary>
    /// new Uri throws on a relative path, so callers pass a full URL here; BaseUrl is not applied.
    /// </summary>
    protected async UniTask<string> RequestRaw(
      string path,
      object data = null,
      HTTPMethods method = HTTPMethods.Options,
      CancellationToken cancellationToken = default)
    {
        Uri uri = new Uri(path);
        // Options acts as "choose for me": with no body it becomes GET, with a body POST. Any
        // other method is used as given.
        HTTPRequest httpRequest = new HTTPRequest(uri, method != HTTPMethods.Options ? method :
            (data == null ? HTTPMethods.Get : HTTPMethods.Post));
        httpRequest.AddHeader("Accept-Encoding", "gzip");

        string authorization = Authorization;
        if (!string.IsNullOrEmpty(authorization))
        {
            var authorizationSplits = authorization.Split(':');
            if (authorizationSplits.Length == 2 && authorizationSplits[1] != "")
            {
                httpRequest.AddHeader(authorizationSplits[0], authorizationSplits[1]);
            }
        }
        // Kept even when empty so the log line below can include the body.
        string jsonData = "";
        if (data != null)
        {
            jsonData = JsonConvert.SerializeObject(data);
            httpRequest.AddHeader("Content-Type", "application/json");
            // The body is the Newtonsoft JSON of data, sent as UTF-8 bytes.
            httpRequest.RawData = Encoding.UTF8.GetBytes(jsonData);
        }

        httpRequest.DisableCache = true;

        try
        {
            UnityEngine.Debug.LogWarning($"[{httpRequest.MethodType}]{httpRequest.Uri}{jsonData}");
            // Failures come back as exceptions. An AsyncHTTPException carries the HTTP status and
            // body read below.
            var responseString = await httpRequest.GetAsStringAsync(cancellationToken);
            UnityEngine.Debug.LogWarning(responseString);
            return responseString;
        }
        catch (Exception ex)
        {
            // -1 marks failures that have no HTTP status, such as cancellation or network errors.
            int statusCode = -1;
            string content = ex.Message;
            if (ex is AsyncHTTPException httpEx)
            {
                statusCode = httpEx.StatusCode;
                content += " " + httpEx.Content;
            }
            UnityEngine.Debug.LogError($"[ERROR-API] {path} : {statusCode} - {content}");

            // The exception still reaches the caller after logging, so every await of this chain
            // must handle it.
            throw;
        }
    }


    /// <summary>
    /// Typed entry point for relative paths: the response is parsed, then narrowed by selectToken,
    /// then converted with ToObject&lt;T&gt;.
    /// </summary>
    protected async UniTask<T> Request<T>(
         string path,
         string selectToken = "",
         object data = null,
         HTTPMethods method = HTTPMethods.Options,
         CancellationToken cancellationToken = default)
    {
        JObject jsonResponse = await RequestJObject(path, data, method, cancellationToken);
        JToken selectedToken = string.IsNullOrEmpty(selectToken) ? jsonResponse : jsonResponse.SelectToken(selectToken);
        return selectedToken == null ? default(T) : selectedToken.ToObject<T>();
    }

    protected async UniTask<JObject> RequestJObject(
        string path,
        object data = null,
        HTTPMethods method = HTTPMethods.Options,
        CancellationToken cancellationToken = default)
    {
        // Parsing is separate from sending, so RequestRawString can still be used for responses
        // that are not objects.
        string response = await RequestRawString(path, data, method, cancellationToken);
        return JObject.Parse(response);
    }

    protected async UniTask<string> RequestRawString(
        string path,
        object data = null,
        HTTPMethods method = HTTPMethods.Options,
        CancellationToken cancellationToken = default)
    {
        Uri uri = new Uri(BaseUrl + path);
        HTTPRequest httpRequest = new HTTPRequest(uri, method != HTTPMethods.Options ? method :
            (data == null ? HTTPMethods.Get : HTTPMethods.Post));
        httpRequest.AddHeader("Accept-Encoding", "gzip");

        string authorization = Authorization;
        if (!string.IsNullOrEmpty(authorization))
        {
            var authorizationSplits = authorization.Split(':');
            if (authorizationSplits.Length == 2 && authorizationSplits[1] != "")
            {
                httpRequest.AddHeader(authorizationSplits[0], authorizationSplits[1]);
            }
        }
        string jsonData = "";
        if (data != null)
        {
            jsonData = JsonConvert.SerializeObject(data);
            httpRequest.AddHeader("Content-Type", "application/json");
            httpRequest.RawData = Encoding.UTF8.GetBytes(jsonData);
        }

        httpRequest.DisableCache = true;

        try
        {
            UnityEngine.Debug.LogWarning($"[{httpRequest.MethodType}]{httpRequest.Uri}{jsonData}");
            var responseString = await httpRequest.GetAsStringAsync(cancellationToken);
            UnityEngine.Debug.LogWarning(responseString);
            return responseString;
        }
        catch (Exception ex)
        {
            int statusCode = -1;
            string content = ex.Message;
            if (ex is AsyncHTTPException httpEx)
            {
                statusCode = httpEx.StatusCode;
                content += " " + httpEx.Content;
            }
            // Same failure report as RequestRaw, but sent through Logger instead of Debug.
            Logger.LogError($"[ERROR-API] {path} : {statusCode} - {content}");

            throw ex;
        }
    }





    // Phương thức tiện ích để tạo post body
    public static Dictionary<string, object> CreatePostBodyData(params (string key, object value)[] values)
    {
        // Keys keep their argument order. A repeated key makes Dictionary.Add throw
        // ArgumentException. For example ("token", t), ("match_id", 5) gives two entries.
        Dictionary<string, object> body = new Dictionary<string, object>();
        foreach ((string key, object value) in values)
        {
            body.Add(key, value);
        }
        return body;
    }

    /// <summary>
    /// The UTF-8 bytes of rawData are hashed and returned as 64 lowercase hex characters.
    /// </summary>
    public static string Sha256Hash(string rawData)
    {
        using (System.Security.Cryptography.SHA256 sha256Hash = System.Security.Cryptography.SHA256.Create())
        {
            var bytes = sha256Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rawData));
            var builder = new System.Text.StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// HMAC-SHA256 keyed by sample over model, both ASCII-encoded, so non-ASCII characters are
    /// replaced before hashing. The result is uppercase hex, unlike the lowercase Sha256Hash.
    /// </summary>
    public static string SignSha256(string model, string sample)
    {
        ASCIIEncoding encoding = new ASCIIEncoding();
        System.Security.Cryptography.HMACSHA256 hash = new System.Security.Cryptography.HMACSHA256(encoding.GetBytes(sample));
        byte[] byte1 = encoding.GetBytes(model);
        byte[] hashValue = hash.ComputeHash(byte1);
        return ByteToString(hashValue);
    }

    /// <summary>
    /// Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF" and an empty array
    /// gives "".
    /// </summary>
    public static string ByteToString(byte[] buff)
    {
        string sbinary = "";
        for (int i = 0; i < buff.Length; i++)
        {
            sbinary += buff[i].ToString("X2");
        }
        return sbinary;

    }


}

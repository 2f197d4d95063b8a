// Stand-in for the SocketIOUnity wrapper and the SocketIOClient.Newtonsoft.Json serializer package (not on the registry),
// over the SocketIOClient 3.0.6 package.
using System;
using System.Collections.Generic;
using SocketIOClient;
using SocketIOClient.JsonSerializer;
using UnityEngine;

public class SocketIOUnity : SocketIO
{
    public SocketIOUnity(string uri, SocketIOOptions options) : base(uri, options) { }
    public SocketIOUnity(Uri uri, SocketIOOptions options) : base(uri, options) { }

    public void Connect() { Run(ConnectAsync(), "connect"); }
    public void Disconnect() { Run(DisconnectAsync(), "disconnect"); }

    private static async void Run(System.Threading.Tasks.Task task, string what)
    {
        try
        {
            await task;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[SocketIOUnity] " + what + " failed: " + e.Message);
        }
    }
}

namespace SocketIOClient.Newtonsoft.Json
{
    public class NewtonsoftJsonSerializer : IJsonSerializer
    {
        public JsonSerializeResult Serialize(object[] data)
        {
            // Byte arrays go inline into the JSON and Bytes stays empty, unlike the package
            // serializer, which sends them as separate binary attachments.
            return new JsonSerializeResult { Json = global::Newtonsoft.Json.JsonConvert.SerializeObject(data), Bytes = new List<byte[]>() };
        }

        public T Deserialize<T>(string json) { return global::Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }

        public T Deserialize<T>(string json, IList<byte[]> incomingBytes) { return Deserialize<T>(json); }
    }
}

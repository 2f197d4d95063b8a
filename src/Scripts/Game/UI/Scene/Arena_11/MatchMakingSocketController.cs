/*
 * Wraps a SocketIOUnity client. Open builds a new socket whose query holds the token plus any
 * extra options, using WebSocket transport and the Newtonsoft serializer. Connect acts only when a
 * socket exists and is not connected, and Close only when one is connected. Classes for the
 * queue-count and match-created payloads sit alongside.
 */
using System.Collections.Generic;
using UnityEngine;
using SocketIOClient;
using SocketIOClient.Transport;
using SocketIOClient.Newtonsoft.Json;

namespace Game.UI {
    public class MatchMakingSocketController {

        public SocketIOUnity Socket { get; private set; }

        public void Open (string url, string token, Dictionary<string, string> options = null) {
            var query = new Dictionary<string, string> {
                { "token", token },
            };

            if (options != null) {
                foreach (var item in options) {
                    // Dictionary.Add throws ArgumentException on a duplicate key, so an option
                    // named "token" makes Open throw.
                    query.Add (item.Key, item.Value);
                }
            }

            SocketIOOptions socketOptions = new SocketIOOptions {
                Query = query,
                    Transport = TransportProtocol.WebSocket,
            };

            Socket = new SocketIOUnity (url, socketOptions);
            Socket.JsonSerializer = new NewtonsoftJsonSerializer ();
        }

        public void Connect () {
            // Does nothing before Open or while already connected.
            if (Socket == null || Socket.Connected) {
                return;
            }

            Socket.Connect ();
        }

        public void Close () {
            // Does nothing before Open or when the socket is not connected.
            if (Socket == null || !Socket.Connected) {
                return;
            }

            Socket.Disconnect ();
        }

    }

    public class QueuePlayerChangeData {
        public int current = 0;
        public int max = 0;
    }

    public class MatchCreateData {
        public int match_id;
        public string host;
        public int port;
    }
}

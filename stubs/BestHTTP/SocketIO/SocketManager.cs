// Stands in for BestHTTP.SocketIO.SocketManager: a Socket.IO v4 / Engine.IO v4 client over WebSocket with reconnection.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO
{
    /// <summary>
    /// Only one Socket is built, for the default namespace; BestHTTP also hands out Sockets for
    /// other namespaces through GetSocket, which this stub lacks.
    /// </summary>
    public sealed class SocketManager
    {
        public enum States { Initial, Opening, Open, Reconnecting, Closed }

        private readonly object sync = new object();
        private readonly List<string> held = new List<string>();
        private ClientWebSocket ws;
        private bool connected;               // Socket.IO connect (40) received on the current socket
        private Task sendChain = Task.CompletedTask;
        private CancellationTokenSource cts;
        private volatile States state = States.Initial;

        public SocketManager(Uri uri, SocketOptions options)
        {
            Uri = uri;
            Options = options ?? new SocketOptions();
            Socket = new Socket(this);
            if (Options.AutoConnect) Open();
        }

        internal Uri Uri { get; private set; }
        internal SocketOptions Options { get; private set; }
        public Socket Socket { get; private set; }
        public States State { get { return state; } }

        public void Open()
        {
            lock (sync)
            {
                if (state == States.Opening || state == States.Open || state == States.Reconnecting) return;
                state = States.Opening;
                cts = new CancellationTokenSource();
                var token = cts.Token;
                Task.Run(() => RunAsync(token));
            }
        }

        public void Close()
        {
            ClientWebSocket old;
            lock (sync)
            {
                if (cts != null) cts.Cancel();
                cts = null;
                old = ws;
                ws = null;
                connected = false;
                held.Clear();
                state = States.Closed;
            }
            if (old != null) { try { old.Abort(); old.Dispose(); } catch { } }
        }

        internal void SendOrHold(string text)
        {
            lock (sync)
            {
                if (ws != null && connected) Send(ws, text);
                else held.Add(text);
            }
        }

        // Call under lock: chains the send after earlier ones (ClientWebSocket allows one send at a time).
        private void Send(ClientWebSocket socket, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            sendChain = sendChain.ContinueWith(_ =>
            {
                try { socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); }
                catch { }
            });
        }

        private Uri SocketUri()
        {
            var b = new UriBuilder(Uri);
            b.Scheme = b.Scheme == "https" || b.Scheme == "wss" ? "wss" : "ws";
            if (string.IsNullOrEmpty(b.Path) || b.Path == "/") b.Path = "/socket.io/";
            var q = b.Query.TrimStart('?');
            b.Query = (q.Length > 0 ? q + "&" : "") + "EIO=4&transport=websocket";
            return b.Uri;
        }

        private async Task RunAsync(CancellationToken token)
        {
            int attempts = 0;
            while (!token.IsCancellationRequested)
            {
                var socket = new ClientWebSocket();
                string failure = null;
                try
                {
                    await socket.ConnectAsync(SocketUri(), token).ConfigureAwait(false);
                    lock (sync) { if (token.IsCancellationRequested) break; ws = socket; connected = false; }
                    await ReceiveLoopAsync(socket, token).ConfigureAwait(false);
                }
                catch (Exception ex) { failure = ex.Message; }
                bool wasConnected;
                lock (sync) { wasConnected = ws == socket && connected; if (ws == socket) { ws = null; connected = false; } }
                try { socket.Abort(); socket.Dispose(); } catch { }
                if (token.IsCancellationRequested) break;

                if (wasConnected) { attempts = 0; Post(() => Socket.Raise("disconnect", new Packet(""), new object[0])); }
                else if (failure != null) Post(() => Socket.Raise("error", new Packet(""), new object[] { failure }));

                if (!Options.Reconnection || attempts >= Options.ReconnectionAttempts) { state = States.Closed; break; }
                attempts++;
                state = States.Reconnecting;
                // Every retry waits the same ReconnectionDelay, while BestHTTP grows the wait
                // toward ReconnectionDelayMax with a random factor.
                try { await Task.Delay(Options.ReconnectionDelay, token).ConfigureAwait(false); }
                catch (OperationCanceledException) { break; }
            }
        }

        private async Task ReceiveLoopAsync(ClientWebSocket socket, CancellationToken token)
        {
            var buffer = new byte[16 * 1024];
            var text = new StringBuilder();
            var decoder = Encoding.UTF8.GetDecoder();
            var chars = new char[buffer.Length + 4];
            int timeoutMs = 45000;                                           // pingInterval + pingTimeout, from the open packet
            while (!token.IsCancellationRequested)
            {
                WebSocketReceiveResult r;
                using (var rcts = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    rcts.CancelAfter(timeoutMs);                             // no ping from the server in time: drop
                    r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), rcts.Token).ConfigureAwait(false);
                }
                if (r.MessageType == WebSocketMessageType.Close) return;
                int n = decoder.GetChars(buffer, 0, r.Count, chars, 0, r.EndOfMessage);
                text.Append(chars, 0, n);
                if (!r.EndOfMessage) continue;
                var msg = text.ToString();
                text.Clear();
                if (r.MessageType != WebSocketMessageType.Text || msg.Length == 0) continue;

                switch (msg[0])
                {
                    case '0':                                                   // Engine.IO open -> Socket.IO connect
                        try { var o = JObject.Parse(msg.Substring(1)); timeoutMs = (int)o["pingInterval"] + (int)o["pingTimeout"]; } catch { }
                        lock (sync) Send(socket, "40");
                        break;
                    case '2': lock (sync) Send(socket, "3"); break;            // ping -> pong
                    case '1': return;                                           // Engine.IO close
                    case '4':
                        if (msg.Length > 1 && msg[1] == '1') return;           // Socket.IO disconnect
                        HandleSocketIO(socket, msg.Substring(1));
                        break;
                }
            }
        }

        // Handles one Socket.IO packet (text after the Engine.IO '4').
        private void HandleSocketIO(ClientWebSocket socket, string p)
        {
            if (p.Length == 0) return;
            char type = p[0];
            int i = 1;
            // A namespace prefix is skipped and ignored, so packets for any namespace reach the
            // single Socket, whereas BestHTTP routes them to that namespace's Socket.
            if (i < p.Length && p[i] == '/') { int comma = p.IndexOf(',', i); i = comma < 0 ? p.Length : comma + 1; }
            while (i < p.Length && char.IsDigit(p[i])) i++;              // ack id
            string payload = p.Substring(i);

            if (type == '0')
            {
                lock (sync)
                {
                    if (ws != socket) return;
                    connected = true;
                    foreach (var h in held) Send(socket, h);
                    held.Clear();
                }
                object[] cargs = payload.Length > 0 ? new object[] { payload } : new object[0];
                Post(() =>
                {
                    lock (sync) { if (ws != socket || !connected) return; state = States.Open; }   // state moves on the main thread
                    Socket.Raise("connect", new Packet(payload), cargs);
                });
                return;
            }
            if (type == '4')
            {
                string message = payload;
                try { var o = JObject.Parse(payload); if (o["message"] != null) message = (string)o["message"]; } catch { }
                Post(() => Socket.Raise("error", new Packet(payload), new object[] { message }));
                return;
            }
            // Acks and binary packets fall through and are dropped here, while BestHTTP calls ack
            // callbacks and decodes binary attachments.
            if (type == '2')                                                // event (acks, type 3, are not used)
            {
                JArray arr;
                try { arr = JArray.Parse(payload); } catch { return; }
                if (arr.Count == 0) return;
                string name = (string)arr[0];
                var args = new object[arr.Count - 1];
                for (int k = 1; k < arr.Count; k++) args[k - 1] = Decode(arr[k]);
                var packet = new Packet(payload);
                Post(() => Socket.Raise(name, packet, args));
            }
        }

        private static object Decode(JToken t)
        {
            var v = t as JValue;
            if (v != null) return v.Value;
            return t.ToString(Newtonsoft.Json.Formatting.None);
        }

        // Hands an action to the main thread: it runs at the start of the next frame.
        private static void Post(Action a) { MainThread.Post(a); }

        private static class MainThread
        {
            private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

            static MainThread() { UnityEngine.EngineLoop.BeforeUpdate += Drain; }

            public static void Post(Action a) { queue.Enqueue(a); }

            private static void Drain()
            {
                Action a;
                int n = queue.Count;                 // only what was queued before this frame began
                while (n-- > 0 && queue.TryDequeue(out a)) a();
            }
        }
    }
}

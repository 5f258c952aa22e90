// Stands in for the chat server: a local Socket.IO v4 (Engine.IO v4, WebSocket only) relay of join/chat/broadcast on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Servers
{
    public sealed class ChatServerStandIn : IDisposable
    {
        private readonly int requestedPort;
        private readonly object sync = new object();
        private readonly List<Client> clients = new List<Client>();
        private HttpListener listener;
        private CancellationTokenSource cts;

        /// <param name="port">0 picks a free port.</param>
        public ChatServerStandIn(int port = 0)
        {
            requestedPort = port;
            PingInterval = 25000;
            PingTimeout = 20000;
        }

        public string Address { get; private set; }
        public int Port { get; private set; }
        /// <summary>Engine.IO ping interval and timeout in ms (set before Start).</summary>
        public int PingInterval { get; set; }
        public int PingTimeout { get; set; }
        /// <summary>Channel given to a join with channelId -1 (or none): "a random channel".</summary>
        public long DefaultChannel { get; set; } = 1;
        /// <summary>Optional sid -> account lookup (e.g. GameServerStandIn.AccountBySid); when set, chat and
        /// "new user joined" carry the sender's uid, nickname and main_mentalmodel_idx.</summary>
        public Func<string, JObject> AccountBySid { get; set; }
        /// <summary>Number of Socket.IO-connected clients.</summary>
        public int ClientCount { get { lock (sync) return clients.Count(c => c.Connected); } }

        public void Start()
        {
            if (listener != null) return;
            Port = requestedPort != 0 ? requestedPort : GameServerStandIn.FreePort();
            Address = "http://127.0.0.1:" + Port;
            cts = new CancellationTokenSource();
            listener = new HttpListener();
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (cts != null) cts.Cancel();
            Client[] all;
            lock (sync) { all = clients.ToArray(); clients.Clear(); }
            foreach (var c in all) { try { c.Ws.Abort(); } catch { } }
            if (l != null) { try { l.Close(); } catch { } }
        }

        public void Dispose() { Stop(); }

        /// <summary>Disconnects every client (Socket.IO disconnect, then the connection closed); clients may connect again.</summary>
        public void DropClients()
        {
            Client[] all;
            lock (sync) all = clients.ToArray();
            foreach (var c in all) { try { Send(c, "41").Wait(1000); c.Ws.Abort(); } catch { } }
        }

        /// <summary>Sends "broadcast" {message, life_time} to every connected client.</summary>
        public void Broadcast(string message, float lifeTime)
        {
            var o = new JObject { { "message", message }, { "life_time", lifeTime } };
            foreach (var c in Snapshot(null)) Emit(c, "broadcast", o);
        }

        private sealed class Client
        {
            public string Id;
            public WebSocket Ws;
            public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
            public bool Connected;
            public string Channel;
            public DateTime LastPong = DateTime.UtcNow;
        }

        private async Task AcceptLoop()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync().ConfigureAwait(false); }
                catch { return; }
                var _ = Task.Run(() => Serve(ctx));
            }
        }

        private async Task Serve(HttpListenerContext ctx)
        {
            // Engine.IO clients start on HTTP long-polling by default and upgrade later. Here any
            // non-WebSocket request, polling included, gets this 400, so a client must be set to
            // the WebSocket transport from the start.
            if (!ctx.Request.Url.AbsolutePath.StartsWith("/socket.io", StringComparison.Ordinal) || !ctx.Request.IsWebSocketRequest)
            {
                // Only the WebSocket transport is offered.
                var body = Encoding.UTF8.GetBytes("{\"code\":3,\"message\":\"Bad request\"}");
                ctx.Response.StatusCode = 400;
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
                return;
            }
            WebSocket ws;
            try { ws = (await ctx.AcceptWebSocketAsync(null).ConfigureAwait(false)).WebSocket; }
            catch { return; }
            var c = new Client { Id = Guid.NewGuid().ToString("N"), Ws = ws };
            lock (sync) clients.Add(c);
            var token = cts.Token;
            try
            {
                // The handshake lists no upgrades. The advertised maxPayload is never checked: the
                // receive loop joins frames of any length into one message.
                await Send(c, "0" + new JObject
                {
                    { "sid", c.Id }, { "upgrades", new JArray() }, { "pingInterval", PingInterval },
                    { "pingTimeout", PingTimeout }, { "maxPayload", 1000000 },
                }.ToString(Formatting.None)).ConfigureAwait(false);
                var _ = Task.Run(() => PingLoop(c, token));
                await ReceiveLoop(c, token).ConfigureAwait(false);
            }
            catch { }
            finally
            {
                lock (sync) clients.Remove(c);
                try { ws.Abort(); ws.Dispose(); } catch { }
            }
        }

        private async Task PingLoop(Client c, CancellationToken token)
        {
            while (!token.IsCancellationRequested && c.Ws.State == WebSocketState.Open)
            {
                try { await Task.Delay(PingInterval, token).ConfigureAwait(false); } catch { return; }
                // A standard Engine.IO server wants a pong within PingTimeout of each ping. This
                // one allows PingInterval + PingTimeout since the last message of any kind, so
                // with the defaults a client silent for over 45000 ms is dropped at the next tick.
                if ((DateTime.UtcNow - c.LastPong).TotalMilliseconds > PingInterval + PingTimeout) { c.Ws.Abort(); return; }
                try { await Send(c, "2").ConfigureAwait(false); } catch { return; }
            }
        }

        private async Task ReceiveLoop(Client c, CancellationToken token)
        {
            var buffer = new byte[16 * 1024];
            var bytes = new List<byte>();
            while (!token.IsCancellationRequested)
            {
                var r = await c.Ws.ReceiveAsync(new ArraySegment<byte>(buffer), token).ConfigureAwait(false);
                if (r.MessageType == WebSocketMessageType.Close) return;
                bytes.AddRange(new ArraySegment<byte>(buffer, 0, r.Count));
                if (!r.EndOfMessage) continue;
                var msg = Encoding.UTF8.GetString(bytes.ToArray());
                bytes.Clear();
                if (msg.Length == 0) continue;
                c.LastPong = DateTime.UtcNow;                       // any traffic shows the client is alive
                switch (msg[0])
                {
                    case '2': await Send(c, "3" + msg.Substring(1)).ConfigureAwait(false); break;   // client ping (probe)
                    case '1': return;
                    case '4': await OnSocketIO(c, msg.Substring(1)).ConfigureAwait(false); break;
                }
            }
        }

        private async Task OnSocketIO(Client c, string p)
        {
            if (p.Length == 0) return;
            char type = p[0];
            int i = 1;
            // The namespace is skipped, not checked. A packet for any namespace acts on the one
            // client state, and every reply ("40", "42", "41") goes out on the main namespace.
            if (i < p.Length && p[i] == '/') { int comma = p.IndexOf(',', i); i = comma < 0 ? p.Length : comma + 1; }
            while (i < p.Length && char.IsDigit(p[i])) i++;   // ack id (acks are not answered)
            var payload = p.Substring(i);
            // A CONNECT is accepted without reading its auth payload. ACK and binary packets
            // (types 3, 5 and 6) match no branch and are dropped.
            if (type == '0')
            {
                c.Connected = true;
                await Send(c, "40" + new JObject { { "sid", c.Id } }.ToString(Formatting.None)).ConfigureAwait(false);
            }
            else if (type == '1')
            {
                lock (sync) { c.Connected = false; c.Channel = null; }
            }
            else if (type == '2' && c.Connected)
            {
                JArray arr;
                try { arr = JArray.Parse(payload); } catch { return; }
                if (arr.Count == 0 || arr[0].Type != JTokenType.String) return;
                var arg = ArgObject(arr.Count > 1 ? arr[1] : null);
                switch ((string)arr[0])
                {
                    case "join": OnJoin(c, arg); break;
                    case "chat": OnChat(c, arg); break;
                }
            }
        }

        // A JSON string argument is parsed; an object is taken as is.
        private static JObject ArgObject(JToken t)
        {
            if (t == null) return new JObject();
            if (t.Type == JTokenType.String)
            {
                try { return JObject.Parse((string)t); } catch { return new JObject { { "message", (string)t } }; }
            }
            return t as JObject ?? new JObject();
        }

        private void OnJoin(Client c, JObject req)
        {
            JToken value = req["channelId"];
            long n;
            string key;
            if (value == null || (value.Type == JTokenType.String && ((string)value).Trim().Length == 0)
                || (long.TryParse(value.ToString().Trim(), out n) && n == -1))
            {
                n = DefaultChannel;
                key = n.ToString();
                value = n;
            }
            else if (long.TryParse(value.ToString().Trim(), out n)) { key = n.ToString(); value = n; }
            else key = value.ToString();

            var sid = (string)req["sid"];
            lock (sync) c.Channel = key;

            var joined = (JObject)req.DeepClone();
            joined.Remove("sid");
            joined["channelId"] = value;
            Emit(c, "joined", joined);

            var news = new JObject { { "channelId", value } };
            var nick = req["nickname"] ?? Sender(sid)?["nickname"];
            if (nick != null) news["nickname"] = nick;
            foreach (var o in Snapshot(key).Where(o => o != c)) Emit(o, "new user joined", news);
        }

        private void OnChat(Client c, JObject req)
        {
            string key;
            lock (sync) key = c.Channel;
            if (key == null)
            {
                Emit(c, "chat server error", new JObject { { "message", "not joined" } });
                return;
            }
            var msg = (JObject)req.DeepClone();
            var sender = Sender((string)req["sid"]);
            msg.Remove("sid");
            long n;
            msg["channelId"] = long.TryParse(key, out n) ? (JToken)n : key;
            if (AccountBySid != null)
            {
                if (msg["uid"] == null) msg["uid"] = sender?["uid"] ?? 0;
                if (msg["nickname"] == null) msg["nickname"] = sender?["nickname"] ?? "";
                if (msg["main_mentalmodel_idx"] == null) msg["main_mentalmodel_idx"] = sender?["main_mentalmodel_idx"] ?? 0;
            }
            foreach (var k in new[] { "uid", "main_mentalmodel_idx" })                 // numbers go out as doubles, as the client reads them
                if (msg[k] != null && msg[k].Type == JTokenType.Integer) msg[k] = (double)msg[k];
            foreach (var o in Snapshot(key)) Emit(o, "chat", msg);
        }

        private JObject Sender(string sid)
        {
            var f = AccountBySid;
            if (f == null || sid == null) return null;
            try { return f(sid); } catch { return null; }
        }

        // Connected clients, all or those in one channel.
        private List<Client> Snapshot(string channel)
        {
            lock (sync) return clients.Where(c => c.Connected && (channel == null || c.Channel == channel)).ToList();
        }

        private void Emit(Client c, string name, JObject arg)
        {
            var text = "42" + new JArray(name, arg).ToString(Formatting.None);
            var _ = Send(c, text).ContinueWith(t => { var e = t.Exception; });
        }

        private static async Task Send(Client c, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            await c.SendLock.WaitAsync().ConfigureAwait(false);
            try { await c.Ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false); }
            finally { c.SendLock.Release(); }
        }
    }
}

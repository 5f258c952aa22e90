// Stands in for BestHTTP.SocketIO.Socket: event subscriptions and Emit on the default namespace.
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json;

namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
        private readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager) { Manager = manager; }

        public SocketManager Manager { get; private set; }
        public bool IsOpen { get { return Manager.State == SocketManager.States.Open; } }

        public void On(SocketIOEventTypes type, SocketIOCallback callback) { On(NameOf(type), callback); }

        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (!handlers.TryGetValue(eventName, out list)) handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void Off(string eventName) { handlers.Remove(eventName); }

        public void Off(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (handlers.TryGetValue(eventName, out list)) list.Remove(callback);
        }

        /// <summary>Sends 42["name",arg...]; each arg JSON-encoded (a string as a JSON string).
        /// Sent at once when connected, otherwise held until the next connect.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            // Every event goes out as a 42 packet on the default namespace with no namespace
            // written, whereas BestHTTP writes a non-root Socket's namespace into the packet.
            var sb = new StringBuilder("42[");
            sb.Append(JsonConvert.SerializeObject(eventName));
            if (args != null)
                foreach (var a in args) sb.Append(',').Append(JsonConvert.SerializeObject(a, Formatting.None));
            sb.Append(']');
            Manager.SendOrHold(sb.ToString());
            return this;
        }

        internal static string NameOf(SocketIOEventTypes type)
        {
            switch (type)
            {
                case SocketIOEventTypes.Connect: return "connect";
                case SocketIOEventTypes.Disconnect: return "disconnect";
                default: return "error";
            }
        }

        // Runs on the main thread (from the frame-loop drain).
        internal void Raise(string eventName, Packet packet, object[] args)
        {
            List<SocketIOCallback> list;
            if (!handlers.TryGetValue(eventName, out list)) return;
            foreach (var cb in list.ToArray())
            {
                try { cb(this, packet, args); }
                catch (Exception ex) { Console.Error.WriteLine("[BestHTTP] callback for '" + eventName + "' threw: " + ex); }
            }
        }
    }
}

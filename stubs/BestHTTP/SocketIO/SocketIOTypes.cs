// Stands in for BestHTTP Socket.IO small types: SocketOptions, TransportTypes, SocketIOEventTypes, SocketIOCallback, Packet.
using System;

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes { Polling, WebSocket }
}

namespace BestHTTP.SocketIO.Events
{
    public enum SocketIOEventTypes { Connect = 0, Disconnect = 1, Error = 4 }

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    public sealed class SocketOptions
    {
        public Transports.TransportTypes ConnectWith { get; set; } = Transports.TransportTypes.WebSocket;
        public bool AutoConnect { get; set; } = true;
        public bool Reconnection { get; set; } = true;
        public int ReconnectionAttempts { get; set; } = int.MaxValue;
        public TimeSpan ReconnectionDelay { get; set; } = TimeSpan.FromMilliseconds(1000);
    }

    /// <summary>One received Socket.IO packet. Payload is the packet's JSON text as on the wire
    /// (for an event: the array ["name", arg...]).</summary>
    public sealed class Packet
    {
        internal Packet(string payload) { Payload = payload; }

        public string Payload { get; private set; }
    }
}

using System;
using System.Net;
using System.Net.Sockets;

namespace Swift
{
    /// <summary>
    /// Opens one TCP connection to a literal IP address (IPv4 or IPv6, see TalteBex.Ipv6Support)
    /// and hands the socket over as an RpcConnection; the callback runs on a socket thread.
    /// </summary>
    public class NetClient
    {
        private readonly string host;
        private readonly int port;

        public NetClient(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public void ConnectAsyn(Action<bool, RpcConnection, string, object> callback, object state)
        {
            IPAddress address;
            AddressFamily family;
            if (!TalteBex.Ipv6Support.TryParse(host, port, out address, out family))
            {
                callback(false, null, "invalid address " + host, state);
                return;
            }

            Socket socket = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
            socket.ConnectAsync(new IPEndPoint(address, port)).ContinueWith(task =>
            {
                RpcConnection conn = task.IsFaulted ? null : RpcConnection.Create(socket);
                if (conn == null)
                {
                    socket.Close();
                    callback(false, null, task.IsFaulted ? task.Exception.GetBaseException().Message : "failed to create the connection", state);
                    return;
                }
                callback(true, conn, null, state);
            });
        }
    }
}

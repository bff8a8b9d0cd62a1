using System;
using System.Net;
using System.Net.Sockets;

namespace Base.Network
{
    /// <summary>
    /// Opens TCP connections and hands each one over as a TcpSession; the callback runs on a socket
    /// thread. Dispose drops a connect still pending.
    /// </summary>
    public class TcpConnector : IDisposable
    {
        private Socket connecting;

        public void ConnectServer(string ip, int port, Action<bool, TcpSession> callback, bool isIPv6)
        {
            Socket socket = new Socket(isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            connecting = socket;
            socket.ConnectAsync(new IPEndPoint(IPAddress.Parse(ip), port)).ContinueWith(task =>
            {
                if (connecting == socket)
                    connecting = null;
                if (task.IsFaulted || task.IsCanceled)
                {
                    socket.Close();
                    callback(false, null);
                    return;
                }
                callback(true, new TcpSession(socket));
            });
        }

        public void Dispose()
        {
            Socket socket = connecting;
            connecting = null;
            if (socket != null)
                socket.Close();
        }
    }
}

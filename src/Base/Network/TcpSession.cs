/*
 * StartReceive runs ReceiveLoop on a background thread, which reads a 4-byte header and then
 * exactly that many body bytes through ReadFully, and raises OnMessageReceived with each body. A
 * handler not yet set when a message arrives simply misses it. Any failed read, end of stream or
 * send error leads to Close, which reports the end once.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Base.Network
{
    /// <summary>
    /// A connected socket carrying whole messages, each sent after its length as a 4-byte
    /// big-endian int. Messages and the close are reported on the receiving thread.
    /// </summary>
    public class TcpSession : INetSession
    {
        public Action<INetSession, byte[]> OnMessageReceived;
        public Action<INetSession> OnSessionClosed;

        private readonly Socket socket;
        private readonly object sendLock = new object();
        private int closed;

        public TcpSession(Socket socket)
        {
            this.socket = socket;
        }

        public void StartReceive()
        {
            new Thread(ReceiveLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Sends data from offset to its end as one message.
        /// </summary>
        public void SendMessage(byte[] data, int offset)
        {
            // For data of 10 bytes and offset 2, len is 8 and the packet is 12 bytes, starting 00
            // 00 00 08.
            int len = data.Length - offset;
            byte[] packet = new byte[4 + len];
            packet[0] = (byte)(len >> 24);
            packet[1] = (byte)(len >> 16);
            packet[2] = (byte)(len >> 8);
            packet[3] = (byte)len;
            Buffer.BlockCopy(data, offset, packet, 4, len);
            try
            {
                // The lock keeps one whole packet from interleaving with another thread's send.
                lock (sendLock)
                    socket.Send(packet);
            }
            catch (SocketException)
            {
                Close();
            }
            catch (ObjectDisposedException)
            {
                Close();
            }
        }

        /// <summary>
        /// Closes the socket; OnSessionClosed is raised once, whoever closes first.
        /// </summary>
        public void Close()
        {
            // Exchange returns the old flag, so only the first caller goes on to close the socket
            // and raise the event.
            if (Interlocked.Exchange(ref closed, 1) == 1)
                return;
            socket.Close();
            OnSessionClosed?.Invoke(this);
        }

        private void ReceiveLoop()
        {
            byte[] head = new byte[4];
            while (ReadFully(head))
            {
                // Header bytes 00 00 01 02 give a 258-byte body; a zero length gives an empty body
                // that ReadFully accepts at once.
                byte[] body = new byte[head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]];
                if (!ReadFully(body))
                    break;
                OnMessageReceived?.Invoke(this, body);
            }
            Close();
        }

        private bool ReadFully(byte[] buffer)
        {
            int got = 0;
            try
            {
                while (got < buffer.Length)
                {
                    int n = socket.Receive(buffer, got, buffer.Length - got, SocketFlags.None);
                    // Zero means the peer has closed its side.
                    if (n <= 0)
                        return false;
                    got += n;
                }
            }
            catch (SocketException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            return true;
        }
    }
}

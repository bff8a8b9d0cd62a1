// Stands in for the servers' side of src/Swift/RpcConnection.cs: its packets ('M''Z', cookie,
// control byte, message id, length, JsonBinary body), the gzip bit and the multi-packet split.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Swift;
using Swift.Lib;

namespace GameServer
{
    /// <summary>
    /// One client connection: a thread reads its requests and hands each to the server; replies
    /// and pushes are written whole under a lock, split when they pass the client's window.
    /// </summary>
    public class Connection
    {
        private const int MaxPacketLen = 8192;
        private const int HeaderLen = 2 + 4 + 1 + 2;
        private const byte ResponseBit = 1;
        private const byte CompressBit = 2;
        private const ushort PrepareMultiPacket = 65435;
        private const ushort SendMultiPacket = 65436;
        private const ushort KeepAlive = 65437;
        private const ushort KeepAliveReply = 65438;

        private readonly Server server;
        private readonly Socket socket;
        private readonly NetworkStream stream;

        /// <summary>
        /// The account this connection logged into the game server with; null on the login server.
        /// </summary>
        public string Account;

        public Connection(Server server, Socket socket)
        {
            this.server = server;
            this.socket = socket;
            stream = new NetworkStream(socket);
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        public string LocalIp
        {
            get { return ((IPEndPoint)socket.LocalEndPoint).Address.ToString(); }
        }

        public void Close()
        {
            socket.Close();
            server.Remove(this);
        }

        public bool Reply(int cookie, Dbase body)
        {
            return Send(cookie, ResponseBit, 0, body);
        }

        public bool Push(ushort msgID, Dbase body)
        {
            return Send(0, 0, msgID, body);
        }

        private void ReadLoop()
        {
            byte[] multi = null;
            int multiLeft = 0, multiPos = 0, multiCookie = 0;
            byte multiCtrl = 0;
            ushort multiMsgID = 0;
            try
            {
                while (true)
                {
                    PacketReader head = new PacketReader(ReadExact(7));
                    if (head.ReadUint8() != 'M' || head.ReadUint8() != 'Z')
                        throw new InvalidDataException("lost 'MZ'");
                    int cookie = head.ReadInt32();
                    byte ctrl = (byte)head.ReadUint8();
                    ushort msgID = (ctrl & ResponseBit) != 0 ? (ushort)0 : ReadUint16();
                    int len = ReadUint16();
                    byte[] body = ReadExact(len == 0 ? 1 : len);
                    switch (msgID)
                    {
                        case PrepareMultiPacket:
                            PacketReader info = new PacketReader(body);
                            multiCookie = info.ReadInt32();
                            multiCtrl = (byte)info.ReadUint8();
                            multiMsgID = (multiCtrl & ResponseBit) != 0 ? (ushort)0 : (ushort)info.ReadUint16();
                            multiLeft = info.ReadInt32();
                            multi = new byte[info.ReadInt32()];
                            multiPos = 0;
                            break;
                        case SendMultiPacket:
                            Buffer.BlockCopy(body, 0, multi, multiPos, len);
                            multiPos += len;
                            if (--multiLeft == 0)
                                Dispatch(multiCookie, multiCtrl, multiMsgID, multi);
                            break;
                        case KeepAlive:
                            Send(0, 0, KeepAliveReply, null);
                            break;
                        case KeepAliveReply:
                            break;
                        default:
                            Dispatch(cookie, ctrl, msgID, len == 0 ? null : body);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                Close();
            }
        }

        private void Dispatch(int cookie, byte ctrl, ushort msgID, byte[] body)
        {
            if ((ctrl & ResponseBit) != 0)
                return;
            if (body != null && (ctrl & CompressBit) != 0)
                body = CompressUtil.SharpZipDecompress(body, 0, body.Length);
            Dbase args = body == null ? null : RpcConnection.DeserializeArgs(body, 0, body.Length);
            server.Handle(this, cookie, msgID, args);
        }

        private bool Send(int cookie, byte ctrl, ushort msgID, Dbase body)
        {
            byte[] data = RpcConnection.SerializeArgs(body);
            if (data != null && data.Length > 1000)
            {
                data = CompressUtil.SharpZipCompress(data, 0, data.Length);
                ctrl |= CompressBit;
            }

            int chunk = MaxPacketLen - HeaderLen - 2;
            try
            {
                lock (stream)
                {
                    if (data == null || data.Length <= chunk)
                    {
                        Write(cookie, ctrl, msgID, data, 0, data == null ? 0 : data.Length);
                        return true;
                    }

                    int count = (data.Length + chunk - 1) / chunk;
                    PacketWriter info = new PacketWriter();
                    info.WriteInt32(cookie);
                    info.WriteUint8(ctrl);
                    if ((ctrl & ResponseBit) == 0)
                        info.WriteUint16(msgID);
                    info.WriteInt32(count);
                    info.WriteInt32(data.Length);
                    byte[] infoBytes = info.ToArray();
                    Write(0, 0, PrepareMultiPacket, infoBytes, 0, infoBytes.Length);
                    for (int start = 0; start < data.Length; start += chunk)
                        Write(0, 0, SendMultiPacket, data, start, Math.Min(chunk, data.Length - start));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Write(int cookie, byte ctrl, ushort msgID, byte[] data, int offset, int len)
        {
            PacketWriter writer = new PacketWriter();
            writer.WriteUint8('M');
            writer.WriteUint8('Z');
            writer.WriteInt32(cookie);
            writer.WriteUint8(ctrl);
            if ((ctrl & ResponseBit) == 0)
                writer.WriteUint16(msgID);
            writer.WriteBuffer2(data, offset, len);
            stream.Write(writer.ToArray());
        }

        private ushort ReadUint16()
        {
            return (ushort)new PacketReader(ReadExact(2)).ReadUint16();
        }

        private byte[] ReadExact(int len)
        {
            byte[] bs = new byte[len];
            stream.ReadExactly(bs, 0, len);
            return bs;
        }
    }
}

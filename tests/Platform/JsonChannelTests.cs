/*
 * Tests the JSON message channel (NetManager, MsgManager and MsgPacking) against a raw socket the
 * test controls. The constructor starts a listener, adds a NetMessageHandler and starts MsgManager
 * with a user token. It then connects NetManager, accepts that connection as peer, and pumps until
 * the connect callback reports. Frames in both directions are a four-byte big-endian length
 * followed by that many bytes of UTF-8 JSON; Send builds them and Receive parses them on the peer
 * side. Dispose shuts the managers down before closing the socket and listener and resetting the
 * engine.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Net_Client;
using Net_Message;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>
    /// The JSON message channel against a server socket the test holds on a free loopback port.
    /// </summary>
    [Collection("Engine")]
    public class JsonChannelTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint for the
        /// connect.
        /// </summary>
        readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        readonly Socket peer;

        public JsonChannelTests()
        {
            server.Start();
            new GameObject("net").AddComponent<NetMessageHandler>();
            MsgManager.Instance.Start("player1");
            bool? connected = null;
            NetManager.Instance.ConnectToServer("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, (ok, msg) => connected = ok);
            // AcceptSocket blocks until NetManager's connection reaches the listener; only then is
            // the callback awaited by pumping frames.
            peer = server.AcceptSocket();
            PlatformFiles.Pump(() => connected != null);
            Assert.True(connected.Value);
        }

        public void Dispose()
        {
            NetManager.Instance.Destroy();
            MsgManager.Instance.ShutDown();
            MsgManager.Instance.Destroy();
            peer.Close();
            server.Stop();
            Engine.Reset();
        }

        void Send(string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            // The length goes first, most significant byte first. For example, a 300-byte body is
            // preceded by 00 00 01 2C.
            peer.Send(new byte[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length });
            peer.Send(body);
        }

        JObject Receive()
        {
            byte[] head = Read(4);
            // The four header bytes are put back together in the same big-endian order.
            return JObject.Parse(Encoding.UTF8.GetString(Read(head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3])));
        }

        byte[] Read(int count)
        {
            byte[] buf = new byte[count];
            // Receive may return fewer bytes than asked, so the loop reads until the buffer is
            // full.
            for (int got = 0; got < count;)
                got += peer.Receive(buf, got, count - got, SocketFlags.None);
            return buf;
        }

        [Fact]
        public void LoginGoesOutAndTheReplyReachesItsListener()
        {
            MsgData reply = null;
            MsgManager.Instance.AddListener(eMsgHeadDefine.msgLogin, d => reply = d);

            MsgPacking.UserLogin("li", "1.0", NetManager.ProtocolVer, 5);
            JObject sent = Receive();
            // The reply should reach the msgLogin listener; its numeric ok value is read back as
            // the string "1".
            Send("{\"head\":{\"msgtype\":0},\"body\":{\"ok\":1}}");
            PlatformFiles.Pump(() => reply != null);

            Assert.Equal((int)eMsgHeadDefine.msgLogin, (int)sent["head"]["msgtype"]);
            // The head's user token is the one given to MsgManager.Start in the constructor.
            Assert.Equal("player1", (string)sent["head"]["usertoken"]);
            Assert.Equal("li", (string)sent["body"]["username"]);
            Assert.Equal(NetManager.ProtocolVer, (int)sent["body"]["prover"]);
            Assert.Equal("1", reply.GetValueInBody("ok"));
        }

        [Fact]
        public void ErrorMessagesAndFailingListenersDoNotHoldUpTheQueue()
        {
            var seen = new List<string>();
            // The listener throws on the first message it sees, to show that the queue keeps
            // going.
            MsgManager.Instance.AddListener(eMsgHeadDefine.msgTest, d =>
            {
                seen.Add(d.GetValueInBody("n"));
                if (seen.Count == 1)
                    throw new InvalidOperationException("listener fails");
            });

            // Four frames follow: an error message, n=1, text that is not JSON, and n=2. The
            // listener must still see 1 then 2.
            Send("{\"head\":{\"msgtype\":999},\"body\":{\"fromrequest\":\"x\",\"message\":\"bad\"}}");
            Send("{\"head\":{\"msgtype\":1},\"body\":{\"n\":\"1\"}}");
            Send("not json");
            Send("{\"head\":{\"msgtype\":1},\"body\":{\"n\":\"2\"}}");
            PlatformFiles.Pump(() => seen.Count == 2);

            Assert.Equal(new[] { "1", "2" }, seen);
            // The queue must then empty: pumping continues until ReadMsg gives null or the time
            // runs out.
            PlatformFiles.Pump(() => MsgManager.Instance.ReadMsg() == null);
        }

        [Fact]
        public void TheServerClosingTheConnectionIsNoticed()
        {
            bool lost = false;
            Action onLost = () => lost = true;
            NetManager.Instance.OnDisConnect += onLost;
            try
            {
                // The server side shuts both directions, and the client has to notice the loss on
                // its own.
                peer.Shutdown(SocketShutdown.Both);
                PlatformFiles.Pump(() => lost);
                Assert.False(NetManager.Instance.Connected);
            }
            finally
            {
                // The handler is removed in finally, so it never outlives the test on the shared
                // NetManager.
                NetManager.Instance.OnDisConnect -= onLost;
            }
        }
    }
}

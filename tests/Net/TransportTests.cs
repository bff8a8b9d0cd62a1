/*
 * Tests RpcClient's transport against NetHarness's loopback server: a large echoed request, a
 * request that passes its deadline, and connects that fail. Each test starts a request or connect
 * and then pumps frames until its callback sets a local, so the asserts run only after the client
 * has reported.
 */
using System;
using System.Threading;
using Swift.Lib;
using Xunit;

namespace Tests.Net
{
    [Collection("Engine")]
    public class TransportTests
    {
        [Fact]
        public void APacketAboveTheReceiveWindowIsSplitAndPutBackTogether()
        {
            using (NetHarness h = new NetHarness())
            {
                // The server echoes the request's arguments back as the reply.
                h.Server.OnRequest = (msgID, args) => args;
                RpcClient client = h.Connect();
                // The seed 7 keeps the bytes the same on every run. Base64 turns the 24000 bytes
                // into 32000 characters, which is what the test sends.
                byte[] noise = new byte[24000];
                new Random(7).NextBytes(noise);
                string blob = Convert.ToBase64String(noise);

                Dbase reply = null;
                h.Net.SendAsyn(client, MsgID.CMD_CDKEY, new Dbase("blob", blob), r => reply = r);
                h.Pump(() => reply != null);

                Assert.Equal(blob, reply.QueryString("blob"));
                client.Dispose();
            }
        }

        [Fact]
        public void ARequestPastItsDeadlineGetsErrType1OnceAndTheLateReplyIsDropped()
        {
            using (NetHarness h = new NetHarness())
            {
                // The handler sleeps 600 ms, longer than the deadline of 200 given with the
                // request.
                h.Server.OnRequest = (msgID, args) => { Thread.Sleep(600); return null; };
                RpcClient client = h.Connect();
                int calls = 0;
                Dbase reply = null;
                h.Net.SendAsyn(client, MsgID.CMD_AFK_GET, new Dbase(), r => { calls++; reply = r; }, 200);
                h.Pump(() => reply != null);
                // The extra second lets the late reply arrive at about 600 ms, so a second
                // callback would push calls to 2.
                h.Run(1.0);

                Assert.Equal(1, calls);
                // The single reply is the timeout result carrying errType EEnd, not the server's
                // answer.
                Assert.Equal((int)RpcClient.ErrType.EEnd, reply.QueryInt("errType"));
                client.Dispose();
            }
        }

        [Fact]
        public void AConnectToANameOrAClosedPortFails()
        {
            using (NetHarness h = new NetHarness())
            {
                int port = h.Server.Port;
                // The port is kept and the server stopped, so nothing listens on that port.
                h.Server.Stop();
                // The connect is tried with both a host name and a literal address.
                foreach (string host in new[] { "localhost", "127.0.0.1" })
                {
                    RpcClient client = new RpcClient();
                    string error = null;
                    bool? connected = null;
                    client.TryToConnect(host, port, (succ, conn, err) => { connected = succ; error = err; });
                    h.Pump(() => connected != null);

                    Assert.False(connected.Value);
                    Assert.False(string.IsNullOrEmpty(error));
                    Assert.False(client.IsConnected);
                }
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Threading;
using GameServer;
using Swift;
using UnityEngine;
using Xunit;

namespace Tests.Net
{
    /// <summary>
    /// Starts the stand-in server on a free loopback port and a NetworkBehaviour, runs frames until
    /// a condition holds, and puts the static state back when disposed.
    /// </summary>
    public sealed class NetHarness : IDisposable
    {
        public readonly Server Server;
        public readonly NetworkBehaviour Net;

        public NetHarness()
        {
            ResetStatics();
            Server = new Server(0);
            Server.Start();
            Net = new GameObject("NetworkBehaviour").AddComponent<NetworkBehaviour>();
        }

        public void Pump(Func<bool> done, double seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                MainLooper.Instance.Scan();
                Engine.Frame();
                Thread.Sleep(5);
            }
        }

        public void Run(double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            Pump(() => watch.Elapsed.TotalSeconds >= seconds, seconds + 1);
        }

        public RpcClient Connect()
        {
            RpcClient client = new RpcClient();
            bool? connected = null;
            client.TryToConnect("127.0.0.1", Server.Port, (succ, conn, err) => connected = succ);
            Pump(() => connected != null);
            Assert.True(connected.Value);
            return client;
        }

        public void Dispose()
        {
            Server.Stop();
            ResetStatics();
        }

        private static void ResetStatics()
        {
            Engine.Reset();
            RpcConnection.OnMsgArrived = null;
            RpcConnection.OnResponseArrived = null;
            RpcConnection.OnConnectionLost = null;
            MainLooper.Instance.Scan();
        }
    }
}

/*
 * Brings up a loopback Server and a NetworkBehaviour, and drives the client's frame loop by hand.
 * Pump calls MainLooper's scan, Global's timers and an engine frame in turn until a condition
 * holds or a deadline passes. Connect, Login and OpenSession are all built on Pump, and each waits
 * for its callback before returning. OpenSession also copies the login reply into
 * PlayerMgr.LoginData before it opens the GameSession. Engine state and RpcConnection's static
 * handlers are cleared both on construction and on Dispose, so a test never sees handlers left by
 * the test before it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using GameServer;
using Swift;
using Swift.Lib;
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
            // The server is built with port 0, and every caller reaches it afterwards through
            // Server.Port.
            Server = new Server(0);
            Server.Start();
            Net = new GameObject("NetworkBehaviour").AddComponent<NetworkBehaviour>();
        }

        public void Pump(Func<bool> done, double seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // The condition is checked before each frame, so a condition that is already true
                // returns without running any frame. A missed deadline fails the test on the first
                // check after it.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                MainLooper.Instance.Scan();
                Global.ScheduleTimer();
                Engine.Frame();
                // The short sleep keeps the loop from spinning between frames.
                Thread.Sleep(5);
            }
        }

        public void Run(double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The timeout is one second longer than the wait, so the deadline assert cannot trip
            // first. For example, Run(1.0) pumps until 1.0 s have passed, with a 2.0 s limit.
            Pump(() => watch.Elapsed.TotalSeconds >= seconds, seconds + 1);
        }

        public RpcClient Connect()
        {
            RpcClient client = new RpcClient();
            // The value stays null until the callback answers, which tells "no answer yet" apart
            // from a failed connect.
            bool? connected = null;
            client.TryToConnect("127.0.0.1", Server.Port, (succ, conn, err) => connected = succ);
            Pump(() => connected != null);
            Assert.True(connected.Value);
            return client;
        }

        /// <summary>
        /// Runs AsynLoginRequest against the server until it ends.
        /// </summary>
        public AsynLoginRequest Login(string account, string name)
        {
            bool ended = false;
            // The end callback only marks completion; the result is read from the request's own
            // fields afterwards.
            AsynLoginRequest request = new AsynLoginRequest(account, "127.0.0.1", Server.Port, name, r => ended = true);
            request.Start();
            Pump(() => ended);
            return request;
        }

        /// <summary>
        /// Logs in and opens the session on the login's connection, as DlgLogin does.
        /// </summary>
        public GameSession OpenSession(string account)
        {
            AsynLoginRequest request = Login(account, "Hero");
            Assert.Equal(AsynLoginRequest.SUCC, request.LoginResult);
            // The key/value pairs are the login reply's account, ticket, guid and login-server
            // address and port.
            PlayerMgr.Instance.LoginData = new Dbase("account", request.Account, "ticket", request.Ticket, "guid", request.Guid,
                "lsIp", request.LSIp, "lsPort", request.LSPort);
            return new GameSession(request.CurClient);
        }

        public void Dispose()
        {
            // This closes the session that OpenSession opened, if there is one.
            if (GameSession.Instance != null)
                GameSession.Instance.Dispose();
            // LoginData is reset to an empty Dbase, not to null.
            PlayerMgr.Instance.LoginData = new Dbase();
            Server.Stop();
            ResetStatics();
        }

        private static void ResetStatics()
        {
            Engine.Reset();
            // The static handlers are cleared so that a callback registered in one test cannot
            // fire during the next.
            RpcConnection.OnMsgArrived = null;
            RpcConnection.OnResponseArrived = null;
            RpcConnection.OnConnectionLost = null;
            MainLooper.Instance.Scan();
        }
    }
}

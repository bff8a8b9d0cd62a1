using System.Collections.Generic;
using Swift.Lib;
using Swift.Server;
using Tests.Shared;
using Xunit;

namespace Tests.Net
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so no other "Engine" test can touch
    /// the static session state while these run.
    /// </summary>
    [Collection("Engine")]
    public class SessionTests
    {
        [Fact]
        public void AGameSessionRequestReachesTheServerWithItsFieldsAndItsCallbackRuns()
        {
            using (Client c = new Client())
            {
                Dbase reply = null;
                GameSession.Instance.SendAsyn(MsgID.CMD_SIGN, new Dbase("sign", 3), r => reply = r);

                // Sent runs frames until the server has logged this request, then reads the sign
                // field from its inner args.
                Assert.Equal(3, c.Sent(MsgID.CMD_SIGN).QueryInt("sign"));
                c.Net.Pump(() => reply != null);
                // Reply is left at its default null, so the server answers with its own empty
                // success, which carries errType 0.
                Assert.Equal(0, reply.QueryInt("errType"));
            }
        }

        [Fact]
        public void AReplyCarryingExtraResponseChangesThePlayersData()
        {
            using (Client c = new Client())
            {
                // Every request gets a success whose extraResponse sets the playerP part's gem to
                // 77.
                c.Reply = (id, args) => Client.Update("playerP", new Dbase("gem", 77));
                Dbase reply = null;
                GameSession.Instance.SendAsyn(MsgID.CMD_AFK_GET, new Dbase(), r => reply = r);
                c.Net.Pump(() => reply != null);

                Assert.Equal(77, c.Player.Profile.Gem);
                // The session must strip extraResponse before it hands the reply to the callback.
                Assert.False(reply.ContainsKey("extraResponse"));
            }
        }

        [Fact]
        public void AKickPushShowsItsMessageBox()
        {
            using (Client c = new Client())
            {
                c.Net.Server.Push(MsgID.MSG_KICK_PLAYER, new Dbase());
                c.Net.Pump(() => c.Box != null);

                // The box text ends with the push's numeric id.
                Assert.EndsWith(MsgID.MSG_KICK_PLAYER.ToString(), c.Box);
            }
        }

        [Fact]
        public void RefreshAndExtraPushesChangeThePlayersData()
        {
            using (Client c = new Client())
            {
                Dbase gem = new Dbase("rKey", "playerP", "rInfo", new Dbase("gem", 5));
                c.Net.Server.Push(MsgID.MSG_REFRESH_PLAYER, new Dbase("arr", new[] { gem }));
                Dbase money = new Dbase("rKey", "playerP", "rInfo", new Dbase("money", 9));
                c.Net.Server.Push(MsgID.MSG_EXTRA_PUSH, new Dbase("erId", 1, "para1", money));
                // Money comes from the second push, so waiting on it also gives the first push,
                // which sets gem to 5, time to land.
                c.Net.Pump(() => c.Player.Profile.Money == 9);

                Assert.Equal(5, c.Player.Profile.Gem);
            }
        }

        [Fact]
        public void AServiceErrorGoesToItsCallbackWithoutHooksAndTheQueueMovesOn()
        {
            using (Client c = new Client())
            {
                // Only CMD_AFK_GET fails; CMD_SIGN still gets the default empty success.
                c.Reply = (id, args) => id == MsgID.CMD_AFK_GET ? RpcResponseUtil.CommonError("busy") : null;
                List<ushort> hooked = new List<ushort>();
                MessageDispatcher.MessageHook hook = id => hooked.Add(id);
                MessageDispatcher.RegisterHook(MsgID.CMD_AFK_GET, hook);
                MessageDispatcher.RegisterHook(MsgID.CMD_SIGN, hook);
                try
                {
                    Dbase failed = null, next = null;
                    GameSession.Instance.SendAsyn(MsgID.CMD_AFK_GET, new Dbase(), r => failed = r);
                    GameSession.Instance.SendAsyn(MsgID.CMD_SIGN, new Dbase(), r => next = r);
                    // The second request can only finish if the failed one left the queue.
                    c.Net.Pump(() => next != null);

                    Assert.Equal("busy", RpcResponseUtil.Desc(failed));
                    // The failed request's hook must not run; only CMD_SIGN's does.
                    Assert.Equal(new[] { MsgID.CMD_SIGN }, hooked);
                }
                finally
                {
                    // The dispatcher is static and outlives the Client, so both hooks are removed
                    // even when an assertion fails.
                    MessageDispatcher.UnregisterHook(MsgID.CMD_AFK_GET, hook);
                    MessageDispatcher.UnregisterHook(MsgID.CMD_SIGN, hook);
                }
            }
        }

        [Fact]
        public void AThrowingResponseHandlerShowsTheErrorAndLaterRequestsAreStillSent()
        {
            using (Client c = new Client())
            {
                // The handler clears itself before throwing, so only the first response throws.
                GameSession.onReceivedResponse = r => { GameSession.onReceivedResponse = null; throw new System.InvalidOperationException("handler"); };
                GameSession.Instance.SendAsyn(MsgID.CMD_AFK_GET, new Dbase(), r => { });
                c.Net.Pump(() => c.Box != null);
                Dbase next = null;
                GameSession.Instance.SendAsyn(MsgID.CMD_SIGN, new Dbase(), r => next = r);
                // No assertion follows; the test checks that this reply arrives after the error.
                c.Net.Pump(() => next != null);
            }
        }

        [Fact]
        public void ADroppedConnectionRunsTheReloginAndSendsTheQueuedRequestAgain()
        {
            // A bare harness without Client, so OnRequest also sees the reconnect requests.
            using (NetHarness h = new NetHarness())
            {
                List<Dbase> seen = new List<Dbase>();
                List<ushort> ids = new List<ushort>();
                h.Server.OnRequest = (id, args) =>
                {
                    lock (ids)
                    {
                        ids.Add(id);
                        if (id == MsgID.CMD_AFK_GET)
                            seen.Add(args);
                        // Dropping only on the first CMD_AFK_GET lets the resent copy get a normal
                        // reply.
                        if (seen.Count == 1 && id == MsgID.CMD_AFK_GET)
                            h.Server.DropClients();
                    }
                    return null;
                };
                h.OpenSession("acc-relogin");
                Dbase reply = null;
                GameSession.Instance.SendAsyn(MsgID.CMD_AFK_GET, new Dbase("n", 1), r => reply = r);
                h.Pump(() => reply != null, 15);

                // The last four ids are the original send, the two relogin steps and the resend;
                // any earlier ids belong to OpenSession.
                Assert.Equal(new ushort[] { MsgID.CMD_AFK_GET, MsgID.CMD_PLAYER_RECONNECT, MsgID.CMD_PLAYER_AUTHKEY_RECONNECT, MsgID.CMD_AFK_GET },
                    ids.GetRange(ids.Count - 4, 4));
                // The resent request keeps the first one's _p1 value and its inner args.
                Assert.Equal(seen[0].QueryInt("_p1"), seen[1].QueryInt("_p1"));
                Assert.Equal(1, seen[1].QueryDbase("args").QueryInt("n"));
            }
        }

        [Fact]
        public void ASecondReloginShowsTheTicketTheFirstOneGot()
        {
            using (NetHarness h = new NetHarness())
            {
                List<ushort> ids = new List<ushort>();
                h.Server.OnRequest = (id, args) => { lock (ids) ids.Add(id); return null; };
                h.OpenSession("acc-ticket");
                for (int i = 0; i < 2; i++)
                {
                    h.Server.DropClients();
                    h.Run(0.3);
                    Dbase reply = null;
                    GameSession.Instance.SendAsyn(MsgID.CMD_SIGN, new Dbase(), r => reply = r);
                    h.Pump(() => reply != null);
                }

                // Each of the two drops must lead to its own authkey reconnect.
                Assert.Equal(2, ids.FindAll(id => id == MsgID.CMD_PLAYER_AUTHKEY_RECONNECT).Count);
            }
        }
    }
}

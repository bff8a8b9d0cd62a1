/*
 * Tests the client login path. One test drives AsynLoginRequest through NetHarness and checks the
 * player's profile, the ticket and the open connection. The other points the login dialog at a
 * server that answers the login with a common error, and checks that the tip is shown and the
 * button becomes clickable again. Both tests are in the "Engine" collection, so xUnit never runs
 * them in parallel with other tests that share the static engine and player state.
 */
using Swift.Server;
using Tests.Shared;
using Xunit;

namespace Tests.Net
{
    [Collection("Engine")]
    public class LoginTests
    {
        [Fact]
        public void LoginThroughAsynLoginRequestBuildsThePlayersDataFromTheReply()
        {
            using (NetHarness h = new NetHarness())
            {
                AsynLoginRequest request = h.Login("acc-login", "Swordsman");

                Assert.Equal(AsynLoginRequest.SUCC, request.LoginResult);
                Assert.Equal("Swordsman", PlayerMgr.Instance.Player.Profile.Name);
                Assert.Equal("acc-login", PlayerMgr.Instance.Player.Profile.Id);
                Assert.False(string.IsNullOrEmpty(request.Ticket));
                Assert.True(request.CurClient.IsConnected);
                // NetHarness.Dispose stops the server but never closes the login's connection, so
                // the test closes it.
                request.CurClient.Dispose();
            }
        }

        [Fact]
        public void ALoginReplyWithErrTypeAndErrDescFailsTheLoginWithATip()
        {
            using (Client c = new Client())
            {
                // Only the login command gets the maintenance error; any other id gets null.
                c.Net.Server.OnRequest = (id, args) =>
                    id == MsgID.CMD_PLAYER_LOGIN ? RpcResponseUtil.CommonError(StringConstUtil.SERVER_IS_IN_MAINTAIN) : null;
                int port = Global.LoginPort;
                Global.LoginPort = c.Net.Server.Port;
                DlgLogin dlg = Prefabs.Login();
                dlg.gameObject.SetActive(true);
                c.Net.Run(0.1);

                dlg.btnLogin.onClick.Invoke();
                c.Net.Pump(() => c.Tip != null);
                Global.LoginPort = port;

                Assert.Equal(StringConstUtil.SERVER_IS_IN_MAINTAIN, c.Tip);
                // After a failed login the button must accept clicks again.
                Assert.True(dlg.btnLogin.interactable);
            }
        }
    }
}

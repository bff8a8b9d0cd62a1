using Swift.Server;
using Tests.Shared;
using UnityEngine;
using UnityEngine.UI;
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
                request.CurClient.Dispose();
            }
        }

        [Fact]
        public void ALoginReplyWithErrTypeAndErrDescFailsTheLoginWithATip()
        {
            using (Client c = new Client())
            {
                c.Net.Server.OnRequest = (id, args) =>
                    id == MsgID.CMD_PLAYER_LOGIN ? RpcResponseUtil.CommonError(StringConstUtil.SERVER_IS_IN_MAINTAIN) : null;
                int port = Global.LoginPort;
                Global.LoginPort = c.Net.Server.Port;
                GameObject go = Ui.N("DlgLogin", Ui.B("login", Ui.T("Text")), Ui.B("name"), Ui.B("test"), Ui.B("age"),
                    Ui.N("myName", typeof(InputField)), Ui.N("tempId", typeof(InputField)));
                DlgLogin dlg = go.AddComponent<DlgLogin>();
                dlg.btnLogin = go.transform.Find("login").GetComponent<Button>();
                dlg.btnGiveName = go.transform.Find("name").GetComponent<Button>();
                dlg.btnTest = go.transform.Find("test").GetComponent<Button>();
                dlg.btnAgeTip = go.transform.Find("age").GetComponent<Button>();
                dlg.ipfMyName = go.transform.Find("myName").GetComponent<InputField>();
                dlg.ipfTempID = go.transform.Find("tempId").GetComponent<InputField>();
                go.SetActive(true);
                c.Net.Run(0.1);

                dlg.btnLogin.onClick.Invoke();
                c.Net.Pump(() => c.Tip != null);
                Global.LoginPort = port;

                Assert.Equal(StringConstUtil.SERVER_IS_IN_MAINTAIN, c.Tip);
                Assert.True(dlg.btnLogin.interactable);
            }
        }
    }
}

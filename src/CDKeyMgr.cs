/*
 * Sends a CD-key redemption with CMD_CDKEY and logs either the localized success text or the
 * server's error description.
 */
using Swift.Server;
using Swift.Lib;
using UnityEngine;
using DraroTia;
using Game.Config;
using Swift;

//CDKEY
public class CDKeyMgr : SingleInstance<CDKeyMgr>
{
    /// <summary>
    /// The result only goes to the debug log; no dialog is shown and no player data is refreshed
    /// here.
    /// </summary>
    void UseCDKey()
    {
        Dbase args = new Dbase();
        args.Add("key", "XXXX-XXXX-XXXX-XXXX");
        GameSession.Instance.SendAsyn(MsgID.CMD_CDKEY, args, delegate (Dbase res)
        {
            if (RpcResponseUtil.IsSuccessAll(res))
            {
                Debug.Log(LanguageMgr.Instance.GetText("CDKEYMGR_14", "成功"));
            }
            else
            {
                Debug.Log(RpcResponseUtil.Desc(res));
            }
        }, true, 4000, false);
    }
}

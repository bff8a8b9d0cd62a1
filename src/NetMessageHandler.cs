/*
 * Reads queued network messages on Unity's frame loop at a throttled rate and passes each to the
 * listener registered for its message type. The static Run and Stop gate all processing. Start
 * subscribes to NetManager's connect and disconnect events, which record the connection state in a
 * field; Update checks that field to show a disconnect dialog once. Each handled step reads one
 * message, dispatches it and then pops it, so a listener that throws is logged and the queue still
 * moves on.
 */
using System;
using UnityEngine;
using Net_Client;
using Net_Message;
using Newtonsoft.Json.Linq;
using Swift;

public class NetMessageHandler : MonoBehaviour
{    
    /// <summary>
    /// Number of Update calls per handled message. With the default of 10, one message is processed
    /// every tenth frame. A value of 0 or less makes the counter check pass on every frame.
    /// </summary>
    public int HandleStep = 10;	
    int n = 0;
    /// <summary>
    /// Static, so Run and Stop affect every instance. It starts false, so nothing is read until Run
    /// is called.
    /// </summary>
    static bool Running = false;
	/// <summary>
	/// 0 is idle, 1 is set on connect and 2 on disconnect. Only 2 shows the dialog, and showing it
	/// resets the field to 0.
	/// </summary>
	int NetDisconnected=0;
    void Start () {      
        NetManager.Instance.OnConnect += OnConnect;
        NetManager.Instance.OnDisConnect += OnDisconnect;
    }
    void Update () {
        if (!Running) return;
        n += 1;
        if (n >= HandleStep)
        {
            n = 0;
            Net_Message.MsgData outData = MsgManager.Instance.ReadMsg();
            try
            {
                if (outData != null)
                {
                    // Type 999 is popped before it is handled. The return then skips the pop
                    // further down and the disconnect check for this step, so the message is not
                    // popped twice.
                    if (outData.head.msgtype == 999)
                    {
                        Net_Message.MsgManager.Instance.PopUpMsg();
                        try
                        {
                            HandleErrorMsg(outData);
                        }
                        catch (Exception ex)
                        {
                            Debug.Log("NetMessageHandler- " + outData.head.msgtype + ex.Message + ex.StackTrace);
                        }
                        return;
                    }
                    var listener = Net_Message.MsgManager.Instance.GetListener((Net_Message.eMsgHeadDefine)outData.head.msgtype);
                    if (listener != null)
                    {
                        listener(outData); 
                    }
                } 
				// Checked only on steps that pass the frame counter, whether or not a message was
				// read. It sits inside the try, so a failure here is logged like a listener error.
				if(NetDisconnected == 2)
				{
					Debug.Log(LanguageMgr.Instance.GetText("NETMESSAGEHANDLER_50","网络已断开"));
					MsgBoxMgr.Instance.ShowOKMessage(LanguageMgr.Instance.GetText("NETMESSAGEHANDLER_51","错误"),LanguageMgr.Instance.GetText("NETMESSAGEHANDLER_51_1", "网络已断开"),null);
					NetDisconnected =0;
				}
            }
            catch (Exception ex)
            {
                if (outData != null)
                {
                    Debug.Log("NetMessageHandler- " + outData.head.msgtype + ex.Message + ex.StackTrace);
                }
                else
                {
                    Debug.Log("NetMessageHandler-null " + ex.Message + ex.StackTrace);
                }
                
            }
            // Placed after the try, so a message whose listener threw is still removed rather than
            // read again on every step.
            Net_Message.MsgManager.Instance.PopUpMsg();
        }

    }
    public void HandleErrorMsg(Net_Message.MsgData data)
    {
        JObject json = JObject.Parse(data.body);
        var fromrequest = json["fromrequest"].ToString();
        var  message = json["message"].ToString();
    }
    public static void Run()
    {
        Running = true;
    }
    public static void Stop()
    {
        Running = false;
    }
       private void OnConnect()
    {
        NetDisconnected = 1;
    }
    private void OnDisconnect()
    {
        NetDisconnected = 2;
    }
}

/*
 * Keeps the client-side chat log in memory and feeds it to the chat dialogs. The single static
 * ChatMgr stores messages newest first. Init hooks the server push for new messages, OnNewMsg
 * inserts each one and notifies listeners, and GetOldMsg fetches a backlog that is inserted
 * without notifying anyone. Each insertion trims the list so it never holds more than 50 entries.
 */
using System;
using System.Collections.Generic;
using Swift.Lib;
using DraroTia;
using UnityEngine;

/// <summary>
/// Sender name and text; the dialogs compare the name with the player's name to tell their own
/// messages apart.
/// </summary>
public struct ChatData{
	public string name;
	public string msg;
	public ChatData(string n,string m){
		name = n;
		msg = m;
	} 
}

public class ChatMgr{
	public static ChatMgr Instance = new ChatMgr();
	public List<ChatData> MsgList;
	Action<ChatData> OnNewMsgArrived;

	public ChatMgr(){
		MsgList = new List<ChatData> ();
	}
	public void Init()
    {
        MessageDispatcher.RegisterCallback((ushort)RPCName.NewMsgRet, OnNewMsg);
    }

    /// <summary>
    /// MsgList is nulled after clearing and only the constructor creates it, so no other member may
    /// be used on this instance after Destroy.
    /// </summary>
    public void Destroy()
    {
        MessageDispatcher.UnregisterCallback((ushort)RPCName.NewMsgRet, OnNewMsg);

        // Clear Data info
        MsgList.Clear();
        MsgList = null;
    }

	/// <summary>
	/// Returns the first count entries, which are the newest, newest first; a count of zero or less
	/// gives an empty list.
	/// </summary>
	public List<ChatData> GetMsg(int count){
		List<ChatData> lst = new List<ChatData> ();
        var total = Math.Min(MsgList.Count, count);
        for (int i = 0; i < total; i++){
			lst.Add (MsgList [i]);
		}
		return lst;
	}
	public void AddChatMsgListener(Action<ChatData> action){
		// Removing before adding stops a delegate from being registered twice, so it is invoked
		// only once per message.
		this.OnNewMsgArrived -= action;
                this.OnNewMsgArrived += action;
	}
	public void RemoveChatMsgListener(Action<ChatData> action){
		this.OnNewMsgArrived -= action;
	}
	public int GetMsgCount(){
		return MsgList.Count;
	}
	public void GetOldMsg(){
		GameSession.Instance.SendAsyn ((int)RPCName.GetMsgList, null,new RpcRequestCallback(GetOldMsg_Callback),true,(int)ErrorCode.GET_MSG_cd,false);
	}
	private void GetOldMsg_Callback(Dbase args){
        var msgs = args.QueryList<Dbase>(ProtoKey.msglist.ToString());
        if (msgs == null || msgs.Count == 0) {
			return;
		}

        // Each backlog entry is inserted at the front, so the list ends up in reverse of the
        // received order; listeners are not notified.
        for (int i = 0; i < msgs.Count; i++) 
        {
            InsertMsg(msgs[i],false);
        }
	}

	/// <summary>
	/// 插入消息
	/// </summary>
	/// <param name="args">Arguments.</param>
	private ChatData InsertMsg(Dbase args,bool checkmsg = false){
		// The list is locked while inserting and trimming.
		lock (MsgList) {
            ChatData data = new ChatData(args.QueryString(ProtoKey.name.ToString()), args.QueryString(ProtoKey.msg.ToString()));
			MsgList.Insert (0, data);
			CheckLimit();
            return data;
        }
	}

	private void OnNewMsg(ushort msgId,Dbase args){
        var data = InsertMsg (args, true);
        try
        {
            // A throwing listener is logged by its message only; listeners after it in the
            // multicast delegate are not called for that message.
            OnNewMsgArrived?.Invoke(data);
        }
        catch (System.Exception e)
        {
            LogHelper.LogError(e.Message);
        }
    }

	private void CheckLimit(){
		// Newest entries are at the front, so the last 20 are the oldest: a 51st message drops the
		// list to 31.
		if (MsgList.Count > 50) {
            //删除最早的20条
            MsgList.RemoveRange (MsgList.Count - 20, 20);
		}
	}
}

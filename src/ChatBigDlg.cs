/*
 * Shows the full chat history with a send box. Awake wires the send button and subscribes
 * RefreshMsg to ChatMgr, so each new message rebuilds the list through ShowData while the panel is
 * active. Sending only posts to the server and clears the input.
 */
using DraroTia;
using Swift.Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

 
public class ChatBigDlg : MonoBehaviour {
	private Transform tfContainer;
	private InputField editor;
	private Button btnSend;
	private GameObject goMyItem;
	private GameObject goOtherItem;
    private ScrollRect scrollrect;


	private void Awake(){
		UICtrlPair ctrl = this.GetComponent<UICtrlPair>();
		tfContainer = ctrl.GetCtrlComponent<Transform>("Content");
		btnSend = ctrl.GetCtrlComponent<Button>("btnSend");
		btnSend.onClick.AddListener (OnSend);
		editor = ctrl.GetCtrlComponent<InputField> ("InputBox");
		goMyItem = ctrl.GetCtrl ("MyItem");
		goOtherItem = ctrl.GetCtrl ("OtherItem");
        scrollrect = ctrl.GetCtrlComponent<ScrollRect>("scrollrect");
        
        // Subscribed here and never removed by this class, so RefreshMsg has to cope with a
        // destroyed or hidden dialog.
        ChatMgr.Instance.AddChatMsgListener (RefreshMsg);
	}

	public void ShowData(){
		GameObjectUtil.ClearChildren (tfContainer);
		List<ChatData> showlist = ChatMgr.Instance.GetMsg (20);

        // ChatMgr keeps the newest message first, so walking the 20 backwards puts the oldest at
        // the top and the newest at the bottom.
        for (int i = showlist.Count - 1; i >= 0; i--) 
        {
            AddItem(showlist[i]);
        }

        StartCoroutine(OnUpdateScroll(0));
    }

	private void AddItem(ChatData data){
		GameObject item = null;
		// Own messages are recognised by comparing the sender name with the player's profile name.
		if (data.name == PlayerMgr.Instance.Player.Profile.Name) {
			item = GameObjectUtil.CreateItem (goMyItem, tfContainer);
		} else {
			item = GameObjectUtil.CreateItem (goOtherItem, tfContainer);
		}
        
		item.transform.Find ("NameTxt").GetComponent<Text>().text = data.name;
		item.transform.Find ("InfoTxt").GetComponent<Text>().text = data.msg;
	}

	private void OnSend(){
		// Empty text is not sent. Nothing is added locally: the message appears only when ChatMgr
		// receives a new message and notifies its listeners.
		if (String.IsNullOrEmpty (editor.text)) {
			return;
		}
		Dbase d = new Dbase ();
		d.Add (ProtoKey.msg.ToString(), editor.text);

		GameSession.Instance.SendAsyn ((int)RPCName.SendMsg, d,null,true,(int)ErrorCode.SEND_MSG_cd,false);
		editor.text = String.Empty;
	}

	private void RefreshMsg(ChatData data){
		// Unity's overloaded == makes this true once the object is destroyed; a hidden dialog
		// skips the rebuild.
		if (this == null || !this.gameObject.activeSelf) {
			return;
		}
		ShowData ();
	}
    private IEnumerator OnUpdateScroll(float a)
    {
        // Waiting for the end of the frame lets the new items be laid out before the scroll
        // position is set; 0 means the bottom.
        yield return new WaitForEndOfFrame();
        scrollrect.verticalNormalizedPosition = a;
    }

    private void OnBackBtn()
    {
        this.gameObject.SetActive(false);
    }
}

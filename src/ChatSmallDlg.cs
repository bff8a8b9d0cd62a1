/*
 * A compact chat strip that shows the two newest messages and slides in or out with a position
 * tween, swapping its In and Out buttons. Like the full dialog, it subscribes to ChatMgr and
 * rebuilds on each new message. Its chat button opens the full dialog and fills it at once.
 */
using DraroTia;
using Swift.Lib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

 
public class ChatSmallDlg : MonoBehaviour {
	private Button OutBtn;
	private Button InBtn;
	private Transform tfContainer;
	private GameObject goMyItem;
	private GameObject goOtherItem;
	private Button ChatBtn;
    private TweenPosition tw;
    private ScrollRect scrollrect;
    
    private void Awake(){
		UICtrlPair ctrl = this.GetComponent<UICtrlPair>();
		tfContainer = ctrl.GetCtrlComponent<Transform>("Content");
		OutBtn = ctrl.GetCtrlComponent<Button>("OutBtn");
		OutBtn.onClick.AddListener (OnOutBtn);
		InBtn = ctrl.GetCtrlComponent<Button>("InBtn");
		InBtn.onClick.AddListener (OnInBtn);
		ChatBtn = ctrl.GetCtrlComponent<Button> ("ChatBtn");
		ChatBtn.onClick.AddListener (OnChatBtn);
		goMyItem = ctrl.GetCtrl ("MyItem");
		goOtherItem = ctrl.GetCtrl ("OtherItem");
        tw = ChatBtn.GetComponent<TweenPosition>();
        scrollrect = ctrl.GetCtrlComponent<ScrollRect>("scrollrect");
        ChatMgr.Instance.AddChatMsgListener (RefreshMsg);
    }

	public void ShowData(){
		GameObjectUtil.ClearChildren (tfContainer);
        List<ChatData> showlist = ChatMgr.Instance.GetMsg(2);
        
        // Only the two newest messages are shown; iterating backwards puts the newer one last, at
        // the bottom.
        for (int i = showlist.Count - 1; i >= 0; i--)
        {
            AddItem(showlist[i]);
        }

        // After the frame ends, position 0 scrolls to the bottom so the newest line is visible.
        StartCoroutine(OnUpdateScroll(0));
    }

	private void AddItem(ChatData data){
		GameObject item = null;
		if (data.name == PlayerMgr.Instance.Player.Profile.Name) {
			item = GameObjectUtil.CreateItem (goMyItem, tfContainer);
		} else {
			item = GameObjectUtil.CreateItem (goOtherItem, tfContainer);
		}
		item.transform.Find ("NameTxt").GetComponent<Text>().text = data.name;
		item.transform.Find ("InfoTxt").GetComponent<Text>().text = data.msg;
	}



	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 设置状态
	/// </summary>
	/// <param name="val">Value.</param>
	public void SetState(int val){
		// 0 slides the strip in (tween forward, Out button shown); any other value slides it out.
		if (val == 0) {
			OnInBtn ();		
		} else {
			OnOutBtn ();
		}
	}

    

	/// <summary>
	/// OnOutBtn and OnInBtn mirror each other: each plays the tween one way and shows only the
	/// button for the opposite action.
	/// </summary>
	private void OnOutBtn(){
		
		tw.PlayReverse ();
		OutBtn.gameObject.SetActive (false);
		InBtn.gameObject.SetActive (true);
	}
	private void OnInBtn(){
		tw.PlayForward ();
		OutBtn.gameObject.SetActive (true);
		InBtn.gameObject.SetActive (false);
	}
	private void OnChatBtn(){
		GameObject bigObj = DlgMgr.Instance.ShowDlg ("ChatBigWnd", DlgGroup.Middle);
		// ShowData is called right after opening because the big dialog builds its list only in
		// ShowData or on a new message.
		bigObj.GetComponent<ChatBigDlg>().ShowData ();
	}

	private void RefreshMsg(ChatData data){
		// Unity's == is true for a destroyed object, and the listener stays registered with
		// ChatMgr.
		if (this == null) {
			return;
		}
		ShowData ();
	}
    private IEnumerator OnUpdateScroll(float a)
    {
        yield return new WaitForEndOfFrame();
        scrollrect.verticalNormalizedPosition = a;
    }
}

/*
 * Runs a three-question opening quiz. Start asks the player's grow profile which question to show
 * and hides the dialog when the answer is -1. Clicking an answer hides the questions, shows the
 * matching feedback object for four seconds and then sends the question index and the answer. A
 * successful reply moves on to the next question. curQ links the feedback lookup, the request and
 * the reply handler, so it must stay unchanged while a feedback delay is running.
 */
using System.Collections;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.EventSystems;

public class InitialDlg : MonoBehaviour
{
	private Transform Q1;

	private Transform Q2;

	private Transform Q3;

	private Transform FB1;

	private Transform FB2;

	private Transform FB3;

	private GameObject goTip;

	/// <summary>
	/// Index 0–2 of the question on screen; SetQuestion writes it only after a range check.
	/// </summary>
	private int curQ;

	/// <summary>
	/// Feedback objects keyed first by question index and then by answer index 0–2, mapping to the
	/// option1..option3 children of FB1..FB3.
	/// </summary>
	private Dictionary<int, Dictionary<int, Transform>> dicFB;

	private void Awake()
	{
		UICtrlPair component = GetComponent<UICtrlPair>();
		goTip = component.GetCtrl("tip");
		Q1 = component.GetCtrlComponent<Transform>("Q1");
		Q2 = component.GetCtrlComponent<Transform>("Q2");
		Q3 = component.GetCtrlComponent<Transform>("Q3");
		// All nine answer targets share one handler, which works out the option from the clicked
		// object's parent name.
		EventTriggerListener.Get(Q1.Find("option1/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q1.Find("option2/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q1.Find("option3/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q2.Find("option1/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q2.Find("option2/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q2.Find("option3/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q3.Find("option1/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q3.Find("option2/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		EventTriggerListener.Get(Q3.Find("option3/answer").gameObject).onPointerClick.AddListener(OnAnswerClick);
		FB1 = component.GetCtrlComponent<Transform>("FB1");
		FB2 = component.GetCtrlComponent<Transform>("FB2");
		FB3 = component.GetCtrlComponent<Transform>("FB3");
		dicFB = new Dictionary<int, Dictionary<int, Transform>>();
		Dictionary<int, Transform> dictionary = new Dictionary<int, Transform>();
		dictionary.Add(0, FB1.Find("option1"));
		dictionary.Add(1, FB1.Find("option2"));
		dictionary.Add(2, FB1.Find("option3"));
		dicFB.Add(0, dictionary);
		dictionary = new Dictionary<int, Transform>();
		dictionary.Add(0, FB2.Find("option1"));
		dictionary.Add(1, FB2.Find("option2"));
		dictionary.Add(2, FB2.Find("option3"));
		dicFB.Add(1, dictionary);
		dictionary = new Dictionary<int, Transform>();
		dictionary.Add(0, FB3.Find("option1"));
		dictionary.Add(1, FB3.Find("option2"));
		dictionary.Add(2, FB3.Find("option3"));
		dicFB.Add(2, dictionary);
	}

	private void Start()
	{
		// A result of -1 hides the dialog; any other value goes to SetQuestion, which rejects
		// values outside 0–2.
		int choicePro = PlayerMgr.Instance.Player.GrowProfile.GetChoicePro();
		if (choicePro == -1)
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			SetQuestion(choicePro);
		}
	}

	private void Update()
	{
	}

	public void SetData()
	{
	}

	private void SetQuestion(int Qindex)
	{
		// An out-of-range index shows an error tip and leaves curQ and the visible question
		// unchanged.
		if (Qindex < 0 || Qindex > 2)
		{
			SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(LanguageMgr.Instance.GetText("INITIALDLG_80", "问题索引错误！"));
			return;
		}
		curQ = Qindex;
		Q1.gameObject.SetActive(Qindex == 0);
		Q2.gameObject.SetActive(Qindex == 1);
		Q3.gameObject.SetActive(Qindex == 2);
	}

	private void CloseAllQuestions()
	{
		Q1.gameObject.SetActive(value: false);
		Q2.gameObject.SetActive(value: false);
		Q3.gameObject.SetActive(value: false);
	}

	private void OnAnswerClick(PointerEventData data)
	{
		if (!(data.pointerPress == null))
		{
			// pointerPress is the clicked answer object, and its parent's name decides the option.
			int selectedOption = GetSelectedOption(data.pointerPress.transform);
			if (selectedOption != -1)
			{
				ShowFb(selectedOption);
			}
		}
	}

	private int GetSelectedOption(Transform tf)
	{
		// A parent named option2 gives 1; any other name gives -1, and the click is ignored.
		string name = tf.parent.name;
		if (name != null)
		{
			switch (name)
			{
			case "option1":
				return 0;
			case "option2":
				return 1;
			case "option3":
				return 2;
			}
		}
		return -1;
	}

	private void ShowFb(int answer)
	{
		CloseAllQuestions();
		goTip.SetActive(value: true);
		Dictionary<int, Transform> dictionary = dicFB[curQ];
		dictionary[answer].gameObject.SetActive(value: true);
		// The FB container is activated too, because a child of an inactive object stays hidden.
		dictionary[answer].parent.gameObject.SetActive(value: true);
		// The answer is sent only after the feedback has been shown for four seconds.
		StartCoroutine(DelayCloseFb(dictionary[answer], answer));
	}

	private IEnumerator DelayCloseFb(Transform ts, int answer)
	{
		yield return new WaitForSeconds(4f);
		// Only the option object is hidden; its FB container stays active.
		ts.gameObject.SetActive(value: false);
		goTip.SetActive(value: false);
		SendAnswer(answer);
	}

	private void SendAnswer(int answer)
	{
		Dbase dbase = new Dbase();
		// The request carries curQ and the answer index 0–2.
		dbase.Add("index", curQ);
		dbase.Add("answer", answer);
		GameSession.Instance.SendAsyn(MsgID.CMD_INIT_CHOICE, dbase, OnAnswerCallback);
	}

	private void OnAnswerCallback(Dbase db)
	{
		if (RpcResponseUtil.IsSuccessAll(db))
		{
			int nextQ = curQ + 1;
			// After question index 2 succeeds the quiz closes. On failure the same question is
			// shown again along with an error message.
			if (nextQ > 2)
			{
				Cancel();
			}
			else
			{
				SetQuestion(nextQ);
			}
		}
		else
		{
			SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
			SetQuestion(curQ);
		}
	}

	private void Cancel()
	{
		base.gameObject.SetActive(value: false);
	}
}

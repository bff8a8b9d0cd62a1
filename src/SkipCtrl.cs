/*
 * Shows a skip button that runs a caller's action, optionally after an automatic countdown.
 * SetData_AutoSkip starts a coroutine that reports the remaining seconds and then acts as if the
 * button was pressed. HideArrow hides the button and stops that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkipCtrl : MonoBehaviour
{
    private Button btnArrow;

    Action OnClickEvent;
    Action<int> CountDownEvent;


    private void Awake()
    {
        UICtrlPair ctrls = GetComponent<UICtrlPair>();

        btnArrow = ctrls.GetCtrlComponent<Button>("btnSkip");        

        btnArrow.onClick.AddListener(OnBtnSkipClick);
    }

    private void OnBtnSkipClick()
    {
        OnClickEvent?.Invoke();
    }

    public void SetData(Action clickevent)
    {
        this.gameObject.SetActive(true);

        btnArrow.gameObject.SetActive(true);
        OnClickEvent = clickevent;
    }

    public void SetData_AutoSkip(Action clickevent,Action<int> countdown = null,int time = 5)
    {
        this.gameObject.SetActive(true);
        btnArrow.gameObject.SetActive(true);
        OnClickEvent = clickevent;
        CountDownEvent = countdown;

        StartCoroutine(AutoSkip(time));
    }

    public void HideArrow()
    {
        btnArrow.gameObject.SetActive(false);
        // StopAllCoroutines cancels a pending auto skip, so hiding also prevents the later
        // callback.
        StopAllCoroutines();
    }

    IEnumerator AutoSkip(int time)
    {
        // With the default of 5, the countdown reports 5, 4, 3, 2 and 1 at one-second intervals
        // and then skips; a time of 0 or less skips at once.
        while (time > 0)
        {
            CountDownEvent?.Invoke(time);

            yield return new WaitForSeconds(1);
            time--;
        }
        OnBtnSkipClick();
    }
}

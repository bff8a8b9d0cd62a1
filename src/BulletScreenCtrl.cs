/*
 * Scrolls one text message leftward across the screen and then destroys its own GameObject.
 * SetData places the background a quarter of 1334 below the anchor, sets the text and starts Go.
 * Go moves the background 4 units every fixed update until it has passed the left edge.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 弹幕控制脚本
/// </summary>
public class BulletScreenCtrl : MonoBehaviour
{

    //==============================================================
    RectTransform rtfText;
    RectTransform rtfBG;
    Text txtContent;
    float speed = 4;
    float screenWidth = 750;
    float screenHeight = 1334;
    

    void Awake()
    {
        UICtrlPair uiCtrlPair = GetComponent<UICtrlPair>();
        rtfText = uiCtrlPair.GetCtrlComponent<RectTransform>("rtfText");
        rtfBG = uiCtrlPair.GetCtrlComponent<RectTransform>("rtfBG");

        txtContent = GetComponentInChildren<Text>();
    }

    public void SetData(string s)
    {
        try
        {
            rtfBG.anchoredPosition = new Vector2(0, -screenHeight* 0.25f);

            txtContent.text = s;
            StartCoroutine(Go());
        }
        catch (System.Exception e)
        {
            LogHelper.Log(e.Message);
        }
    }
    IEnumerator Go()
    {
        // The loop ends once x is at or below -(750 + width). With a width of 200 and a start at x
        // 0, that takes 238 steps.
        while (rtfBG.anchoredPosition.x > -screenWidth-rtfBG.rect.width)
        {
            rtfBG.anchoredPosition -= new Vector2(speed, 0);
            yield return new WaitForFixedUpdate();
        }
        Destroy(this.gameObject);
    }
}

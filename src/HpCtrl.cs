/*
 * Shows a health bar and a "current/total" text. SetData stores both values, and ChangeHp applies
 * a change kept inside 0 to total before redrawing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpCtrl : MonoBehaviour
{
    Text hpTxt;
    Image hpImg;

    int curHp;
    int totalHp;
    public bool isDie
    {
        // Counts zero and below as dead; a negative value can only come in through SetData, since
        // ChangeHp never stores one.
        get { return curHp <= 0; }
    }
    void Awake()
    {
        var ui = GetComponent<UICtrlPair>();
        hpTxt = ui.GetCtrlComponent<Text>("HpTxt");
        hpImg = ui.GetCtrlComponent<Image>("HpImg");
    }

    public int CurHP
    {
        get { return curHp; }
    }

    public void SetData(int curHp,int totalHp)
    {
        this.curHp = curHp;
        this.totalHp = totalHp;

        ShowInfo();
    }

    /// <summary>
    /// Adds the change and clamps it. With 30/100, a change of -50 gives 0 and returns true, and a
    /// change of +90 gives 100. It returns true whenever the result is 0, even if the value was 0
    /// already.
    /// </summary>
    public bool ChangeHp(int val)
    {
        curHp += val;
        curHp = curHp < 0 ? 0 : (curHp > totalHp ? totalHp : curHp);
        ShowInfo();
        return curHp == 0;
    }

    void ShowInfo()
    {
        hpTxt.text = string.Format("{0}/{1}", curHp, totalHp);
        // The 1f factor forces float division, so 30/100 fills 0.3 of the bar instead of 0.
        hpImg.fillAmount = (curHp*1f/totalHp);
    }
}

/*
 * Logs a message and writes it into two UI Text components found by object name. Each lookup has
 * its own try, so a failure on the first does not stop the second.
 */
using UnityEngine;
using UnityEngine.UI;

class DebugUtil
{
    public static void ShowMsg(string data)
    {
        Debug.Log("LoginCallback success1 : " + data);
        try
        {
            Text t = GameObject.Find("showMsgText").GetComponent<Text>();
            Debug.Log(t);
            if (t != null)
            {
                t.text = data;
            }
        }
        catch
        {
            Debug.Log("showText exception " + data);
        }

        try
        {
            Text t = GameObject.Find("showMsgText2").GetComponent<Text>();
            Debug.Log(t);
            if (t != null)
            {
                t.text = data;
            }
        }
        catch
        {
            Debug.Log("show2Text exception " + data);
        }
    }
}

/*
 * Keeps red-point flags in Unity PlayerPrefs and shows or hides red-point and arrow markers under
 * a UI Transform. Flags are ints, and 1 means known. Timestamps are stored as strings for the
 * daily checkers to parse. A marker is found by its child name; a missing one is loaded through
 * DlgMgr, renamed so later lookups find it and placed by its RectTransform, while hiding only
 * deactivates it.
 */
using UnityEngine;
using Swift;

public class RedPointHelper
{
    private const string goName = "redpoint";
    public static RedPointHelper Instance = new RedPointHelper();

    public bool CheckKnown(string key)
    {
        // A missing key and any stored value other than 1 both count as unknown.
        return PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == 1;
    }

    public void SetKnown(string key)
    {
        PlayerPrefs.SetInt(key, 1);
    }

    public int CheckKnownValue(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key);
        }
        else
        {
            // -1 marks a missing key, but a stored -1 reads the same.
            return -1;
        }
    }

    public void SetTime(string key)
    {
        PlayerPrefs.SetString(key, TimeUtil.GetTime().ToString());
    }

    public void ShowRedPoint(Transform ts)
    {
        Transform redpoint = ts.Find(goName);
        if (redpoint != null)
        {
            redpoint.gameObject.SetActive(true);
            return;
        }

        var go = DlgMgr.Instance.LoadDlg("Ctrl/redpoint", ts);
        go.name = goName;
        // ShowRedPoint places new markers at (5, 5), while SetRedPointActive takes the offset from
        // its caller.
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(5, 5);
    }
    
    public bool HasRedPoint(Transform ts)
    {
        // This stays true while the marker is deactivated, because Transform.Find also returns
        // inactive children.
        return ts.Find(goName) != null;
    }

    public void HideRedPoint(Transform ts)
    {
        Transform redpoint = ts.Find(goName);
        if (redpoint != null)
        {
            redpoint.gameObject.SetActive(false);
        }
    }

    public void SetRedPointActive(Transform ts, bool active, Vector2 v)
    {
        if (active)
        {
            Transform redpoint = ts.Find(goName);
            if (redpoint != null)
            {
                redpoint.gameObject.SetActive(true);
            }
            else
            {
                var go = DlgMgr.Instance.LoadDlg("Ctrl/redpoint", ts);
                go.name = goName;
                go.GetComponent<RectTransform>().anchoredPosition = v;
            }
            return;
        }

        HideRedPoint(ts);
    }

    public void SetArrowActive(Transform ts, bool active, Vector2 v, int rotation)
    {
        var arrow = ts.Find("arrow");
        if (active)
        {
            if (arrow != null)
            {
                arrow.gameObject.SetActive(true);
                return;
            }

            var go = DlgMgr.Instance.LoadDlg("Ctrl/Arrow", ts);
            go.name = "arrow";
            go.GetComponent<RectTransform>().anchoredPosition = v;
            go.GetComponent<Transform>().localEulerAngles = new Vector3(0, 0, rotation);
        }
        else
        {
            if (arrow != null)
            {
                arrow.gameObject.SetActive(false);
            }
        }
    }
}

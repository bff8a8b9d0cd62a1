/*
 * Draws a row of star icons. SetData clears the list and clones the tfItem template once per star.
 * When at least one star was added, it pins this object's anchored position to (0, 3).
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 显示碎片的星级
/// </summary>
public class ComposeStarCtrl : MonoBehaviour
{
    public Transform tfItem,tfList;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetData(int starts)
    {
        // Clearing first means a count of zero or less leaves an empty row.
        GameObjectUtil.ClearChildren(tfList);

        if (null != tfItem &&  starts > 0)
        {

            for (int i = 0; i < starts; i++)
            {
                GameObjectUtil.CreateItem(this.tfItem.gameObject, tfList);
            }

            SetPosition();
        }
    }

    public void SetPosition()
    {
        RectTransform rect = this.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.anchoredPosition = new Vector2(0, 3);
        }
        
    }
}

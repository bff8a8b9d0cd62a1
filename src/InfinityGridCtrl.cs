/*
 * Recycles a small pool of grid cells inside a ScrollRect. A parent ScrollRect is required, and
 * recycling only runs with a fixed column count. Awake turns off the GridLayoutGroup and
 * ContentSizeFitter and sizes the pool to the visible rows plus two. Cells are then placed by
 * hand. SetData rebuilds the pool. On scroll, a row that leaves the view at one end moves to the
 * other end and gets new data indices through the callback. dicIndex holds each cell's current
 * data index, which RefreshAllItem uses to redraw.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[RequireComponent(typeof(ContentSizeFitter))]
public class InfinityGridCtrl : MonoBehaviour
{
    private ScrollRect scrollRect;
    private RectTransform rectTransform;
    private GridLayoutGroup gridLayoutGroup;
    private ContentSizeFitter contentSizeFitter;

    private List<RectTransform> children; //子集锚点位置参考
    private int childrenRows; //子集行数
    private int childrenNum; //子集个数
    private int allNum; //数目总数
    private int constraintCount; //每行个数
    private float childX; //子集x
    private float childY; //子集y
    private float spaceX; //间隔X
    private float spaceY; //间隔Y
    private float rectUp; //上边界
    private float rectDown; //下边界
    private float viewPortX; //ScrollRect大小X
    private float viewPortY; //ScrollRect大小Y
    private Vector2 startPosition; //初始屏幕显示定位

    /// <summary>
    /// Called with (dataIndex, cell) whenever a cell is given a new index.
    /// </summary>
    Action<int, Transform> updateChildrenCallback;
    /// <summary>
    /// Maps each active cell to the data index it shows; hidden cells past the end are removed.
    /// </summary>
    Dictionary<Transform, int> dicIndex;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        gridLayoutGroup = GetComponent<GridLayoutGroup>();
        contentSizeFitter = GetComponent<ContentSizeFitter>();
        // The ScrollRect must sit on the direct parent of this content.
        scrollRect = transform.parent.GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener((data) => { ScrollCallback(data); });
        // Both are disabled so they do not override the positions and sizes set by hand below.
        contentSizeFitter.enabled = false;
        gridLayoutGroup.enabled = false;

        constraintCount = gridLayoutGroup.constraintCount;
        childX = gridLayoutGroup.cellSize.x;
        childY = gridLayoutGroup.cellSize.y;
        viewPortX = scrollRect.GetComponent<RectTransform>().sizeDelta.x;
        viewPortY = scrollRect.GetComponent<RectTransform>().sizeDelta.y;
        spaceX = gridLayoutGroup.spacing.x;
        spaceY = gridLayoutGroup.spacing.y;

        // Two extra rows cover the cells that are partly visible. For example, a viewport of 600,
        // cells of 100 and spacing of 20 give 600/120 = 5, plus 2 makes 7 rows; with 4 columns the
        // pool holds 28 cells.
        childrenRows = (int)(viewPortY / (childY + spaceY)) + 2;
        childrenNum = childrenRows * constraintCount;
    }

    /// <summary>
    /// 刷新可视范围 item
    /// </summary>
    public void RefreshAllItem()
    {
        // Depends on SetData having created dicIndex.
        foreach (var item in dicIndex)
        {
            updateChildrenCallback?.Invoke(item.Value, item.Key);
        }
    }

    /// <summary>
    /// Resets the content to zero height at the top, destroys the old children and builds a new
    /// first screen.
    /// </summary>
    public void SetData(int allNum, Action<int, Transform> updateChildrenCallback)
    {
        this.allNum = allNum;
        this.updateChildrenCallback = updateChildrenCallback;

        rectTransform.sizeDelta = new Vector2(viewPortX, 0);
        rectTransform.anchoredPosition = new Vector2(0, 0);

        children = new List<RectTransform>();
        this.dicIndex = new Dictionary<Transform, int>();
        GameObjectUtil.ClearChildren(transform);

        LoadItems();
    }

    /// <summary>
    /// 加载首屏集合
    /// </summary>
    void LoadItems()
    {
        // When there are fewer items than the pool holds, only that many cells are created; for
        // example, 10 items with a pool of 28 give 10 cells.
        int num = Math.Min(childrenNum, allNum);
        for (int i = 0; i < num; i++)
        {
            GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/ItemRankUp", transform);
            RectTransform cs = go.GetComponent<RectTransform>();

            UpdateChildrenInfoCallback(i, cs);
            // x starts at the content's left edge (width times pivot.x) and adds the column
            // offset; y steps down one cell plus spacing per row. With 4 columns, i = 5 lands in
            // column 1 of row 1.
            cs.anchoredPosition = new Vector2(childX * cs.pivot.x + ((i % constraintCount) * (childX + spaceX)) - rectTransform.sizeDelta.x * rectTransform.pivot.x, -childY * cs.pivot.y - ((i / constraintCount) * (childY + spaceY)));
            children.Add(cs);
        }

        InitAfterLoadItems();
    }

    void InitAfterLoadItems()
    {

        // Ceiling division, so 10 cells with 4 per row make 3 rows. The height then drops the last
        // gap: 3 × 120 − 20 = 340.
        int loadedRows = (children.Count + constraintCount - 1) / constraintCount;
        rectTransform.sizeDelta = new Vector2(viewPortX, Math.Max(0f, loadedRows * (childY + spaceY) - spaceY));
        startPosition = rectTransform.anchoredPosition;
        // realIndex is the data index shown by the last pooled cell.
        realIndex = children.Count - 1;
        //边界
        rectUp = rectTransform.TransformPoint(new Vector3(0, startPosition.y, 0)).y;
        rectDown = rectTransform.TransformPoint(new Vector3(0, startPosition.y - viewPortY, 0)).y;
    }

    void ScrollCallback(Vector2 data)
    {
        // With fewer items than pool cells, everything is already loaded, so there is nothing to
        // recycle.
        if (allNum < childrenNum)
        {
            return;
        }
        if (data.y >= childY)
        {
            return;
        }
        UpdateChildrenInfo();
    }

    int realIndex = -1; //子item index 与 children[]对应; 


    void UpdateChildrenInfo()
    {
        // Recycling needs every pool slot to exist and a fixed column count, because rows are
        // moved constraintCount cells at a time.
        if (childrenNum != transform.childCount)
        {
            return;
        }
        if (gridLayoutGroup.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
        {
            return;
        }

        Vector2 position = rectTransform.anchoredPosition;
        // A positive change means the content moved up, so rows at the top are leaving the view.
        float changeY = position.y - startPosition.y;

        if (changeY > 0)
        {
            // The last item is already placed, so the new position is only recorded.
            if (realIndex >= allNum - 1)
            {
                startPosition = position;
                return;
            }
            RectTransform cs = children[0];
            // This point lies one spacing below the bottom edge of the top-left cell. Once it
            // rises past rectUp, the whole top row is out of view.
            Vector3 temp = new Vector3(0, cs.anchoredPosition.y - childY * cs.pivot.y - spaceY, 0);
            if (transform.TransformPoint(temp).y >= rectUp)
            {
                // Moves the top row below the current last cell and gives each cell the next
                // index. For example, with 30 items, 4 columns and realIndex 27, the cells get 28
                // and 29, and the two cells that would get 30 and 31 are hidden and dropped from
                // dicIndex.
                for (int i = 0; i < constraintCount; i++)
                {
                    children[i].SetAsLastSibling();
                    children[i].anchoredPosition = new Vector2(children[i].anchoredPosition.x, children[children.Count - 1].anchoredPosition.y - gridLayoutGroup.cellSize.y - gridLayoutGroup.spacing.y);

                    realIndex++;
                    if (realIndex > allNum - 1)
                    {
                        children[i].gameObject.SetActive(false);
                       
                        dicIndex.Remove(children[i]);
                      
                    }
                    else
                    {
                        UpdateChildrenInfoCallback(realIndex, children[i]);
                    }
                }

                // The content grows by one row so there is room for the row just moved.
                rectTransform.sizeDelta += new Vector2(0, childY + spaceY);

                // Sibling order changed, so children is rebuilt from it; children[0] is again the
                // top-left cell that the next check reads.
                for (int i = 0; i < children.Count; i++)
                {
                    children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                }
            }
        }
        else if (changeY < 0)
        {
            // The pool still starts at index 0, so no row above is waiting to come back.
            if ((realIndex + 1) <= children.Count)
            {
                startPosition = position;
                return;
            }
            RectTransform cs = children[children.Count - 1];
            // This point lies one spacing above the top edge of the last cell. Once it falls below
            // rectDown, the bottom row is out of view.
            Vector3 temp = new Vector3(0, cs.anchoredPosition.y + childY * cs.pivot.y + spaceY, 0);
            if (transform.TransformPoint(temp).y <= rectDown)
            {
                // Moves the bottom row above children[0] and shows its cells again. With realIndex
                // 31, 28 cells and 4 columns, the loop gives indices 3, 2, 1 and 0, from the
                // rightmost cell leftward.
                for (int i = 0; i < constraintCount; i++)
                {
                    children[children.Count - 1 - i].SetAsFirstSibling();
                    children[children.Count - 1 - i].anchoredPosition = new Vector2(children[children.Count - 1 - i].anchoredPosition.x, children[0].anchoredPosition.y + childY + spaceY);
                    children[children.Count - 1 - i].gameObject.SetActive(true);
                    UpdateChildrenInfoCallback(realIndex - (children.Count) - i, children[children.Count - 1 - i]);
                }
                // The row that was recycled to the top no longer counts at the bottom.
                realIndex -= constraintCount;
                rectTransform.sizeDelta -= new Vector2(0, gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);

                for (int i = 0; i < children.Count; i++)
                {
                    children[i] = transform.GetChild(i).GetComponent<RectTransform>();
                }
            }
        }

        // Later scroll changes are measured from this position.
        startPosition = position;
    }

    void UpdateChildrenInfoCallback(int index, Transform trans)
    {
        // The index is recorded before the callback runs, so RefreshAllItem always sees the latest
        // assignment.
        dicIndex[trans] = index;
        updateChildrenCallback?.Invoke(index,trans);
    }
}

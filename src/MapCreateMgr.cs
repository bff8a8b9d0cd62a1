/*
 * Lays out UI cells on a content rectangle from grid coordinates. Both methods first reset the
 * content and templates to a bottom-left anchor and pivot. A coordinate (x, y) then becomes a
 * local position of x column pitches and y row pitches, where a pitch is the cell size plus the
 * interval. CreateMap sizes the content to fit its grid, and CreateSpecial only enlarges it for
 * one larger item, so calling CreateSpecial after CreateMap keeps the larger size. Both methods
 * finish by centring the content's anchors and pivot.
 */
using System.Collections.Generic;
using UnityEngine;
public class MapCreateMgr: MonoBehaviour
{
    public static MapCreateMgr Instance = new MapCreateMgr();
    public void CreateSpecial(GameObject goMap, GameObject goCell, GameObject goSpecial, KeyValuePair<int, Vector2> pair, System.Action<int, GameObject> callback, int intervalX = 0, int intervalY = 0)
    {
        RectTransform goMapRTF = goMap.GetComponent<RectTransform>();
        RectTransform cellRTF = goCell.GetComponent<RectTransform>();
        RectTransform specialRTF = goSpecial.GetComponent<RectTransform>();
        InitRTF(goMapRTF);
        InitRTF(cellRTF);
        InitRTF(specialRTF);
        float cellWidth = cellRTF.rect.width;
        float cellHeight = cellRTF.rect.height;
        float specialWidth = specialRTF.rect.width;
        float specialHeight = specialRTF.rect.height;
        float width = goMapRTF.rect.width;
        float height = goMapRTF.rect.height;
        // The content only grows. For a large item at (3, 0) with 100-wide cells, interval 10 and
        // a 210-wide item, the needed width is 3 × 110 + 210 = 540.
        width = System.Math.Max(width, pair.Value.x * (cellWidth + intervalX) + specialWidth);
        height = System.Math.Max(height, pair.Value.y * (cellHeight + intervalY) + specialHeight);
        goMapRTF.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        goMapRTF.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        GameObject goTemp = GameObjectUtil.CreateItem(goSpecial, goMap.transform);
        goTemp.GetComponent<RectTransform>().localPosition = new Vector3(pair.Value.x * (cellWidth + intervalX), pair.Value.y * (cellHeight + intervalY), 0);
        // The callback runs once for each created object, with its id, before the content is
        // re-centred.
        if(callback != null)
        {
            callback(pair.Key, goTemp);
        }
        CenterRTF(goMapRTF);
    }
    public void CreateMap(GameObject goMap, GameObject goCell, Dictionary<int, Vector2> coDic, System.Action<int, GameObject> callback, int offset = 0, int intervalX = 0, int intervalY = 0)
    {
        RectTransform goMapRTF = goMap.GetComponent<RectTransform>();
        RectTransform cellRTF = goCell.GetComponent<RectTransform>();
        InitRTF(goMapRTF);
        InitRTF(cellRTF);
        float cellWidth = cellRTF.rect.width;
        float cellHeight = cellRTF.rect.height;
        int maxX = 0, maxY = 0;
        float width = 0, height = 0;
        foreach (KeyValuePair<int, Vector2> pair in coDic)
        {
            int key = pair.Key;
            Vector2 value = pair.Value;
            // Only the largest coordinates matter for the size; they are truncated to int here but
            // used unchanged for the position.
            if (value.x > maxX) {
                maxX = (int)value.x;
            }
            if (value.y > maxY) {
                maxY = (int)value.y;
            }
            GameObject goTemp = GameObjectUtil.CreateItem(goCell, goMap.transform);
            goTemp.GetComponent<RectTransform>().localPosition = new Vector3(value.x * (cellWidth + intervalX), value.y * (cellHeight + intervalY), 0);
            if(callback != null)
            {
                callback(key, goTemp);
            }
        }
        // Example: maxX 3, cell width 100, interval 10 and offset 1 give 3 × 110 + 100 + 110 =
        // 540, so offset adds whole empty columns and rows as margin. Unlike CreateSpecial, this
        // sets the size outright, even if it is smaller than before.
        width = maxX * (cellWidth + intervalX) + cellWidth + offset * (cellWidth + intervalX);
        height = maxY * (cellHeight + intervalY) + cellHeight + offset * (cellHeight + intervalY);
        goMapRTF.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        goMapRTF.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        CenterRTF(goMapRTF);
    }
    private void InitRTF(RectTransform rtf)
    {
        rtf.anchorMax = Vector2.zero;
        rtf.anchorMin = Vector2.zero;
        rtf.pivot = Vector2.zero;
    }
    private void CenterRTF(RectTransform rtf)
    {
        rtf.pivot = new Vector2(0.5f, 0.5f);
        rtf.anchorMax = new Vector2(0.5f, 0.5f);
        rtf.anchorMin = new Vector2(0.5f, 0.5f);
    }
}

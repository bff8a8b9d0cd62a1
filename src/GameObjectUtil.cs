using UnityEngine;

/// <summary>
/// Helpers for list screens: make an item from a template under a parent, and clear a parent's items.
/// </summary>
public static class GameObjectUtil
{
    /// <summary>
    /// Makes a live copy of the template under the parent, placed at the parent's origin and shown.
    /// </summary>
    public static GameObject CreateItem(GameObject prefab, Transform parent)
    {
        GameObject go = Object.Instantiate(prefab, parent, false);
        Normalize(go.transform);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Destroys every child of the transform (at the end of the frame, as Destroy does).
    /// </summary>
    public static void ClearChildren(this Transform trans)
    {
        foreach (Transform child in trans)
        {
            Object.Destroy(child.gameObject);
        }
    }

    public static void Normalize(Transform trans)
    {
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
    }
}

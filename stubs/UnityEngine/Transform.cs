// Stand-in for the Unity engine (UnityEngine.dll): the transform hierarchy (names, parents, sibling
// order, Find by path) and plain position, rotation and scale state; RectTransform geometry as plain state.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTrans;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTrans; }
            set { SetParent(value); }
        }
        public Transform root { get { Transform t = this; while (t.parentTrans != null) t = t.parentTrans; return t; } }
        public int childCount { get { return children.Count; } }

        public Vector3 position
        {
            // World position here is only the parent's position plus the local one, with parent
            // rotation and scale ignored. Unity applies the parent's full transform.
            get { return parentTrans == null ? localPosition : parentTrans.position + localPosition; }
            set { localPosition = parentTrans == null ? value : value - parentTrans.position; }
        }
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        /// <summary>
        /// These axes are fixed world directions whatever the rotation, whereas in Unity they turn
        /// with the transform.
        /// </summary>
        public Vector3 right { get { return Vector3.right; } }
        public Vector3 up { get { return Vector3.up; } }
        public Vector3 forward { get { return Vector3.forward; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTrans) return;
            bool wasActive = gameObject != null && gameObject.activeInHierarchy;
            Vector3 world = position;
            if (parentTrans != null) parentTrans.children.Remove(this);
            else if (gameObject != null) Engine.RemoveRoot(gameObject);
            parentTrans = p;
            if (p != null) p.children.Add(this);
            else if (gameObject != null && !gameObject.isAsset && !gameObject.destroyed) Engine.AddRoot(gameObject);
            if (worldPositionStays) position = world;
            if (gameObject != null && !gameObject.destroyed)
            {
                bool nowActive = gameObject.activeInHierarchy;
                if (wasActive != nowActive) Engine.ActivationChanged(gameObject, nowActive);
            }
        }

        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        /// <summary>Finds a descendant by a path of names ("a/b"), inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTrans == null) return;
            List<Transform> list = parentTrans.children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>
        /// Only a translation is applied here. Unity's TransformPoint also rotates and scales the
        /// point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + p; }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// offsetMin and offsetMax are independent stored values in this stub. Unity derives them
        /// from the anchors, anchoredPosition, sizeDelta and pivot.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }
}

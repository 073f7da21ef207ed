// Stand-in for Unity's Transform and RectTransform: parent and ordered children, local and world
// position, rotation and scale through the parent chain. RectTransform keeps its layout values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform parentValue;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal List<Transform> Children { get { return children; } }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root { get { var t = this; while (t.parentValue != null) t = t.parentValue; return t; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            DetachFromParent();
            parentValue = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Engine.ActiveChanged(gameObject, nowActive);
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        internal void DetachFromParent()
        {
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = null;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentValue) if (t == p) return true; return false; }

        /// <summary>
        /// A root transform always reports 0 here, and SetSiblingIndex leaves roots alone, whereas
        /// Unity orders root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            var list = parentValue.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if (parentValue != null) SetSiblingIndex(parentValue.children.Count); }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set
            {
                value = value.normalized;
                localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
            }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(localRotation) * (q - localPosition);
            return new Vector3(Div(r.x, localScale.x), Div(r.y, localScale.y), Div(r.z, localScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// The layout fields are independent here: changing sizeDelta does not move offsetMin or
        /// offsetMax as it does in Unity, and anchoredPosition and localPosition are set together
        /// only through anchoredPosition3D.
        /// </summary>
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = value; }
        }

        /// <summary>
        /// Built from sizeDelta and pivot only; Unity also adds the size the anchors span in the
        /// parent.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen-space rectangle test; the UI is not laid out, so the rectangle is the
        /// element's size around its screen position through the camera.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 center = cam != null ? cam.WorldToScreenPoint(rect.position) : rect.position;
            Vector2 half = Vector2.Scale(rect.sizeDelta, rect.lossyScale) * 0.5f;
            return System.Math.Abs(screenPoint.x - center.x) <= half.x && System.Math.Abs(screenPoint.y - center.y) <= half.y;
        }
    }
}

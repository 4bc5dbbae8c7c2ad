// Stand-in for the Unity engine's Transform, RectTransform and RectTransformUtility: a parent-child tree
// with local position, rotation and scale; world values are composed through the parents. A
// RectTransform keeps its layout values and maps anchoredPosition to the local position.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        [NonSerialized] internal Vector3 localPos;
        [NonSerialized] internal Quaternion localRot = Quaternion.identity;
        [NonSerialized] internal Vector3 localScl = Vector3.one;

        public Vector3 localPosition
        {
            get => localPos;
            set => localPos = value;
        }

        public Quaternion localRotation
        {
            get => localRot;
            set => localRot = value;
        }

        public Vector3 localScale
        {
            get => localScl;
            set => localScl = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRot.eulerAngles;
            set => localRot = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        internal Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Inverse(parentT.rotation) * value;
        }

        // Product of the scales up the tree (rotations ignored).
        internal Vector3 lossyScale => parentT == null ? localScl : Scale(parentT.lossyScale, localScl);

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public Transform root => parentT == null ? this : parentT.root;

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPos + localRot * Scale(localScl, point);
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentT == null ? point : parentT.InverseTransformPoint(point);
            Vector3 p = Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(p.x, localScl.x), Div(p.y, localScl.y), Div(p.z, localScl.z));
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentT)
                return;
            for (Transform t = newParent; t != null; t = t.parentT)
                if (t == this)
                    return;
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentT != null)
            {
                parentT.children.Remove(this);
                if (newParent == null)
                    gameObject.scene = parentT.root.gameObject.scene;
            }
            parentT = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != gameObject.activeInHierarchy)
                EngineHost.ActivationChanged(gameObject, !was);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null)
                return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers);

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Maps straight to the local position, ignoring anchors and pivot, while Unity measures
        /// anchoredPosition from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public static class RectTransformUtility
    {
        // The point in the rectangle's local plane, for an overlay canvas (camera null) or through the camera.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            bool hit = ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world);
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return hit;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // With a camera this takes a point at the rectangle's depth difference, so the
            // rectangle's rotation is ignored, where Unity intersects the screen ray with the
            // rectangle's plane.
            worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
            // Always true here, while Unity returns false when the ray misses the rectangle's
            // plane.
            return true;
        }
    }
}

// Stand-in for Unity's Transform and RectTransform: the local pose, the parent chain and Unity's maths between them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self,
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField]
        private Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField]
        private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;
        [NonSerialized]
        private Transform parentTransform;
        [NonSerialized]
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Transform parent { get => parentTransform; }

        public Vector3 position
        {
            get => parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;

        public Transform GetChild(int index) => children[index];

        // The child of that name, active or not.
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 TransformPoint(Vector3 point)
        {
            var inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition), m_LocalScale);
        }

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = m_LocalRotation * Quaternion.Euler(eulers);
            }
            else
            {
                rotation = Quaternion.Euler(eulers) * rotation;
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            var forward = worldPosition - position;
            if (forward.sqrMagnitude > 0)
            {
                rotation = Quaternion.LookRotation(forward, Vector3.up);
            }
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        // A transform never becomes its own parent, nor the child of one of its children.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            for (var t = newParent; t != null; t = t.parentTransform)
            {
                if (t == this)
                {
                    return;
                }
            }
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            Link(newParent);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            GameObject.AwakeTree(gameObject);
        }

        internal void Link(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        private static Vector3 Divide(Vector3 v, Vector3 by) => new Vector3(
            by.x == 0 ? v.x : v.x / by.x, by.y == 0 ? v.y : v.y / by.y, by.z == 0 ? v.z : v.z / by.z);
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A plain field here that moves nothing, unlike Unity, where setting anchoredPosition
        /// moves the transform relative to its anchors.
        /// </summary>
        public Vector2 anchoredPosition;
    }
}

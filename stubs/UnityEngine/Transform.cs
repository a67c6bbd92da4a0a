// Stand-in for Unity's Transform and RectTransform (engine not on this machine). Rotation is stored, never applied.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles { get; set; }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformVector(value - parentTransform.position); }
        }

        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformVector(Vector3 v) => Divide(v, lossyScale);

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        public Transform parent => parentTransform;

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
                return;
            Vector3 worldPos = position, worldScale = lossyScale;
            Move(p);
            if (worldPositionStays)
            {
                position = worldPos;
                localScale = p == null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            Engine.Sync(gameObject);
        }

        // Changes the parent only: no position change, no lifecycle calls.
        internal void Move(Transform p)
        {
            Siblings.Remove(this);
            parentTransform = p;
            Siblings.Add(this);
        }

        List<Transform> Siblings => parentTransform == null ? Engine.roots : parentTransform.children;

        /// <summary>
        /// Unity's SetSiblingIndex is public; here it is private, so callers can only move a
        /// transform first or last.
        /// </summary>
        void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings;
            list.Remove(this);
            list.Insert(index < 0 ? list.Count : index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(-1);

        // Like Unity's: walks by index, so children moved away while walking are skipped.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++)
                yield return children[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// Unity derives rect from anchors, pivot and sizeDelta; this stub always centres it, as
        /// with a middle pivot and joined anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
    }
}

// Stand-in for UnityEngine.RectTransform (Unity engine): a UI transform with anchors, pivot and size.
using System;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 mPivot = new Vector2(0.5f, 0.5f);
        internal Vector2 mSizeDelta = new Vector2(100f, 100f);

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public Vector2 sizeDelta { get { return mSizeDelta; } set { Vector2 a = anchoredPosition; mSizeDelta = value; anchoredPosition = a; } }

        Rect ParentRect
        {
            get
            {
                RectTransform p = parent as RectTransform;
                return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
            }
        }

        // The point in the parent's space the anchored position is measured from.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = new Vector2(Mathf.Lerp(mAnchorMin.x, mAnchorMax.x, mPivot.x), Mathf.Lerp(mAnchorMin.y, mAnchorMax.y, mPivot.y));
                return new Vector2(pr.x + a.x * pr.width, pr.y + a.y * pr.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference;
                return new Vector2(mLocalPosition.x - r.x, mLocalPosition.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference;
                mLocalPosition = new Vector3(r.x + value.x, r.y + value.y, mLocalPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = pr.width * (mAnchorMax.x - mAnchorMin.x) + mSizeDelta.x;
                float h = pr.height * (mAnchorMax.y - mAnchorMin.y) + mSizeDelta.y;
                return new Rect(-mPivot.x * w, -mPivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 a = anchoredPosition;
                mSizeDelta -= offset;
                anchoredPosition = a + Vector2.Scale(offset, Vector2.one - mPivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 a = anchoredPosition;
                mSizeDelta += offset;
                anchoredPosition = a + Vector2.Scale(offset, mPivot);
            }
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 min = mAnchorMin, max = mAnchorMax, a = anchoredPosition, s = mSizeDelta;
            min[axis] = anchor;
            max[axis] = anchor;
            s[axis] = size;
            mAnchorMin = min;
            mAnchorMax = max;
            mSizeDelta = s;
            a[axis] = end ? -inset - size * (1f - mPivot[axis]) : inset + size * mPivot[axis];
            anchoredPosition = a;
        }
    }
}

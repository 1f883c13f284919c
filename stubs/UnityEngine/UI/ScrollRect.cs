// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the scrolled position kept, in step with its scrollbars.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 mNormalizedPosition = new Vector2(0f, 1f);
        Vector2 mVelocity;

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { Hook(false); m_VerticalScrollbar = value; Hook(true); }
        }

        public float verticalNormalizedPosition
        {
            get { return mNormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Hook(true);
        }

        protected override void OnDisable()
        {
            Hook(false);
            mVelocity = Vector2.zero;
            base.OnDisable();
        }

        // The scrollbars drive the position while the scroll rect is enabled, as in Unity.
        void Hook(bool add)
        {
            if (add && !isActiveAndEnabled)
            {
                return;
            }
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontal);
                if (add)
                {
                    m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontal);
                    m_HorizontalScrollbar.value = mNormalizedPosition.x;
                }
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.onValueChanged.RemoveListener(SetVertical);
                if (add)
                {
                    m_VerticalScrollbar.onValueChanged.AddListener(SetVertical);
                    m_VerticalScrollbar.value = mNormalizedPosition.y;
                }
            }
        }

        void SetHorizontal(float value) { SetNormalizedPosition(value, 0); }

        void SetVertical(float value) { SetNormalizedPosition(value, 1); }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (mNormalizedPosition[axis] == value)
            {
                return;
            }
            // Here the value is only stored and onValueChanged fires at once; Unity moves the
            // content instead and raises onValueChanged in its late update.
            mNormalizedPosition[axis] = value;
            Scrollbar bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null && isActiveAndEnabled)
            {
                bar.value = value;
            }
            m_OnValueChanged.Invoke(mNormalizedPosition);
        }
    }
}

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

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 mNormalizedPosition = new Vector2(0f, 1f);
        Vector2 mVelocity;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return mVelocity; } set { mVelocity = value; } }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set { Hook(false); m_HorizontalScrollbar = value; Hook(true); }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { Hook(false); m_VerticalScrollbar = value; Hook(true); }
        }

        public Vector2 normalizedPosition
        {
            get { return mNormalizedPosition; }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get { return mNormalizedPosition.x; }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return mNormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        public virtual void StopMovement()
        {
            mVelocity = Vector2.zero;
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

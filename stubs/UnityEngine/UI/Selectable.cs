// Stand-in for UnityEngine.UI.Selectable, Navigation and ColorBlock (Unity UI): interactable state, selection and colour tint.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = new Color32(255, 255, 255, 255),
                    highlightedColor = new Color32(245, 245, 245, 255),
                    pressedColor = new Color32(200, 200, 200, 255),
                    disabledColor = new Color32(200, 200, 200, 128),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }

    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3
        }

        [SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        bool mHasSelection;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
                UpdateState(false);
            }
        }

        // Interactable, and no enclosing canvas group says otherwise.
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(transform, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateState(true);
        }

        protected override void OnDisable()
        {
            mHasSelection = false;
            base.OnDisable();
        }

        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            mHasSelection = true;
            UpdateState(false);
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            mHasSelection = false;
            UpdateState(false);
        }

        // Tints the target graphic for the current state.
        void UpdateState(bool instant)
        {
            // SpriteSwap and Animation do nothing in this stub, while Unity swaps sprites or sets
            // animator triggers.
            if (m_Transition != Transition.ColorTint || m_TargetGraphic == null)
            {
                return;
            }
            // Unlike Unity, no pointer events reach this stub, so pressedColor never shows, and
            // selection uses highlightedColor rather than Unity's selectedColor.
            Color tint = !IsInteractable() ? m_Colors.disabledColor : (mHasSelection ? m_Colors.highlightedColor : m_Colors.normalColor);
            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }
    }
}

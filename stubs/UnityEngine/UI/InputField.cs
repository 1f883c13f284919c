// Stand-in for UnityEngine.UI.InputField (Unity UI): text with onValueChanged, focus, caret and onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] Text m_TextComponent;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] protected string m_Text = string.Empty;
        bool mFocused;
        int mCaret;
        int mSelectionAnchor;
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                {
                    v = v.Substring(0, m_CharacterLimit);
                }
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                mCaret = Mathf.Min(mCaret, m_Text.Length);
                mSelectionAnchor = Mathf.Min(mSelectionAnchor, m_Text.Length);
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // Focus takes effect at once and needs no text component here; Unity defers activation
            // to the next update and needs a text component with a font.
            mFocused = true;
        }

        // Ends editing; onEndEdit gets the text, as when focus leaves the field.
        public void DeactivateInputField()
        {
            if (!mFocused)
            {
                return;
            }
            mFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public void MoveTextEnd(bool shift)
        {
            mCaret = m_Text.Length;
            if (!shift)
            {
                mSelectionAnchor = mCaret;
            }
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        protected override void OnDisable()
        {
            mFocused = false;
            base.OnDisable();
        }
    }
}

// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the live event system, the selected object and pointer hits.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> sEventSystems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        static EventSystem()
        {
            EngineDriver.OnReset += () => sEventSystems.Clear();
        }

        public static EventSystem current
        {
            get { return sEventSystems.Count > 0 ? sEventSystems[0] : null; }
            set
            {
                int index = sEventSystems.IndexOf(value);
                if (index >= 0)
                {
                    sEventSystems.RemoveAt(index);
                    sEventSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            sEventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            sEventSystems.Remove(this);
            base.OnDisable();
        }

        // What the input module does when it activates: select the first object if nothing is.
        protected override void Start()
        {
            base.Start();
            if (m_CurrentSelected == null && m_FirstSelected != null)
            {
                SetSelectedGameObject(m_FirstSelected);
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected)
            {
                m_SelectionGuard = false;
                return;
            }
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        // True when the mouse is over a graphic that takes raycasts on an enabled canvas.
        public bool IsPointerOverGameObject(int pointerId)
        {
            // pointerId is ignored and every graphic is tested at the mouse now, unlike Unity,
            // which checks that pointer's latest raycast.
            Vector2 point = Input.mousePosition;
            foreach (Graphic graphic in FindObjectsOfType<Graphic>())
            {
                if (graphic.IsRaycastHit(point))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

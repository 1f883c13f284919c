// Stand-in for Rewired's ControllerMap, ActionElementMap and ElementAssignment (Rewired input plug-in): bindings of one controller to actions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public struct ElementAssignment
    {
        public int elementMapId;
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public ModifierKeyFlags modifierKeyFlags;
        public int actionId;
        public Pole axisContribution;
        public bool invert;

        public ElementAssignment(ControllerType controllerType, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange,
            KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
        {
            this.elementIdentifierId = elementIdentifierId;
            this.axisRange = axisRange;
            this.keyboardKey = keyboardKey;
            this.modifierKeyFlags = modifierKeyFlags;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.invert = invert;
            this.elementMapId = elementMapId;
        }

        public ElementAssignment(int elementIdentifierId, int actionId, bool invert, int elementMapId)
            : this(ControllerType.Joystick, ControllerElementType.Axis, elementIdentifierId, AxisRange.Full, KeyCode.None,
                ModifierKeyFlags.None, actionId, Pole.Positive, invert, elementMapId)
        {
        }
    }

    public class ActionElementMap
    {
        static int sNextId;

        internal ElementDef mElement;

        internal ActionElementMap(ControllerMap map)
        {
            id = sNextId++;
            controllerMap = map;
        }

        internal static void ResetIds() { sNextId = 0; }

        public int id { get; }
        public ControllerMap controllerMap { get; internal set; }
        public int actionId { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public bool invert { get; internal set; }
        public ModifierKeyFlags modifierKeyFlags { get; internal set; }
        public int elementIdentifierId { get { return mElement.id; } }
        public string elementIdentifierName { get { return mElement.name; } }
        public int elementIndex { get { return mElement.index; } }
        public ControllerElementType elementType { get { return mElement.type; } }
        public KeyCode keyCode { get { return mElement.key; } }
        public KeyboardKeyCode keyboardKeyCode { get { return controllerMap.controllerType == ControllerType.Keyboard ? (KeyboardKeyCode)mElement.key : KeyboardKeyCode.None; } }

        // This binding's share of its action's value: +-1 for a pressed button, the axis value for a full axis.
        internal float Contribution(Controller c)
        {
            // Keyboard modifier keys play no part here, so a binding with modifierKeyFlags fires
            // without them; in Rewired such a binding needs its modifier keys held.
            float v = c.Value(mElement);
            if (mElement.type == ControllerElementType.Axis && axisRange == AxisRange.Full)
            {
                return invert ? -v : v;
            }
            if (mElement.type == ControllerElementType.Axis)
            {
                v = axisRange == AxisRange.Positive ? Math.Max(v, 0f) : -Math.Min(v, 0f);
            }
            return axisContribution == Pole.Positive ? v : -v;
        }
    }

    public class ControllerMap
    {
        static int sNextId;

        readonly List<ActionElementMap> mMaps = new List<ActionElementMap>();
        internal Controller mController;

        internal ControllerMap(Controller controller, int categoryId, int layoutId)
        {
            id = sNextId++;
            mController = controller;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        internal static void ResetIds() { sNextId = 0; }

        public int id { get; }
        public int categoryId { get; }
        public int layoutId { get; }
        public bool enabled { get; set; } = true;
        public ControllerType controllerType { get { return mController.type; } }
        public int controllerId { get { return mController.id; } }
        public Controller controller { get { return mController; } }
        public string name { get { return ReInput.sData.MapCategoryName(categoryId); } }

        public IEnumerable<ActionElementMap> AllMaps { get { return mMaps; } }

        public ActionElementMap[] GetElementMaps() { return mMaps.ToArray(); }

        public ActionElementMap GetElementMap(int elementMapId) { return mMaps.Find(m => m.id == elementMapId); }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId) { return mMaps.Where(m => m.actionId == actionId); }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName) { return ElementMapsWithAction(ReInput.mapping.GetActionId(actionName)); }

        public ActionElementMap[] GetElementMapsWithAction(string actionName) { return ElementMapsWithAction(actionName).ToArray(); }

        public ActionElementMap GetFirstElementMapWithAction(string actionName) { return ElementMapsWithAction(actionName).FirstOrDefault(); }

        // Changes the binding with the assignment's elementMapId, or adds a new one when there is none.
        public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
        {
            ActionElementMap m = GetElementMap(assignment.elementMapId);
            return m != null ? Apply(m, assignment) : CreateElementMap(assignment);
        }

        public bool ReplaceElementMap(ElementAssignment assignment)
        {
            ActionElementMap m = GetElementMap(assignment.elementMapId);
            return m != null && Apply(m, assignment);
        }

        public bool CreateElementMap(ElementAssignment assignment)
        {
            ActionElementMap m = new ActionElementMap(this);
            if (!Apply(m, assignment)) return false;
            mMaps.Add(m);
            return true;
        }

        public bool DeleteElementMap(int elementMapId) { return mMaps.RemoveAll(m => m.id == elementMapId) > 0; }

        public void ClearElementMaps() { mMaps.Clear(); }

        bool Apply(ActionElementMap m, ElementAssignment a)
        {
            int elementId = controllerType == ControllerType.Keyboard && a.keyboardKey != KeyCode.None ? (int)a.keyboardKey : a.elementIdentifierId;
            ElementDef e = mController.GetElement(elementId);
            if (e == null || ReInput.mapping.GetAction(a.actionId) == null) return false;
            m.mElement = e;
            m.actionId = a.actionId;
            m.axisRange = e.type == ControllerElementType.Axis ? a.axisRange : AxisRange.Positive;
            m.axisContribution = a.axisContribution;
            m.invert = a.invert;
            m.modifierKeyFlags = a.modifierKeyFlags;
            return true;
        }

        // The map's bindings as text (the form of the data file's "bindings"), for the data store.
        public string ToJsonString() { return RewiredData.BindingsToJson(this); }
    }
}

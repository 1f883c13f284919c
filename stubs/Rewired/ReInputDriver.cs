// Driver of the Rewired stand-in (not a Rewired API): used only by the host and the tests to plug joysticks in and out and to press elements or actions.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInputDriver
    {
        // Mouse axes set for one frame, put back to 0 after the next poll.
        static readonly List<string> sMouseAxesToClear = new List<string>();

        public static Joystick ConnectJoystick(string name = "Gamepad") { return ReInput.Connect(name); }

        public static void DisconnectJoystick(Joystick joystick) { ReInput.Disconnect(joystick); }

        // Element changes show from the next frame on; a press and release before it lasts one frame.
        public static void PressButton(Controller controller, int elementId) { Set(controller, Element(controller, elementId), 1f); }

        public static void ReleaseButton(Controller controller, int elementId) { Set(controller, Element(controller, elementId), 0f); }

        public static void SetAxis(Controller controller, int elementId, float value) { Set(controller, Element(controller, elementId), value); }

        // The action's element on the player's keyboard/mouse (when it has them and they bind it), else on its first joystick, pressed for one frame.
        public static void PressAction(string action, int playerId = 0) { Press(Find(action, playerId, true)); }

        // The action's element in the joystick's default map (Resources/RewiredData.json), whichever player holds it, pressed for one frame.
        public static void PressAction(string action, Joystick joystick) { Press(FindDefault(action, joystick, true)); }

        public static void HoldAction(string action, int playerId = 0) { Hold(Find(action, playerId, true)); }

        public static void HoldAction(string action, Joystick joystick) { Hold(FindDefault(action, joystick, true)); }

        public static void ReleaseAction(string action, int playerId = 0) { Release(Find(action, playerId, true)); }

        public static void ReleaseAction(string action, Joystick joystick) { Release(FindDefault(action, joystick, true)); }

        public static void SetActionAxis(string action, float value, int playerId = 0) { SetActionAxis(value, positive => Find(action, playerId, positive)); }

        public static void SetActionAxis(string action, float value, Joystick joystick) { SetActionAxis(value, positive => FindDefault(action, joystick, positive)); }

        static void Press(ActionElementMap aem)
        {
            Controller c = aem.controllerMap.controller;
            Set(c, aem.mElement, ElementValue(aem, 1f));
            if (c is Mouse && aem.elementType == ControllerElementType.Axis) sMouseAxesToClear.Add(Mouse.AxisInputs[aem.elementIndex]);
            else Set(c, aem.mElement, 0f);
        }

        static void Hold(ActionElementMap aem) { Set(aem.controllerMap.controller, aem.mElement, ElementValue(aem, 1f)); }

        // Releases every element of that controller bound to the action.
        static void Release(ActionElementMap aem)
        {
            foreach (ActionElementMap m in aem.controllerMap.ElementMapsWithAction(aem.actionId)) Set(m.controllerMap.controller, m.mElement, 0f);
        }

        // Holds the action at the value: a button of that sign or an axis set to it; 0 lets go.
        static void SetActionAxis(float value, Func<bool, ActionElementMap> find)
        {
            if (value == 0f)
            {
                Release(find(true));
                return;
            }
            ActionElementMap aem = find(value > 0f);
            ActionElementMap other = aem.controllerMap.ElementMapsWithAction(aem.actionId).FirstOrDefault(m => m != aem && m.mElement != aem.mElement && Sign(m, value < 0f));
            if (other != null) Set(other.controllerMap.controller, other.mElement, 0f);
            Set(aem.controllerMap.controller, aem.mElement, ElementValue(aem, value));
        }

        // Called by ReInput after each poll.
        internal static void AfterPoll()
        {
            foreach (string axis in sMouseAxesToClear) EngineDriver.SetAxis(axis, 0f);
            sMouseAxesToClear.Clear();
        }

        internal static void Clear() { sMouseAxesToClear.Clear(); }

        static ElementDef Element(Controller controller, int elementId)
        {
            ElementDef e = controller.GetElement(elementId);
            if (e == null) throw new ArgumentException(controller.name + " has no element " + elementId);
            return e;
        }

        static void Set(Controller controller, ElementDef e, float value)
        {
            if (e.key != KeyCode.None)
            {
                if (value != 0f) EngineDriver.PressKey(e.key);
                else EngineDriver.ReleaseKey(e.key);
            }
            else if (controller is Mouse)
            {
                EngineDriver.SetAxis(Mouse.AxisInputs[e.index], value);
            }
            else
            {
                controller.Queue(e.id, value);
            }
        }

        static IEnumerable<ActionElementMap> Bindings(Controller c, int playerId, int actionId)
        {
            Player p = ReInput.players.GetPlayer(playerId);
            return p.controllers.maps.GetAllMaps().Where(m => m.controller == c).SelectMany(m => m.ElementMapsWithAction(actionId));
        }

        // Whether the binding can move the action toward that sign.
        static bool Sign(ActionElementMap m, bool positive)
        {
            if (m.elementType == ControllerElementType.Axis && m.axisRange == AxisRange.Full) return true;
            return (m.axisContribution == Pole.Positive) == positive;
        }

        static ActionElementMap Find(string action, int playerId, bool positive)
        {
            Player p = ReInput.players.GetPlayer(playerId);
            if (p == null) throw new ArgumentException("No Rewired player " + playerId);
            int actionId = ReInput.mapping.GetActionId(action);
            if (actionId < 0) throw new ArgumentException("No Rewired action " + action);
            List<Controller> order = new List<Controller>();
            if (p.controllers.hasKeyboard) order.Add(p.controllers.Keyboard);
            if (p.controllers.hasMouse) order.Add(p.controllers.Mouse);
            order.AddRange(p.controllers.Joysticks);
            foreach (Controller c in order)
            {
                ActionElementMap m = Bindings(c, playerId, actionId).FirstOrDefault(b => Sign(b, positive));
                if (m != null) return m;
            }
            throw new InvalidOperationException("Player " + playerId + " has no controller that binds " + action);
        }

        static ActionElementMap FindDefault(string action, Joystick joystick, bool positive)
        {
            int actionId = ReInput.mapping.GetActionId(action);
            if (actionId < 0) throw new ArgumentException("No Rewired action " + action);
            foreach (ControllerMap map in ReInput.sData.DefaultMaps(joystick))
            {
                ActionElementMap m = map.ElementMapsWithAction(actionId).FirstOrDefault(b => Sign(b, positive));
                if (m != null) return m;
            }
            throw new InvalidOperationException("The gamepad's default map does not bind " + action);
        }

        // The element value that gives the action the wanted value through this binding.
        static float ElementValue(ActionElementMap m, float value)
        {
            if (m.elementType == ControllerElementType.Button) return 1f;
            if (m.axisRange == AxisRange.Full) return m.invert ? -value : value;
            float v = Math.Abs(value);
            return m.axisRange == AxisRange.Positive ? v : -v;
        }
    }
}

// Stand-in for Rewired.Player (Rewired input plug-in): a player's actions, computed each frame from its controllers through its enabled maps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        static readonly HashSet<string> sUnknownActions = new HashSet<string>();

        float[] mValue;
        float[] mPrev;

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            descriptiveName = name;
            mValue = new float[ReInput.sData.Actions.Count];
            mPrev = new float[mValue.Length];
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; set; }
        public bool isPlaying { get; set; } = true;
        public ControllerHelper controllers { get; }

        // Sums each enabled map's bindings of the assigned controllers into the action values (clamped to -1..1).
        internal void Evaluate()
        {
            float[] t = mPrev;
            mPrev = mValue;
            mValue = t;
            Array.Clear(mValue, 0, mValue.Length);
            if (!isPlaying) return;
            // No input behavior is applied here, so a button bound to an axis action jumps
            // straight to 1; Rewired can ramp it through the behavior's digital axis settings.
            foreach (ControllerMap map in controllers.mMaps)
            {
                Controller c = map.mController;
                if (!map.enabled || !c.enabled || !c.isConnected || !controllers.ContainsController(c)) continue;
                foreach (ActionElementMap aem in map.AllMaps)
                {
                    int i = ReInput.sData.IndexOf(aem.actionId);
                    if (i >= 0) mValue[i] += aem.Contribution(c);
                }
            }
            for (int i = 0; i < mValue.Length; i++) mValue[i] = Mathf.Clamp(mValue[i], -1f, 1f);
        }

        int Index(int actionId) { return ReInput.sData.IndexOf(actionId); }

        int Id(string actionName)
        {
            InputAction a = ReInput.sData.Action(actionName);
            if (a == null && sUnknownActions.Add(actionName ?? "")) Debug.LogError("Rewired: the action \"" + actionName + "\" does not exist.");
            return a != null ? a.id : -1;
        }

        float Now(int actionId) { int i = Index(actionId); return i >= 0 ? mValue[i] : 0f; }

        float Prev(int actionId) { int i = Index(actionId); return i >= 0 ? mPrev[i] : 0f; }

        public float GetAxis(int actionId) { return Now(actionId); }
        public float GetAxis(string actionName) { return GetAxis(Id(actionName)); }

        public bool GetButton(int actionId) { return Now(actionId) > 0f; }
        public bool GetButton(string actionName) { return GetButton(Id(actionName)); }
        public bool GetButtonDown(int actionId) { return Now(actionId) > 0f && Prev(actionId) <= 0f; }
        public bool GetButtonDown(string actionName) { return GetButtonDown(Id(actionName)); }
        public bool GetButtonUp(int actionId) { return Now(actionId) <= 0f && Prev(actionId) > 0f; }

        public bool GetAnyButtonDown()
        {
            for (int i = 0; i < mValue.Length; i++) if (mValue[i] > 0f && mPrev[i] <= 0f) return true;
            return false;
        }

        public sealed class ControllerHelper
        {
            internal readonly Player mPlayer;
            bool mKeyboard;
            bool mMouse;
            readonly List<Joystick> mJoysticks = new List<Joystick>();
            readonly List<CustomController> mCustom = new List<CustomController>();
            internal readonly List<ControllerMap> mMaps = new List<ControllerMap>();

            internal ControllerHelper(Player player)
            {
                mPlayer = player;
                maps = new MapHelper(this);
                polling = new PollingHelper(this);
            }

            public MapHelper maps { get; }
            public PollingHelper polling { get; }

            public Keyboard Keyboard { get { return ReInput.controllers.Keyboard; } }
            public Mouse Mouse { get { return ReInput.controllers.Mouse; } }
            public bool hasKeyboard { get { return mKeyboard; } set { if (value) AddController(Keyboard, false); else RemoveController(Keyboard); } }
            public bool hasMouse { get { return mMouse; } set { if (value) AddController(Mouse, false); else RemoveController(Mouse); } }
            public IList<Joystick> Joysticks { get { return mJoysticks.AsReadOnly(); } }
            public int joystickCount { get { return mJoysticks.Count; } }
            public IList<CustomController> CustomControllers { get { return mCustom.AsReadOnly(); } }
            public int customControllerCount { get { return mCustom.Count; } }

            public IEnumerable<Controller> Controllers
            {
                get
                {
                    List<Controller> all = new List<Controller>();
                    if (mKeyboard) all.Add(Keyboard);
                    if (mMouse) all.Add(Mouse);
                    all.AddRange(mJoysticks);
                    all.AddRange(mCustom);
                    return all;
                }
            }

            // Assigning a controller loads its default maps for this player; a joystick can be taken away from the other players.
            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null || ContainsController(controller)) return;
                if (removeFromOtherPlayers)
                {
                    foreach (Player p in ReInput.players.Players) if (p != mPlayer) p.controllers.RemoveController(controller);
                }
                if (controller is Keyboard) mKeyboard = true;
                else if (controller is Mouse) mMouse = true;
                else if (controller is Joystick) mJoysticks.Add((Joystick)controller);
                else if (controller is CustomController) mCustom.Add((CustomController)controller);
                if (!mMaps.Exists(m => m.mController == controller)) mMaps.AddRange(ReInput.sData.DefaultMaps(controller));
            }

            // Unassigning a controller drops this player's maps for it.
            public bool RemoveController(Controller controller)
            {
                if (controller == null || !ContainsController(controller)) return false;
                if (controller is Keyboard) mKeyboard = false;
                else if (controller is Mouse) mMouse = false;
                else if (controller is Joystick) mJoysticks.Remove((Joystick)controller);
                else mCustom.Remove(controller as CustomController);
                mMaps.RemoveAll(m => m.mController == controller);
                return true;
            }

            public bool ContainsController(Controller controller)
            {
                if (controller is Keyboard) return mKeyboard;
                if (controller is Mouse) return mMouse;
                if (controller is Joystick) return mJoysticks.Contains((Joystick)controller);
                return controller is CustomController && mCustom.Contains((CustomController)controller);
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                foreach (Controller c in Controllers) if (c.type == controllerType && c.id == controllerId) return c;
                return null;
            }

            public Controller GetLastActiveController() { return ReInput.ControllerHelper.LastActive(Controllers); }
        }

        public sealed class MapHelper
        {
            readonly ControllerHelper mHelper;

            internal MapHelper(ControllerHelper helper) { mHelper = helper; }

            List<ControllerMap> Maps { get { return mHelper.mMaps; } }

            public ControllerMap GetMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
            {
                return Maps.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId && m.layoutId == layoutId);
            }

            public IEnumerable<ControllerMap> GetAllMaps() { return Maps.ToArray(); }

            public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType) { return Maps.FindAll(m => m.controllerType == controllerType); }

            public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId = 0)
            {
                return Maps.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId);
            }

            IEnumerable<ActionElementMap> With(Controller controller, int actionId, bool skipDisabledMaps)
            {
                foreach (ControllerMap map in Maps)
                {
                    if ((skipDisabledMaps && !map.enabled) || (controller != null && map.mController != controller)) continue;
                    foreach (ActionElementMap aem in map.ElementMapsWithAction(actionId)) yield return aem;
                }
            }

            static int Id(string actionName) { return ReInput.mapping.GetActionId(actionName); }

            public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId, bool skipDisabledMaps) { return With(null, actionId, skipDisabledMaps).ToArray(); }
            public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName, bool skipDisabledMaps) { return ElementMapsWithAction(Id(actionName), skipDisabledMaps); }
            public IEnumerable<ActionElementMap> ButtonMapsWithAction(int actionId, bool skipDisabledMaps) { return With(null, actionId, skipDisabledMaps).Where(m => m.elementType == ControllerElementType.Button).ToArray(); }
            public IEnumerable<ActionElementMap> ButtonMapsWithAction(string actionName, bool skipDisabledMaps) { return ButtonMapsWithAction(Id(actionName), skipDisabledMaps); }

            public ActionElementMap GetFirstAxisMapWithAction(int actionId, bool skipDisabledMaps = false) { return GetFirstAxisMapWithAction(null, actionId, skipDisabledMaps); }
            public ActionElementMap GetFirstAxisMapWithAction(Controller controller, string actionName, bool skipDisabledMaps = false) { return GetFirstAxisMapWithAction(controller, Id(actionName), skipDisabledMaps); }

            public ActionElementMap GetFirstAxisMapWithAction(Controller controller, int actionId, bool skipDisabledMaps = false)
            {
                return With(controller, actionId, skipDisabledMaps).FirstOrDefault(m => m.elementType == ControllerElementType.Axis);
            }

            public void SetMapsEnabled(bool state, int categoryId)
            {
                foreach (ControllerMap m in Maps) if (m.categoryId == categoryId) m.enabled = state;
            }

            public void SetMapsEnabled(bool state, string categoryName) { SetMapsEnabled(state, ReInput.sData.MapCategoryId(categoryName)); }

            // Replaces the maps of every assigned controller of that type with the data's defaults.
            public void LoadDefaultMaps(ControllerType controllerType)
            {
                foreach (Controller c in mHelper.Controllers)
                {
                    if (c.type != controllerType) continue;
                    int at = Maps.FindIndex(m => m.mController == c);
                    Maps.RemoveAll(m => m.mController == c);
                    Maps.InsertRange(at >= 0 ? at : Maps.Count, ReInput.sData.DefaultMaps(c));
                }
            }
        }

        public sealed class PollingHelper
        {
            const float AxisThreshold = 0.5f;

            readonly ControllerHelper mHelper;

            internal PollingHelper(ControllerHelper helper) { mHelper = helper; }

            int PlayerId { get { return mHelper.mPlayer.id; } }

            // The first button (or, unless buttonsOnly, axis) of an assigned controller that went down this frame.
            ControllerPollingInfo Poll(Controller c, bool buttonsOnly)
            {
                if (c != null)
                {
                    foreach (ElementDef e in c.mButtons)
                    {
                        if (c.Pressed(e) && !c.Pressed(e, true)) return new ControllerPollingInfo(PlayerId, c, e, Pole.Positive);
                    }
                    if (!buttonsOnly)
                    {
                        foreach (ElementDef e in c.mAxes)
                        {
                            float v = c.Value(e);
                            if (Math.Abs(v) >= AxisThreshold && Math.Abs(c.Value(e, true)) < AxisThreshold)
                            {
                                return new ControllerPollingInfo(PlayerId, c, e, v > 0f ? Pole.Positive : Pole.Negative);
                            }
                        }
                    }
                }
                return new ControllerPollingInfo(PlayerId, null, null, Pole.Positive);
            }

            public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
            {
                return Poll(mHelper.GetController(controllerType, controllerId), false);
            }

            public ControllerPollingInfo PollControllerForFirstButtonDown(ControllerType controllerType, int controllerId)
            {
                return Poll(mHelper.GetController(controllerType, controllerId), true);
            }
        }
    }
}

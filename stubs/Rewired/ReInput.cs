// Stand-in for Rewired.ReInput (Rewired input plug-in): players, controllers and actions, set up from the game's data on first use and updated each frame.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal const int SystemPlayerId = 9999;

        internal static RewiredData sData;
        static bool sReady;
        static Keyboard sKeyboard;
        static Mouse sMouse;
        static readonly List<Joystick> sJoysticks = new List<Joystick>();
        static readonly List<Player> sPlayers = new List<Player>();
        static Player sSystemPlayer;
        static readonly PlayerHelper sPlayerHelper = new PlayerHelper();
        static readonly ControllerHelper sControllerHelper = new ControllerHelper();
        static readonly MappingHelper sMappingHelper = new MappingHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        static ReInput()
        {
            EngineDriver.OnReset += Reset;
            EngineDriver.BeforeUpdate += Update;
        }

        public static PlayerHelper players { get { Initialize(); return sPlayerHelper; } }

        public static ControllerHelper controllers { get { Initialize(); return sControllerHelper; } }

        public static MappingHelper mapping { get { Initialize(); return sMappingHelper; } }

        // Reads the data once; the keyboard and mouse go to the system player and the players the data names.
        internal static void Initialize()
        {
            if (sReady) return;
            sData = RewiredData.Load();
            sKeyboard = new Keyboard();
            sMouse = new Mouse();
            sReady = true;
            foreach (RewiredData.PlayerDef def in sData.Players)
            {
                Player p = new Player(def.id, def.name);
                sPlayers.Add(p);
                if (def.keyboard) p.controllers.AddController(sKeyboard, false);
                if (def.mouse) p.controllers.AddController(sMouse, false);
            }
            sSystemPlayer = new Player(SystemPlayerId, "System");
            sSystemPlayer.controllers.AddController(sKeyboard, false);
            sSystemPlayer.controllers.AddController(sMouse, false);
        }

        static void Reset()
        {
            sReady = false;
            sData = null;
            sJoysticks.Clear();
            sPlayers.Clear();
            sSystemPlayer = null;
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
            ControllerMap.ResetIds();
            ActionElementMap.ResetIds();
            ReInputDriver.Clear();
        }

        static void Update()
        {
            if (!sReady) return;
            sKeyboard.Poll();
            sMouse.Poll();
            foreach (Joystick j in sJoysticks)
            {
                j.Poll();
                j.TickVibration(Time.unscaledDeltaTime);
            }
            ReInputDriver.AfterPoll();
            foreach (Player p in sPlayers) p.Evaluate();
            sSystemPlayer.Evaluate();
        }

        // A new joystick goes to the first player without one, as Rewired's default auto-assignment does.
        internal static Joystick Connect(string name)
        {
            Initialize();
            int id = 0;
            while (sJoysticks.Exists(j => j.id == id)) id++;
            Joystick joystick = new Joystick(id, name);
            sJoysticks.Add(joystick);
            Player free = sPlayers.Find(p => p.controllers.joystickCount == 0);
            if (free != null) free.controllers.AddController(joystick, false);
            if (ControllerConnectedEvent != null) ControllerConnectedEvent(new ControllerStatusChangedEventArgs(name, id, ControllerType.Joystick));
            return joystick;
        }

        internal static void Disconnect(Joystick joystick)
        {
            if (!sJoysticks.Contains(joystick)) return;
            ControllerStatusChangedEventArgs args = new ControllerStatusChangedEventArgs(joystick.name, joystick.id, ControllerType.Joystick);
            if (ControllerPreDisconnectEvent != null) ControllerPreDisconnectEvent(args);
            foreach (Player p in sPlayerHelper.AllPlayers) p.controllers.RemoveController(joystick);
            joystick.isConnected = false;
            joystick.StopVibration();
            sJoysticks.Remove(joystick);
            if (ControllerDisconnectedEvent != null) ControllerDisconnectedEvent(args);
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }

            public Player SystemPlayer { get { return sSystemPlayer; } }

            public IList<Player> Players { get { return sPlayers.AsReadOnly(); } }

            public IList<Player> AllPlayers
            {
                get
                {
                    List<Player> all = new List<Player>(sPlayers);
                    all.Add(sSystemPlayer);
                    return all.AsReadOnly();
                }
            }

            public Player GetPlayer(int playerId)
            {
                return playerId == SystemPlayerId ? sSystemPlayer : sPlayers.Find(p => p.id == playerId);
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }

            public Keyboard Keyboard { get { return sKeyboard; } }

            public Mouse Mouse { get { return sMouse; } }

            public IList<Joystick> Joysticks { get { return sJoysticks.AsReadOnly(); } }

            public IEnumerable<Controller> Controllers
            {
                get
                {
                    List<Controller> all = new List<Controller> { sKeyboard, sMouse };
                    all.AddRange(sJoysticks);
                    return all;
                }
            }

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Keyboard: return controllerId == 0 ? sKeyboard : null;
                    case ControllerType.Mouse: return controllerId == 0 ? sMouse : null;
                    case ControllerType.Joystick: return GetJoystick(controllerId);
                    default: return null;
                }
            }

            public Joystick GetJoystick(int joystickId) { return sJoysticks.Find(j => j.id == joystickId); }

            public Controller GetLastActiveController() { return LastActive(Controllers); }

            internal static Controller LastActive(IEnumerable<Controller> controllers)
            {
                Controller last = null;
                foreach (Controller c in controllers)
                {
                    if (c.GetLastTimeActive() >= 0f && (last == null || c.GetLastTimeActive() > last.GetLastTimeActive())) last = c;
                }
                return last;
            }
        }

        public sealed class MappingHelper
        {
            internal MappingHelper() { }

            public int GetActionId(string actionName)
            {
                InputAction a = sData.Action(actionName);
                return a != null ? a.id : -1;
            }

            public InputAction GetAction(int actionId) { return sData.Action(actionId); }
        }
    }
}

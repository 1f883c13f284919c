// Stand-in for Rewired.Data.UserDataStore_PlayerPrefs (Rewired input plug-in): keeps each player's controller maps in PlayerPrefs as text.
using UnityEngine;

namespace Rewired.Data
{
    public class UserDataStore_PlayerPrefs : MonoBehaviour
    {
        public bool loadDataOnStart = true;
        public string playerPrefsKeyPrefix = "RewiredSaveData";

        void OnEnable() { ReInput.ControllerConnectedEvent += OnControllerConnected; }

        void OnDisable() { ReInput.ControllerConnectedEvent -= OnControllerConnected; }

        void Start()
        {
            if (loadDataOnStart) Load();
        }

        /// <summary>
        /// Only controller maps are saved here; Rewired's store also keeps input behaviors and
        /// joystick calibration data.
        /// </summary>
        public void Save()
        {
            foreach (Player p in ReInput.players.AllPlayers)
            {
                foreach (ControllerMap map in p.controllers.maps.GetAllMaps()) PlayerPrefs.SetString(Key(p, map), map.ToJsonString());
            }
            PlayerPrefs.Save();
        }

        public void Load()
        {
            foreach (Player p in ReInput.players.AllPlayers) LoadMaps(p, null);
        }

        public void LoadControllerData(int playerId, ControllerType controllerType, int controllerId)
        {
            Player p = ReInput.players.GetPlayer(playerId);
            if (p != null) LoadMaps(p, p.controllers.GetController(controllerType, controllerId));
        }

        // A newly connected joystick gets the maps saved for its kind of hardware.
        void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            Controller c = args.controller;
            foreach (Player p in ReInput.players.AllPlayers)
            {
                if (p.controllers.ContainsController(c)) LoadMaps(p, c);
            }
        }

        void LoadMaps(Player p, Controller only)
        {
            foreach (ControllerMap map in p.controllers.maps.GetAllMaps())
            {
                if (only != null && map.controller != only) continue;
                string key = Key(p, map);
                if (PlayerPrefs.HasKey(key)) RewiredData.LoadBindings(map, PlayerPrefs.GetString(key));
            }
        }

        // Joystick maps are kept per kind of hardware, so they apply again when it is plugged in later.
        string Key(Player p, ControllerMap map)
        {
            string hardware = map.controller is Joystick ? ((Joystick)map.controller).hardwareTypeGuid.ToString() : map.controllerType.ToString();
            return playerPrefsKeyPrefix + "|playerName=" + p.name + "|dataType=ControllerMap|controllerMapType=" + map.controllerType
                + "|categoryId=" + map.categoryId + "|layoutId=" + map.layoutId + "|hardwareIdentifier=" + hardware;
        }
    }
}

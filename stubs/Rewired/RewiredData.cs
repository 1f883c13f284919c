// Stand-in for the data of Rewired's Input Manager (Rewired input plug-in): the game's players, actions and default maps, read from Resources/RewiredData.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Rewired
{
    internal class RewiredData
    {
        internal const string FileName = "RewiredData.json";

        internal class PlayerDef
        {
            public int id;
            public string name;
            public bool keyboard;
            public bool mouse;
        }

        internal class MapDef
        {
            public ControllerType type;
            public int categoryId;
            public int layoutId;
            public bool enabled;
            public JsonArray bindings;
        }

        public readonly List<PlayerDef> Players = new List<PlayerDef>();
        public readonly List<InputAction> Actions = new List<InputAction>();
        readonly Dictionary<string, InputAction> mByName = new Dictionary<string, InputAction>();
        readonly Dictionary<int, int> mIndex = new Dictionary<int, int>();
        readonly List<string> mMapCategories = new List<string>();
        readonly List<MapDef> mMaps = new List<MapDef>();

        // The file next to the program, else in the working folder.
        static string FindFile()
        {
            string[] folders = { AppContext.BaseDirectory, Directory.GetCurrentDirectory() };
            foreach (string folder in folders)
            {
                string path = Path.Combine(folder, "Resources", FileName);
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException("Rewired data not found: Resources/" + FileName);
        }

        internal static RewiredData Load()
        {
            JsonNode root = JsonNode.Parse(File.ReadAllText(FindFile()));
            RewiredData d = new RewiredData();
            foreach (JsonNode p in root["players"].AsArray())
            {
                d.Players.Add(new PlayerDef { id = (int)p["id"], name = (string)p["name"], keyboard = Flag(p, "keyboard"), mouse = Flag(p, "mouse") });
            }
            List<string> actionCategories = new List<string>();
            foreach (JsonNode c in root["actionCategories"].AsArray()) actionCategories.Add((string)c);
            foreach (JsonNode c in root["mapCategories"].AsArray()) d.mMapCategories.Add((string)c);
            foreach (JsonNode a in root["actions"].AsArray())
            {
                InputAction action = new InputAction((int)a["id"], (string)a["name"],
                    (string)a["type"] == "axis" ? InputActionType.Axis : InputActionType.Button,
                    Math.Max(0, actionCategories.IndexOf((string)a["category"] ?? "Default")),
                    Flag(a, "userAssignable"), (string)a["descriptiveName"]);
                d.mIndex[action.id] = d.Actions.Count;
                d.Actions.Add(action);
                d.mByName[action.name] = action;
            }
            foreach (JsonNode m in root["maps"].AsArray())
            {
                d.mMaps.Add(new MapDef
                {
                    type = ParseType((string)m["controller"]),
                    categoryId = d.MapCategoryId((string)m["category"] ?? "Default"),
                    layoutId = m["layout"] != null ? (int)m["layout"] : 0,
                    enabled = m["enabled"] == null || (bool)m["enabled"],
                    bindings = m["bindings"].AsArray()
                });
            }
            return d;
        }

        static bool Flag(JsonNode n, string key) { return n[key] != null && (bool)n[key]; }

        static ControllerType ParseType(string s)
        {
            switch (s)
            {
                case "keyboard": return ControllerType.Keyboard;
                case "mouse": return ControllerType.Mouse;
                case "joystick": return ControllerType.Joystick;
                default: return ControllerType.Custom;
            }
        }

        internal int IndexOf(int actionId)
        {
            int i;
            return mIndex.TryGetValue(actionId, out i) ? i : -1;
        }

        internal InputAction Action(int actionId)
        {
            int i = IndexOf(actionId);
            return i >= 0 ? Actions[i] : null;
        }

        internal InputAction Action(string actionName)
        {
            InputAction a;
            return actionName != null && mByName.TryGetValue(actionName, out a) ? a : null;
        }

        internal int MapCategoryId(string categoryName) { return mMapCategories.IndexOf(categoryName); }

        internal string MapCategoryName(int categoryId) { return categoryId >= 0 && categoryId < mMapCategories.Count ? mMapCategories[categoryId] : string.Empty; }

        // A fresh copy of every default map the data holds for this kind of controller.
        internal List<ControllerMap> DefaultMaps(Controller c)
        {
            List<ControllerMap> maps = new List<ControllerMap>();
            foreach (MapDef def in mMaps)
            {
                if (def.type != c.type) continue;
                ControllerMap map = new ControllerMap(c, def.categoryId, def.layoutId);
                map.enabled = def.enabled;
                AddBindings(map, def.bindings);
                maps.Add(map);
            }
            return maps;
        }

        // Bindings look like {"action":"Move Horizontal","key":"D","pole":"positive"} or {"action":"Brake","element":"Left Trigger","range":"positive"}.
        static void AddBindings(ControllerMap map, JsonArray bindings)
        {
            foreach (JsonNode b in bindings)
            {
                InputAction a = ReInput.sData.Action((string)b["action"]);
                KeyCode key = KeyCode.None;
                ElementDef e;
                if (b["key"] != null)
                {
                    key = Enum.Parse<KeyCode>((string)b["key"]);
                    e = map.mController.GetElement((int)key);
                }
                else
                {
                    e = map.mController.GetElement((string)b["element"]);
                }
                if (a == null || e == null)
                {
                    Debug.LogWarning("Rewired: skipped binding " + b.ToJsonString());
                    continue;
                }
                AxisRange range = AxisRange.Positive;
                if (e.type == ControllerElementType.Axis)
                {
                    string r = (string)b["range"];
                    range = r == "positive" ? AxisRange.Positive : r == "negative" ? AxisRange.Negative
                        : r == "full" || a.type == InputActionType.Axis ? AxisRange.Full : AxisRange.Positive;
                }
                Pole pole = (string)b["pole"] == "negative" ? Pole.Negative : Pole.Positive;
                map.CreateElementMap(new ElementAssignment(map.controllerType, e.type, e.id, range, key, ModifierKeyFlags.None,
                    a.id, pole, b["invert"] != null && (bool)b["invert"], -1));
            }
        }

        internal static string BindingsToJson(ControllerMap map)
        {
            JsonArray bindings = new JsonArray();
            foreach (ActionElementMap m in map.AllMaps)
            {
                InputAction a = ReInput.sData.Action(m.actionId);
                JsonObject b = new JsonObject { ["action"] = a.name };
                if (map.controllerType == ControllerType.Keyboard) b["key"] = m.keyCode.ToString();
                else b["element"] = m.elementIdentifierName;
                b["pole"] = m.axisContribution == Pole.Positive ? "positive" : "negative";
                if (m.elementType == ControllerElementType.Axis) b["range"] = m.axisRange.ToString().ToLowerInvariant();
                if (m.invert) b["invert"] = true;
                bindings.Add(b);
            }
            JsonObject o = new JsonObject { ["enabled"] = map.enabled, ["bindings"] = bindings };
            return o.ToJsonString();
        }

        // Replaces the map's bindings with saved ones.
        internal static void LoadBindings(ControllerMap map, string json)
        {
            JsonNode o;
            try
            {
                o = JsonNode.Parse(json);
            }
            catch (JsonException)
            {
                Debug.LogWarning("Rewired: unreadable saved map for " + map.controller.name);
                return;
            }
            map.ClearElementMaps();
            AddBindings(map, o["bindings"].AsArray());
        }
    }
}

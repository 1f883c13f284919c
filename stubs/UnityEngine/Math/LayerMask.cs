// Stand-in for UnityEngine.LayerMask (Unity engine): bit masks over the project's fixed table of 32 layers.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int mMask;

        // The project's layers: Unity's built-ins, then the game's from index 8.
        private static readonly string[] sLayerNames = BuildNames();

        private static string[] BuildNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            string[] game = { "Track", "Vehicle", "Debris", "Debris_Trigger", "Bullets", "Shredders", "Rammen", "CollideWithNothing", "DeadPlayerVehicle", "Trigger", "Walls" };
            for (int i = 0; i < game.Length; i++) names[8 + i] = game[i];
            for (int i = 0; i < 32; i++) if (names[i] == null) names[i] = "";
            return names;
        }

        public int value { get { return mMask; } set { mMask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.mMask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.mMask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32) return "";
            return sLayerNames[layer];
        }

        /// <summary>
        /// Names resolve only against this fixed table, not against the project's layer settings
        /// that Unity reads, so a layer added or renamed there is not found here.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(sLayerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}

// Stand-in for UnityEngine.LayerMask (plain .NET; a small built-in table of the layer names the game uses).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;
        private static readonly string[] s_Names = new string[32];

        /// <summary>
        /// Layer names are fixed here; Unity reads them from the project's layer settings.
        /// </summary>
        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
            string[] user = { "GUI", "Weapon", "FightUnit", "Terrain", "Trail", "Flag", "Ship", "Building", "MiniMap", "Capture", "Hangar", "ReflectTerrain", "Glass" };
            for (int i = 0; i < user.Length; i++) s_Names[8 + i] = user[i];
        }

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
    }
}

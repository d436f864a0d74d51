// Stands in for UnityEngine.LayerMask and SortingLayer: the project's layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];
        static LayerMask()
        {
            string[] user = { "Ground", "GroundWall", "OneWayPlatform", "MovePlatform", "Loot", "Enemy", "EnemyAttack", "EnemyDetect", "EnemyLock", "Player", "Player2", "UIGlobal", "UIPlayer2" };
            s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI";
            for (int i = 0; i < user.Length; i++) s_Names[8 + i] = user[i];
        }

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
    }

    public struct SortingLayer
    {
        static readonly List<string> s_Names = new List<string> { "Default" };

        // Ids are handed out as names are first asked for; Default is 0.
        public static int NameToID(string name)
        {
            int i = s_Names.IndexOf(name);
            if (i < 0) { s_Names.Add(name); i = s_Names.Count - 1; }
            return i;
        }
        public static string IDToName(int id) { return id >= 0 && id < s_Names.Count ? s_Names[id] : null; }
    }
}

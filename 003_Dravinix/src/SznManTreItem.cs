/* 赛季手册(新) */
using Dravinix.Aot;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// Data record with an id, a treType string and an amount.
    /// </summary>
    public class SznManTreItem
    {
        public int id;
        public string treType;
        public int amount;
    }
}

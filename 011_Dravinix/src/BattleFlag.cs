/*
 * Serializable record for one flag: its status, index, remaining revive time and world position.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [System.Serializable]
    public class BattleFlag
    {
        public BattleFlagStatus flagStatus;
        public int FlagIndex;
        public float LeftReviveTime;
        public Vector3 position;
    }
}

/*
 * Serializable holder of a flag base's world position; the parameterless constructor leaves
 * position at Vector3.zero.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [System.Serializable]
    public class BattleFlagBase
    {
        public Vector3 position;

        public BattleFlagBase(Vector3 position)
        {
            this.position = position;
        }

        public BattleFlagBase()
        {
        }
    }
}

/*
 * Serializable pair of integer bounds; neither the constructor nor SetRange checks that min is at
 * most max, and SetRange with no arguments resets both to 0.
 */
using System;
using UnityEngine;

namespace Dravinix
{
    [Serializable]
    public struct IntValueRange
    {
        public int min;
        public int max;


        public IntValueRange(int min = 0, int max = 0)
        {
            this.min = min;
            this.max = max;
        }

        public void SetRange(int min = 0, int max = 0)
        {
            this.min = min;
            this.max = max;
        }

        public override string ToString()
        {
            return string.Format("[IntValueRange: min={0}, max={1}]", min, max);
        }
    }
}

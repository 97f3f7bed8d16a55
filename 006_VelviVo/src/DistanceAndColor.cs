/*
 * One distance band: its edge distance for culling, plus a color.
 */
using UnityEngine;

[System.Serializable]
public class DistanceAndColor
{
    public float distance;

    public Color color;
}

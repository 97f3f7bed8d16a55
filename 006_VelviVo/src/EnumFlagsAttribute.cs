/*
 * Marker attribute that can only be placed on fields and carries no data.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class EnumFlagsAttribute : PropertyAttribute
{
}

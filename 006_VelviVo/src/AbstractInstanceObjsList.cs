/*
 * ScriptableObject asset that pairs distance bands and their colors with the instance object
 * groups culled under them.
 */
using Unity.IL2CPP.CompilerServices;
using UnityEngine;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class AbstractInstanceObjsList:ScriptableObject
{
    public DistanceAndColor[] DistanceAndColor;
    public AbstractInstanceObjs[] Objs;
}

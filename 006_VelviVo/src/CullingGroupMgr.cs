/*
 * Singleton that owns the CullingGroupData components and pushes camera and reference-point
 * changes down to each of them. Init gives every entry this manager's camera and uses that
 * camera's transform as the reference point before calling the entry's Init. The loops run up to
 * _cullingGroupDatasLenght, which only Add updates, so entries put in the list by other means are
 * skipped.
 */
using System.Collections.Generic;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using Dravinix;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class CullingGroupMgr : MonoSingleton<CullingGroupMgr>
{
    public List<CullingGroupData> CullingGroupDatas;
    private int _cullingGroupDatasLenght;

    public Camera Camera;
    public Transform ReferencePoint;

    public void Add(CullingGroupData cullingGroupData)
    {
        if (CullingGroupDatas == null)
        {
            // The list is created on first use, so Add works even if nothing was assigned in the
            // inspector.
            CullingGroupDatas = new List<CullingGroupData>(3);
        }

        CullingGroupDatas.Add(cullingGroupData);
        _cullingGroupDatasLenght = CullingGroupDatas.Count;
    }

    public void ChangeCamera(Camera cam, bool setReferencePointSame = true)
    {
        Camera = cam;
        for (int i = 0; i < _cullingGroupDatasLenght; i++)
        {
            // When false, the ReferencePoint that is already stored is passed on with the new
            // camera.
            if (setReferencePointSame)
            {
                // This assignment sits inside the loop, so with no entries the stored
                // ReferencePoint stays as it was.
                ReferencePoint = Camera.transform;
            }

            CullingGroupDatas[i].ChangeCamera(Camera, ReferencePoint);
        }
    }

    public void ChangeReferencePoint(Transform referencePoint)
    {
        ReferencePoint = referencePoint;
        for (int i = 0; i < _cullingGroupDatasLenght; i++)
        {
            CullingGroupDatas[i].ChangeCamera(Camera, ReferencePoint);
        }
    }

    [InspectorButton]
    public void Init()
    {
        for (int i = 0; i < _cullingGroupDatasLenght; i++)
        {
            CullingGroupDatas[i].Camera = Camera;
            // Unity's object truth test. With no camera, each entry keeps whatever ReferencePoint
            // it already had.
            if (Camera)
            {
                CullingGroupDatas[i].ReferencePoint = Camera.transform;
            }

            CullingGroupDatas[i].Init();
        }
    }

    protected override void Construct()
    {
        // Renames the host GameObject to this type's name.
        gameObject.name=this.GetType().ToString();
    }

    protected override void Release()
    {
    }
}

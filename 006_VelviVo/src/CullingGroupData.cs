/*
 * Builds one Unity CullingGroup from the bounding spheres of a set of instance object groups and
 * passes its visibility and distance-band events back to those groups. Add has to run before Init.
 * Add collects each distinct SphereBoundingData, appends its spheres to one shared list and stores
 * the global index range they were given. Init then hands that list, the camera, the reference
 * point and the band distances to the CullingGroup. OnStateChanged updates every group whose range
 * holds the event index and asks InstanceObjMgr to rebuild its draw buffers. OnDestroy unhooks the
 * handler and disposes the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using Dravinix;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
public class CullingGroupData : MonoBehaviour
{
    private CullingGroup _group;
    public DistanceAndColor[] DistanceByColor;

    /// <summary>
    /// Spheres gathered by Add; a sphere's position here is the index that CullingGroup events
    /// report.
    /// </summary>
    private List<BoundingSphere> _spheres=new List<BoundingSphere>();

    [ShowInInspector]
    private int _boundingSphereCount;

    private AbstractInstanceObjs[] _abstractInstanceObjsArray;

    public InstanceObjMgr InstanceObjMgr;
    public Camera Camera;
    public Transform ReferencePoint;
    public bool ShowLog;

    public void Add(AbstractInstanceObjs[] abstractInstanceObjsArray)
    {
        var abstractList = new List<SphereBoundingData>(abstractInstanceObjsArray.Length);
        _abstractInstanceObjsArray = abstractInstanceObjsArray;
        foreach (var abstractInstanceObjs in abstractInstanceObjsArray)
        {
            // Data already collected is skipped, so its spheres are added only once and every
            // group that uses it reads the same index range.
            if (!abstractList.Contains(abstractInstanceObjs.SphereBoundingData))
            {
                abstractList.Add(abstractInstanceObjs.SphereBoundingData);
            }
        }

        for (int i = 0; i < abstractList.Count; i++)
        {
            // The range is stored on the data object itself; AbstractInstanceObjs later turns
            // event indices into local slots by subtracting its From.
            abstractList[i].IndexRange = AddSphere(abstractList[i].Spheres);
        }
    }

    private IndexRange AddSphere(Sphere[] spheres)
    {
        if (spheres != null && spheres.Length > 0)
        {
            var range = new IndexRange();
            // Ranges are consecutive and inclusive. For example, with 5 spheres already added and
            // 3 new ones, From is 5 and To is 7.
            range.From = _boundingSphereCount;
            range.To = _boundingSphereCount + spheres.Length - 1;
            for (int i = 0; i < spheres.Length; i++)
            {
                _spheres.Add(new BoundingSphere(spheres[i].Center, spheres[i].Radius));
                _boundingSphereCount++;
            }

            return range;
        }

        // Every collected data needs at least one sphere, or Add stops here with an exception.
        throw new ArgumentException("sphere is null or zero");
    }

    /// <summary>
    /// 改变相机
    /// </summary>
    /// <param name="cam"></param>
    /// <param name="referencePoint">是左右距离是右下角点和中点决定的</param>
    public void ChangeCamera(Camera cam, Transform referencePoint)
    {
        Camera = cam;
        ReferencePoint = referencePoint;
        _group.SetDistanceReferencePoint(referencePoint);
        _group.targetCamera = cam;
    }

    public void Init()
    {
        _group = new CullingGroup();

        // The group gets a copy made at this point, so spheres added after Init are never culled.
        _group.SetBoundingSpheres(_spheres.ToArray());
        _group.SetBoundingSphereCount(_boundingSphereCount);

        // Without a camera, neither the reference point nor the target camera is set here;
        // ChangeCamera sets both later.
        if (Camera != null)
        {
            _group.SetDistanceReferencePoint(ReferencePoint);
            _group.targetCamera = Camera;
        }

        // Band edges are taken in DistanceByColor order, and the band index in each event counts
        // against these edges.
        _group.SetBoundingDistances(DistanceByColor.Select(r => r.distance).ToArray());
        _group.onStateChanged += OnStateChanged;
    }

    public void OnDestroy()
    {
        if (_group != null)
        {
            _group.onStateChanged -= OnStateChanged;
            _group.Dispose();
            _group = null;
        }
    }

    private void OnStateChanged(CullingGroupEvent evt)
    {
        // Band changes are applied before visibility changes, and each call marks the state as
        // changed.
        if (evt.currentDistance != evt.previousDistance)
        {
            SetDistanceBandIndex(evt.index, evt.currentDistance);
        }

        if (evt.hasBecomeVisible)
        {
            SetVisible(evt.index, true);
        }
        else if (evt.hasBecomeInvisible)
        {
            SetVisible(evt.index, false);
        }
    }

    private void SetVisible(int index, bool visible)
    {
        // Shared sphere data means several groups can hold the same index, so the loop updates all
        // of them.
        for (int i = 0, l = _abstractInstanceObjsArray.Length; i < l; i++)
        {
            if (_abstractInstanceObjsArray[i].ContainIndex(index))
            {
                _abstractInstanceObjsArray[i].SetVisible(index, visible);
            }
        }

        this.InstanceObjMgr.ChangeState();
    }

    private void SetDistanceBandIndex(int index, int bandIndex)
    {
        for (int i = 0, l = _abstractInstanceObjsArray.Length; i < l; i++)
        {
            if (_abstractInstanceObjsArray[i].ContainIndex(index))
            {
                _abstractInstanceObjsArray[i].SetDistanceBandIndex(index, bandIndex);
            }
        }

        this.InstanceObjMgr.ChangeState();
    }
}

/*
 * Singleton that builds and drives instanced rendering. Start counts every group in ObjsList. For
 * each list it adds a CullingGroupData component to the CullingGroupMgr's object and gives it the
 * list's groups and bands, then inits each group and wraps it in a dynamic instance. Last, it
 * inits the culling manager. LateUpdate calls OnUpdate on each instance with a shared state-change
 * flag and then clears the flag; CullingGroupData sets it again through ChangeState whenever
 * visibility or bands change. The Find methods look up groups by name.
 */
using System;
using Unity.IL2CPP.CompilerServices;
using UnityEngine;
using Dravinix;
using Object = UnityEngine.Object;

[Il2CppSetOption(Option.NullChecks, false)]
[Il2CppSetOption(Option.ArrayBoundsChecks, false)]
[DefaultExecutionOrder(int.MaxValue)]
public class InstanceObjMgr : MonoSingleton<InstanceObjMgr>
{
    /// <summary>
    /// DrawMeshInstance的数量限制
    /// </summary>
    public const int MaxDrawMeshInstanceCount = 1023;

    public AbstractInstanceObjsList[] ObjsList;
    private IDynamicInstance[] _dynamicInstances;

    public Camera Camera;
    private bool _supportsInstancing;
    [InspectorReadOnly]
    private bool _stateChange = true;
    private int _dynamicInstancesLength;
    public bool Inited { get; private set; }

    public CullingGroupMgr CullingGroupMgr;

    public bool DebugColor;

    public void Start()
    {
        _supportsInstancing = SystemInfo.supportsInstancing;
        _dynamicInstancesLength = 0;
        // ObjsList and each list's Objs array must be non-null.
        for (int i = 0; i < ObjsList.Length; i++)
        {
            _dynamicInstancesLength += ObjsList[i].Objs.Length;
        }

        if (_dynamicInstancesLength > 0)
        {
            _dynamicInstances = new IDynamicInstance[_dynamicInstancesLength];
            int index = 0;
            for (int j = 0; j < ObjsList.Length; j++)
            {
                // Each list gets its own CullingGroupData. DistanceByColor is set after Add, which
                // is fine because it is read only in Init.
                var cullingGroupData = CullingGroupMgr.gameObject.AddComponent<CullingGroupData>();
                cullingGroupData.InstanceObjMgr = this;
                cullingGroupData.Add(ObjsList[j].Objs);
                cullingGroupData.DistanceByColor = ObjsList[j].DistanceAndColor;
                CullingGroupMgr.Add(cullingGroupData);

                for (int i = 0; i < ObjsList[j].Objs.Length; i++)
                {
                    //遍历所有的instance物体
                    var item = ObjsList[j].Objs[i];
                    // The group is initialized before it is wrapped in a draw instance.
                    item.Init();

                    // Create returns null for a group that is neither an InstanceObjs nor a
                    // LightmapInstanceObjs.
                    _dynamicInstances[index] = Create(item);
                    index++;
                }
            }

            // Runs once after all Add calls. CullingGroupData copies its spheres in Init, so the
            // order matters.
            CullingGroupMgr.Init();
        }

        Inited = true;
    }

    private IDynamicInstance Create(AbstractInstanceObjs instanceObjs)
    {
        // InstanceObjs is tested first; a LightmapInstanceObjs is built only when that cast fails.
        var instance = instanceObjs as InstanceObjs;
        if (instance != null)
        {
            return CreateInstance(instance);
        }

        var lightmap = instanceObjs as LightmapInstanceObjs;
        if (lightmap != null)
        {
            return CreateLightmap(lightmap);
        }

        return null;
    }

    private IDynamicInstance CreateInstance(InstanceObjs instanceObjs)
    {
        var instance = new DynamicInstance();
        instance.Create(instanceObjs);
        return instance;
    }

    private IDynamicInstance CreateLightmap(LightmapInstanceObjs instanceObjs)
    {
        var lightmap = new LightmapDynamicInstance();
        lightmap.Create(instanceObjs);
        return lightmap;
    }

    ///改变摄像机
    public void ChangeCamera(Camera cam)
    {
        Camera = cam;
        if (CullingGroupMgr)
        {
            CullingGroupMgr.ChangeCamera(cam);
        }
    }

    private void LateUpdate()
    {
        // Without instancing support nothing is drawn, and the state flag stays set.
        if (!_supportsInstancing)
        {
            return;
        }

        // While the camera is missing or disabled, _stateChange is kept, so the buffers are
        // rebuilt once drawing resumes.
        if (!Camera || !Camera.enabled)
        {
            return;
        }

        if (_dynamicInstancesLength > 0)
        {
            for (int i = 0; i < _dynamicInstancesLength; i++)
            {
                _dynamicInstances[i].OnUpdate(_stateChange, Camera, DebugColor);
            }

            // The flag is cleared only after every instance has seen it, so each instance refills
            // once per change.
            _stateChange = false;
        }
    }

    /// <summary>
    /// Linear scan that returns the first lightmap group whose Name matches, or null.
    /// </summary>
    public LightmapInstanceObjs FindLightmapObjs(string instanceName)
    {
        for (int i = 0; i < _dynamicInstancesLength; i++)
        {
            if (_dynamicInstances[i].Obj is LightmapInstanceObjs && _dynamicInstances[i].Obj.Name == instanceName)
            {
                return _dynamicInstances[i].Obj as LightmapInstanceObjs;
            }
        }

        return null;
    }
    public InstanceObjs FindObjs(string instanceName)
    {
        for (int i = 0; i < _dynamicInstancesLength; i++)
        {
            if (_dynamicInstances[i].Obj is InstanceObjs && _dynamicInstances[i].Obj.Name == instanceName)
            {
                return _dynamicInstances[i].Obj as InstanceObjs;
            }
        }

        return null;
    }

    public void ChangeState()
    {
        // This only sets a flag; the rebuild happens in the next LateUpdate that draws.
        _stateChange = true;
    }

    protected override void Construct()
    {
    }

    protected override void Release()
    {
    }
}

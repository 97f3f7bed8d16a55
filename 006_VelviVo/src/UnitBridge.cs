/*
 * Wraps a unit's scene hierarchy. It reads position and rotation from the model, and writes them
 * to the root or, for AA guns and missiles, rotates a virtual barrel instead. UpdateUnitData
 * compares the network unit's alive state and life count with its own die flag, and calls Born,
 * Revive or Die on the unit manager to match. Camera data is available only when the keeper is a
 * plane keeper. In spectator mode, a revived mirror that is being watched becomes visible only
 * after a fade.
 */
using UnityEngine;
using Dravinix;

/// <summary>
/// 飞机控制
/// </summary>
public class
 UnitBridge
{
    protected readonly UnitActionBase Action;

    private readonly GameObject _gameObject; //飞机的物体

    private readonly Transform _mode; //飞机的模型

    private readonly Transform _root; //飞机的根节点，所有物体都挂在该节点及其子节点

    /// <summary>
    /// Set only for AA gun and AA missile keepers; when set, it takes every rotation and supplies
    /// EulerAngles, while the root only moves.
    /// </summary>
    private readonly Transform _realRotate;

    private readonly UnitManager _unitManager;
    private readonly Photon.Unit _unit;

    private bool _needUploadCameraData; //需要上传摄像机数据

    private UnitHierarchyKeeper _keeper;

    private PlaneHierarchyKeeper _playerKeeper;

    #region 属性

    public GameObject GameObject => _keeper != null ? _keeper.RootObj : null;

    /// <summary>
    /// Read from the model, which need not be the root that the setters move.
    /// </summary>
    public Vector3 Position => _mode != null ? _mode.position : Vector3.zero;

    public Quaternion Rotation => _mode != null ? _mode.rotation : Quaternion.identity;

    public Vector3 EulerAngles
    {
        get
        {
            // Unity's bool conversion also treats a destroyed barrel as absent.
            if (_realRotate)
                return _realRotate.eulerAngles;
            return _mode != null ? _mode.eulerAngles : Vector3.zero;
        }
    }

    public Vector3 Forward => _mode != null ? _mode.transform.forward : Vector3.forward;

    //相机坐标
    public Vector3 CameraPosition => _playerKeeper?.MainCameraPosition ?? Vector3.zero;

    //相机角度
    public Vector3 CameraEulerAngles => _playerKeeper?.MainCameraEulerAngles ?? Vector3.zero;

    //相机视野
    public float CameraFieldOfView => _playerKeeper?.MainCameraFov ?? 0f;

    #endregion 属性

    private void SetCoord(Coord coord)
    {
        if (_root != null)
        {
            SetPositionAndRotation(coord.Position, Quaternion.Euler(coord.Angle));
        }
    }

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        if (_root != null)
        {
            // Each half is checked separately, so a rejected position still lets a valid rotation
            // through, and the reverse.
            bool positionValid = VectorUtils.IsValid(position);
            bool rotationValid = VectorUtils.IsValid(rotation);

            if (positionValid && rotationValid)
            {
                _root.position = position;

                if (_realRotate)
                {
                    _realRotate.rotation = rotation;
                }
                else
                {
                    _root.rotation = rotation;
                }
            }
            else
            {
                if (positionValid)
                {
                    SetPosition(position);
                }

                if (rotationValid)
                {
                    SetRotation(rotation);
                }
            }
        }
    }

    /// <summary>
    /// Applies the position without any validity check.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        if (_root != null)
        {
            _root.position = position;
        }
    }

    /// <summary>
    /// Like SetPosition, this performs no validity check.
    /// </summary>
    public void SetRotation(Quaternion rotation)
    {
        if (_realRotate)
        {
            _realRotate.rotation = rotation;
        }
        else
        {
            if (_root != null)
                _root.rotation = rotation;
        }
    }

    public void SetSpectatorCameraData(Vector3 position, Quaternion rotation, float fov)
    {
        if (_playerKeeper != null)
        {
            _playerKeeper.SetMirrorCameraPosition(position, rotation, fov);
        }
    }

    /// <summary>
    /// The keeper and its UnitManager are dereferenced here, so neither may be null; Action may be
    /// null and is checked before use.
    /// </summary>
    public UnitBridge(Photon.Unit unit, UnitHierarchyKeeper keeper)
    {
        _unit = unit;
        _unitManager = keeper.UnitManager;
        Action = _unitManager.Action;
        _gameObject = keeper.RootObj;
        _mode = keeper.Model;
        _root = keeper.Root;

        if (keeper is AAGunHierarchyKeeper aaGunKeeper)
        {
            _realRotate = aaGunKeeper.VirtualBarrel.transform;
        }
        else if (keeper is AAMissileHierarchyKeeper aaMissileKeeper)
        {
            _realRotate = aaMissileKeeper.VirtualBarrel.transform;
        }
        else
        {
            _realRotate = null;
        }

        _keeper = keeper;
        if (keeper is PlaneHierarchyKeeper planeKeeper)
        {
            _playerKeeper = planeKeeper;
        }
    }

    private bool _isInited;

    /// <summary>
    /// The order matters. A mismatch between the unit's life count and the count Action still holds
    /// fires Die before Action receives the new data. For example, an alive unit at 2 lives against
    /// Action's 3 dies and then, because 2 is below TotalLifeCount, revives at the unit's Coord.
    /// </summary>
    public void UpdateUnitData()
    {
        if (Action != null && _unit.IsAlive && !_isDie && _unit.LifeCount != (byte)Action.LifeCount)
        {
            Die();
        }

        if (Action != null)
            Action.UpdateUnitData(_unit.UnitData);

        if (_unit.IsAlive)
        {
            // On the first call or after a death, the unit is revived while LifeCount is below
            // TotalLifeCount and born otherwise.
            if (_isDie || !_isInited)
            {
                if (_unit.LifeCount < _unit.TotalLifeCount)
                {
                    Revive(_unit.Coord);
                }
                else
                {
                    Born(_unit.Coord);
                }
            }
        }
        else
        {
            if (!_isDie)
            {
                Die();
            }
        }

        // After the first call, only a death can lead to Born or Revive again.
        _isInited = true;
    }

    private void Born(Coord coord)
    {
        _isDie = false;
        SetCoord(coord);
        if (_gameObject != null)
        {
            _gameObject.SetActive(true);
        }
        //传递数据
        if (_unitManager != null)
        {
            _unitManager.Born(_unit.UnitData);
        }
    }

    private bool _isDie = false;

    /// <summary>
    /// Only flags the death and informs the unit manager; the GameObject is not deactivated here.
    /// </summary>
    private void Die()
    {
        _isDie = true;

        if (_unitManager != null)
        {
            _unitManager.Die(_unit.UnitData);
        }
    }

    private void Revive(Coord coord)
    {
        _isDie = false;
        SetCoord(coord);
        if (_gameObject != null)
        {
            DoShowHierarchyKeeper();
        }
        //传递数据
        if (_unitManager != null)
        {
            _unitManager.Revive(_unit.UnitData);
        }
    }

    /// <summary>
    /// 显示hierarchy
    /// </summary>
    private void DoShowHierarchyKeeper()
    {
        if (NeedDelayShow())
        {
            // The object is activated in the fade callback, so it stays hidden until the fade
            // calls back.
            FadeControl.Inst.FadeOutThenFadeIn(true, () =>
            {
                _gameObject.SetActive(true);
            });
        }
        else
        {
            _gameObject.SetActive(true);
        }
    }

    private bool NeedDelayShow()
    {
        // Delayed only when all five conditions hold: spectator mode, a mirrored unit, a watch
        // manager that exists and is watching this hash, and an existing fade controller.
        if (BattleContext.IsSpectator && _unit.IsMirror && WatchFightMgr.Exist() && WatchFightMgr.IsWatchingUnit(_unit.HashCode) && FadeControl.Exist())
        {
            return true;
        }
        return false;
    }

    public void Destroy()
    {
        if (_unitManager != null)
        {
            // Destroys the manager's GameObject immediately rather than at the end of the frame.
            Object.DestroyImmediate(_unitManager.gameObject);
        }
    }
}

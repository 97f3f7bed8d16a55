/*
 * Makes the owning unit crash when it touches water, terrain, ships or buildings, passes through
 * terrain or water between frames, or drops below a per-terrain crash altitude. It also reports
 * capturing a flying flag it touches. Every crash path goes through ApplyDamage, which sends a
 * damage message and, online, also caches the data and makes the unit die.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Dravinix;

public class FighterOnTrigger : MonoBehaviour
{
    //防穿墙勿删！
    public bool AntiPenetration = true;
    
    /// <summary>
    /// Zero marks "no previous sample"; OnDisable resets it so the first frame after re-enabling
    /// does not linecast from a stale position.
    /// </summary>
    private Vector3 _lastPosition = Vector3.zero;
    private TerrainName _terrainName;
    private TerrainDamageData _damageData = new TerrainDamageData();
    private UnitManager _unitManager;
    private float _minY;

    private void Awake()
    {
        _unitManager = GetComponentInParent<UnitManager>();
        _terrainName = MonoSingletonAC<Photon.GameRoomMgr>.Inst.TerrainName;
        // Crash altitude is read once, keyed by the room's terrain.
        _minY = CfgDataCollection.GetAppCfgData().GetCrashAltitude(_terrainName);
    }

    private void OnCollisionEnter(Collision other)
    {
        if (_unitManager != null)
        {
            GameObject go = other.gameObject;
            CollisionCheck(go);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_unitManager != null)
        {
            GameObject go = other.gameObject;
            CollisionCheck(go);
        }
    }

    private void CollisionCheck(GameObject go)
    {
        int layer = go.gameObject.layer;
        if (layer == LayerMgr.Layer_Water
            || layer == LayerMgr.Layer_Terrain
            || layer == LayerMgr.Layer_Ship
            || layer == LayerMgr.Layer_Building)
        {
            ApplyDamage();
        }
        else if (layer == LayerMgr.Layer_Flag)
        {
            FlagHierarchyKeeper flag = go.GetComponent<FlagHierarchyKeeper>();
            // Only a Flying flag is captured, and it is set to Dying at once, so later contacts
            // with it fail this check and are not reported again.
            if (flag != null && flag.BattleFlag.flagStatus == BattleFlagStatus.Flying)
            {
                Dictionary<byte, object> eventData = new Dictionary<byte, object>();
                eventData.Add((byte)186, _unitManager.HashCode);
                eventData.Add((byte)107, flag.FlagIndex);
                Game.CloudContainer.CaptureFlag(eventData);
                flag.BattleFlag.flagStatus = BattleFlagStatus.Dying;
            }
        }
    }

    private bool RaycastCheck()
    {
        // Sweeps a line from last frame's position to the current one, so a fighter that crosses
        // thin terrain or water between frames still registers a hit; the first call only records
        // the position.
        if (_lastPosition != Vector3.zero)
        {
            bool hit = Physics.Linecast(_lastPosition, transform.position, LayerMgr.LayerMask_Terrain | LayerMgr.LayerMask_Water);
            _lastPosition = transform.position;
            return hit;
        }
        else
        {
            _lastPosition = transform.position;
            return false;
        }
    }

    private void OnDisable()
    {
        _lastPosition = Vector3.zero;
    }

    private void Update()
    {
        // The linecast check runs first, so one frame can apply damage at most once even if the
        // fighter is also below the crash altitude.
        if (AntiPenetration && RaycastCheck())
        {
            Debug.Log("RaycastCheck ApplyDamage");
            ApplyDamage();
        }
        else if (_unitManager != null && transform.position.y < _minY)
        {
            Debug.Log("PositionCheck ApplyDamage");
            ApplyDamage();
        }
    }

    public void ApplyDamage()
    {
        _damageData.HashCode = _unitManager.HashCode;
        _damageData.ClientTime = Time.realtimeSinceStartup;
        // DieCount is refreshed only online and only when the battlefield knows this unit;
        // otherwise the reused damage object keeps its previous value.
        if (!PhotonNetwork.OfflineMode && MonoSingleton<Photon.BattlefieldMgr>.Inst.GetUnit(_unitManager.HashCode) != null)
            _damageData.DieCount = MonoSingleton<Photon.BattlefieldMgr>.Inst.GetUnit(_unitManager.HashCode).DieCount;
        Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);
        // Offline, only the message is sent; the cache and the Die call are skipped.
        if (!PhotonNetwork.OfflineMode)
        {
            MonoSingletonAC<DamageEventCache>.Inst.Cache(_damageData);
            _unitManager.Die(null);
        }
    }
}

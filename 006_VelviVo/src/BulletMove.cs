/*
 * Moves a pooled cannon shell along its local forward axis and resolves its hits. InitBullet must
 * run first: it sets the weapon data, the lifetime (range ÷ speed), the collider and the mode, and
 * only then enables Update. Hits come either from OnTriggerEnter, which picks an explosion by
 * layer and damages non-teammate units, or, in Airbase mode, from a per-frame test of whether the
 * shell passed its anti-aircraft gun's target. ApplyDamage fills one reused message and sends it
 * to the message bridge. Destroy disables the shell and returns it to BulletPool.
 */
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

/// <summary>
/// 炮弹飞行与伤害
/// </summary>
public class BulletMove : MonoBehaviour
{
    /// <summary>
    /// Enabled only for local shells, so only those raise trigger hits. It is sized from
    /// ColliderSize, and its x size goes into the damage data.
    /// </summary>
    public BoxCollider MyCollider;

    /// <summary>
    /// Remaining flight time in seconds. Example: Distance 1000 and Speed 500 give 2 s.
    /// </summary>
    private float _flyTime;

    private CannonProperty _cannonProperty;

    private short _fireId;

    private UnitManager _attacker;

    private bool _isAirbaseMode;

    /// <summary>
    /// Shell position from the previous frame, used by the Airbase pass-by test. It resets to zero
    /// while the gun has no target.
    /// </summary>
    private Vector3 _lastPosition;

    private CannonDamageData _damageData = new CannonDamageData();

    private void Update()
    {
        // The hit test runs before the move, so it compares this frame's start position with the
        // previous one.
        if (_flyTime > 0)
        {
            CheckDamageInFrame();
            transform.Translate(0, 0, (float)_cannonProperty.Speed * Time.deltaTime);
            _flyTime -= Time.deltaTime;
            return;
        }
        Destroy();
    }

    /// <summary>
    /// The test runs only in Airbase mode and only when the attacker's Action is an AAGunAction
    /// with a target.
    /// </summary>
    private void CheckDamageInFrame()
    {
        if (!_isAirbaseMode)
        {
            return;
        }

        if (_attacker == null)
        {
            return;
        }

        if (!(_attacker.Action is AAGunAction aaGun))
        {
            return;
        }

        if (aaGun.target == null)
        {
            _lastPosition = Vector3.zero;
            return;
        }

        var bulletPos = transform.position;
        var targetPos = aaGun.target.transform.position;
        var moveDir = bulletPos - _lastPosition;
        var targetDir = targetPos - _lastPosition;
        // Counts as a hit when the target is now behind the shell relative to its motion and was
        // within 5° of its path. Example: last (0,0,0), now (0,0,10), target (0,0.5,8). The dot
        // product is −20 and the angle is about 3.6°, so it hits.
        if (Vector3.Dot(moveDir, targetPos - bulletPos) < 0 && Vector3.Angle(moveDir, targetDir) < 5)
        {
            // Looks for the UnitManager on the target object itself, not on its parents.
            var targetUnit = aaGun.target.GetComponent<UnitManager>();
            if (targetUnit != null)
            {
                ApplyDamage(targetUnit);
                Destroy();
            }
        }
        _lastPosition = bulletPos;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (BattleManager.IsGameOver)
        {
            return;
        }

        if (!enabled)
        {
            return;
        }

        // Unity's bool conversion treats destroyed objects as false. Hits on the attacker's own
        // Keeper hierarchy are skipped.
        if (_attacker && _attacker.Keeper && col.transform.root == _attacker.Keeper.transform.root)
        {
            return;
        }

        if (!IsValidTrigger(col))
        {
            return;
        }

        var layer = col.gameObject.layer;
        if (layer == LayerMgr.Layer_Water)
        {
            // Uses the water point found by a ray along the flight direction; otherwise it uses 1
            // unit above the water collider's transform.
            if (!RaycastUtil.SearchRaycastHitWater(transform.position, transform.forward, out var hitPos))
            {
                hitPos = transform.position;
                hitPos.y = col.transform.position.y + 1;
            }
            MonoSingleton<ExplosionManager>.Inst.CannonToWaterExplosion(hitPos);
        }
        else if (layer == LayerMgr.Layer_Terrain)
        {
            // A terrain hit whose forward ray finds water gets the water explosion instead.
            if (RaycastUtil.SearchRaycastHitWater(transform.position, transform.forward, out var hitPos))
            {
                MonoSingleton<ExplosionManager>.Inst.CannonToWaterExplosion(hitPos);
            }
            else
            {
                MonoSingleton<ExplosionManager>.Inst.CannonToTerrainExplosion(transform.position);
            }
        }
        else if (layer == LayerMgr.Layer_Ship)
        {
            // Ship hits only spawn an effect here; no damage is sent from this branch.
            MonoSingleton<ExplosionManager>.Inst.CannonToTerrainExplosion(transform.position);
        }
        else
        {
            if (layer == LayerMgr.Layer_Building)
            {
                MonoSingleton<ExplosionManager>.Inst.CannonToTerrainExplosion(transform.position);
            }

            // Every other non-weapon layer, buildings included, looks for a UnitManager in the
            // collider's parents and damages it unless it is a teammate.
            var targetUnit = col.transform.GetComponentInParent<UnitManager>();
            if (targetUnit != null && !BattleContext.IsTeammate(_attacker, targetUnit))
            {
                ApplyDamage(targetUnit);
                if (!BattleContext.IsLocaPlayer(targetUnit.HashCode))
                {
                    // Effect at a random point within 8 units of the hit collider, skipped when
                    // the local player is the target.
                    MonoSingleton<ExplosionManager>.Inst.CannonExplosion(col.transform.position + UnityEngine.Random.insideUnitSphere * 8, transform.rotation);
                }
            }
        }
        // Runs for every hit that passes the guards, even when no damage was sent.
        Destroy();
    }

    /// <summary>
    /// By default every layer except Weapon counts; subclasses may narrow this.
    /// </summary>
    protected virtual bool IsValidTrigger(Collider col)
    {
        return col.gameObject.layer != LayerMgr.Layer_Weapon;
    }

    private void ApplyDamage(UnitManager targetUnitManager)
    {
        // Targets whose Keeper is a ShipHierarchyKeeper never take cannon damage here.
        if (targetUnitManager.Keeper is ShipHierarchyKeeper)
        {
            return;
        }

        if (targetUnitManager.SpecificType == SpecificType.GroundUnit || targetUnitManager.SpecificType == SpecificType.SeaUnit)
        {
            if (BattleContext.GameMode == GameMode.Tutorial || BattleContext.GameMode == GameMode.Training)
            {
                return;
            }
        }

        PlayerPlaneAction playerPlane = null;
        // When a ground, sea or building unit hits the local player's plane,
        // CurDamagedByGroundOrSea is true only around the damage send. IntervalUpdate runs once
        // with the flag set and once after it is cleared.
        if (_attacker.SpecificType == SpecificType.GroundUnit || _attacker.SpecificType == SpecificType.SeaUnit || _attacker.SpecificType == SpecificType.Building)
        {
            if (BattleContext.IsLocaPlayer(targetUnitManager.HashCode))
            {
                playerPlane = targetUnitManager.Action as PlayerPlaneAction;
                if (playerPlane != null)
                {
                    playerPlane.CurDamagedByGroundOrSea = true;
                }
            }

            if (playerPlane != null && playerPlane.PlaneCharManager != null)
            {
                playerPlane.PlaneCharManager.IntervalUpdate();
            }
        }

        var damageVal = GetDamage();
        _damageData.Damage = damageVal;
        _damageData.HashCode = targetUnitManager.HashCode;
        _damageData.AttackerHashCode = _attacker.HashCode;
        _damageData.WeaponColliderSize = MyCollider.size.x;
        _damageData.ClientTime = Time.realtimeSinceStartup;
        _damageData.FireId = _fireId;
        _damageData.TargetPosition = targetUnitManager.Keeper.GetPosition();
        _damageData.ExplodePosition = transform.position;
        _damageData.WeaponId = _cannonProperty.WeaponId;
        Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);

        if (playerPlane != null && playerPlane.PlaneCharManager != null)
        {
            playerPlane.CurDamagedByGroundOrSea = false;
            playerPlane.PlaneCharManager.IntervalUpdate();
        }
    }

    protected virtual void Destroy()
    {
        enabled = false;
        BulletPool.DestroyPooled(this);
    }

    /// <summary>
    /// Damage is the base value, plus PierceDamage with probability PierceDamageProb, plus base ×
    /// HightEnergy_Atk while HighEnergy is active. Example: 100 base, 50 pierce, 0.2 bonus gives
    /// 170 if the pierce roll succeeds, else 120.
    /// </summary>
    private float GetDamage()
    {
        float damage = _cannonProperty.Damage;
        if ((float)_cannonProperty.PierceDamage > 0 && UnityEngine.Random.Range(0f, 1f) < (float)_cannonProperty.PierceDamageProb)
        {
            damage += (float)_cannonProperty.PierceDamage;
        }

        if (_attacker.Action.UnitProperty != null && _attacker.Action.IsSpecialAttrActive(PlaneAttrType.HighEnergy))
        {
            damage += (float)_cannonProperty.Damage * (float)_attacker.Action.UnitProperty.HightEnergy_Atk;
        }
        return damage;
    }

    /// <summary>
    /// Rearms a pooled shell. enabled is set last, so Update never runs with old data. With isLocal
    /// false the collider stays off, so no trigger hits occur.
    /// </summary>
    public void InitBullet(UnitManager attacker, CannonProperty cannonProperty, short fireId, bool isLocal)
    {
        _cannonProperty = cannonProperty;
        MyCollider.enabled = isLocal;
        _attacker = attacker;
        _fireId = fireId;
        MyCollider.size = Vector3.one * (float)cannonProperty.ColliderSize;
        _flyTime = (float)cannonProperty.Distance / (float)cannonProperty.Speed;
        _isAirbaseMode = BattleContext.GameMode == GameMode.Airbase;
        enabled = true;
    }
}

/*
 * Drives one dropped bomb from release to impact. SetUp rearms a pooled instance with its shooter,
 * weapon data and starting velocity. Each FixedUpdate then adds a downward force taken from the
 * weapon's Gravity value, because Awake turns off Rigidbody gravity, and turns the nose toward the
 * direction of travel. OnTriggerEnter picks an explosion by the layer that was hit, and Destroy
 * hands the bomb back to BombPool. The component's enabled flag is set by SetUp and cleared by
 * Destroy, so a recycled bomb ignores triggers.
 */
using System;
using UnityEngine;
using Dravinix;

public sealed class BombTrace : MonoBehaviour
{
    /// <summary>
    /// Filled from the same GameObject by OnValidate if left empty. SetUp makes it a 20-unit
    /// trigger cube, and its x size is sent with the damage data.
    /// </summary>
    public BoxCollider boxCollider;

    private Rigidbody _rigidBody;

    public BombModelManager ModelManager;

    private readonly BombDamageData _damageData = new BombDamageData();

    /// <summary>
    /// Realtime clock value recorded in SetUp; flyTime measures elapsed seconds from it.
    /// </summary>
    private float setUpTime;

    /// <summary>
    /// Static, so every bomb shares it. SetUp shifts non-virtual bombs by this much along their own
    /// up axis; -3 moves them 3 units opposite to transform.up.
    /// </summary>
    public static float BombDownDis = -3;

    public Vector3 BoomBaseSpeed;

    /// <summary>
    /// Size of the world-down force added in every physics step, copied from BombProperty.Gravity
    /// in SetUp.
    /// </summary>
    private float GravitySpeedUpScale;

    /// <summary>
    /// Position from the previous FixedUpdate, used to estimate the actual velocity from
    /// displacement.
    /// </summary>
    private Vector3 lastPosition;
    
    private void Awake()
    {
        _rigidBody = GetComponent<Rigidbody>();
        // The downward pull comes only from the per-weapon force in FixedUpdate, so built-in
        // gravity must stay off.
        _rigidBody.useGravity = false;
    }
    
    private void OnValidate()
    {
        // Editor-only callback that fills any missing references from components on the same
        // GameObject.
        if (ModelManager == null)
        {
            ModelManager = GetComponent<BombModelManager>();
        }

        if (boxCollider == null)
        {
            boxCollider = GetComponent<BoxCollider>();
        }
    }

    public BombProperty BombProperty { get; set; }

    public UnitManager Attacker { get; set; }

    public short FireId { get; set; }
    
    public byte AttackerHashCode { get; set; }
    
    /// <summary>
    /// Based on realtimeSinceStartup, so Time.timeScale does not affect it.
    /// </summary>
    private float flyTime => Time.realtimeSinceStartup - setUpTime;
    
    /// <summary>
    /// player.UnitManager must be set, because its HashCode and its flags are read here. Call this
    /// after Awake, since it uses _rigidBody.
    /// </summary>
    public void SetUp(short fireId , UnitActionBase player , BombProperty bombProperty, Vector3 speed)
    {
        FireId = fireId;
        Attacker = player.UnitManager;
        AttackerHashCode = Attacker.HashCode;
        this.BombProperty = bombProperty;
        boxCollider.enabled = true;
        boxCollider.isTrigger = true;
        // Destroy cleared this flag; setting it again restarts FixedUpdate and reopens the enabled
        // check in OnTriggerEnter.
        enabled = true;
        _rigidBody.velocity = speed;
        setUpTime = Time.realtimeSinceStartup;
        boxCollider.size = Vector3.one * 20;
        GravitySpeedUpScale = bombProperty.Gravity;
        ModelManager.SetBombModel(bombProperty.GetWeaponName());

        // The indicator and the launch sound apply only to bombs dropped by the local player.
        if (Attacker.IsMyself)
        {
            BombIndicatorMgr.Inst.OnBombFire(fireId , speed);
            UnitsAudioHelper.PlayClip("BombEmit", transform.position);
        }
        if (!player.UnitManager.IsVirtual) {
            transform.position += transform.up * BombDownDis;
        }

        if (player.UnitManager.IsMyself)
        {
            BombCameraUtil.Inst.RecordBomb(this);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (BattleManager.IsGameOver)
        {
            return;
        }
        
        if (!enabled)
        {
            return;
        }
        
        // Comparing root transforms skips every collider anywhere in the attacker's hierarchy, not
        // only the collider that fired.
        if (Attacker != null && Attacker.transform.root == other.transform.root)
        {
            return; // 炸弹不能炸自己
        }

        var otherLayer = other.gameObject.layer;
        // Terrain, ship and building hits explode and send damage. Water hits explode without
        // damage. Any other layer is ignored, and the bomb keeps falling.
        if (otherLayer == LayerMgr.Layer_Terrain || otherLayer == LayerMgr.Layer_Ship || otherLayer == LayerMgr.Layer_Building)
        {
            // 这三个地方的爆炸逻辑是一样的
            BombExplosion("BombExplosion_TerritoryOrBuild");
            // ApplyDamage reads transform.position and boxCollider.size, so it runs before Destroy
            // hands the bomb back to the pool.
            ApplyDamage();
            Destroy();
            UnitsAudioHelper.PlayClip("Bomb_Building", transform.position);
        }
        else if (otherLayer == LayerMgr.Layer_Water)
        {
            BombExplosion("BombExplosion_Water");
            Destroy();
            UnitsAudioHelper.PlayClip("Bomb_Water", transform.position); 
        }
    }
    
    private float GetDamage() => BombProperty.Damage;
    
    /// <summary>
    /// Refills this bomb's single _damageData instance on every call. The message carries a
    /// position and a collider size but no target, so the damage is area-based.
    /// </summary>
    private void ApplyDamage()
    {
        var damageVal = GetDamage();
        _damageData.AttackerHashCode = Attacker.HashCode;
        _damageData.Damage = damageVal;
        _damageData.ClientTime = Time.realtimeSinceStartup;
        _damageData.FireId = FireId;
        _damageData.WeaponColliderSize = boxCollider.size.x;
        _damageData.DamagePosition = transform.position;
        Game.CloudContainer.MsgBridge.ApplyDamage(_damageData);
    }

    private void BombExplosion(string explosionName)
    {
        Dravinix.MonoSingleton<ExplosionManager>.Inst.BombExplosion(explosionName, transform.position);
    }

    /// <summary>
    /// enabled is cleared first, so any later OnTriggerEnter in the same step returns early. The
    /// IsMyself check matches SetUp, so the indicator hears only about bombs it was told were
    /// fired.
    /// </summary>
    public void Destroy()
    {
        enabled = false;
        if (Attacker.IsMyself)
        {
            BombIndicatorMgr.Inst.OnBombDestroy(FireId);
        }
        BombPool.DestroyPooled(this);
        // The camera helper is called only when an instance exists.
        if (BombCameraUtil.Exist())
        {
            BombCameraUtil.Inst.OnBombDestroy(this);
        }
    }

    private void FixedUpdate()
    {
        // AddForce uses ForceMode.Force, which divides by mass. With Gravity 9.8 and a mass of 1,
        // the bomb gains 9.8 units/s² of downward speed.
        _rigidBody.AddForce(Vector3.down * GravitySpeedUpScale);
        #region 弹头朝向优化
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so this is the
        // displacement over one physics step.
        var velocity = (transform.position - lastPosition) / Time.deltaTime;
        lastPosition = transform.position;
        // Very small motion is skipped, because LookRotation needs a non-zero direction.
        if (velocity.magnitude > 0.01f)
        {
            // 使用Slerp方法来逐渐改变弹头的Forward向量
            float rotationSpeed = 10;  // 控制旋转速度，值越大，弹头会更快地指向线速度方向
            Quaternion targetRotation = Quaternion.LookRotation(velocity.normalized);
            // The Slerp fraction is 10 × step. With a 0.02 s step, the nose turns 20% of the
            // remaining angle each step.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }
        #endregion
    }

    private void OnDisable()
    {
    }
}

/*
 * Replays a remote plane's actions locally: fire messages for cannon, missile and bomb are
 * re-fired at this plane's pose, speed is sampled from position changes, smoke follows synced HP,
 * and the fuel bar reads the owning player's data. Cannon replay is split in two: CannonFire
 * records the press state, the allowed duration and a reset counter, and Update then fires shots
 * at the spark interval until that counter passes the duration. Smoke handles come from a pool and
 * go back on death, when HP rises, on disable and on destroy.
 */
using System;
using System.Collections.Generic;
using Photon;
using UnityEngine;
using Dravinix;

public class MirrorPlaneAction : PlaneActionBase, IMissileMirrorAction, ICannonMirrorAction,IBombMirrorAction
{
    private PlaneSmokeControl _planeSmokeControl;                                  //冒烟
    private float _lastCannonLanchTime;                                            //上次开跑的时间
    /// <summary>
    /// Smoke appears only below 30 and is hidden only above 30, so HP of exactly 30 keeps whichever
    /// state the smoke already has.
    /// </summary>
    public static int SmokeThresholdHP = 30;                                       //冒烟的HP临界线
    private static float MeasureSpeedInterval = 0.1f;                               //每多少秒测量一次飞机的速度，方便其他逻辑取用
    [ShowInInspector] private float _cannonContinueTime = 0;                                 //遥控炮目前的持续时间
    [ShowInInspector] private float _nowSpeed = 0;                                           //飞机现在的速度
    private float _lastMeasureSpeedTime;                                           //上次计算速度的时间 
    private Vector3 _lastPosition;                                                 //上次飞机的位置 
    [ShowInInspector] private bool _isRemoteCannonPressed = false;                           //遥控炮是否按下   
    [ShowInInspector] private float _cannonLeftTime = 0f;                                    //遥控炮剩余持续时间
    
    public override float GetSpeed()
    {
        // A speed under 0.01 counts as no movement, so callers get the configured normal speed
        // instead of zero.
        if (Mathf.Abs(_nowSpeed) < 0.01f)
        {
            return PlaneProperty.NormalSpeed;
        }
        return _nowSpeed;
    }
    public override bool IsSpeedStop()
    {
        return Mathf.Abs(_nowSpeed) < 0.01f; 
    }
    public override void Die()
    {
        base.Die();
        // Clearing the press flag stops Update from replaying cannon shots for a dead plane.
        _isRemoteCannonPressed = false;
        _cannonContinueTime = 0;
        HidePlaneSmoke();
    }

    public override void UpdateUnitData(Dictionary<byte, object> data)
    {
        //反射控制器同步血量，并控制冒烟
        base.UpdateUnitData(data); 
        // The null check keeps a second pooled smoke from being created on every later update
        // while HP stays low.
        if (HP < SmokeThresholdHP && IsAlive && _planeSmokeControl == null)
        {
            _planeSmokeControl = PlaneSmokePool.CreatePooled(Keeper.Model.position, Quaternion.identity);
            _planeSmokeControl.Target = Keeper.Model;
        }
        if (HP > SmokeThresholdHP)
        {
            HidePlaneSmoke();
        }
    }
    private void HidePlaneSmoke()
    {
        if (_planeSmokeControl != null)
        {
            // The target is cleared before the handle goes back to the pool, so a reused instance
            // does not keep following this plane.
            _planeSmokeControl.Target = null;
            PlaneSmokePool.DestroyPooled(_planeSmokeControl);
            _planeSmokeControl = null;
        }
    }

    public virtual void Update()
    {
        //计算飞机的速度，用于后面计算燃油有用
        if (Time.time - _lastMeasureSpeedTime > MeasureSpeedInterval)
        {
            _lastMeasureSpeedTime = Time.time;
            var thisTickPosition = transform.position;
            var distance = Vector3.Distance(thisTickPosition, _lastPosition);
            _lastPosition = thisTickPosition;
            if (TutorialController.Exist())
            {
                _nowSpeed = 100f;
            }
            else
            {
                // Distance is divided by the nominal 0.1 s, not by the time actually elapsed, so
                // moving 5 units between samples gives 50.
                _nowSpeed = distance / MeasureSpeedInterval;
            }

        }

        //计算遥控炮口火焰1s计数
        if (_isRemoteCannonPressed)
        {
            
            // Once the accumulated time passes the allowed time, replay stops and this frame adds
            // no more time; with a left time of 1 and a spark interval of 0.1, about ten shots are
            // fired.
            if (_cannonContinueTime > _cannonLeftTime)
            {
                _isRemoteCannonPressed = false;
                return;
            }

            if (Time.time - _lastCannonLanchTime > CannonProperty.SparkInterval)
            {
                _lastCannonLanchTime = Time.time;

              
                CannonFire_Base(UnitManager,CannonProperty, transform.position, transform.rotation, LastCannonFireId,false, true);
                
            }

            // Every frame adds deltaTime, so replay lasts CannonLeftTime in real time.
            _cannonContinueTime += Time.deltaTime;
        }
        
    }
    
    public void CannonFire(CannonFireData fireData)
    {
        //判断遥控炮是否发射
        var isCannonPressed = fireData.IsCannonPressed.IsTrue();
        if (isCannonPressed)
        {
            var fireId = fireData.FireId;
            // Stale presses with a smaller id are dropped, while an equal id is accepted; a
            // release message skips this check and always clears the flag.
            if (fireId < LastCannonFireId)
            {
                return;
            }
            LastCannonFireId = fireId;
        }
        _isRemoteCannonPressed = isCannonPressed;

        _cannonLeftTime = fireData.CannonLeftTime;


        // Each message restarts the duration count, so a repeated press extends the replay by a
        // full CannonLeftTime.
        _cannonContinueTime = 0;
    }
    public void MissileFire(MissileFireData fireData)
    {
        //发射导弹
        LastMissileFireId = fireData.FireId;
       
        var targetLockHashCode = fireData.TargetHashCode;
        var targetUnit = BattlefieldUnitsMgr.Inst.GetUnitManager(targetLockHashCode);
        
        MissileFire_Base(LastMissileFireId,UnitManager, MissileProperty, 0,Vector3.zero, transform.position, transform.rotation, targetUnit, true);
    }
    public void BombFire(BombFireData fireData)
    {
        //投掷炸弹
        LastBombFireId = fireData.FireId;
        BombFire_Base(LastBombFireId, UnitManager.Action, BombProperty,transform.position, transform.rotation,fireData.Speed, true);
    }

    public override float GetEnergyProgress()
    {
        //覆盖燃油显示，反射飞机的燃油应该显示自己的
        var fromPlayerData = BattlefieldMgr.Inst.GetPlayerAgent(HashCode);
        if (!fromPlayerData)
        {
            return base.GetEnergyProgress();
        }
        // The ratio is clamped to 0..1, so 150 energy with a maximum of 100 shows as full.
        var p = fromPlayerData.PlaneCurEnergy / (float) PlaneProperty.MaxEnergy;

        return Mathf.Clamp01(p);
    }
    

    private void OnDestroy()
    {
        HidePlaneSmoke();
    }

    private void OnDisable()
    {
        HidePlaneSmoke();
    }
}

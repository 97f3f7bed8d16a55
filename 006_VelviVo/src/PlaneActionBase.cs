/*
 * Base plane action holding the plane, cannon, missile and bomb properties together with model
 * codes and fire-id counters. InitUnitAction reads them all from the parameter dictionary.
 * UpdateUnitAction applies each piece only when it is sent, routing properties through the virtual
 * Update*Property methods so subclasses can react, and keeps the weapon-name strings in step with
 * their properties. Plane character data is parsed from JSON and broadcast when it belongs to the
 * local player.
 */
using System;
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

/// <summary>
/// 飞机动作 -- 基类
/// </summary>
public abstract class PlaneActionBase : UnitActionBase
{
    public PlaneProperty PlaneProperty;
    public CannonProperty CannonProperty;
    public MissileProperty MissileProperty;
    public BombProperty BombProperty;
    public string PlaneCode;
    public string EggPlaneCode;
    public string Missile;
    public string Cannon;
    public string Bomb;
    public float NowSpeed;

    /// <summary>
    /// Created up front so LoadPlaneCharProperty always has an object to load into.
    /// </summary>
    public PlaneCharProperty PlaneCharProperty = new PlaneCharProperty(); 

    /// <summary>
    /// Fire-id counters for subclasses; seeded from the parameters at init so numbering continues
    /// from the sent values.
    /// </summary>
    protected short LastCannonFireId;
    protected short LastMissileFireId;
    protected short LastBombFireId;

    public override void InitUnitAction(Dictionary<byte, object> parameters, UnitManager unitManager)
    {
        base.InitUnitAction(parameters, unitManager);
        
        PlaneProperty = parameters.Get<PlaneProperty>((byte) DynamicKey.UnitProperty);
        CannonProperty = parameters.Get<CannonProperty>((byte) DynamicKey.CannonProperty);
        MissileProperty = parameters.Get<MissileProperty>((byte) DynamicKey.MissileProperty);
        BombProperty = parameters.Get<BombProperty>((byte) DynamicKey.Bomb);
        PlaneCode = parameters.Get<string>((byte) DynamicKey.PlaneCode);
        EggPlaneCode = parameters.Get<string>((byte)DynamicKey.EggPlaneCode);
        LastCannonFireId = parameters.Get<short>((int) DynamicKey.LastCannonFireId);
        LastMissileFireId = parameters.Get<short>((int) DynamicKey.LastMissileFireId);
        // The cannon and missile properties are dereferenced directly, so both must be sent; the
        // bomb uses ?. and may be absent, which leaves Bomb null.
        Cannon = this.CannonProperty.WeaponName;
        Missile = this.MissileProperty.WeaponName;
        Bomb = this.BombProperty?.WeaponName;
        NowSpeed = PlaneProperty.NormalSpeed;

        var planeCharData = parameters.Get<string>((byte) DynamicKey.PlaneCharData);
        // At init the character data is loaded only in online games and only when it is non-empty;
        // later updates load it whenever the key is present.
        if (BattleContext.IsOnlineGame() && !string.IsNullOrEmpty(planeCharData))
        {
            // A JSON value that is not a list is passed on as null.
            LoadPlaneCharProperty(Json.Deserialize(planeCharData) as List<object>);
        }
    }

    public override void UpdateUnitAction(IDictionary<byte, object> parameters)
    {
        base.UpdateUnitAction(parameters);
        // Each property is applied only when it is non-null, so an update may carry any subset of
        // them.
        var newProperty = parameters.Get<PlaneProperty>((byte) DynamicKey.UnitProperty);
        if (newProperty != null)
        {
            UpdateUnitProperty(newProperty);
        }

        var missileProperty = parameters.Get<MissileProperty>((int) DynamicKey.MissileProperty);
        if (missileProperty != null)
        {
            UpdateMissileProperty(missileProperty);
        }

        var cannonProperty = parameters.Get<CannonProperty>((byte) DynamicKey.CannonProperty);
        if (cannonProperty != null)
        {
            UpdateCannonProperty(cannonProperty);
        }

        var bombProperty = parameters.Get<BombProperty>((byte) DynamicKey.Bomb);
        if (bombProperty != null)
        {
            UpdateBombProperty(bombProperty);
        }

        if (parameters.ContainsKey((byte) DynamicKey.PlaneCharData))
        {
            var planeCharData = parameters.Get<string>((byte) DynamicKey.PlaneCharData);
            LoadPlaneCharProperty(Json.Deserialize(planeCharData) as List<object>);
        }

        if (parameters.ContainsKey((byte) DynamicKey.SetModelCode))
        {
            // The model code arrives under SetModelCode and replaces PlaneCode.
            PlaneCode = parameters.Get<string>((byte) DynamicKey.SetModelCode);
        }
        
        if (parameters.ContainsKey((byte) DynamicKey.EggPlaneCode))
        {
            EggPlaneCode = parameters.Get<string>((byte) DynamicKey.EggPlaneCode);
        }
    }

    public void LoadPlaneCharProperty(List<object> chars)
    {
        PlaneCharProperty.Load(chars);
        // Only the local player's plane triggers the refresh message.
        if(BattleContext.IsLocaPlayer(HashCode))
        {
            Messenger<PlaneCharProperty>.Broadcast("MSG_RefreshPlaneChars", PlaneCharProperty);
        }
    }

    protected override void InitUnitProperty(UnitProperty unitProperty)
    {
        base.InitUnitProperty(unitProperty);
        // The cast keeps PlaneProperty pointing at the same object as the base property; anything
        // that is not a PlaneProperty throws InvalidCastException.
        PlaneProperty = (PlaneProperty) unitProperty;
    }

    protected override void UpdateUnitProperty(UnitProperty unitProperty)
    {
        base.UpdateUnitProperty(unitProperty);
        PlaneProperty = (PlaneProperty) unitProperty;
    }

    public virtual void UpdateMissileProperty(MissileProperty missileProperty)
    {
        MissileProperty = missileProperty;
        // Null-conditional, so a null property clears the name instead of throwing.
        Missile = MissileProperty?.WeaponName;
    }

    public virtual void UpdateCannonProperty(CannonProperty cannonProperty)
    {
        CannonProperty = cannonProperty;
        Cannon = CannonProperty?.WeaponName;
    }

    public virtual void UpdateBombProperty(BombProperty bombProperty)
    {
        BombProperty = bombProperty;
        Bomb = BombProperty?.WeaponName;
    }
}

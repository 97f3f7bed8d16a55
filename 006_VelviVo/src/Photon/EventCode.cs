// The game's own Photon event codes (own code written from its users; values follow PlaneEventCode).
namespace Photon
{
    /// <summary>
    /// Each value must stay equal to its PlaneEventCode member. The names here may differ from
    /// those, but the byte sent is the PlaneEventCode value.
    /// </summary>
    public enum EventCode : byte
    {
        PlayerJoinBattlefield = PlaneEventCode.PlayerJoinBattlefiled,
        PlayerLeaveBattlefield = PlaneEventCode.PlayerLeaveBattlefiled,
        SyncActiveHashCode = PlaneEventCode.SyncPlayerActive,
        BroadcastDamageContent = PlaneEventCode.UpdateDamageContent,
        UpdateUnitDatas = PlaneEventCode.UpdateUnitDatas,
        UpdateChangedUnitDatas = PlaneEventCode.UpdateChangedUnitDatas,
        UpdateUnitData = PlaneEventCode.UpdateUnitData,
        UnitJoinedBattlefield = PlaneEventCode.UnitJoinBattlefield,
        UnitsJoinedBattlefield = PlaneEventCode.UnitsJoinBattlefield,
        SwitchWeapon = PlaneEventCode.SwitchWeapon,
        SerializeData = PlaneEventCode.SerializeData,
        CannonFire = PlaneEventCode.CannonFire,
        MissileFire = PlaneEventCode.MissileFire,
        ResponseSyncTimeFromMaster = PlaneEventCode.SyncTime,
        Response_onRecieved = PlaneEventCode.EventResponse,
        SetMissileTargetNull = PlaneEventCode.SetMissileTargetNull,
        ResponseBattlefieldInfo = PlaneEventCode.UpdateBattlefieldInfo,
        Warn_AntiSpeedHack = PlaneEventCode.CheatWarn,
        FetchTimestamp = PlaneEventCode.FetchTimestamp,
        StartAntiSpeedHack = PlaneEventCode.SpeedHackV2,
        EVENT_PLAYER_CAPTURE_FLAG = PlaneEventCode.CaptureFlag,
        BombFire = PlaneEventCode.BombFire,
        LaserFire = PlaneEventCode.LaserFire,
        DebugEventResponse = PlaneEventCode.Debug,
    }

    /// <summary>Codes of the fire and damage messages a unit sends.</summary>
    public enum ActionMessageType : byte
    {
        ApplyDamage = PlaneEventCode.ApplyDamage,
        CannonFire = PlaneEventCode.CannonFire,
        MissileFire = PlaneEventCode.MissileFire,
        SetMissileTargetNull = PlaneEventCode.SetMissileTargetNull,
        SetHavTargetMissileOnDestroy = PlaneEventCode.SetHavTargetMissileOnDestroy,
        AutoRepair = PlaneEventCode.AutoRepair,
        BombFire = PlaneEventCode.BombFire,
        LaserFire = PlaneEventCode.LaserFire,
        CloudBombFire = PlaneEventCode.CloudBombFire,
    }

    /// <summary>Codes of the room events a client raises (the offline plug-in answers the scene ones).</summary>
    public static class GameEvent
    {
        /// <summary>
        /// Casting a constant enum member gives a compile-time byte, usable in switch cases and
        /// attribute arguments.
        /// </summary>
        public const byte OnFinishLoadBattlefield = (byte)Dravinix.Photon.EGameEvent.OnFinishLoadBattlefield;
        public const byte OnUnloadLoadingScene = (byte)Dravinix.Photon.EGameEvent.OnUnloadLoadingScene;
        public const byte OnRetainGroup = (byte)Dravinix.Photon.EGameEvent.OnRetainGroup;
    }
}

namespace Dravinix.Photon
{
    /// <summary>
    /// Two members follow PlaneEventCode and two are set to literals here. GameEvent.OnRetainGroup
    /// takes its value from OnRetainGroup.
    /// </summary>
    public enum EGameEvent : byte
    {
        OnFinishLoadBattlefield = global::Photon.PlaneEventCode.BattleSceneLoaded,
        OnUnloadLoadingScene = global::Photon.PlaneEventCode.LoadingSceneUnloaded,
        OnRetainGroup = 9,
        OnExitAirPort = 10,
    }
}

// The game's own byte keys of Photon room, actor and unit data (own code written from its users; values follow CloudMsgKey, others unique per class).
namespace Photon
{
    /// <summary>
    /// One value is often spelled in several classes: Camp is 37 in CustomParameterCode,
    /// UnitAttribute and UnitParamKey. A change to one copy must be made to all of them, or readers
    /// and writers stop meeting.
    /// </summary>
    public static class CustomParameterCode
    {
        public const byte ActMode = 66;
        public const byte AutoStart = 213;
        public const byte BattleId = 222;
        public const byte BattlePlaneCategory = 6;
        public const byte Camp = 37;
        public const byte CampId = 77;
        public const byte ClientId = 217;
        public const byte GameMode = 47;
        public const byte GroupMatchDenied = 84;
        public const byte IsFriendlyBattle = 68;
        public const byte IsMasterClient = 90;
        public const byte IsRematch = 214;
        public const byte MapPosId = 202;
        public const byte MaxGameTime = 145;
        public const byte OvertimeTime = 146;
        public const byte PlaneCategoryCode = 149;
        public const byte PlayerCntInRoom = 91;
        public const byte PropIdAndNumbers = 92;
        public const byte SquadronPlaneCategoryCode = 93;
        public const byte SquadronPlaneUsedPlane = 94;
        public const byte Stage = 67;
        public const byte Talent = 95;
        public const byte TerrainName = 175;
        public const byte TerritoryId = 183;
        public const byte UsedPlane = 96;
    }

    /// <summary>
    /// ActorNr is 101 here and in PlayerProperty.
    /// </summary>
    public static class ParameterCode
    {
        public const byte ActorNr = 101;
        public const byte ActorProperties = 0;
        public const byte GroupId = 2;
        public const byte Properties = 1;
    }

    public static class PlayerProperty
    {
        public const byte ActorNr = 101;
    }

    public static class UnitAttribute
    {
        public const byte Camp = 37;
        public const byte HashCode = 186;
        public const byte InOvertime = 134;
        public const byte PhotonUnitType = 193;
    }

    /// <summary>
    /// These are the same bytes as CustomParameterCode.MaxGameTime and OvertimeTime.
    /// </summary>
    public static class RoomAttribute
    {
        public const byte MaxGameTime = 145;
        public const byte OvertimeTime = 146;
    }

    public static class Parameter
    {
        public const byte Message = 97;
        public const byte RoomData = 98;
    }

    /// <summary>
    /// InfiniteBattleCamp is 77, the same as CustomParameterCode.CampId and
    /// UnitParamKey.InfiniteBattleCamp.
    /// </summary>
    public static class UnitDataKey
    {
        public const byte ActorProperties = 0;
        public const byte BattleScore = 99;
        public const byte Coord = 162;
        public const byte CoreTimestamp = 157;
        public const byte DieCount = 129;
        public const byte HP = 103;
        public const byte InfiniteBattleCamp = 77;
        public const byte IsMirror = 195;
        public const byte KillCount = 128;
        public const byte LifeCount = 121;
        public const byte ParentHashcode = 187;
        public const byte PhotonUnitType = 193;
        public const byte TotalLifeCount = 132;
    }

    /// <summary>
    /// UnitCode is 149, the same as CustomParameterCode.PlaneCategoryCode and
    /// UnitDataKeyCode.Plane.
    /// </summary>
    public static class UnitParamKey
    {
        public const byte Alias = 7;
        public const byte BombProperties = 223;
        public const byte Camp = 37;
        public const byte CannonProperties = 189;
        public const byte ClientId = 217;
        public const byte Grade = 100;
        public const byte InfiniteBattleCamp = 77;
        public const byte IsSelf = 196;
        public const byte LifeCount = 121;
        public const byte MissileProperties = 190;
        public const byte OptionalBombProperties = 225;
        public const byte OptionalCannonProperties = 126;
        public const byte OptionalMissileProperties = 125;
        public const byte ParentHashCode = 187;
        public const byte Portrait = 56;
        public const byte Rotation = 164;
        public const byte SpecificType = 165;
        public const byte UnitCode = 149;
        public const byte UnitFlag = 166;
        public const byte UnitHashCode = 186;
        public const byte UnitProperties = 122;
        public const byte UnitType = 168;
        public const byte WorldPos = 163;
    }

    /// <summary>
    /// Several keys here are other names for UnitParamKey entries: Bomb 223, Cannon 189, Missile
    /// 190, NickName 7, Plane 149, StartAngle 164, StartPos 163, EggPlaneCode 56.
    /// </summary>
    public static class UnitDataKeyCode
    {
        public const byte Bomb = 223;
        public const byte Cannon = 189;
        public const byte Coord = 162;
        public const byte DisplayBuffs = 106;
        public const byte EggPlaneCode = 56;
        public const byte Enable = 108;
        public const byte Missile = 190;
        public const byte NickName = 7;
        public const byte ParentIsCarrier = 109;
        public const byte Plane = 149;
        public const byte SpecificType = 165;
        public const byte StartAngle = 164;
        public const byte StartPos = 163;
        public const byte ZJ = 110;
    }

    /// <summary>
    /// CreateAngle 164, CreatePosition 163 and TransformCoord 162 match the angle, position and
    /// coord keys of the other classes.
    /// </summary>
    public static class WorldSyncData
    {
        public const byte AbsAirbaseFacilityID = 112;
        public const byte AbsLevel = 113;
        public const byte CreateAngle = 164;
        public const byte CreatePosition = 163;
        public const byte NickName = 7;
        public const byte OrgShield = 114;
        public const byte ParentHashCode = 187;
        public const byte PlaneComponentLv = 115;
        public const byte Shield = 116;
        public const byte Slot = 117;
        public const byte SpecialType = 165;
        /// <summary>
        /// SpecialType and SpecificType are both 165, so they address one entry in the same table.
        /// </summary>
        public const byte SpecificType = 165;
        public const byte TransformCoord = 162;
    }

    /// <summary>
    /// NickName 7 is the same byte as the nick name and alias keys elsewhere.
    /// </summary>
    public static class CustomPropertyType
    {
        public const byte Avatar = 177;
        public const byte IsSpectator = 228;
        public const byte Level = 191;
        public const byte Medal = 182;
        public const byte NickName = 7;
        public const byte PlayerId = 52;
        public const byte Premium = 154;
        public const byte StrengthenEquip = 153;
        public const byte TeamAvatar = 180;
        public const byte TeamName = 181;
    }

    public enum DebugMessage : byte
    {
        EnterGame = 0,
        KillPlayer = 1,
    }

    public static class PhotonEventKey
    {
        public static class PlayerInfoKey
        {
            public const byte RedScore = 136;
            public const byte BlueScore = 137;
        }
    }
}

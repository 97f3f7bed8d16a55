/*
 * Gives each named parameter key a one-byte code, and keeps a map from code back to field name so
 * that codes can be printed readably. The static constructor reflects over every public static
 * field, unboxes each value as a byte and fills ByteStringDict. It throws when two fields share a
 * value, with AttackerId and DefenderId the only names let through a clash. CodeToString reads
 * that map. Reading one of the const codes never runs the static constructor, so a clash or a
 * non-byte public static field shows up only on the first CodeToString call, as a
 * TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dravinix.Base.EF5 {
    public static class CloudMsgKey
    {
        /// <summary>
        /// Codes must fit in 0 to 255 and be unique across the whole class. Uniqueness is checked
        /// at runtime by the static constructor, not by the compiler.
        /// </summary>
        public const byte ActorProperties = 0;
        public const byte GroupProperties = 1;
        public const byte GroupId = 2;
        public const byte MaxPlayerCount = 3;
        public const byte GroupLobbyName = 4;
        public const byte MatchFactor1 = 5;
        /// <summary>
        /// The value 6 is not assigned, so CodeToString(6) returns " :6".
        /// </summary>
        public const byte NickName = 7;
        public const byte GroupCount = 8;
        public const byte PeerCount = 9;
        public const byte Removed = 10;

        public const byte ChatContent = 11;

        public const byte Subscribe = 12;
        public const byte MaxMatchCount = 13;
        public const byte GroupPlayerCount = 14;
        public const byte GroupIsOpen = 15;
        public const byte GroupIsVisible = 16;
        public const byte GroupExpectedUsers = 17;
        public const byte GroupExcludedUsers = 18;
        public const byte GroupQueryLimit = 19;
        public const byte GroupQueryData = 20;
        /// <summary>
        /// C0 to C9 take the consecutive codes 21 to 30.
        /// </summary>
        public const byte C0 = 21;
        public const byte C1 = 22;
        public const byte C2 = 23;
        public const byte C3 = 24;
        public const byte C4 = 25;
        public const byte C5 = 26;
        public const byte C6 = 27;
        public const byte C7 = 28;
        public const byte C8 = 29;
        public const byte C9 = 30;
        public const byte MatchAreaRangeForTeammate = 31;
        public const byte MatchAreaRangeForOpponent = 32;
        public const byte LobbyGroupTables = 33;
        public const byte GroupName = 34;
        public const byte GroupDesc = 35;
        public const byte StartDirectlyRequiredPlayerNum = 36;
        public const byte Camp = 37;
        public const byte GroupPreferredPosition = 38;
        public const byte GroupAlternativePositions = 39;
        public const byte RoomName = 40;
        public const byte DisplayPosition = 41;
        public const byte Opinion = 42;
        public const byte MasterUserId = 43;
        public const byte MaxMatchOpponentCount = 44;
        public const byte ResultCode = 45;
        public const byte GroupState = 46;
        public const byte GameMode = 47;
        public const byte GameVersion = 48;
        public const byte QuickMatch = 49;
        public const byte MatchAreaRangeTable = 50;
        public const byte MatchFactor2 = 51;
        public const byte PlayerId = 52;
        public const byte QuikMatchMaxTime = 53;
        public const byte SendToChannelTime = 54;
        public const byte AIOnly = 55;
        public const byte EggPlaneCode = 56;
        public const byte MatchVersion = 57;
        public const byte LadderPoint = 58;
        public const byte MaxWaitCount = 59;
        public const byte RedCampFactor = 60;
        public const byte BlueCampFactor = 61;
        public const byte MasterLevel = 62;
        public const byte PlayerCountInGroup = 63;
        public const byte GroupIdHashCode = 64;
        public const byte CreateTitle = 65;
        public const byte ActMode = 66;
        public const byte Stage = 67;
        public const byte IsFriendlyBattle = 68;
        public const byte TeamId = 69;
        public const byte DataServerUrl = 70;
        public const byte IsGroupMaster = 71;
        public const byte MatchArea = 72;
        public const byte CreateGroupOnly = 73;
        public const byte IgnoreMatchCondition = 74;
        public const byte Kick = 75;
        public const byte Invited = 76;
        public const byte InfiniteBattleCamp = 77;
        public const byte InfiniteBattleCampScoreDict = 78;
        public const byte InfiniteBattlePlayerScoreDict = 79;
        public const byte InfiniteBattleDamageDict = 80;
        public const byte ChallengeStartTime = 81;
        public const byte BattlePlaneCat = 82;
        public const byte BattleTime = 83;
        /// <summary>
        /// The value 84 is left unassigned between BattleTime (83) and this key.
        /// </summary>
        public const byte InfiniteBattleBufIdx = 85;
        public const byte InfiniteBattleRoundIdx = 86;
        public const byte InfiniteBattleRentPlane = 87;
        public const byte AttackDirection = 88;

        /// <summary>
        /// This key is declared out of numeric order, with 118 above the 101 to 107 group. The
        /// order in the file has no effect; only the value matters.
        /// </summary>
        public const byte ChampionsLeagueBattleId = 118;

        public const byte ActorNr = 101;
        public const byte Hp = 103;
        public const byte UnitCode = 107;

        public const byte LifeCount = 121;
        public const byte UnitProperty = 122;
        public const byte CannonProperty = 123;
        public const byte MissileProperty = 124;
        public const byte FreeMissileProperty = 125;
        public const byte FreeCannonProperty = 126;
        public const byte Coord = 127;
        public const byte KillCount = 128;
        public const byte DieCount = 129;
        public const byte Score = 130;

        public const byte TotalLifeCount = 132;
        public const byte IsInOvertime = 134;
        public const byte RedScore = 136;
        public const byte BlueScore = 137;
        public const byte CurWave = 143;
        public const byte MaxWave = 144;
        public const byte MaxGameTime = 145;
        public const byte OverTime = 146;
        public const byte Plane = 149;
        public const byte CannonFireId = 150;
        public const byte MissileFireId = 151;
        public const byte Equip = 152;
        public const byte StrengthEquip = 153;
        public const byte Premiums = 154;
        public const byte Tech = 155;
        public const byte WeaponAmt = 156;
        public const byte Sequence = 157;
        public const byte EventCode = 160;
        public const byte PlaneLevel = 161;
        public const byte Position = 163;
        public const byte Rotation = 164;
        public const byte SpecificType = 165;
        public const byte UnitFlag = 166;
        public const byte AirBaseBuff = 167;
        public const byte UnitType = 168;
        public const byte PlaneListInfo = 172;
        public const byte GameTime = 174;
        public const byte Terrain = 175;

        public const byte GameMsg = 176;
        public const byte UserAvatar = 177;
        public const byte CreatUserId = 178;
        public const byte IsVip = 179;
        public const byte TeamAvatar = 180;
        public const byte TeamName = 181;

        public const byte Medal = 182;

        public const byte TerritoryId = 183;

        public const byte CfgVersion = 184;

        public const byte HasSeasonManualPrivilege = 185;

        public const byte HashCode = 186;

        public const byte ParentHashCode = 187;
        
        public const byte Region = 188;

        public const byte Cannon = 189;
        public const byte Missile = 190;
        public const byte Level = 191;

        public const byte AIId = 192;
        /// <summary>
        /// AIBehaviourId uses 89 and sits beside AIId (192), although numerically it follows
        /// AttackDirection (88). With values scattered like this, the duplicate check in the static
        /// constructor is what catches a reused code.
        /// </summary>
        public const byte AIBehaviourId = 89;

        public const byte PhotonUnitType = 193;

        public const byte IsMirror = 195;
        public const byte IsMyself = 196;
        public const byte IsVirtual = 197;

        public const byte ReviveTime = 201;
        public const byte MapPosId = 202;
        public const byte Channel = 203;

        public const byte VersionCode = 204;
        public const byte ABVersionCode = 205;

        public const byte Avatars = 206;

        public const byte JoinGroupTime = 207;
        public const byte JoinRoomTime = 208;

        public const byte MatchAreaId = 209;

        public const byte Platform = 210;

        public const byte QuickFinish = 212;
        public const byte AutoStart = 213;
        public const byte Rematch = 214;
        public const byte RematchLeftTime = 215;
        public const byte Url = 216;

        public const byte ClientId = 217;

        public const byte Agility = 218;

        public const byte PhotonServer = 219;

        public const byte AttackerId = 220;
        public const byte DefenderId = 221;
        public const byte BattleId = 222;

        public const byte Bomb = 223;
        public const byte BombProperty = 224;
        public const byte FreeBombProperty = 225;
        public const byte LaserProperty = 226;
        public const byte CloudBombProperty = 227;

        public const byte PlayerType = 228;

        public const byte AllowSpectator = 229;

        public const byte AIIDList = 230;

        public const byte PlaneBuffInfo = 231;

        /// <summary>
        /// The lower-case first letter is kept in the name, so CodeToString(232) yields
        /// [isNewSeason](232).
        /// </summary>
        public const byte isNewSeason = 232;

        /// <summary>
        /// DebugKey, DebugVal and PlayerPlaneChar take the top three byte values. Since 255 is the
        /// largest value a byte holds, no code can follow them.
        /// </summary>
        public const byte DebugKey = 253;
        public const byte DebugVal = 254;
        public const byte PlayerPlaneChar = 255;


        /// <summary>
        /// This map from code to field name is filled only by the static constructor and read only
        /// by CodeToString.
        /// </summary>
        private static readonly Dictionary<byte, string> ByteStringDict;
        static CloudMsgKey()
        {
            // Public plus Static picks up every const here. It would also pick up any public
            // static field added later, and such a field must then hold a byte too.
            var fields = typeof(CloudMsgKey).GetFields(BindingFlags.Static | BindingFlags.Public);
            // The capacity is the field count. Because the keys are bytes, the map can never hold
            // more than 256 entries.
            ByteStringDict = new Dictionary<byte, string>(fields.Length);
            
            foreach (FieldInfo fieldInfo in fields)
            {
                // Through reflection a const reports its value as a boxed byte. The (byte)
                // unboxing throws InvalidCastException for a field of another type, such as int,
                // and that fails the type initializer.
                byte v = (byte) fieldInfo.GetValue(null);
                
                // A clash means two names share one code, so CodeToString could not tell which
                // name was meant.
                if (ByteStringDict.ContainsKey(v))
                {
                    // Only these two names may take an already used code. The name already stored
                    // keeps the entry and this field gets none. GetFields does not guarantee an
                    // order, so which name is stored on such a clash is not fixed.
                    if (fieldInfo.Name == "AttackerId" || fieldInfo.Name == "DefenderId")
                    {
                        continue;
                    }
                    // Throwing here aborts the static constructor. From then on, every use of
                    // CloudMsgKey that needs initialization throws TypeInitializationException.
                    throw new Exception("ParameterKey 定义的byte值重复 : " + fieldInfo.Name + " " + v);
                }
                
                ByteStringDict.Add(v, fieldInfo.Name);
            }
        }

        /// <summary>
        /// Formats a code for logs. A known code gives [name](code), so 45 gives [ResultCode](45).
        /// An unknown code gives a space, a colon and the number, so 84 gives " :84".
        /// </summary>
        public static string CodeToString(byte code)
        {
            // Reading ByteStringDict here runs the static constructor if it has not run yet.
            // Reading the byte constants elsewhere does not, because they are inlined at compile
            // time.
            if (ByteStringDict != null && ByteStringDict.TryGetValue(code, out string name))
            {
                return $"[{name}]({code})";
            }
            return " :" + code;
        }
    }
}

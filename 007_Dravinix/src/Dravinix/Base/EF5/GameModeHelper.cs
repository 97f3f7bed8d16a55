using System.Runtime.CompilerServices;
using Dravinix.Common.Database;

namespace Dravinix.Base.EF5
{
    /// <summary>
    /// Classification and sizing rules per GameMode, kept as plain comparisons so they can be
    /// inlined on hot paths.
    /// </summary>
    public static class GameModeHelper
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsOnlyPVPMode(GameMode gameMode)
        {
            // Only the three fixed-team versus modes; league and infinite-battle modes are
            // excluded.
            return gameMode == GameMode.PHOTON_VER_1V1 || gameMode == GameMode.PHOTON_VER_2V2 ||
                   gameMode == GameMode.PHOTON_VER_4V4;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsOnlineMode(GameMode gameMode)
        {
            // Modes that need a server connection. This also covers PVE co-op, Test and Airbase,
            // which IsVersusMode excludes.
            return IsPVPOrCLGMode(gameMode) || IsVictorOrSatoMode(gameMode) || gameMode == GameMode.Territory ||
                   IsChampionsLeagueMode(gameMode) ||
                   gameMode == GameMode.Test || gameMode == GameMode.Airbase || IsInfiniteBattleMode(gameMode);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsCLGMode(GameMode gameMode)
        {
            return gameMode == GameMode.CLG_BB || gameMode == GameMode.CLG_SDW || gameMode == GameMode.CLG_SC;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsVictorOrSatoMode(GameMode gameMode)
        {
            return gameMode == GameMode.LtGenVictor || gameMode == GameMode.ColSato;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPVPOrCLGMode(GameMode gameMode)
        {
            return IsCLGMode(gameMode) || IsOnlyPVPMode(gameMode);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsInfiniteBattleMode(GameMode gameMode)
        {
            return gameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG ||
                   gameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE ||
                   gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsFleetStrikeMode(GameMode gameMode)
        {
            return gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsVersusMode(GameMode gameMode)
        {
            // Modes where players fight other players; the PVE co-op modes, Test and Airbase are
            // online but not versus.
            return IsCLGMode(gameMode)
                   || IsOnlyPVPMode(gameMode)
                   || gameMode == GameMode.Territory
                   || IsChampionsLeagueMode(gameMode)
                   || IsInfiniteBattleMode(gameMode);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool NeedAgilityProtectMode(GameMode gameMode)
        {
            // Only 1V1 and CLG_SC qualify; 2V2 and 4V4 do not.
            return gameMode == GameMode.PHOTON_VER_1V1 || gameMode == GameMode.CLG_SC;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPvpAndFriendly(GameMode gameMode, ActMode actMode, bool isFriendly)
        {
            // Friendly matches always count. Otherwise only plain PVP and two of the three
            // infinite-battle modes count, and only with ActMode.None; fleet strike is excluded.
            return (actMode == ActMode.None 
                   && (gameMode == GameMode.PHOTON_VER_1V1 || gameMode == GameMode.PHOTON_VER_2V2 ||
                       gameMode == GameMode.PHOTON_VER_4V4
                       || gameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG || gameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE)) 
                   || isFriendly;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool NeedRecordBattleDetail(GameMode gameMode)
        {
            // Covers the PVP, all infinite-battle, all champions-league and Territory modes; CLG
            // modes are not recorded.
            return gameMode == GameMode.PHOTON_VER_1V1 || gameMode == GameMode.PHOTON_VER_2V2 ||
                   gameMode == GameMode.PHOTON_VER_4V4
                   || gameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG ||
                   gameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE ||
                   gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE
                   || gameMode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_1
                   || gameMode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_2
                   || gameMode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_3
                   || gameMode == GameMode.Territory;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool NeedRecordTotalReceivedDamage(GameMode gameMode)
        {
            // Narrower than NeedRecordBattleDetail: infinite-battle modes are not included here.
            return gameMode == GameMode.PHOTON_VER_1V1 || gameMode == GameMode.PHOTON_VER_2V2 ||
                   gameMode == GameMode.PHOTON_VER_4V4 || gameMode == GameMode.Territory ||
                   gameMode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_1 ||
                   gameMode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_2 ||
                   gameMode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_3;
        }


        /// <summary>
        /// Score that ends a match. It is 3, 6 and 12 for 1V1, 2V2 and 4V4, 20 for campflag and
        /// single scuffle, and 8 for fleet strike. Any other mode returns 0, meaning no score limit
        /// is defined.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetPVPMaxScore(GameMode gameMode)
        {
            if (IsOnlyPVPMode(gameMode))
            {
                int maxScore = 3;
                if (gameMode == GameMode.PHOTON_VER_2V2)
                {
                    maxScore = 6;
                }

                if (gameMode == GameMode.PHOTON_VER_4V4)
                {
                    maxScore = 12;
                }

                return maxScore;
            }
            else if (IsInfiniteBattleMode(gameMode))
            {
                if (gameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG ||
                    gameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE)
                {
                    return 20;
                }
                else if (gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE)
                {
                    return 8;
                }
            }

            return 0;
        }

        /// <summary>
        /// Size of a party that queues together. A friendly match holds both sides, so 2V2 gives 4
        /// when friendly and 2 otherwise. isFriendly is ignored outside the three PVP modes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static byte GetGroupMaxPlayerCount(GameMode gameMode, bool isFriendly = false)
        {
            if (IsOnlyPVPMode(gameMode))
            {
                switch (gameMode)
                {
                    case GameMode.PHOTON_VER_1V1:
                        return (byte) (isFriendly ? 2 : 1);
                    case GameMode.PHOTON_VER_2V2:
                        return (byte) (isFriendly ? 4 : 2);
                    case GameMode.PHOTON_VER_4V4:
                        return (byte) (isFriendly ? 8 : 4);
                    default:
                        // Only reachable if IsOnlyPVPMode grows a mode that this switch lacks.
                        return 1;
                }
            }

            switch (gameMode)
            {
                case GameMode.Territory:
                    return 8;
                // Equal to the default; it is listed only to make the value explicit.
                case GameMode.CLG_SC:
                    return 1;
                default:
                    return 1;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPveCooperateBattleMode(GameMode mode) {
            return mode == GameMode.LtGenVictor || mode == GameMode.ColSato;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsChampionsLeagueMode(GameMode mode) {
            return mode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_1 || mode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_2 ||
                   mode == GameMode.PHOTON_VER_CHAMPIONSLEAGUE_3;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetTotalPlayerCount(GameMode gameMode) {
            switch (gameMode) {
                case GameMode.PHOTON_VER_4V4:
                case GameMode.Territory:
                    return 8;
                case GameMode.PHOTON_VER_2V2:
                    return 4;
                case GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG:
                case GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE:
                case GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE:
                    return 12;
                default:
                    return 2;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetSingleCampPlayerCnt(GameMode mode)
        {
            switch (mode)
            {
                case GameMode.PHOTON_VER_2V2:
                case GameMode.ColSato:
                case GameMode.LtGenVictor:
                    return 2;
                case GameMode.PHOTON_VER_4V4:
                case GameMode.Territory:
                    return 4;
                case GameMode.PHOTON_VER_1V1:
                case GameMode.CLG_SC:
                case GameMode.CLG_BB:
                case GameMode.CLG_SDW:
                    return 1;
                default:
                    return 2;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPurePvp(GameMode mode, ActMode actMode) {
            return (mode == GameMode.PHOTON_VER_1V1 || mode == GameMode.PHOTON_VER_2V2 ||
                    mode == GameMode.PHOTON_VER_4V4) 
                   && actMode == ActMode.None;
        }

        public static bool CanUseBomb(GameMode gameMode)
        {
            // Bombs are allowed only in Airbase mode.
            return gameMode == GameMode.Airbase;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsModeWithSpectator(GameMode mode)
        {
            // Spectating is limited to team modes; 1V1 is excluded.
            return mode == GameMode.PHOTON_VER_2V2 || mode == GameMode.PHOTON_VER_4V4 || mode == GameMode.Territory;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsPlaneTrialMode(GameMode gameMode)
        {
            // The Map_ stage modes only; no online mode is included.
            return gameMode == GameMode.Map_Defence || gameMode == GameMode.Map_Duel || 
                   gameMode == GameMode.Map_Survival || gameMode == GameMode.Map_Blitz ||
                   gameMode == GameMode.Map_Spy || gameMode == GameMode.Map_Sweep || 
                   gameMode == GameMode.Map_Pilotless || gameMode == GameMode.Map_AirRaid ||
                   gameMode == GameMode.Map_Boss;
        }
    }
}

#region Generate

	/// <summary>
	/// AIMoveStateType
	/// </summary>
    public enum AIMoveStateType : int
    {

        /// <summary>
        /// unknown
        /// </summary>
        unknown = 0,

        /// <summary>
        /// far_top
        /// </summary>
        far_top = 1,

        /// <summary>
        /// far_topLeft
        /// </summary>
        far_topLeft = 2,

        /// <summary>
        /// far_topRight
        /// </summary>
        far_topRight = 3,

        /// <summary>
        /// far_down
        /// </summary>
        far_down = 4,

        /// <summary>
        /// far_downLeft
        /// </summary>
        far_downLeft = 5,

        /// <summary>
        /// far_downRight
        /// </summary>
        far_downRight = 6,

        /// <summary>
        /// far_leftHoriz
        /// </summary>
        far_leftHoriz = 7,

        /// <summary>
        /// far_leftHorizIn
        /// </summary>
        far_leftHorizIn = 8,

        /// <summary>
        /// far_leftHorizOut
        /// </summary>
        far_leftHorizOut = 9,

        /// <summary>
        /// far_rightHoriz
        /// </summary>
        far_rightHoriz = 10,

        /// <summary>
        /// far_rightHorizIn
        /// </summary>
        far_rightHorizIn = 11,

        /// <summary>
        /// far_rightHorizOut
        /// </summary>
        far_rightHorizOut = 12,

        /// <summary>
        /// mid_leftHoriz
        /// </summary>
        mid_leftHoriz = 13,
      
        /// <summary>
        /// mid_leftHorizIn
        /// </summary>
        mid_leftHorizIn = 14,

        /// <summary>
        /// mid_leftHorizOut
        /// </summary>
        mid_leftHorizOut = 15,

        /// <summary>
        /// mid_leftTop
        /// </summary>
        mid_leftTop = 16,

        /// <summary>
        /// mid_leftTopIn
        /// </summary>
        mid_leftTopIn = 17,

        /// <summary>
        /// mid_leftTopOut
        /// </summary>
        mid_leftTopOut = 18,

        /// <summary>
        /// mid_leftDown
        /// </summary>
        mid_leftDown = 19,

        /// <summary>
        /// mid_leftDownIn
        /// </summary>
        mid_leftDownIn = 20,

        /// <summary>
        /// mid_leftDownOut
        /// </summary>
        mid_leftDownOut = 21,

        /// <summary>
        /// mid_rightHoriz
        /// </summary>
        mid_rightHoriz = 22,

        /// <summary>
        /// mid_rightHorizIn
        /// </summary>
        mid_rightHorizIn = 23,

        /// <summary>
        /// mid_rightHorizOut
        /// </summary>
        mid_rightHorizOut = 24,

        /// <summary>
        /// mid_rightTop
        /// </summary>
        mid_rightTop = 25,

        /// <summary>
        /// mid_rightTopIn
        /// </summary>
        mid_rightTopIn = 26,

        /// <summary>
        /// mid_rightTopOut
        /// </summary>
        mid_rightTopOut = 27,

        /// <summary>
        /// mid_rightDown
        /// </summary>
        mid_rightDown = 28,

        /// <summary>
        /// mid_rightDownIn
        /// </summary>
        mid_rightDownIn = 29,

        /// <summary>
        /// mid_rightDownOut
        /// </summary>
        mid_rightDownOut = 30,

        /// <summary>
        /// mid_top
        /// </summary>
        mid_top = 31,

        /// <summary>
        /// mid_topIn
        /// </summary>
        mid_topIn = 32,

        /// <summary>
        /// mid_topOut
        /// </summary>
        mid_topOut = 33,

        /// <summary>
        /// mid_down
        /// </summary>
        mid_down = 34,

        /// <summary>
        /// mid_downIn
        /// </summary>
        mid_downIn = 35,

        /// <summary>
        /// mid_downOut
        /// </summary>
        mid_downOut = 36,

        /// <summary>
        /// mid_lateralOut
        /// </summary>
        mid_lateralOut = 37,

        /// <summary>
        /// mid_backOut
        /// </summary>
        mid_backOut = 38,

        /// <summary>
        /// near_leftCircle
        /// </summary>
        near_leftCircle = 39,

        /// <summary>
        /// near_leftSpiral
        /// </summary>
        near_leftSpiral = 40,

        /// <summary>
        /// near_leftFlee
        /// </summary>
        near_leftFlee = 41,

        /// <summary>
        /// near_rightCircle
        /// </summary>
        near_rightCircle = 42,

        /// <summary>
        /// near_rightSpiral
        /// </summary>
        near_rightSpiral = 43,

        /// <summary>
        /// near_rightFlee
        /// </summary>
        near_rightFlee = 44,

        /// <summary>
        /// near_lateralOut
        /// </summary>
        near_lateralOut = 45,

        /// <summary>
        /// near_backOut
        /// </summary>
        near_backOut = 46,

        /// <summary>
        /// etc_leftCross
        /// </summary>
        etc_leftCross = 47,

        /// <summary>
        /// etc_rightCross
        /// </summary>
        etc_rightCross = 48,
        // Named by the game's files; not listed above.
        FAR_BIG_HORIZONTAL_FRONTMINUS = 57,
        FAR_MEDIUM_HORIZONTAL_FRONTPLUS = 64,
        MID_MEDIUM_HORIZONTAL_BACKMINUS = 77,
        MID_SMALL_HORIZONTAL_FRONTMINUS = 87,
        FAR_MEDIUM_CROSS_PLUS = 62,
        MID_SMALL_VERTICAL_PLUS = 90,
        Run32Speed = 96,
        MID_SMALL_HORIZONTAL_FRONTPLUS = 88,
        MID_VERTICAL = 92,
        MID_BIG_HORIZONTAL_BACKMINUS = 69,
        MID_MEDIUM_CROSS_PLUS = 76,
        Attack21 = 51,
        MID_MEDIUM_HORIZONTAL_FRONTMINUS = 79,
        MID_BIG_CROSS_MINUS = 67,
        NEAR_VERTICAL = 94,
        MID_SMALL_HORIZONTAL_BACKMINUS = 85,
        Attack3FollowTarget = 53,
        Straight = 98,
        NEAR_RIGHTCIRCLE = near_rightCircle,
        Attack1FollowTarget = 50,
        ETC_RIGHTCROSS = etc_rightCross,
        FAR_BIG_CROSS_PLUS = 56,
        MID_BIG_VERTICAL_MINUS = 73,
        FAR_BIG_VERTICAL_PLUS = 60,
        Run42Speed = 97,
        MID_BIG_VERTICAL_PLUS = 74,
        FAR_MEDIUM_HORIZONTAL_FRONTMINUS = 63,
        FAR_MEDIUM_CROSS_MINUS = 61,
        MID_BIG_HORIZONTAL_FRONTPLUS = 72,
        NEAR_RIGHTSPIRAL = near_rightSpiral,
        MID_BIG_HORIZONTAL_BACKPLUS = 70,
        MID_MEDIUM_VERTICAL_PLUS = 82,
        MID_SMALL_CROSS_PLUS = 84,
        ETC_LEFTCROSS = etc_leftCross,
        MID_SMALL_HORIZONTAL_BACKPLUS = 86,
        MID_MEDIUM_HORIZONTAL_BACKPLUS = 78,
        MID_SMALL_VERTICAL_MINUS = 89,
        MID_MEDIUM_CROSS_MINUS = 75,
        Attack2FollowTarget = 52,
        MID_STRAIGHT = 91,
        NEAR_LEFTCIRCLE = near_leftCircle,
        NEAR_RIGHTFLEE = near_rightFlee,
        MID_MEDIUM_VERTICAL_MINUS = 81,
        Attack11 = 49,
        MID_SMALL_CROSS_MINUS = 83,
        MID_BIG_HORIZONTAL_FRONTMINUS = 71,
        FAR_MEDIUM_VERTICAL_PLUS = 66,
        MID_MEDIUM_HORIZONTAL_FRONTPLUS = 80,
        FAR_BIG_CROSS_MINUS = 55,
        MID_BIG_CROSS_PLUS = 68,
        NEAR_LEFTSPIRAL = near_leftSpiral,
        NEAR_STRAIGHT = 93,
        NEAR_LEFTFLEE = near_leftFlee,
        NONE = 95,
        FAR_MEDIUM_VERTICAL_MINUS = 65,
        FAR_BIG_VERTICAL_MINUS = 59,
        Attack4FollowTarget = 54,
        FAR_BIG_HORIZONTAL_FRONTPLUS = 58,
    }
#endregion

namespace Dravinix.Base.EF5
{
    /// <summary>
    /// EF5 游戏模式
    /// </summary>
    public enum GameMode
    {
        #region -------------------------------- RT：PVP
        /// <summary>
        /// 新手教程
        /// </summary>
        TUTORIAL = 0,

        /// <summary>
        /// Photon 1v1
        /// </summary>
        PHOTON_VER_1V1 = 1,

        /// <summary>
        /// Photon 2v2
        /// </summary>
        PHOTON_VER_2V2 = 2,

        /// <summary>
        /// Photon 4v4
        /// </summary>
        PHOTON_VER_4V4 = 3,

        /// <summary>
        /// Photon 冠蓝海  pvp模式
        /// </summary>
        PHOTON_VER_CHAMPIONSLEAGUE_1 = 101,

        /// <summary>
        /// Photon 冠蓝海  pvp模式
        /// </summary>
        PHOTON_VER_CHAMPIONSLEAGUE_2 = 102,
        
        /// <summary>
        /// Photon 冠蓝海 pvp模式
        /// </summary>
        PHOTON_VER_CHAMPIONSLEAGUE_3 = 103,

        /// <summary>
        /// Photon 不死战 - 阵营军旗
        /// </summary>
        PHOTON_INFINITE_BATTLE_CAMPFLAG = 201,

        /// <summary>
        /// Photon 不死战 - 个人混战
        /// </summary>
        PHOTON_INFINITE_BATTLE_SINGLESCUFFLE = 202,

        /// <summary>
        /// Photon 不死战 - 联合截击
        /// </summary>
        PHOTON_INFINITE_BATTLE_FLEETSTRIKE = 203,
        #endregion

        #region -> 51 ~ : AI + Boss
        /// <summary>
        /// 公会：地块战
        /// </summary>
        Territory = 51,

        /// <summary>
        /// Col.Sato - 复活蛇的歌
        /// </summary>
        ColSato = 61,

        /// <summary>
        /// LtGen.Victor - 国王空军
        /// </summary>
        LtGenVictor = 62,

        /// <summary>
        /// 血条模式 - 舰队战（CarrierOrLiner）
        /// </summary>
        CLG_SC = 63,

        /// <summary>
        /// 血条模式 - 巡洋舰歼灭战（Battle）
        /// </summary>
        CLG_BB = 64,

        /// <summary>
        /// 血条模式 - 潜艇歼灭战（Dock）
        /// </summary>
        CLG_SDW = 65,

        /// <summary>
        /// 标准防卫模式
        /// </summary>
        Map_Defence = 301,
    
        /// <summary>
        /// 标准单挑模式
        /// </summary>
        Map_Duel = 302,

        /// <summary>
        /// 标准生存模式
        /// </summary>
        Map_Survival = 303,

        /// <summary>
        /// 标准拉锯模式
        /// </summary>
        Map_Blitz = 304,
        
        /// <summary>
        /// 标准间谍模式
        /// </summary>
        Map_Spy = 305,
        
        /// <summary>
        /// 标准扫荡模式
        /// </summary>
        Map_Sweep = 306,
        
        /// <summary>
        /// 标准无人机战
        /// </summary>
        Map_Pilotless = 307,

        /// <summary>
        /// 标准空袭模式
        /// </summary>
        Map_AirRaid = 308,

        /// <summary>
        /// 歼灭Boss
        /// </summary>
        Map_Boss = 309,

        /// <summary>
        /// 单机版塞模式
        /// </summary>
        DrGhost = 351,

        //单机空军战斗
        Airbase = 352,

        #endregion

        #region -> 900~ : Test
        /// <summary>
        /// Test values start at 900, well above every gameplay block: 0–3, 51–65, 101–103, 201–203
        /// and 301–352. The 51–65 AI and Boss block is declared after the 1xx and 2xx PVP values.
        /// All values are explicit, so declaration order does not affect them.
        /// </summary>
        Test = 900,

        /// <summary>
        /// 单机自由飞行
        /// </summary>
        OfflineFreeFly = 901,
        #endregion

        /// <summary>
        /// 999 sits outside every other block. Unlike TUTORIAL, which is 0 and so is also the
        /// default of an unset GameMode, 999 gives an explicit "no mode" value.
        /// </summary>
        NULL = 999,
    }
}

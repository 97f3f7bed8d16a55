/*
 * Holds one map log entry, with a constructor for each source: a server record dictionary, a
 * limited-time activity period item, an auction mode and time pair, and a game mode and time pair
 * with an explicit log type. Each constructor fills LogType, GameMode, PosId, Level, CreateAt and
 * ActMode for its source. The locally built entries use fixed PosId values and a Level of 0.
 * NeedShow shows every log here, and subclasses can narrow it.
 */
using System;
using System.Collections.Generic;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class MapLog : BaseMapLog
    {
        public GameMode GameMode;
        public ActMode ActMode;
        public string PosId;
        public int Level;
        public long SqlId;
        public int OtherPlayerId;
        public int AIId;

        public MapLog()
        {
        }

        /// <summary>
        /// Every numeric field is parsed from text, so non-numeric values throw; OtherPlayerId and
        /// AIId are read through the indexer and ToString instead of Get&lt;string&gt;.
        /// </summary>
        public MapLog(Dictionary<string, object> dataDic)
        {
            SqlId = long.Parse(dataDic.Get<string>("id"));
            LogType = (MapLogType) int.Parse(dataDic.Get<string>("LogType"));
            GameMode = Enum.Parse<GameMode>(dataDic.Get<string>("GameMode"));
            PosId = dataDic.Get<string>("PosId");
            Level = int.Parse(dataDic.Get<string>("Level"));
            // The server timestamp is converted with the user profile's zone setting.
            CreateAt = TimeUtil.GetDateTimeAtZone(int.Parse(dataDic.Get<string>("CreateAt")),
                Singleton<UserProfile>.Inst.Zoom);
            ActMode = ActMode.None;
            OtherPlayerId = int.Parse(dataDic["OtherPlayerId"].ToString());
            AIId = int.Parse(dataDic["AIId"].ToString());
        }

        /// <summary>
        /// 限时活动
        /// </summary>
        /// <param name="item"></param>
        public MapLog(ActModePeriodItem item)
        {
            LogType = MapLogType.ScoreLimitedTime;
            GameMode = GameMode.Activity;
            PosId = "v7";
            Level = 0;
            CreateAt = item.startTime;
            ActMode = ActMode.None;
        }

        /// <summary>
        /// 拍卖会
        /// </summary>
        public MapLog((ActMode mode, DateTime dt) item)
        {
            LogType = MapLogType.LevelLimitedTime;
            GameMode = GameMode.Auction;
            ActMode = item.mode;
            PosId = "v6";
            Level = 0;
            CreateAt = item.dt;
        }

        public MapLog((GameMode mode, DateTime dt) item, MapLogType logType)
        {
            LogType = logType;
            GameMode = item.mode;
            // Only CaolSato logs get "v4"; every other type passed here gets "v5".
            PosId = logType == MapLogType.CaolSato ? "v4" : "v5";
            Level = 0;
            CreateAt = item.dt;
            ActMode = ActMode.None;
        }

        public override bool NeedShow()
        {
            return true;
        }


        public override string ToString()
        {
            return
                $"LogType : {LogType} , GameMode : {GameMode} , PosId : {PosId} , Level : {Level} , CreateAt : {CreateAt}";
        }
    }
}

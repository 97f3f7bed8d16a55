/*
 * Defines an abstract map log entry with a type, a creation time and a NeedShow check, plus an
 * infinite-battle log whose constructor maps its battle type onto a game mode and pins the entry
 * to position "v8" at level 0.
 */
using System;
using Dravinix.Base.EF5;

namespace Dravinix
{
    /// <summary>
    /// 地图事件抽象
    /// </summary>
    public abstract class BaseMapLog
    {
        public MapLogType LogType;
        public DateTime CreateAt;

        /// <summary>
        /// 判断是否处于可展示状态
        /// </summary>
        public abstract bool NeedShow();
    }

    /// <summary>
    /// [情报机构]地图事件
    /// </summary>
    public class InfiniteMapLog : MapLog
    {
        public InfiniteBattleTypeEnum BattleTypeEnum;
        public InfiniteMapLog((InfiniteBattleTypeEnum, DateTime) item, MapLogType logType)
        {
            LogType = logType;
            
            BattleTypeEnum = item.Item1;
            // Battle types other than these three cases leave GameMode unassigned by this
            // constructor.
            switch (item.Item1)
            {
                case InfiniteBattleTypeEnum.EndlessTower:
                    GameMode = GameMode.Endless;
                    break;
                case InfiniteBattleTypeEnum.TimeLimit:
                    GameMode = GameMode.TimeLimit;
                    break;
                case InfiniteBattleTypeEnum.Battle:
                    GameMode = GameMode.Battle;
                    break;
            }
            PosId = "v8";
            Level = 0;
            CreateAt = item.Item2;
            ActMode = ActMode.None;
        }
    }
}

using System;

namespace Dravinix.Realtime
{
    [Serializable]
    public enum ChampionsLeague_StageType
    {
        /// <summary>
        /// Null is 0, the default of an unset stage.
        /// </summary>
        Null,

        GroupCompetition824, // 小组赛八进四, 四组小组赛 (02组有效)
        GroupCompetition422, // 小组赛四进二, B组无冠亚军轮空 (03组有效)
    }
}

namespace Dravinix.Realtime
{
    public enum ChampionsLeague_GroupType
    {
        /// <summary>
        /// Null is -1, so GroupCompetition_A is 0 and a default field reads as A rather than Null.
        /// </summary>
        Null = -1,

        GroupCompetition_A,     // A组赛 (02组有效)
        GroupCompetition_B,     // B组赛 (03组有效)
        GroupCompetition_C,     // C组赛
        GroupCompetition_D,     // D组赛
        /// <summary>
        /// The finals follow the groups, so FinalsCompetition_824 is 4 and the third-place match is
        /// 7.
        /// </summary>
        FinalsCompetition_824,  // 八进四 四进二 共同参与
        FinalsCompetition_422,  // 八进四 四进二 冠亚军决赛
        FinalsCompetition_Championships,  // 冠亚军 决赛
        FinalsCompetition_ThirdMatch,   // 跟亚军 决赛
        // Named by the game's files; not listed above.
        A = 8,
        D = 9,
        Four = 10,
        GroupA = 11,
        GroupB = 12,
        GroupC = 13,
        GroupD = 14,
    }
}

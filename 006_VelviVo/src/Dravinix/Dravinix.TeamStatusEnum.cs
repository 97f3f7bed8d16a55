namespace Dravinix
{
    //队伍状态
    public enum TeamStatusEnum
    {
        /// <summary>
        /// Values are explicit, 0 and 1, so their numbers stay fixed.
        /// </summary>
        TEAM_UNAVAILABLE = 0,  //不可分配
        TEAM_AVAILABLE = 1,   //可分配
        // Named by the game's files; not listed above.
        TeamStatus_CLOSED = 2,
    }
}

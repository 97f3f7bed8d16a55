namespace Dravinix
{
    //队伍类型
    public enum TeamTypeEnum
    {
        /// <summary>
        /// Values are explicit, 0 to 2.
        /// </summary>
        TeamType_Allow = 0,   //自由加入
        TeamType_Verify = 1,      //需要验证
        TeamType_Closed = 2,       //不能加入
    }
}

/*
 * Login through Store hold 0 to 5, so End equals their count of six.
 */
namespace VelviVo
{
    /// <summary>
    /// 回归活动的子活动类型
    /// </summary>
    public enum ReturnActivityType
    {
        Login = 0,
        Task = 1,
        GoodFortune = 2,
        Offer = 3,
        SumRecharge = 4,
        Store = 5,
        End = 6    //枚举统计数量的时候用,不代表实际类型
    }
}

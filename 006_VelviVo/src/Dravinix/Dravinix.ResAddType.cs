namespace Dravinix
{
    /// <summary>
    /// 资源增加类型【用于显示资源增加弹框的类型，和后端返回的有差异】
    /// </summary>
    public enum ResAddType
    {
        /// <summary>
        /// Starts at 1, so 0 is no member and a default field holds no defined type.
        /// </summary>
        Receive = 1,   //领取  
        Buy = 2,   //购买
        Exchange  = 3,   //兑换
    }
}


namespace Dravinix
{
    /// <summary>
    /// Display texts feed the attribute-driven generator; the members keep their declared order, so
    /// they are compared by position.
    /// </summary>
    [EnumGenerator]
    public enum AccessLevel
    {
        [Display("无权限")]
        None,
        [Display("测试人员")]
        Tester,
        [Display("观战裁判")]
        Judge,
        [Display("普通GM")]
        Gm,
        [Display("管理员")]
        Admin,
        // Named by the game's files; not listed above.
        Player = 5,
    }
}

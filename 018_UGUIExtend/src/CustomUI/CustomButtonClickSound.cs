/*
 * Button click sound choices, with None set apart at value 100.
 */
namespace CustomUI
{
    /// <summary>
    /// 按钮点击音效
    /// </summary>
    public enum CustomButtonClickSound
    {
        Default = 0,

        VersusBtn = 1,

        None = 100,
    }
}

/*
 * Defines three button size categories: Normal, Big and Huge.
 */
namespace CustomUI
{
    public enum ButtonType
    {
        Normal,
        Big,
        Huge,
    }
}

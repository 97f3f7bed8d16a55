/*
 * Camera kinds: None is zero, followed by UI, main and map.
 */
namespace Dravinix
{
    public enum OutsideCameraType
    {
        None,
        UICamera,
        MainCamera,
        MapCamera,
    }
}

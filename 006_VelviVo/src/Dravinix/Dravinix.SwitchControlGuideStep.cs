/*
 * Internal guide steps, from Dialog (0) through Finished (3).
 */
namespace Dravinix
{
    internal enum SwitchControlGuideStep
    {
        Dialog,
        PauseTip,
        SettingTip,
        Finished
    }
}

/*
 * Plain value struct: one float, a min–max time pair and an easing choice.
 */
using Dravinix;
namespace Dravinix
{
    public struct AccDecParams
    {
        public float VProS;
        public float accTimeMin;
        public float accTimeMax;
        public EasingCurvesUtil.EaseType accTimeEaseType;
    }
}

/*
 * Plain holder for two integer time values, with no behavior of its own.
 */
namespace Dravinix.Photon
{
    public class TimeData
    {
        public int Time1;
        public int Time2;
    }
}

/*
 * Plain data for one manual task: an ID, a progress count and a completed flag.
 */
namespace Dravinix
{
    public class AnniversaryManualTask
    {
        public int Id;
        public int Count;
        public bool Completed;
    }
}

// Seeded pseudo-random generator shared by client and server draws (project's own): a fixed linear congruential sequence.
namespace Dravinix
{
    public class RandomGen
    {
        private uint _state;

        public RandomGen(int seed)
        {
            _state = unchecked((uint)seed);
        }

        /// <summary>Next value in 0..32767; the same seed always gives the same sequence.</summary>
        public int GetNext()
        {
            _state = unchecked(_state * 214013u + 2531011u);
            return (int)((_state >> 16) & 0x7FFF);
        }
    }
}

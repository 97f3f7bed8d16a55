/*
 * Immutable pair of a chest id and a rank, set only by the constructor.
 */
using UnityEngine;

namespace Dravinix
{
    public class ChestIdData
    {
        public ChestIdData(int chestId, int rank)
        {
            ChestId = chestId;
            Rank = rank;
        }
        public int ChestId { get; private set; }
        public int Rank { get; private set; }
    }
}

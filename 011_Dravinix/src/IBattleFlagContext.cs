/*
 * Contract for holding flag and flag-base data: callers push lists through the two Sync methods
 * and look up single entries by Camp.
 */
using System.Collections.Generic;

namespace Dravinix
{
    public interface IBattleFlagContext
    {
        void SyncFlagList(List<BattleFlag> flagList);
        void SyncFlagBaseList(List<BattleFlagBase> flagBaseList);
        BattleFlag  GetBattleFlag(Camp camp);
        BattleFlagBase GetBattleFlagBase(Camp camp);
        void Clear();
        void UpdateFlag();
    }
}

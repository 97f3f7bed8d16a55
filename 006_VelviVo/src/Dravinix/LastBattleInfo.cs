/*
 * Holds the last battle's game and act modes, which FightStatusDataMgr stores in SGData.
 */
using Dravinix.Base.EF5;
namespace Dravinix
{
    public class LastBattleInfo
    {
        public GameMode GameMode;
        public ActMode ActMode;

        public override string ToString()
        {
            return "GameMode = " + GameMode.ToString() + ", ActMode = " + ActMode.ToString();
        }
    }
}

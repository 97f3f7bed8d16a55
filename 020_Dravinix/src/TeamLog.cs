/*
 * A team log row stored in a per-team SQLite table, with text Content and a CreateAt time; id
 * comes from DBModel.
 */
using SqliteORM;

namespace Dravinix
{
    public class TeamLog : DBModel<TeamLog>
    {
        public string Content;

        public int CreateAt;
        public TeamLog(string tableName) : base(tableName)
        {
        }

        public override string ToString()
        {
            return $"id:{id}, Content:{Content}";
        }
    }
}

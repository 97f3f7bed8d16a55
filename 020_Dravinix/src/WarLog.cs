/*
 * A war log row stored in its own SQLite table, with text Content and a CreateAt time; id comes
 * from DBModel.
 */
using SqliteORM;

namespace Dravinix
{
    public class WarLog : DBModel<WarLog>
    {
        public string Content;

        public int CreateAt;
        public WarLog(string tableName) : base(tableName)
        {
        }

        public override string ToString()
        {
            return $"id:{id}, Content:{Content}";
        }
    }
}

// The game's own access point to the local SQLite database (mail, logs, reports, chat) in Application.persistentDataPath (own code written from its users).
using System.IO;
using SqliteORM;
using UnityEngine;

namespace Dravinix
{
    public static class SqliteHelperMgr
    {
        public const string DbFileName = "localdata.db";
        private static SqliteHelper _helper;

        // Opened on first use.
        public static SqliteHelper Helper
        {
            get
            {
                if (_helper == null)
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    _helper = new SqliteHelper(Path.Combine(Application.persistentDataPath, DbFileName));
                }
                return _helper;
            }
        }
    }
}

/*
 * Defines the stored battle report row and a positional reader for its detail JSON. The public
 * fields of BattleReport are columns of a per-player table whose name goes to the base model.
 * AirbaseDetail turns ResultDetail into an AirbaseBattleReportDetail on first use.
 * BattleReportDetailParser deserializes a JSON array once and exposes each index through getters
 * that fall back to 0 or an empty string.
 */
using System.Collections.Generic;
using Dravinix.Base;
using Dravinix.MiniJSON;
using SqliteORM;
using Dravinix;

namespace Dravinix
{
    public class BattleReport : DBModel<BattleReport>
    {
        public int GameMode;
        public int GameResult;
        public string ResultDetail;
        public string BattleDetail;
        public int CreateAt;
        public int ReadStatus;
        public int PlayerId;
        public int Collect;
        public int FriendlyFlag;


        public BattleReport(string tableName) : base(tableName)
        {
        }

        private AirbaseBattleReportDetail _airbaseDetail;
        public AirbaseBattleReportDetail AirbaseDetail
        {
            // Built from ResultDetail on first access and then cached, so later changes to
            // ResultDetail are not reflected.
            get { return _airbaseDetail ?? (_airbaseDetail = new AirbaseBattleReportDetail(ResultDetail)); }
        }

        public override string ToString()
        {
            // GameMode is printed through the enum cast, so a matching member name shows instead
            // of the bare number.
            return string.Format("id:{0}, GameMode:{1}, GameResult:{2}, ResultDetail:{3}, BattleDetail:{4}, CreateAt: {5}, FriendlyFlag: {6}",
                id, (Dravinix.Base.EF5.GameMode)GameMode, GameResult, ResultDetail, BattleDetail, CreateAt, FriendlyFlag);
        }
    }

    public class BattleReportDetailParser
    {
        private List<object> rawList;

        public BattleReportDetailParser(string resultDetail)
        {
            // Anything other than a JSON array leaves rawList null; the getters then land in their
            // catch and return the default.
            rawList = Json.Deserialize(resultDetail) as List<object>;
        }

        private int GetInt(int idx)
        {
            try
            {
                // An out-of-range index gives 0 without throwing, and so does a value Convert
                // cannot turn into an int.
                return idx < rawList.Count ? System.Convert.ToInt32(rawList[idx]) : 0;
            }
            catch
            {
                return 0;
            }
        }

        private string GetString(int idx)
        {
            try
            {
                return idx < rawList.Count ? System.Convert.ToString(rawList[idx]) : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private long GetLong(int idx)
        {
            try
            {
                return idx < rawList.Count ? System.Convert.ToInt64(rawList[idx]): 0L;
            }
            catch
            {
                return 0L;
            }
        }

        /// <summary>
        /// Each property reads its fixed index again on every access; nothing is cached.
        /// </summary>
        public int KillCount { get { return GetInt(0); } }
        public int DestroyCount { get { return GetInt(1); } }
        public int Damage { get { return GetInt(2); } }
        public int Cause { get { return GetInt(3); } }
        public string Reward { get { return GetString(4); } }
        public int PassiveAct { get { return GetInt(5); } }
        public int CauseParam { get { return GetInt(6); } }
        public long Timestamp { get { return GetLong(7); } }
    }
}

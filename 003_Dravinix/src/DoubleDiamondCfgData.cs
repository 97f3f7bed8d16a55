/*
 * Reads one dated window from a JSON object. The start is parsed with DateTime.Parse, and the end
 * is the start plus "h" hours, which may be fractional; for example, 1.5 gives 90 minutes.
 * GetActivePeriod needs Load first.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>  
    /// 双倍钻石活动配置数据
    /// </summary>  
    public class DoubleDiamondCfgData : TextCfgData
    {
        public override string ConfigFileName => "doubleDiamond";

        private RewardTaskPeriod _period;

        protected override void Load(string txt)
        {
            var dataDic = Json.Deserialize(txt) as Dictionary<string, object>;

            _period = new RewardTaskPeriod();
            _period.id = DataUtil.TryGetInt(dataDic, "id");
            _period.tag = DataUtil.TryGetString(dataDic, "tag");
            _period.startTime = DateTime.Parse((string)dataDic["s"]);
            var t = Convert.ToSingle(dataDic["h"]);
            _period.endTime = _period.startTime.AddHours(t);
        }

        public RewardTaskPeriod GetActivePeriod(DateTime dateTime)
        {
            // Both bounds are exclusive. Every matching call returns the same instance.
            if (dateTime > _period.startTime && dateTime < _period.endTime)
            {
                return _period;
            }

            return null;
        }
    }
}

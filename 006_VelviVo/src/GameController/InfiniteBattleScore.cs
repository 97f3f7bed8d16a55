/*
 * Holds one owner's score and update time; ToString writes the three fields as a JSON object keyed
 * by field name, such as {"Owner":1,"Score":200,"UpdateTime":...}.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace GameController
{
    public class InfiniteBattleScore
    {
        public int Owner;
        public int Score;//上次挑战失败时的分数 分数无方向性无关角度
        /// <summary>
        /// 上次挑战的时间 精确到秒
        /// </summary>
        public int UpdateTime;
        public override string ToString()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Owner", Owner);
            dict.Add("Score", Score);
            dict.Add("UpdateTime", UpdateTime);
            return Json.Serialize (dict);
        }
    }
}

/*
 * Holds the score chest state: current and target score plus the chest's id, loaded from JSON.
 * CanReceive needs a chest and a current score at or above the target. ReceiveScoreChest sends the
 * claim request to the server.
 */
using System.Collections.Generic;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 积分宝箱
    /// </summary>
    public class ScoreChestProfile : JsonProfile, IProfile
    {
        protected override void Load(string content)
        {
            Dictionary<string, object> dict = Json.Deserialize(content) as Dictionary<string, object>;
            if (dict != null)
            {
                // An existing chest object is reused; only its Id is refreshed from the record.
                if (_chest == null)
                    _chest = new ScoreChest();

                CurrentScore = DataUtil.TryGetInt(dict, "score", 0);
                TargetScore = DataUtil.TryGetInt(dict, "target", 0);
                _chest.Id = DataUtil.TryGetInt(dict, "id", -1);
            }
            else
            {
                // With no record the chest is dropped and the score set to -1, so CanReceive
                // returns false.
                _chest = null;
                CurrentScore = -1;
                TargetScore = 0;
            }
        }

        public int CurrentScore { get; private set; } //当前积分数量
        public int TargetScore { get; private set; } //目标积分数量

        public bool CanReceive
        {
            get
            {
                // Before any load the placeholder chest is present, so the check then rests on the
                // scores alone.
                if (Chest == null)
                {
                    return false;
                }
                return CurrentScore >= TargetScore;
            }
        }

        public ScoreChest Chest { get { return _chest; } }
        ScoreChest _chest = new ScoreChest();//空数据只加载显示之用

        public Cysharp.Threading.Tasks.UniTask<JsonRPCResult> ReceiveScoreChest()
        {
            return Client.BlockedRequest("TaskLogic:ReceiveScoreChest");
        }

    }

    public class ScoreChest
    {
        public int Id = -1; //宝箱唯一配置ID，与一次性任务的组ID一致
        public Dictionary<string, int> RewardContent = new Dictionary<string, int>();

        public override string ToString()
        {
            return $"[ScoreChest: id={Id}, rewardContent={RewardContent}]";
        }
    }
}

namespace Dravinix
{
    /// <summary>
    /// 宝箱基础配置（战局结束时宝箱使用）
    /// </summary>
    public class ChestBasicCfgInfo
    {
        /// <summary>
        /// Shown in ToString together with the price fields.
        /// </summary>
        public int id;
        public string tag;
        /// <summary>
        /// 开箱价格类型
        /// </summary>
        public string priceType;
        /// <summary>
        /// 开箱价格
        /// </summary>
        public int priceValue;

        public override string ToString()
        {
            return string.Format("[ChestBasicCfgInfo: id={0}, tag={1}, priceType={2}, priceValue={3}]", id, tag, priceType, priceValue);
        }
    }
    /// <summary>
    /// 宝箱的奖励
    /// </summary>
    public class ChestRewardCfgItem
    {
        /// <summary>
        /// gold soft rmb res
        /// </summary>
        public int goldAmt;
        /// <summary>
        /// chip hard rmb res
        /// </summary>
        public int chipAmt;
        /// <summary>
        /// battle pass的进度
        /// </summary>
        public int bpAmt;
        /// <summary>
        /// 使用部件抽奖
        /// </summary>
        public int partVal;

        public override string ToString()
        {
            return "goldAmt = " + this.goldAmt + ", chipAmt = " + this.chipAmt + ", bpAmt = " + this.bpAmt + ", partVal = " + this.partVal;
        }
    }
    /// <summary>
    /// Same rewards as a solo chest plus a minimum kill count.
    /// </summary>
    public class TeamChestRewardCfgItem : ChestRewardCfgItem
    {
        /// <summary>
        /// 最少击杀数
        /// </summary>
        public int minKill;
    }
}

using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;
using System;

namespace Dravinix
{
    public class ChestCfgData : TextCfgData
    {
        private Dictionary<int, float> _chestProbDic = new Dictionary<int, float>();     //宝箱开启蓝图概率
        private Dictionary<string, float> _bpProbDic = new Dictionary<string, float>();  //蓝图分类（C、B、A、S）概率

        //宝箱展示卡牌用
        private readonly Dictionary<int, Dictionary<string, float>> _bpCardProbDic = new Dictionary<int, Dictionary<string, float>>();

        private Dictionary<string, float> _djProbDic = new Dictionary<string, float>();

        //雨过开启时长
        private Dictionary<int, int> _unlockSustainDic = new Dictionary<int, int>();

        //宝箱基础信息表
        private string[] _bpTagList;
        private ChestBasicCfgInfo[] _chestInfoList;
        public const int SznManBoxId = 305;

        public override string ConfigFileName
        {
            get { return ""; }
        }

        protected override void Load(string txt)
        {
            LoadConfig();
        }

        public override bool IsRelativeToFile(string fileName)
        {
            return fileName == "chestData" || fileName == "chestKey";
        }

        #region  rawdata和业务逻辑读取
        private void LoadConfig()
        {
            ParseChestData();
            ParseChestKeyData();
        }

        //解析data_package内  chestData + chestKey
        private void ParseChestData()
        {
            _bpProbDic.Clear();
            _bpCardProbDic.Clear();
            _unlockSustainDic.Clear();
            _djProbDic.Clear();
            try
            {
                var dict = Json.Deserialize(ConfigDataHelper.ReadFileContent("chestData")) as Dictionary<string, object>;
                _chestInfoList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_chestInfoList, dict.Count);
                IList<string> bpTagCatchs = new List<string>();
                var index = 0;
                foreach (KeyValuePair<string, object> boxPair in dict)
                {
                    int boxId = int.Parse(boxPair.Key);
                    var boxData = boxPair.Value as Dictionary<string, object>;
                    var bpProb = boxData["LT_C"] as Dictionary<string, object>;

                    foreach (KeyValuePair<string, object> bpPair in bpProb)
                    {
                        var bpCat = bpPair.Key;
                        var prob = Convert.ToSingle(bpPair.Value);
                        _bpProbDic[boxId + "_" + bpCat] = prob;

                        if (!bpTagCatchs.Contains(bpCat))
                        {
                            bpTagCatchs.Add(bpCat);
                        }
                    }

                    var bpCardProb = boxData.TryGetValue("ZHK", out var zhkObj) ? zhkObj as Dictionary<string, object> : null;
                    if (bpCardProb != null)
                    {
                        _bpCardProbDic[boxId] = new Dictionary<string, float>();
                        _bpCardProbDic[boxId]["C"] = bpCardProb.GetFloat("C", 0);
                        _bpCardProbDic[boxId]["B"] = bpCardProb.GetFloat("B", 0);
                        _bpCardProbDic[boxId]["A"] = bpCardProb.GetFloat("A", 0);
                        _bpCardProbDic[boxId]["S"] = bpCardProb.GetFloat("S", 0);
                    }

                    //小电机
                    var djProb = boxData["DJ_C"] as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> djPair in djProb)
                    {
                        var djKey = djPair.Key;
                        var prob = Convert.ToSingle(djPair.Value);
                        _djProbDic[boxId + "_" + djKey] = prob;
                    }

                    _chestProbDic[boxId] = Convert.ToSingle(boxData["prob"]);
                    _unlockSustainDic[boxId] = Convert.ToInt32(boxData["TM"]);

                    //宝箱基础信息表
                    ChestBasicCfgInfo info = new ChestBasicCfgInfo();
                    info.id = boxId;
                    info.tag = boxData.TryGetString("tag", "");
                    info.priceType = boxData.TryGetString("pType", "");
                    info.priceValue = boxData.TryGetInt("pVal", 0);
                    _chestInfoList[index++] = info;
                }
                _bpTagList = System.Linq.Enumerable.ToArray(bpTagCatchs);
            }
            catch (Exception ex)
            {
                Debugger.LogError(ex.StackTrace);
            }
        }

        public int KeyDecreaseTime { get; set; }

        public float GetBlueprintProb(int boxId, string bpCat)
        {
            var key = boxId + "_" + bpCat;

            //测试表不全时取不到的时候goback
            var prob = 0.0f;
            if (!_bpProbDic.TryGetValue(key, out prob))
            {
                prob = 0.0f;
            }

            return prob;
        }

        //取各卡牌概率
        public Dictionary<string, float> GetBpCardProb(int boxId)
        {
            if (_bpCardProbDic.TryGetValue(boxId, out var CatProb))
            {
                return CatProb;
            }

            return null;
        }

        //取大电机概率
        public float GetDJProp(int boxId, string key)
        {
            string k = boxId + "_" + key;

            //测试表不全时取不到的时候goback
            var prob = 0.0f;
            if (!_djProbDic.TryGetValue(k, out prob))
            {
                prob = 0.0f;
            }

            return prob;
        }

        public Dictionary<string, int> CalcAtLeastRewardBlueprint(int boxId, int league)
        {
            int boxBlueprintAmount = CfgDataCollection.GetLeagueBattleChestCfgData().GetRewardBlueprintAmountByLeague(league, boxId);

            return CalcAtLeastRwdBlueprint(boxId, boxBlueprintAmount);
        }

        //根据各蓝图概率计算保底值
        public Dictionary<string, int> CalcAtLeastRwdBlueprint(int boxId, int bpNum)
        {
            Dictionary<string, int> amounts = new Dictionary<string, int>();
            foreach (var bpCat in _bpTagList)
            {
                var bpProb = GetBlueprintProb(boxId, bpCat);

                if (bpProb > 0)
                {
                    int bpAmount = Mathf.FloorToInt(bpProb * bpNum);
                    if (bpAmount > 0)
                    {
                        amounts[bpCat] = bpAmount;
                    }
                }
            }

            return amounts;
        }

        private void ParseChestKeyData()
        {
            var dict = Json.Deserialize(ConfigDataHelper.ReadFileContent("chestKey")) as Dictionary<string, object>;
            KeyDecreaseTime = dict.TryGetInt("dt", 1);
            keyRecyleGold = dict.TryGetInt("rg", 0);
        }

        private int keyRecyleGold;

        public int GetRecyleGold()
        {
            return keyRecyleGold;
        }

        public int GetNeedKeyAmt(int leftTime)
        {
            return Mathf.CeilToInt((leftTime/(float)KeyDecreaseTime));
        }

        //计算本场战斗宝箱
        public int CalcBattleChestId(int nextOrdId, int randomValue, ref Dictionary<int, int> extraChestParam, string battleTag)
        {
            //宝箱ID
            List<int> boxIds = null;
            int assureBoxId = 11;
            
            //通过战斗tag 拿实验室宝箱概率
            if (battleTag == "pvp")
            {
                boxIds = new List<int> {12, 13, 14, 15 , 16, 17};
                assureBoxId = 11;
            }
            else if (battleTag == "boss")
            {
                boxIds = new List<int>();
                assureBoxId = 23;
            }
            else
            {
                //Log
                boxIds = new List<int>{22};          
                assureBoxId = 21;
            }
            float realProb = (randomValue % 1000) * 0.001f;
            float assureBoxProb = 1.1f;
            float assureBoxOriginalProb = 1.0f;
            int boxIdsCount = boxIds.Count;
            Dictionary<int, float> _chestProbDic = this._chestProbDic;
            for (int i = 0; i < boxIdsCount; i++)
            {
                int boxId = boxIds[i];
                if (_chestProbDic.ContainsKey(boxId))
                {
                    float originalProb = _chestProbDic[boxId];
                    float extraProb = 0.0f;
                    if (extraChestParam.ContainsKey(boxId))
                    {
                        extraProb = extraChestParam[boxId] * originalProb;
                    }

                    float realOpenBoxProb = originalProb + extraProb;
                    if (boxId == 22 && extraChestParam.ContainsKey(12))
                    {    //去掉22数据
                        realOpenBoxProb = originalProb + extraChestParam[12] * originalProb;
                    }
                    realOpenBoxProb = Mathf.Clamp01(realOpenBoxProb);
                    if (realProb < realOpenBoxProb && assureBoxProb > realOpenBoxProb)
                    {
                        assureBoxId = boxId;
                        assureBoxProb = realOpenBoxProb;
                        assureBoxOriginalProb = originalProb;
                    }
                }
            }

            for (int i = 0; i < boxIdsCount; i++)
            {
                int boxId = boxIds[i];
                if (boxId != assureBoxId)
                {
                    //去掉了22的数据改12值
                    if (boxId == 22)
                    {    
                        boxId = 12;
                    }

                    if (!extraChestParam.ContainsKey(boxId))
                    {
                        extraChestParam[boxId] = 0;
                    }
                    extraChestParam[boxId]++;
                }
                else
                {
                    //去掉了22的数据改12值
                    if (boxId == 22)
                    {    
                        boxId = 12;
                    }
                    extraChestParam[boxId] = -1 * Mathf.RoundToInt((1 - assureBoxProb) / assureBoxOriginalProb);
                }
            }

#if !ISC_RELEASE
            Debug.Log("模拟序号 " + nextOrdId + " 本次模拟结果 = " + assureBoxId + "  随机数 =  " + realProb + "     累计概率信息 = " + Json.Serialize(extraChestParam));
#endif
            return assureBoxId;
        }

        //获得宝箱开启时长
        public int GetUnlockSustain(int boxId)
        {
            int sustain = 0;
            _unlockSustainDic.TryGetValue(boxId, out sustain);
            return sustain;
        }

        //取带tag宝箱list项
        public ChestBasicCfgInfo GetChestBasicCfgInfo(int boxId)
        {
            foreach (var info in _chestInfoList)
            {
                if (info.id == boxId)
                {
                    return info;
                }
            }

            return null;
        }

        //取带tag宝箱list
        public List<ChestBasicCfgInfo> GetChestBasicCfgInfoByTag(string tag)
        {
            List<ChestBasicCfgInfo> infoList = new List<ChestBasicCfgInfo>();
            foreach (var info in _chestInfoList)
            {
                if (info.tag == tag)
                {
                    infoList.Add(info);
                }
            }

            return infoList;
        }

        public ChestBasicCfgInfo[] GetChestBasicCfgInfos()
        {
            return _chestInfoList;
        }

        //索卡概率计算
        public Dictionary<string, int> CalcSznManTreasureBlueprint(int blueprintAmount, int boxId = SznManBoxId)
        {
            //通过对应宝箱的蓝图数据  得到的蓝图这里只传B A S 剩下的按C发
            string[] bgList = new string[] {"B", "A", "S"};
            Dictionary<string, int> amounts = new Dictionary<string, int>();
            int pickedTotalAmount = 0;
            foreach (var bpCat in bgList)
            {
                var bpProp = CfgDataCollection.GetChestCfgData().GetBlueprintProb(boxId, bpCat);
                if (bpProp > 0)
                {
                    var bpAmount = Mathf.FloorToInt(bpProp * blueprintAmount);
                    if (bpAmount > 0)
                    {
                        amounts[bpCat] = bpAmount;
                        pickedTotalAmount += bpAmount;
                    }
                }
            }

            //剩余的全部为C
            if (pickedTotalAmount < blueprintAmount)
            {
                amounts["C"] = (blueprintAmount - pickedTotalAmount);
            }

            return amounts;
        }

        //是否含有抽卡概率，并且计算的宝箱内含A类以上概率
        public int HasBpCardProb(int boxId, int league, Func<bool> isBlueprintPropUnlock)
        {
            int boxBlueprintAmount = CfgDataCollection.GetLeagueBattleChestCfgData().GetRewardBlueprintAmountByLeague(league, boxId);
            return HasBpCardProbFromAmount(boxId, boxBlueprintAmount, isBlueprintPropUnlock);
        }

        public int HasBpCardProbFromAmount(int chestId, int bpAmount, Func<bool> isBlueprintPropUnlock)
        {
            if (!_bpCardProbDic.ContainsKey(chestId))
                return -1;

            if (isBlueprintPropUnlock.Invoke() == false)
                return -1;

            string[] bgList = new string[] {"C", "B", "A", "S"};
            var bpDic = CalcSznManTreasureBlueprint(bpAmount, chestId);

            var catProDic = _bpCardProbDic[chestId];
            var ret = 0f;
            for (int i = 0, length = bgList.Length; i < length; ++i)
            {
                var bg = bgList[i];
                var amount = bpDic.Get(bg, 0);
                var prb = catProDic[bg];
                var curRet = amount * prb;
                if (ret < curRet)
                {
                    ret = curRet;
                    if (ret >= 1)
                    {
                        break;
                    }
                }
            }

            if (ret >= 1)
                return 1;
            else if (ret > 0)
                return 0;
            else
                return -1;
        }
        #endregion

    }
}

/*
 * Keeps the client's record of in-app purchases and gift offers. Load parses one JSON text into
 * per-category maps, sends each top-level key that names an IAPType to its own loader, and then
 * reads the free-festival receipts and the shared per-product buy counts. The query methods
 * combine that state with product config from CfgDataCollection and the current time from
 * TimeManager to decide whether an offer can be bought, received or shown, and how long it has
 * left. Server timestamps become DateTime by adding the seconds, plus UserProfile.Zoom, to
 * TimeManager.UNIX_START. Purchase and receive calls forward to IAPManager or Client, and local
 * state changes only when a later payload reaches Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VelviVo;

namespace Dravinix
{
    /// <summary>
    /// Most categories are cleared only inside their own loader, so a category missing from a later
    /// payload keeps its earlier contents. The buy-count map is the exception: it is cleared on
    /// every payload that parses to an object.
    /// </summary>
    public class IAPRecordProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Diamond purchase state for one product. ft is the converted purchase time, and rcv is
        /// true only when the server sent rcv equal to 1.
        /// </summary>
        public class DiamondPurchase
        {
            public DateTime ft;
            public bool rcv;

            /// <summary>
            /// The first-purchase reward still applies when rcv is false, when the stored time is
            /// before refreshTm and now is past it, or when the stored time is before lastTime.
            /// Example: ft on day 1, refreshTm on day 5 and now on day 6 gives true even with rcv
            /// set.
            /// </summary>
            public bool IsFirst(DateTime nowTm,DateTime refreshTm,DateTime lastTime) => !rcv || (ft < refreshTm && nowTm > refreshTm) || ft < lastTime;
        }
        /// <summary>
        /// Purchase counts keyed by product primary key, filled from the BuyCount object.
        /// GetBuyCount reads this map, and several gift categories share it.
        /// </summary>
        private Dictionary<int, int> _buyCountDic = new Dictionary<int, int>();
        private Dictionary<int, DiamondPurchase> _diamondDic = new Dictionary<int, DiamondPurchase>();
        
        private readonly Dictionary<int, IAPRecord> _monthlyCardDic = new Dictionary<int, IAPRecord>();
        /// <summary>
        /// Maps each festival id to a list indexed by festival period. Each list entry maps a
        /// product primary key to the count bought in that period, and CanBuyHolidayGift indexes
        /// the list with the active period index.
        /// </summary>
        private Dictionary<int, List<Dictionary<int,int>>> _holidayGiftDic = new Dictionary<int, List<Dictionary<int, int>>>();
        /// <summary>
        /// Maps each festival id to per-period values indexed the same way. CanBuyFreeHolidayGift
        /// compares the active period's value with 1.
        /// </summary>
        private Dictionary<int, List<int>> _receivedFreeFestivalGift = new Dictionary<int, List<int>>();
        private readonly Dictionary<int, IAPRecord> _weeklyRecords = new Dictionary<int, IAPRecord>();
        /// <summary>
        /// Maps each upgrade offer's primary key to its converted time. Only keys above zero are
        /// stored.
        /// </summary>
        private readonly Dictionary<int, DateTime> _upgradeOffer = new Dictionary<int, DateTime>(2);
        /// <summary>
        /// Upgrade offer buy counts, read from the cnt sub-object. These counts are kept apart from
        /// _buyCountDic.
        /// </summary>
        private Dictionary<int,int> _upgradeBuyCnt = new Dictionary<int, int>(2);
        private readonly List<ChestIdData> _chestDataList = new List<ChestIdData>();
		/// <summary>
		/// Set true only when the NewPlayerGift value in the payload is exactly -1.
		/// </summary>
		public bool OncePurchasedNewPlayerBefore280 { get; set; }
		public DateTime NewPlayerGiftTime{ get; private set; }
		
		protected override void Load(string txt)
        {
            // MiniJSON yields nested Dictionary<string, object> and List<object> values. Text that
            // is not a JSON object makes dict null and leaves all state untouched.
            var dict = MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            if ( dict is not null)
            {
                foreach (KeyValuePair<string,object> kv in dict)
                {
                    // IAPChest is checked separately from the enum dispatch below, and both checks
                    // run for every key.
                    if (kv.Key.Equals("IAPChest"))
                        LoadChest(kv.Value as List<object>);
                    // Enum.IsDefined with a string matches member names exactly and
                    // case-sensitively, so only keys spelled as an IAPType name are dispatched.
                    // Other keys are ignored here.
                    if (Enum.IsDefined(typeof(IAPType), kv.Key))
                    {
                        IAPType parseValue = (IAPType) Enum.Parse(typeof(IAPType), kv.Key);
                        // The value is cast with as, so a value that is not an object arrives at
                        // the loader as null. Loaders differ in whether they accept null.
                        var iapDict = kv.Value as Dictionary<string, object>;
                        switch (parseValue)
                        {
                            case IAPType.Diamond:
                                LoadDiamond(iapDict);
                                break;
                            case IAPType.NewPlayerGift:
                                // The NewPlayerGift value is a plain number rather than an object,
                                // so it is converted directly instead of using iapDict.
                                int value = Convert.ToInt32(kv.Value);
                                OncePurchasedNewPlayerBefore280 = value == -1; 
                                // Example: a stored value of 1000 with Zoom 0 gives UNIX_START
                                // plus 1000 seconds, and a value of -1 gives one second before
                                // UNIX_START.
                                NewPlayerGiftTime = TimeManager.UNIX_START.AddSeconds(Convert.ToInt32(kv.Value) + Singleton<UserProfile>.Inst.Zoom);
                                break;
                            case IAPType.MonthlyCard:
                                LoadMonthlyCard(iapDict);
                                break;
                            case IAPType.HolidayGift:
                                LoadHolidayGift(iapDict);
                                break;
                            case IAPType.UpgradeGift:
                                LoadUpgradeOffer(iapDict);
                                break;
                            case IAPType.WeeklyCard:
                                LoadWeeklyGift(iapDict);
                                break;
                            case IAPType.NewbieGift:
                                LoadNewbieGift(iapDict);
                                break;
                            case IAPType.EquipGift:
                                LoadEquipGift(iapDict);
                                break;
                            case IAPType.FirstChargeGift:
                                LoadFirstChargeGift(iapDict);
                                break;
                            case IAPType.TriggerBlueprintGift:
	                            LoadTriggerBlueprintGift(iapDict);
	                            break;
                            case IAPType.TriggerResearchGift:
	                            LoadTriggerResearchGift(iapDict);
	                            break;
                        }
                    }
                    
                }
                
                // RcvFFG maps festival id strings to lists of numbers. The receipt map is cleared
                // only when this key is present.
                if (dict.ContainsKey("RcvFFG"))
                {
	                _receivedFreeFestivalGift.Clear();
	                foreach (var item in dict["RcvFFG"] as Dictionary<string, object>)
	                {
		                int festivalId = Convert.ToInt32(item.Key);
		                var list = item.Value as List<object>;
		                _receivedFreeFestivalGift[festivalId] = new List<int> ();
		                foreach (var k in list)
		                {
			                _receivedFreeFestivalGift[festivalId].Add(Convert.ToInt32(k));
		                }
	                }
                }
                
                // Cleared on every successful parse, so a payload without BuyCount leaves no
                // counts and GetBuyCount then returns 0 for every product.
                _buyCountDic.Clear();
                var buyDic = DataUtil.TryGetDictionary(dict, "BuyCount");
                if (buyDic != null)
                {
                    foreach (var item in buyDic)
                    {
                        // Keys go through int.Parse, so a non-numeric key throws. A repeated
                        // number overwrites the earlier count.
                        int pk = int.Parse(item.Key);
                        int cnt = Convert.ToInt32(item.Value);
                        _buyCountDic[pk] = cnt;
                    }
                }

            }
        }

        /// <summary>
        /// Rebuilds the diamond map from an object keyed by primary key, where each entry carries
        /// ft seconds and an rcv flag. Both fields are read with the indexer, so each entry must
        /// contain them.
        /// </summary>
        private void LoadDiamond(Dictionary<string, object> dict)
        {
            _diamondDic.Clear();
            foreach (KeyValuePair<string, object> kv in dict)
            {
                var itemDict = kv.Value as Dictionary<string, object>;
                int primaryKey = int.Parse(kv.Key);
                // ft is read as a 64-bit count of seconds and shifted by Zoom before being added
                // to UNIX_START.
                _diamondDic[primaryKey] = new DiamondPurchase
                {
                    ft = TimeManager.UNIX_START.AddSeconds(Convert.ToInt64(itemDict["ft"]) + Singleton<UserProfile>.Inst.Zoom),
                    rcv = Convert.ToInt32(itemDict["rcv"]) == 1
                };
            }
        }
        /// <summary>
        /// Returns the first-purchase reward from IAPProductHelper when the product exists in
        /// config and either no diamond record is held or IsFirst holds against the product's
        /// refresh and last reset times; otherwise it returns 0. A key missing from config returns
        /// 0 even when a record exists.
        /// </summary>
        public int DiamondPurchaseReward(int primaryKey)
        {
            var product=CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
            if (product == null)
            {
                return 0;
            }
            // Uses DateTime.Now, the device clock, whereas the monthly, weekly and upgrade helpers
            // use ClientTrustyNowTime.
            if (!_diamondDic.ContainsKey(primaryKey) || _diamondDic[primaryKey].IsFirst(DateTime.Now,Dravinix.IAP.IAPProductHelper.GetFirstPurchaseRefreshTime(product), Dravinix.IAP.IAPProductHelper.GetFirstPurchaseLastResetTime(product)))
            {
                return Dravinix.IAP.IAPProductHelper.GetFirstPurchaseRwd(product);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Public, so monthly cards can also be refreshed outside Load. A null dict leaves the map
        /// empty, and RTime and ETime are read with TryGetInt and passed to IAPRecord.
        /// </summary>
        public void LoadMonthlyCard(Dictionary<string, object> dict)
        {
            _monthlyCardDic.Clear();
            if (dict is null) return;
            foreach (var kv in dict)
            {
                var item = kv.Value as Dictionary<string, object>;
                var record = new IAPRecord(int.Parse(kv.Key), DataUtil.TryGetInt(item, "RTime"),
                    DataUtil.TryGetInt(item, "ETime"));
                _monthlyCardDic[record.primaryKey] = record;

            }
        }
        /// <summary>
        /// A product with no record reports CanBuy. The loop is a linear scan that acts as a key
        /// lookup.
        /// </summary>
        public IAPStatus MonthlyStatus(int primaryKey)
        {
            foreach (var item in _monthlyCardDic)
                if (item.Key == primaryKey)
                    return item.Value.GetIAPStatus();
            return IAPStatus.CanBuy;
        }
        /// <summary>
        /// Applies the same rule as MonthlyStatus and compares the result with status, so asking
        /// about CanBuy for an unknown key gives true.
        /// </summary>
        public bool MonthlyCardIsStatus(int primaryKey, IAPStatus status)
        {
            foreach (var item in _monthlyCardDic)
                if (item.Key == primaryKey)
                    return item.Value.GetIAPStatus() == status;
            return IAPStatus.CanBuy == status;
        }
        /// <summary>
        /// Returns the smaller of the whole days from receiveTime to endTime and the whole days
        /// from now to endTime plus one. Example: a span of 30 days with 5.5 days left gives
        /// min(30, 5 + 1) = 6. An unknown key gives 0.
        /// </summary>
        public int MonthlyRemainingTimes(int primaryKey)
        {
            foreach (var item in _monthlyCardDic)
                if (item.Key == primaryKey)
                {
                    var pro = item.Value;
                    var TotalLeft=(pro.endTime - pro.receiveTime).Days;
                    // TimeSpan.Days truncates toward zero, so a time less than one day past
                    // endTime still yields 1.
                    var LeftTimes=(pro.endTime - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).Days+1;
                    var MinTime=Math.Min(TotalLeft, LeftTimes);
                    return MinTime;
                }
            return 0;
        }

        public bool AnyMonthlyCardCanReceive()
        {
            foreach (var product in _monthlyCardDic)
                if(product.Value.GetIAPStatus() == IAPStatus.CanReceive)
                {
                    return true;
                }
            return false;
        }
		#region HolidayGift

        /// <summary>
        /// Reads the cnt object, which maps a festival id to a list with one object per period,
        /// each mapping primary key to count. A null dict leaves the earlier map untouched, while a
        /// dict without cnt empties it.
        /// </summary>
        void LoadHolidayGift(Dictionary<string, object> dict)
        {
	        if (dict != null)
	        {
		        _holidayGiftDic.Clear();
		        if (dict.ContainsKey("cnt"))
		        {
			        var dic = dict["cnt"] as Dictionary<string, object>;
			        if (dic != null)
			        {
				        foreach (var item in dic)
				        {
					        int festivalId = Convert.ToInt32(item.Key);
					        var list = item.Value as List<object>;
					        _holidayGiftDic[festivalId] = new List<Dictionary<int, int>>();
					        for (int i = 0; i < list.Count; i++)
					        {
						        // A list entry that is not an object still adds an empty period
						        // map, so later period indices stay aligned.
						        var pDic = new Dictionary<int, int>();
						        _holidayGiftDic[festivalId].Add(pDic);
						        var j_dic = list[i] as Dictionary<string, object>;
						        if (j_dic != null)
						        {
							        foreach ( var value in j_dic)
							        {
								        pDic.Add(Convert.ToInt32(value.Key),Convert.ToInt32(value.Value));
							        }
						        }
						        
					        }
				        }
			        }
		        }
	        }
        }
        
        /// <summary>
        /// Returns false only for a product missing from config, or when the count bought in the
        /// festival's active period has reached LimitCnt. A LimitCnt of 0 or less means no limit,
        /// and limitCnt then stays 0. Example: LimitCnt 3 with 2 bought gives boughtCnt 2, limitCnt
        /// 3 and true.
        /// </summary>
        public bool CanBuyHolidayGift(int festivalId, int primaryKey, out int boughtCnt, out int limitCnt)
        {
	        boughtCnt = 0;
	        limitCnt = 0;
	        var product = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
	        if (product == null)
	        {
		        return false;
	        }

	        if (product.LimitCnt > 0)
	        {
		        limitCnt = product.LimitCnt;
		        if (_holidayGiftDic.ContainsKey(festivalId))
		        {
			        // The active period index comes from festival config, so counts from other
			        // periods are ignored. A period beyond the stored list means nothing has been
			        // bought yet.
			        int actPeroidIndex =	CfgDataCollection.GetIAPFestivalGiftCfgData().GetActiveFestivalPeroidIndex(festivalId);
			        if (_holidayGiftDic[festivalId].Count > actPeroidIndex)
			        {
				        if (_holidayGiftDic[festivalId][actPeroidIndex].ContainsKey(primaryKey))
				        {
					        int cnt = _holidayGiftDic[festivalId][actPeroidIndex][primaryKey];
					        boughtCnt = cnt;
					        return cnt < product.LimitCnt;
				        }
			        }
		        }
	        }

	        return true;
        }

        //本周期是否可领取免费礼包
        public bool CanBuyFreeHolidayGift(int festivalId)
        {
	        // Reads the value stored for the active period, where 1 or more means the free gift
	        // was taken. A missing festival or period means the gift is still available.
	        if (_receivedFreeFestivalGift.ContainsKey(festivalId))
	        {
		        int actPeroidIndex =	CfgDataCollection.GetIAPFestivalGiftCfgData().GetActiveFestivalPeroidIndex(festivalId);
		        if (_receivedFreeFestivalGift[festivalId].Count > actPeroidIndex)
		        {
			        int cnt = _receivedFreeFestivalGift[festivalId][actPeroidIndex];
			        return cnt < 1;
		        }
	        }
	        return true;
        }

        #endregion
        
        /// <summary>
        /// Sends the open request through Client.BlockedRequest without returning its task, so the
        /// caller is not told when it finishes. Chest data here changes only on a later Load.
        /// </summary>
        public void OpenChest(int chestId)
        {
            Client.BlockedRequest("StoreLogic:OpenIAPChest", chestId);
        }

		#region WeeklyGift

        /// <summary>
        /// t and et are parsed with TryParse from the values' text, so a value that cannot be
        /// parsed becomes 0. Entries whose value is not an object are skipped.
        /// </summary>
        void LoadWeeklyGift(Dictionary<string, object> dict)
        {
            _weeklyRecords.Clear();
            if (dict is null) return;
            foreach (var kv in dict)
            {
                var item = kv.Value as Dictionary<string, object>;
                if (item is not null)
                {
                    int.TryParse(item["t"].ToString(), out var t);
                    int.TryParse(item["et"].ToString(), out var endT);
                    _weeklyRecords[int.Parse(kv.Key)] = new IAPRecord(int.Parse(kv.Key), t,endT);
                }

            }
        }

        /// <summary>
        /// Uses the same default as MonthlyStatus: a product with no weekly record reads as CanBuy.
        /// </summary>
        public IAPStatus WeeklyStatus(int primaryKey)
        {
            foreach (var item in _weeklyRecords)
                if (item.Key == primaryKey)
                    return item.Value.GetIAPStatus();
            return IAPStatus.CanBuy;
        }
        
        public bool WeeklyCardIsStatus(int primaryKey, IAPStatus status)
        {
            foreach (var item in _weeklyRecords)
                if (item.Key == primaryKey)
                    return item.Value.GetIAPStatus() == status;
            return IAPStatus.CanBuy == status;
        }

        /// <summary>
        /// Lists every weekly primary key whose record currently reports CanReceive, in dictionary
        /// enumeration order.
        /// </summary>
        public List<int> GetCanReceiveWeeklyPrimaryKey()
        {
            return _weeklyRecords.Where(kv => kv.Value.GetIAPStatus() == IAPStatus.CanReceive).Select(kv => kv.Key).ToList();
        }

        /// <summary>
        /// Maps the primary key's decimal text to a store product id through ProductIdCfgData and
        /// starts the purchase. Weekly records change only when a new payload reaches Load.
        /// </summary>
        public void PurchaseWeeklyGift(int primaryKey)
        {
            IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID(primaryKey.ToString()));
        }
        /// <summary>
        /// Returns the blocked request's task, so the caller can await the server's result.
        /// </summary>
        public UniTask<JsonRPCResult> ReceiveWeeklyGift(int primaryKey)
        {
            return Client.BlockedRequest("StoreLogic:ReceiveWeeklyGift", primaryKey);
        }
        
        /// <summary>
        /// Uses the same day arithmetic as MonthlyRemainingTimes, applied to weekly records.
        /// </summary>
        public int WeeklyRemainsTimes(int primaryKey)
        {
            foreach (var item in _weeklyRecords)
                if (item.Key == primaryKey)
                {
                    var pro = item.Value;
                    var TotalLeft=(pro.endTime - pro.receiveTime).Days;
                    var LeftTimes=(pro.endTime - MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime).Days+1;
                    return Math.Min(TotalLeft, LeftTimes);
                }
            return 0;
        }

        #endregion

		#region UpgradeGift
        
        /// <summary>
        /// The payload mixes a cnt object of buy counts with numeric keys that each hold a
        /// timestamp. Keys that do not parse to a positive number are skipped, because TryParse
        /// leaves primaryKey at 0.
        /// </summary>
        void LoadUpgradeOffer(Dictionary<string, object> dict)
        {
            _upgradeOffer.Clear();
            _upgradeBuyCnt.Clear();
            if (dict is null) return;
            foreach (var kv in dict)
            {
                if (kv.Key.Equals("cnt"))
                {
                    foreach (var cntItem in kv.Value as Dictionary<string, object>)
                    {
                        _upgradeBuyCnt[int.Parse(cntItem.Key)] = Convert.ToInt32(cntItem.Value);
                    }
                    continue;
                }
                
                int primaryKey;
                int.TryParse(kv.Key, out primaryKey);
                if (primaryKey > 0)
                {
                    int t = Convert.ToInt32(kv.Value);
                    _upgradeOffer[primaryKey] = TimeManager.UNIX_START.AddSeconds(t + Singleton<UserProfile>.Inst.Zoom);
                }
            }
        }

        /// <summary>
        /// Returns the dictionary's live key view rather than a copy, so it changes with the next
        /// LoadUpgradeOffer.
        /// </summary>
        public Dictionary<int, DateTime>.KeyCollection GetUpgradeOffer() => _upgradeOffer.Keys;

        public int GetUpgradeOfferBuyCnt(int primaryKey)
        {
            int cnt = 0;
            _upgradeBuyCnt.TryGetValue(primaryKey, out cnt);
            return cnt;
        }

        /// <summary>
        /// Reports Purchased only when the stored time falls on the same day as now and the upgrade
        /// buy count has reached the product's LimitCnt. On any other day the offer reads as CanBuy
        /// again. Example: LimitCnt 1 with one buy recorded today gives Purchased, and the same
        /// record tomorrow gives CanBuy.
        /// </summary>
        public IAPStatus UpgradeOfferStatus(int primaryKey)
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            foreach (var item in _upgradeOffer)
            {
                if (item.Key == primaryKey)
                {
                    var time = item.Value;
                    var max = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey).LimitCnt;
                    return TimeUtil.IsSameDay(time, now) && GetUpgradeOfferBuyCnt(primaryKey) >= max ? IAPStatus.Purchased : IAPStatus.CanBuy;
                }
            }
            return IAPStatus.CanBuy;
        }
        
        /// <summary>
        /// Applies the UpgradeOfferStatus rule and compares the result with status. A key with no
        /// stored time matches only CanBuy.
        /// </summary>
        public bool UpgradeOfferIsStatus(int primaryKey, IAPStatus status)
        {
            var now = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
            foreach (var item in _upgradeOffer)
            {
                if (item.Key == primaryKey)
                {
                    var time = item.Value;
                    var max = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey).LimitCnt;
                    return (TimeUtil.IsSameDay(time, now) && GetUpgradeOfferBuyCnt(primaryKey) >= max
                        ? IAPStatus.Purchased
                        : IAPStatus.CanBuy) == status;
                }
            }
            return IAPStatus.CanBuy == status;
        }

        public void PurchaseUpgradeOffer(int primaryKey)
        {
            IAPManager.PurchaseProduct(CfgDataCollection.GetProductIdCfgData().FindProductID(primaryKey.ToString()));
        }

        #endregion
        
        
        /// <summary>
        /// A null list keeps the earlier chests. Otherwise the list is rebuilt from entries whose
        /// chestId and rank are parsed from text, with values that cannot be parsed becoming 0.
        /// </summary>
        void LoadChest(List<object> chestList)
        {
            if (chestList is null) return;
            _chestDataList.Clear();
            foreach (var chest in chestList)
            {
                var chestDict = chest as Dictionary<string, object>;
                int.TryParse(chestDict["chestId"].ToString(), out var chestId);
                int.TryParse(chestDict["rank"].ToString(), out var rank);
                _chestDataList.Add(new ChestIdData(chestId, rank));
            }
        }
        /// <summary>
        /// Returns the internal list itself, so callers see later reloads and any change they make
        /// alters this profile's data.
        /// </summary>
        public List<ChestIdData> GetAllChestData()
        {
            return _chestDataList;
        }

        #region NewPlayerGift

        /// <summary>
        /// Looks up the NewPlayerGift product at this index in config and allows purchase while its
        /// shared buy count is zero or below.
        /// </summary>
        public bool CanBuyNewPlayerGift(int index)
        {
            var iapConfig = CfgDataCollection.GetIAPProductCfgData().GetIAPProduct(IAPType.NewPlayerGift, index);
            return GetBuyCount(iapConfig.PrimaryKey) <= 0;
        }

        /// <summary>
        /// Returns the seconds from DateTime.Now until seven days after the date part of the
        /// account's CreateAt text. The result is negative once that moment has passed, and 0 when
        /// CreateAt does not parse. Example: an account created at 15:00 on day 1 gets a deadline
        /// at midnight starting day 8.
        /// </summary>
        public double GetNewPlayerGiftLeftTime()
        {
            DateTime time;
            if (DateTime.TryParse(Singleton<UserProfile>.Inst.CreateAt, out time))
            {
                return (time.Date.AddDays(7) - DateTime.Now).TotalSeconds;
            }
            return 0;
        }

        /// <summary>
        /// Checks indices 0 through 3 and stops at the first buyable gift.
        /// </summary>
        public bool HasNewPlayerGiftCanBuy()
        {
            for (int i = 0; i < 4; i++)
            {
                if (CanBuyNewPlayerGift(i))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion


		#region NewbieGift

		public string SelectPlaneCode { get; private set; }
		/// <summary>
		/// Primary key of the newbie optional gift. Its decimal text is also the payload key read
		/// into newbieGiftTime, so changing this value changes which key is read.
		/// </summary>
		public int newbieOptionalGift = 312;
		/// <summary>
		/// Raw server timestamp in seconds, kept unconverted and compared directly with
		/// ServerTimestamp.
		/// </summary>
		public int newbieGiftTime { get; private set; }

		/// <summary>
		/// Count of planes already selected, read from spc.
		/// </summary>
		int _selectPlanesCnt;
		/// <summary>
		/// Raw rt timestamp in seconds, where 0 is treated as no receive time by IsReceiveSameDay.
		/// </summary>
		int _receiveTime;

		void LoadNewbieGift(Dictionary<string, object> dataDic)
		{
			_selectPlanesCnt = DataUtil.TryGetInt(dataDic, "spc");
			_receiveTime = DataUtil.TryGetInt(dataDic, "rt");
			SelectPlaneCode = DataUtil.TryGetString(dataDic, "sp");
			newbieGiftTime = DataUtil.TryGetInt(dataDic, newbieOptionalGift.ToString());
		}

		/// <summary>
		/// A receive time of 0 counts as the same day, so a player with no receive time gets true.
		/// Otherwise the rt seconds, shifted by Zoom, are compared by calendar day with
		/// ClientTrustyNowTime.
		/// </summary>
		public bool IsReceiveSameDay()
		{
			if (_receiveTime == 0)
			{
				return true;
			}
			
			DateTime svrDateTime = MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime;
			DateTime rtDateTime = TimeManager.UNIX_START.AddSeconds(_receiveTime + Singleton<UserProfile>.Inst.Zoom);
			return TimeManager.IsSameDay(svrDateTime, rtDateTime);
		}

		/// <summary>
		/// Remaining seconds are OfferDuringTime minus (ServerTimestamp minus newbieGiftTime).
		/// Example: duration 259200, offer time 1000 and server time 87400 give 259200 - 86400 =
		/// 172800.
		/// </summary>
		public double GetNewbieGiftLeftTime()
		{
			IAPProduct product = CfgDataCollection.GetIAPProductCfgData()
				.GetProductByPrimaryKey(newbieOptionalGift);
			return product.OfferDuringTime - (MonoSingleton<TimeManager>.Inst.ServerTimestamp - newbieGiftTime);
		}

		/// <summary>
		/// Buyable only while the gift has no recorded buy and at least one listed plane is not yet
		/// owned.
		/// </summary>
		public bool CanBuyNewbiePlaneGift()
		{
			return CanBuyNewbieGift() && HasNewbiePlaneToSelect();
		}

		public bool CanBuyNewbieGift()
		{
			return GetBuyCount(newbieOptionalGift) <= 0;
		}

		/// <summary>
		/// Splits the comma-separated plane list from misc config and stops at the first plane not
		/// owned. A list of planes that are all owned gives false.
		/// </summary>
		public bool HasNewbiePlaneToSelect()
		{
			string[] planes = CfgDataCollection.GetMiscCfgData().NewbieOptionalPlane.Split(',');
			bool ownedAllPlanes = true;
			foreach (string item in planes)
			{
				if (ProfileMgr.PlaneProfile.IsPlaneOwned(item) == false)
				{
					ownedAllPlanes = false;
					break;
				}
			}

			return !ownedAllPlanes;
		}

		//剩余可选机型数量 > 已选择的机型数量就是有内容可领取
		public bool CanReceiveNewbiePlane()
		{
			// Example: a buy count of 2 with 1 plane selected gives true, while 1 and 1 gives
			// false.
			return GetBuyCount(newbieOptionalGift) > _selectPlanesCnt;
		}

		//计算读秒滚动显示条件：条件1/条件2的任意一个成立
		public bool ShowNewbiePlaneScrollTip()
		{
			// 条件1
			// 免费机型尚未选择（选择个数小于指定礼包的总个数）
			// 限购尚未超过48小时（计算：当前服务器时间-RT）
			// 倒计时未结束

			// 条件2
			// 新手礼包-机型购买次数为0
			// 倒计时未结束
			bool newbiePlaneIAPInPeriod = (this.GetNewbieGiftLeftTime() > 0d);
			// 172800 seconds is 48 hours. diffTime uses the raw server timestamp rather than a
			// Zoom-shifted DateTime.
			double diffTime = MonoSingleton<TimeManager>.Inst.ServerTimestamp - this.newbieGiftTime;
			// The second branch shows the tip for a gift never bought, regardless of the 48-hour
			// window.
			bool newbiePlaneIAPInShow = (this.CanReceiveNewbiePlane() && newbiePlaneIAPInPeriod && diffTime <= 172800) ||
			                            (this.GetBuyCount(newbieOptionalGift) == 0);
			// IsNewbiePlaneIAPInPeriod repeats the newbiePlaneIAPInPeriod test, so the period
			// check also gates the second branch.
			return newbiePlaneIAPInShow && IsNewbiePlaneIAPInPeriod();
		}

		public bool IsNewbiePlaneIAPInPeriod()
		{
			// 机型IAP是否在活动期间
			return GetNewbieGiftLeftTime() > 0;
		}

		#endregion


		#region EquipGift

		/// <summary>
		/// Tier index at which GetEquipIapByPosIdx starts scanning, read from passNum.
		/// </summary>
		public int PassNum { get; private set; }

		/// <summary>
		/// Start of the newbie equip offer, read under the text of newbieEquipPrimaryKey. equipTime
		/// is the start of the regular offer, read from t, and both feed GetEquipGiftLeftTime.
		/// </summary>
		DateTime newbieEquipTime;
		public int newbieEquipPrimaryKey = 313;
		DateTime equipTime;

		/// <summary>
		/// Holds one list per tier with one primary key per position. natList holds each tier's cat
		/// value under the same index.
		/// </summary>
		List<List<int>> iapList = new List<List<int>>(4);
		List<int> natList = new List<int>();

		/// <summary>
		/// iapList is rebuilt only when an iap list is present, so an absent iap key keeps the old
		/// tiers while natList, PassNum and both times are replaced. Entries that are not lists are
		/// skipped, which shifts later tiers down one index.
		/// </summary>
		void LoadEquipGift(Dictionary<string, object> dataDic)
		{
			newbieEquipTime = TimeManager.UNIX_START.AddSeconds(
				DataUtil.TryGetInt(dataDic, newbieEquipPrimaryKey.ToString()) + Singleton<UserProfile>.Inst.Zoom);
			equipTime = TimeManager.UNIX_START.AddSeconds(
				DataUtil.TryGetInt(dataDic, "t") + Singleton<UserProfile>.Inst.Zoom);
			natList = DataUtil.TryGetIntList(dataDic, "nat");
			PassNum = DataUtil.TryGetInt(dataDic, "passNum");
			var iapListData = DataUtil.TryGetList(dataDic, "iap");
			if (iapListData != null)
			{
				iapList.Clear();
				for (int i = 0; i < iapListData.Count; i++)
				{
					var item = iapListData[i] as List<object>;
					if (item != null)
					{
						iapList.Add(item.ConvertAll(Convert.ToInt32));
					}
				}
			}
		}

		/// <summary>
		/// Returns false once the shared buy count reaches the product's LimitCnt. Example:
		/// LimitCnt 1 with one buy recorded gives false.
		/// </summary>
		public bool CanBuyEquipGift(int primaryKey)
		{
			int max = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey).LimitCnt;
			if (this.GetBuyCount(primaryKey) >= max)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The newbie case checks one fixed product. The regular case checks positions 0 to 2, each
		/// resolved to its current tier's product, and returns true at the first buyable one.
		/// </summary>
		public bool HasEquipGiftCanBuy(bool isNewbie)
		{
			if (isNewbie)
			{
				return CanBuyEquipGift(newbieEquipPrimaryKey);
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					int nat = 1;
					if (CanBuyEquipGift(GetEquipIapByPosIdx(i, out nat)))
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Starts with tier 0's key and cat 1, then walks tiers from PassNum up to natList.Count -
		/// 1, taking each tier's key and cat and stopping at the first one still buyable. If none
		/// is buyable, the last tier scanned wins. Example: PassNum 1 with three tiers, tier 1 sold
		/// out and tier 2 buyable returns tier 2's key with natList[2].
		/// </summary>
		public int GetEquipIapByPosIdx(int posId, out int cat)
		{
			int iap = iapList[0][posId];
			cat = 1;
			for (int i = PassNum; i < natList.Count; i++)
			{
				iap = iapList[i][posId];
				cat = natList[i];
				if (CanBuyEquipGift(iapList[i][posId]))
				{
					break;
				}
			}

			return iap;
		}

		/// <summary>
		/// Returns one day, 86400 seconds, minus the time elapsed since the chosen offer start. The
		/// result is negative once the day has passed.
		/// </summary>
		public double GetEquipGiftLeftTime(bool isNewbie)
		{
			return 86400d - (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime -
			                 (isNewbie ? newbieEquipTime : equipTime)).TotalSeconds;
		}

		#endregion

		#region FirstChargeGift

		/// <summary>
		/// Primary key of the current first-charge gift, or 0 when none is loaded. The start time
		/// comes from the same payload entry.
		/// </summary>
		int _firstChargeGiftKey;
		DateTime _firstChargeGiftStartTime;

		/// <summary>
		/// Each entry maps a primary key to a start timestamp. With several entries the last one
		/// enumerated wins, because every iteration overwrites both fields.
		/// </summary>
		void LoadFirstChargeGift(Dictionary<string, object> dataDic)
		{
			_firstChargeGiftKey = 0;
			foreach (var item in dataDic)
			{
				var t = DataUtil.TryGetDouble(dataDic, item.Key);
				_firstChargeGiftKey = int.Parse(item.Key);
				_firstChargeGiftStartTime =
					TimeManager.UNIX_START.AddSeconds(t + Singleton<UserProfile>.Inst.Zoom);
			}
		}

		public bool CanBuyFirstChargeGift()
		{
			// Key 0 means no gift was loaded, and returning here skips the config lookup in
			// GetFirstChargeGiftLeftTime.
			if (_firstChargeGiftKey.Equals(0))
			{
				return false;
			}
			return GetBuyCount(_firstChargeGiftKey) == 0 && GetFirstChargeGiftLeftTime() > 0;
		}

		/// <summary>
		/// 首充礼包剩余秒数
		/// </summary>
		/// <param name="duration">有效时长用默认配表，付费时传参</param>
		/// <returns></returns>
		public double GetFirstChargeGiftLeftTime(int duration = -1)
		{
			// A negative duration, the default, takes OfferDuringTime from the current gift's
			// config. Example: duration 3600 with 600 seconds elapsed since the start gives 3000.
			if (duration < 0)
			{
				var config = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(_firstChargeGiftKey);
				duration = config.OfferDuringTime;
			}

			return duration - (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime - _firstChargeGiftStartTime)
				.TotalSeconds;
		}

		#endregion

		#region TriggerBlueprint

		//{"331":1663644626,"332":1663730304}
		Dictionary<string, DateTime> _triggerBlueprintGiftTime = new Dictionary<string, DateTime>();
		/// <summary>
		/// Local trigger times in raw seconds per primary key. The field stays null until the
		/// GiftTriggerTime property first loads it, so reads go through the property.
		/// </summary>
		Dictionary<int, double> giftTriggerTime;

		/// <summary>
		/// The first access creates the map and fills it from LocalUserProfile under
		/// GiftTriggerTime. Later accesses return the same instance.
		/// </summary>
		private Dictionary<int, double> GiftTriggerTime
		{
			get
			{
				if (giftTriggerTime == null)
				{
					giftTriggerTime = new Dictionary<int, double>();
					ProfileMgr.LocalUserProfile.LoadDic("GiftTriggerTime", giftTriggerTime);
				}

				return giftTriggerTime;
			}
		}

		/// <summary>
		/// Takes the server trigger time from the blueprint map, else from the research map, else
		/// DateTime.Now. It then converts that time back to raw seconds, stores it and saves the
		/// whole map locally.
		/// </summary>
		public void SetGiftTriggerTime(int primaryKey)
		{
			DateTime t = DateTime.Now;
			string pk = primaryKey.ToString();
			if (_triggerBlueprintGiftTime.ContainsKey(pk))
			{
				t = _triggerBlueprintGiftTime[pk];
			}
			else if (_triggerResearchGiftTime.ContainsKey(pk))
			{
				t = _triggerResearchGiftTime[pk];
			}

			// Inverts the UNIX_START plus Zoom conversion used by the loaders, so
			// GetGiftTriggerTime can rebuild the same DateTime.
			double timestamp = (t - TimeManager.UNIX_START).TotalSeconds -
			                   Singleton<UserProfile>.Inst.Zoom;
			if (GiftTriggerTime.ContainsKey(primaryKey))
			{
				GiftTriggerTime[primaryKey] = timestamp;
			}
			else
			{
				GiftTriggerTime.Add(primaryKey, timestamp);
			}

			// Saves the backing field directly, which is non-null here because the property was
			// accessed just above.
			ProfileMgr.LocalUserProfile.SaveDic("GiftTriggerTime", giftTriggerTime);
		}

		/// <summary>
		/// Rebuilds the saved trigger time, or returns DateTime.Now when none is saved, which makes
		/// the elapsed time close to zero.
		/// </summary>
		DateTime GetGiftTriggerTime(int primaryKey)
		{
			if (GiftTriggerTime.ContainsKey(primaryKey))
			{
				return TimeManager.UNIX_START.AddSeconds(GiftTriggerTime[primaryKey] + Singleton<UserProfile>.Inst.Zoom);
			}

			return DateTime.Now;
		}

		//解锁蓝图礼包服务器记录时间戳
		void LoadTriggerBlueprintGift(Dictionary<string, object> dataDic)
		{
			// Each entry maps primary key text to a trigger timestamp. Keys stay strings, so
			// lookups elsewhere use primaryKey.ToString().
			_triggerBlueprintGiftTime.Clear();
			if (dataDic == null)
				return;
			foreach (var item in dataDic)
			{
				var t = DataUtil.TryGetDouble(dataDic, item.Key);
				_triggerBlueprintGiftTime.Add(item.Key,
					TimeManager.UNIX_START.AddSeconds(t + Singleton<UserProfile>.Inst.Zoom));
			}
		}

		//返回最近可购买的礼包primaryKey，没有返回0
		public int GetActiveTriggerBlueprintGiftKey()
		{
			// Walks the triggered gifts in enumeration order and returns the first one whose
			// window is open with buys below LimitCnt, or whose limit is reached with its trigger
			// time falling today. Example: OfferDuringTime 7200, triggered 3600 seconds ago, with
			// 0 buys and LimitCnt 1 returns that key.
			foreach (var item in _triggerBlueprintGiftTime)
			{
				int pk = int.Parse(item.Key);
				var config = CfgDataCollection.GetIAPProductCfgData()
					.GetProductByPrimaryKey(pk);
				var cnt = GetBuyCount(pk);
				var outTimeLimit = (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime - item.Value).TotalSeconds;
				var trib = outTimeLimit < config.OfferDuringTime;
				// Blueprint gifts count buys with the shared map, whereas research gifts use their
				// own ct counts.
				var bought = cnt >= config.LimitCnt;
				//限时内未购买
				if (trib && !bought)
				{
					return pk;
				}

				//限制次数已购，当天返回
				if (bought && TimeUtil.IsSameDay(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime,
					    item.Value))
				{
					return pk;
				}
			}
			return 0;
		}

		public bool CanTriggerBlueprint(string primaryKey)
		{
			// Requires user level 7 or higher, no earlier trigger of this key, and no blueprint
			// gift currently active, so only one is offered at a time.
			if (Singleton<UserProfile>.Inst.Level < 7)
			{
				return false;
			}

			if (_triggerBlueprintGiftTime.ContainsKey(primaryKey))
			{
				return false;
			}

			return GetActiveTriggerBlueprintGiftKey() == 0;
		}

		public bool CanPopTriggerBlueprint(int popedMask)
		{
			int key = GetActiveTriggerBlueprintGiftKey();
			if (key == 0)
			{
				return false;
			}

			if (GetBuyCount(key) > 0)
			{
				return false;
			}

			// Bit (key - 330) of popedMask marks a gift already shown. Example: key 332 tests mask
			// 4.
			if ((popedMask & (1 << (key - 330))) == 0)
			{
				return true;
			}

			return false;
		}
		
		//返回并更新popedMask，每天对当前的礼包只弹一次
		public int GetTriggerBlueprintPopedKey(ref int popedMask)
		{
			int key = GetActiveTriggerBlueprintGiftKey();
			if (key == 0)
			{
				return 0;
			}
			
			int mask = 1 << (key - 330);
			if ((popedMask & mask) == 0)
			{
				// Adding the mask only when its bit is clear has the same effect as OR-ing it in.
				// The key is returned whether or not it was already marked.
				popedMask = popedMask + mask;
			}
			return key;
		}

		/// <summary>
		/// Below the limit, the countdown runs from the server trigger time; once the limit is
		/// reached, it runs from the locally saved trigger time. A non-negative duration overrides
		/// OfferDuringTime.
		/// </summary>
		public double GetTriggerBlueprintGiftLeftTime(int primaryKey, int duration = -1)
		{
			var config = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
			if (duration < 0)
			{
				duration = config.OfferDuringTime;
			}

			if (GetBuyCount(primaryKey) < config.LimitCnt)
			{
				return duration - (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime -
				                   _triggerBlueprintGiftTime[primaryKey.ToString()]).TotalSeconds;
			}
			else
			{
				return duration - (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime -
				                   GetGiftTriggerTime(primaryKey))
					.TotalSeconds;
			}
		}

		#endregion

		#region TriggerResearch

		Dictionary<string, DateTime> _triggerResearchGiftTime = new Dictionary<string, DateTime>();
		/// <summary>
		/// Buy counts from each research entry's ct value, keyed by primary key text.
		/// </summary>
		Dictionary<string, int> _triggerResearchGiftCnt = new Dictionary<string, int>();

		/// <summary>
		/// Each entry is an object holding t, the trigger seconds, and ct, the buy count. A key
		/// with no saved local trigger time gets one. If the count is 0 and the server time differs
		/// from the saved time, the saved time is rewritten and the gift's pop bit is cleared so it
		/// can pop again.
		/// </summary>
		void LoadTriggerResearchGift(Dictionary<string, object> dataDic)
		{
			_triggerResearchGiftTime.Clear();
			_triggerResearchGiftCnt.Clear();
			if (dataDic == null)
				return;
			foreach (var item in dataDic)
			{
				var itemDict = item.Value as Dictionary<string, object>;
				//服务器记录解锁时间
				var t = DataUtil.TryGetDouble(itemDict, "t");
				DateTime triggerTime =
					TimeManager.UNIX_START.AddSeconds(t + Singleton<UserProfile>.Inst.Zoom);
				// SetGiftTriggerTime below looks up this map to choose the time to save, so the
				// entry must be added first.
				_triggerResearchGiftTime.Add(item.Key, triggerTime);
				//已购买次数
				int buyCnt = DataUtil.TryGetInt(itemDict, "ct");
				_triggerResearchGiftCnt.Add(item.Key, buyCnt);
				//更新本地免费礼包解锁时间记录
				int pk = int.Parse(item.Key);
				//第一次解锁礼包，设置时间
				if (!GiftTriggerTime.ContainsKey(pk))
				{
					SetGiftTriggerTime(pk);
				}
				//更换免费礼包
				else if (buyCnt == 0 && triggerTime != GetGiftTriggerTime(pk))
				{
					SetGiftTriggerTime(pk);
					//清理弹窗标记
					int triggerResearchPopedMask = MonoSingletonAC<VelviVo.AutoPopPageManager>.Inst.TriggerResearchPopedMask;
					// Example: key 336 gives mask 4. The mask is subtracted only when its bit is
					// set, so the subtraction cannot borrow into other bits.
					int mask = 1 << (pk - 334);
					if ((triggerResearchPopedMask & mask) == mask)
					{
						MonoSingletonAC<VelviVo.AutoPopPageManager>.Inst.TriggerResearchPopedMask -= mask;
					}
				}
			}
		}
		
		/// <summary>
		/// Follows the CanPopTriggerBlueprint rule, but with research buy counts and bit (key -
		/// 334).
		/// </summary>
		public bool CanPopTriggerResearchGift(int popedMask)
		{
			int key = GetActiveTriggerResearchGiftKey();
			if (key == 0)
			{
				return false;
			}

			if (GetTriggerResearchGiftCnt(key) > 0)
			{
				return false;
			}

			var mask = 1 << (key - 334);//334触发研究免费礼包
			if ((popedMask & mask) == 0)
			{
				return true;
			}

			return false;
		}
		//返回并更新popedMask，每天对当前的礼包只弹一次
		public int GetTriggerResearchPopedKey(ref int popedMask)
		{
			// Unlike GetTriggerBlueprintPopedKey, this returns 0 when the bit was already set, so
			// a gift is reported only on the call that marks it.
			int key = GetActiveTriggerResearchGiftKey();
			if (key == 0)
			{
				return 0;
			}
			
			var mask = 1 << (key - 334);
			if ((popedMask & mask) == 0)
			{
				popedMask = popedMask + mask;
				return key;
			}
			return 0;
		}

		/// <summary>
		/// Mirrors GetTriggerBlueprintGiftLeftTime, choosing the countdown start by the research
		/// buy count.
		/// </summary>
		public double GetTriggerResearchGiftLeftTime(int primaryKey, int duration = -1)
		{
			var config = CfgDataCollection.GetIAPProductCfgData().GetProductByPrimaryKey(primaryKey);
			if (duration < 0)
			{
				duration = config.OfferDuringTime;
			}

			if (GetTriggerResearchGiftCnt(primaryKey) < config.LimitCnt)
			{
				return duration -
				       (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime -
				        _triggerResearchGiftTime[primaryKey.ToString()]).TotalSeconds;
			}
			else
			{
				return duration -
				       (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime -
				        GetGiftTriggerTime(primaryKey))
				       .TotalSeconds;
			}
		}

		//返回最近可购买的礼包primaryKey，没有返回0
		public int GetActiveTriggerResearchGiftKey(bool includePurchased=true)
		{
			// Uses the same selection as the blueprint version, but skips keys missing from config
			// and counts buys from ct. With includePurchased false, it also ignores gifts that
			// sold out today.
			foreach (var item in _triggerResearchGiftTime)
			{
				int pk = int.Parse(item.Key);
				var config = CfgDataCollection.GetIAPProductCfgData()
					.GetProductByPrimaryKey(pk);
				if (config != null)
				{
					var cnt = GetTriggerResearchGiftCnt(pk);
					var outTimeLimit = (MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime - item.Value).TotalSeconds;
					var trib = outTimeLimit < config.OfferDuringTime;
					var bought = cnt >= config.LimitCnt;
					//限时内未购买
					if (trib && !bought)
					{
						return pk;
					}

					//限制次数已购，当天返回
					if (includePurchased && bought && TimeUtil.IsSameDay(MonoSingleton<TimeManager>.Inst.ClientTrustyNowTime,item.Value))
					{
						return pk;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns the ct count from the last research payload, or 0 for a key not in it.
		/// </summary>
		public int GetTriggerResearchGiftCnt(int primaryKey)
		{
			string key = primaryKey.ToString();
			if (_triggerResearchGiftCnt.ContainsKey(key))
			{
				return _triggerResearchGiftCnt[key];
			}

			return 0;
		}

		#endregion

		/// <summary>
		/// Returns 0 for products absent from BuyCount, because TryGetValue leaves cnt at its
		/// default.
		/// </summary>
		public int GetBuyCount(int primaryKey)
        {
            int cnt;
            _buyCountDic.TryGetValue(primaryKey, out cnt);
            return cnt;
        }

		#region NewbieCrypt

        /// <summary>
        /// Counts monthly and weekly records that report CanReceive. A primary key present in both
        /// maps counts once for each.
        /// </summary>
        public int SeniorStore_MarkCnt()
        {
            int cnt=0;
            foreach (var item in _monthlyCardDic)
            {
                if (item.Value.GetIAPStatus() == IAPStatus.CanReceive) cnt++;
            }
            foreach (var item in _weeklyRecords)
            {
                if (item.Value.GetIAPStatus() == IAPStatus.CanReceive) cnt++;
            }
            return cnt;
        }
        
		#endregion
    }
}

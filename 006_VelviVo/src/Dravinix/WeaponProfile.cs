/*
 * Tracks the player's cannon, missile and bomb stock, the amounts used since the last snapshot,
 * the chosen weapon of each type and the discount purchase state. Load fills the stored counts and
 * discount data from server JSON, and PurchaseWeapon sends a purchase request and switches weapons
 * when it succeeds. GetAmountLeftWithConsume subtracts the consumption map from the stored counts,
 * and the Trim properties use that result to fall back to the free weapon once stock runs out. The
 * chosen weapon of each type is cached in a WeaponInfo, persisted through the local user profile
 * and announced through Messenger broadcasts. In a Rookie battle the chosen weapons become fixed
 * codes, and every amount query reports unlimited stock.
 */
using BindingCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Photon;
using Dravinix.Base.EF5;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class WeaponProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Stored counts per weapon type and weapon code. Queries add zero entries for codes they
        /// look up, and values may be negative, so readers floor them at 0.
        /// </summary>
        private Dictionary<WeaponType, Dictionary<string, int>> _weaponAmountLeft = new Dictionary<WeaponType, Dictionary<string, int>>();
        /// <summary>
        /// Amounts used since the last TakeSnapshot, which clears this map.
        /// GetAmountLeftWithConsume subtracts these from the stored counts.
        /// </summary>
        private Dictionary<WeaponType, Dictionary<string, int>> _consumeWeaponAmount = new Dictionary<WeaponType, Dictionary<string, int>>();
        /// <summary>
        /// A struct, so Load changes this field in place by calling LoadFromDic on it directly.
        /// </summary>
        private WeaponGoodsInfo _weaponGoodsInfo = WeaponGoodsInfo.Empty;
        /// <summary>
        /// Lazily filled by GetWeaponInfo with one WeaponInfo for each type.
        /// </summary>
        private Dictionary<WeaponType, WeaponInfo> _weaponInfos = new Dictionary<WeaponType, WeaponInfo>(); 

        // 玩家加载后的活动武器
        public string ActiveCannon
        {
            get
            {
                if (IsFixedWeapon())
                {
                    return GetFixedActiveWeapon(WeaponType.Cannon);
                }
                return GetWeaponInfo(WeaponType.Cannon).ActiveWeapon;
            }

        }

        /// <summary>
        /// Unlike ActiveCannon, this falls back to the free cannon once the chosen one has nothing
        /// left after this session's consumption. For example, 2 stored and 2 consumed gives 0, so
        /// FreeWeapon is returned.
        /// </summary>
        public string ActiveCannonTrim
        {
            get
            {
                if (IsFixedWeapon())
                {
                    return GetFixedActiveWeapon(WeaponType.Cannon);
                }

                if (GetAmountLeftWithConsume(WeaponType.Cannon, GetWeaponInfo(WeaponType.Cannon).ActiveWeapon) <= 0)
                {
                    return GetWeaponInfo(WeaponType.Cannon).FreeWeapon;
                }

                return GetWeaponInfo(WeaponType.Cannon).ActiveWeapon;
            }
        }

        public string ActiveMissile
        {
            get
            {
                if (IsFixedWeapon())
                {
                    return GetFixedActiveWeapon(WeaponType.Missle);
                }
                return GetWeaponInfo(WeaponType.Missle).ActiveWeapon;
            }
        }

        public string ActiveMissileTrim
        {
            get
            {
                if (IsFixedWeapon())
                {
                    return GetFixedActiveWeapon(WeaponType.Missle);
                }

                if (GetAmountLeftWithConsume(WeaponType.Missle, GetWeaponInfo(WeaponType.Missle).ActiveWeapon) <= 0)
                {
                    return GetWeaponInfo(WeaponType.Missle).FreeWeapon;
                }

                return GetWeaponInfo(WeaponType.Missle).ActiveWeapon;
            }
        }

        public string ActiveBomb
        {
            get
            {
                if (IsFixedWeapon())
                {
                    return GetFixedActiveWeapon(WeaponType.Bomb);
                }
                return GetWeaponInfo(WeaponType.Bomb).ActiveWeapon;
            }
        }

        public string ActiveBombTrim
        {
            get
            {
                if (IsFixedWeapon())
                {
                    return GetFixedActiveWeapon(WeaponType.Bomb);
                }

                if (GetAmountLeftWithConsume(WeaponType.Bomb, GetWeaponInfo(WeaponType.Bomb).ActiveWeapon) <= 0)
                {
                    return GetWeaponInfo(WeaponType.Bomb).FreeWeapon;
                }

                return GetWeaponInfo(WeaponType.Bomb).ActiveWeapon;
            }
        }

        /// <summary>
        /// The first call for a type caches the shared static template object itself, not a copy.
        /// It then sets ActiveWeapon from the locally saved choice, using the free weapon as the
        /// default, so later writes to ActiveWeapon change that template instance.
        /// </summary>
        private WeaponInfo GetWeaponInfo(WeaponType weaponType)
        {
            if (!_weaponInfos.ContainsKey(weaponType))
            {
                WeaponInfo weaponInfoTemplate = WeaponInfo.GetTemplateInfo(weaponType);
                _weaponInfos.Add(weaponType, weaponInfoTemplate);
                _weaponInfos[weaponType].ActiveWeapon = ProfileMgr.LocalUserProfile.GetCurrentWeapon(weaponInfoTemplate.LocalProfileKey, weaponInfoTemplate.FreeWeapon);
            }
            return _weaponInfos[weaponType];
        }

        /// <summary>
        /// SwitchWeapon passes back the instance it already changed, so this only reassigns the
        /// same reference.
        /// </summary>
        private void SetWeaponInfo(WeaponType weaponType, WeaponInfo value)
        {
            _weaponInfos[weaponType] = value;
        }

        /// <summary>
        /// A non-null result must be a JSON object. Each key except "discount" is read as a weapon
        /// code with an integer count, and a count that fails to parse is stored as 0. Keys that
        /// are absent or that the weapon config does not know leave existing counts unchanged. A
        /// null result, such as from JSON that is not an object, clears the counts but keeps the
        /// discount data.
        /// </summary>
        protected override void Load(string json)
        {
            var resultDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (resultDict != null)
            {
                foreach (var pair in resultDict)
                {
                    if (pair.Key != "discount")
                    {
                        int count = 0;
                        int.TryParse(pair.Value.ToString(), out count);
                        SetWeaponAmountLeft((string)pair.Key, count);
                        continue;
                    }
                    if (pair.Key == "discount")
                    {
                        _weaponGoodsInfo.LoadFromDic(resultDict["discount"] as Dictionary<string, object>);
                        continue;
                    }
                }
                // Sent only after every key has been applied, so listeners see the complete new
                // counts.
                Messenger.Broadcast("MSG_MainPageWeapon");
            }
            else
            {
                ClearWeaponAmountLeft();
            }
        }

        //是否有武器
        public bool HasWeapon(WeaponType type)
        {
            Dictionary<string,int> dict;
            if (_weaponAmountLeft.TryGetValue(type, out dict))
            {
                // Reads stored counts only, so free weapons and Rookie-mode stock count only if
                // the server listed them with a positive amount.
                return dict.Values.Any(amount => amount > 0);
            }
            return false;
        }
        //是否需要展示炮弹引导界面
        public bool NeedShowTutorial()
        {
            return HasWeapon(WeaponType.Missle)||HasWeapon(WeaponType.Cannon);
        }


        /// <summary>
        /// Codes without a WeaponProperty in the config are dropped silently. The config's type
        /// decides which inner map receives the count.
        /// </summary>
        private void SetWeaponAmountLeft(string key, int count)
        {
            WeaponPropertyCfgData wpcd = CfgDataCollection.GetWeaponPropertyCfgData();
            WeaponProperty wp = wpcd.GetWeaponProperty(key);
            if (null != wp)
            {
                if (!_weaponAmountLeft.ContainsKey(wp.WeaponType))
                {
                    _weaponAmountLeft.Add(wp.WeaponType, new Dictionary<string, int>());
                }
                _weaponAmountLeft[wp.WeaponType][key] = count;
            }
        }

        private void ClearWeaponAmountLeft()
        {
            if (_weaponAmountLeft.ContainsKey(WeaponType.Cannon))
            {
                _weaponAmountLeft[WeaponType.Cannon].Clear();
            }

            if (_weaponAmountLeft.ContainsKey(WeaponType.Missle))
            {
                _weaponAmountLeft[WeaponType.Missle].Clear();
            }

            if (_weaponAmountLeft.ContainsKey(WeaponType.Bomb))
            {
                _weaponAmountLeft[WeaponType.Bomb].Clear();
            }
        }

        private void ClearConsumeWeaponAmount()
        {
            if (_consumeWeaponAmount.ContainsKey(WeaponType.Cannon))
            {
                _consumeWeaponAmount[WeaponType.Cannon].Clear();
            }

            if (_consumeWeaponAmount.ContainsKey(WeaponType.Missle))
            {
                _consumeWeaponAmount[WeaponType.Missle].Clear();
            }

            if (_consumeWeaponAmount.ContainsKey(WeaponType.Bomb))
            {
                _consumeWeaponAmount[WeaponType.Bomb].Clear();
            }
        }

        /// <summary>
        /// Returns the discount entry only if the feature is open, the current time is in the open
        /// period, the code is the cannon or missile on discount, and that slot's purchase count is
        /// under the limit. For example, with a limit of 1 and PurchaseCannonTimes of 1, the result
        /// is null. If the code matches both slots, only the cannon count is checked.
        /// </summary>
        public WeaponDiscountInfo IsDiscountWeapon(string weaponCode)
        {
            WeaponDiscountCfgData cfg = CfgDataCollection.GetWeaponDiscountCfgData();
            //配置表关闭了本功能
            if (!cfg.IsOpen)
            {
                return null;
            }

            //不在赛程内
            if (!IsInOpenPeriod())
            {
                return null;
            }

            WeaponDiscountInfo wdInfo = null;
            int limitCnt = cfg.PurchaseLimitTimes;
            if (_weaponGoodsInfo.DiscountCannon == weaponCode)
            {
                if (_weaponGoodsInfo.PurchaseCannonTimes < limitCnt)
                {
                    wdInfo = cfg.FindWeaponDiscountInfo(_weaponGoodsInfo.WeaponDiscountTypeFlag, weaponCode);
                }
            }
            else if (_weaponGoodsInfo.DiscountMissile == weaponCode)
            {
                if (_weaponGoodsInfo.PurchaseMissileTimes < limitCnt)
                {
                    wdInfo = cfg.FindWeaponDiscountInfo(_weaponGoodsInfo.WeaponDiscountTypeFlag, weaponCode);
                }
            }
            return wdInfo;
        }

        /// <summary>
        /// Unlike IsDiscountWeapon, this does not look at purchase counts. It is true whenever the
        /// config has an entry for the current cannon or missile discount.
        /// </summary>
        public bool HasDiscountWeapon()
        {
            //配置表关闭了本功能
            if (!CfgDataCollection.GetWeaponDiscountCfgData().IsOpen)
            {
                return false;
            }

            //不在赛程内
            if (!IsInOpenPeriod())
            {
                return false;
            }

            if (null != GetDiscountCannon() || null != GetDiscountMissile())
            {
                return true;
            }
            return false;
        }

        public WeaponDiscountInfo GetDiscountCannon()
        {
            return CfgDataCollection.GetWeaponDiscountCfgData().FindWeaponDiscountInfo(_weaponGoodsInfo.WeaponDiscountTypeFlag, _weaponGoodsInfo.DiscountCannon);
        }

        public WeaponDiscountInfo GetDiscountMissile()
        {
            return CfgDataCollection.GetWeaponDiscountCfgData().FindWeaponDiscountInfo(_weaponGoodsInfo.WeaponDiscountTypeFlag, _weaponGoodsInfo.DiscountMissile);
        }

        /// <summary>
        /// The open decision comes from TimeManager using the configured open and close offsets.
        /// The goods id it returns through the out parameter is not used.
        /// </summary>
        public bool IsInOpenPeriod()
        {
            WeaponDiscountCfgData cfg = CfgDataCollection.GetWeaponDiscountCfgData();
            //配置表关闭了本功能
            if (!cfg.IsOpen)
            {
                return false;
            }

            //在赛程内
            int openOffset = cfg.OpenOffset;
            int closeOffset = cfg.CloseOffset;
            int goodsId;
            return TimeManager.CalcOpenTimeOffset(openOffset, closeOffset, out goodsId);
        }

        public void TakeSnapshot()
        {
            TakeSnapshot(WeaponType.Cannon);
            TakeSnapshot(WeaponType.Missle);
            TakeSnapshot(WeaponType.Bomb);
        }

        /// <summary>
        /// Clears consumption for every type, not just this one, so the overload for all types
        /// clears it three times. The type's active weapon is then reset to the free one if its
        /// stored stock, ignoring consumption, is 0 or less.
        /// </summary>
        public void TakeSnapshot(WeaponType type)
        {
            _consumeWeaponAmount.Clear();

            if (GetAmountLeft(type, GetWeaponInfo(type).ActiveWeapon) <= 0)
            {
                SwitchWeapon(type, GetWeaponInfo(type).FreeWeapon);
            }
        }
        
        /// <summary>
        /// The weapon type is read from config before the request, so an unknown name fails here.
        /// On success, the purchased weapon becomes active, the amount update is broadcast and then
        /// onSuccess runs. On failure nothing happens, and counts are not changed here.
        /// </summary>
        public void PurchaseWeapon(string name, int chunk, Action onSuccess = null)
        {
            WeaponType type = CfgDataCollection.GetWeaponPropertyCfgData().GetWeaponProperty(name).WeaponType;
            Client.BlockedRequest("StoreLogic:PurchaseWeaponV2", name, chunk).OnRequestCompleted(task =>
            {
                if(task.Success)
                { 
                    SwitchWeapon(type, name);
                    BroadcastMsgAmountUpdate(type);

                    onSuccess?.Invoke();
                }
            });
        }

        private void BroadcastMsgAmountUpdate(WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Missle:
                    Messenger.Broadcast("MissileLeftAmountUpdate");
                    break;
                case WeaponType.Cannon:
                    Messenger.Broadcast("CannonLeftAmountUpdate");
                    break;
                case WeaponType.Bomb:
                    Messenger.Broadcast("BombLeftAmountUpdate");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every switch sends the general message. Missiles and bombs also send a menu message with
        /// the new code, and cannons do not.
        /// </summary>
        private void BroadcastMsgAfterSwitch(WeaponType type, string name)
        {
            Messenger.Broadcast("SwitchActiveWeapon");
            if (type == WeaponType.Missle)
            {
                Messenger<string>.Broadcast("SwitchMissileInMenu", name);
            }
            else if (type == WeaponType.Bomb)
            {
                Messenger<string>.Broadcast("SwitchBombInMenu", name);
            }
        }

        /// <summary>
        /// The cached info is changed before persisting. The free flag is true only when the name
        /// equals this type's free weapon. Persisting, notifying the newbie task profile and
        /// broadcasting happen in that order, so listeners already see the new ActiveWeapon.
        /// </summary>
        public void SwitchWeapon(WeaponType type, string name)
        {
            WeaponInfo weaponInfo = GetWeaponInfo(type);

            weaponInfo.ActiveWeapon = name;
            SetWeaponInfo(type, weaponInfo);
            bool weaponIsFree = weaponInfo.FreeWeapon == name;

            ProfileMgr.LocalUserProfile.SetCurrentWeapon(GetWeaponInfo(type).LocalProfileKey, name, weaponIsFree);
            ProfileMgr.NewbieTaskProfile.HandleSwitchWeapon(type, name);

            BroadcastMsgAfterSwitch(type, name);
        }

        /// <summary>
        /// Reads the saved choice directly rather than from the cache. If it has no stock it
        /// switches to the free weapon, which also persists that choice. A stocked weapon that is
        /// not free completes the weapon tutorial stage, but it does not set ActiveWeapon.
        /// </summary>
        public void LoadLocalActiveWeapon(WeaponType type)
        {
            WeaponInfo weaponInfo = GetWeaponInfo(type);

            string localBomb = ProfileMgr.LocalUserProfile.GetCurrentWeapon(weaponInfo.LocalProfileKey, weaponInfo.FreeWeapon);

            if (GetAmountLeft(type, localBomb) <= 0)
            {
                SwitchWeapon(type, GetWeaponInfo(type).FreeWeapon);
            }
            else
            {
                if (localBomb != weaponInfo.FreeWeapon)
                {
                    ProfileMgr.TutorialProfile.TryCompleteStage(TutorialStage.StageWeapon, true);
                }
            }
        }

        public void ClearWeapon()
        {
            ClearWeaponAmountLeft();
        }

        /// <summary>
        /// Floors at zero rather than going negative. For example, left 5 and consumed 2 gives 3,
        /// and left 2 and consumed 3 gives 0. Free or fixed weapons report int.MaxValue, so they
        /// stay positive.
        /// </summary>
        public int GetAmountLeftWithConsume(WeaponType type, string name)
        {
            int left = GetAmountLeft(type, name);
            int consume = GetConsumeWeaponAmount(type, name);
            return left <= consume ? 0 : left - consume;
        }

        /// <summary>
        /// True only while a battlefield exists and the room is in Rookie mode. The Rookie check
        /// alone is not enough, because menus outside battle must show real stock.
        /// </summary>
        private bool IsFixedWeapon()
        {

            if (!BattlefieldUnitsMgr.Exist()) return false;
            if (GameRoomMgr.Inst.GameMode == Base.EF5.GameMode.Rookie)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The Active properties call this only when IsFixedWeapon is true, so isRookie is true
        /// there and the fixed codes are returned. The other branches run only if a caller reaches
        /// this outside Rookie mode.
        /// </summary>
        private string GetFixedActiveWeapon(WeaponType type)
        {
            bool isRookie = GameRoomMgr.Inst.GameMode == Base.EF5.GameMode.Rookie;
            switch (type)
            {
                case WeaponType.Cannon:
                    return isRookie ? "C3" : GetWeaponInfo(WeaponType.Cannon).ActiveWeapon;
                case WeaponType.Missle:
                    return isRookie ? "M3" : GetWeaponInfo(WeaponType.Missle).ActiveWeapon;
                case WeaponType.Bomb:
                    return isRookie ? WeaponPropertyCfgData.FreeBomb : GetWeaponInfo(WeaponType.Bomb).ActiveWeapon;
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates empty entries as a side effect. The TryGetValue fallback cannot fire after that
        /// insert. In fixed mode the result is always 0.
        /// </summary>
        private int GetConsumeWeaponAmount(WeaponType type, string name)
        {
            int count = 0;
            if (!_consumeWeaponAmount.ContainsKey(type))
            {
                _consumeWeaponAmount.Add(type, new Dictionary<string, int>());
            }

            if (!_consumeWeaponAmount[type].ContainsKey(name))
            {
                _consumeWeaponAmount[type].Add(name, 0);
            }

            if (!_consumeWeaponAmount[type].TryGetValue(name, out count))
            {
                count = 0;
            }
            if (IsFixedWeapon())
            {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// 获取炮弹数量
        /// </summary>
        public int GetAmountLeft(string weapon)
        {
            WeaponPropertyCfgData wpcd = CfgDataCollection.GetWeaponPropertyCfgData();
            WeaponProperty wp = wpcd.GetWeaponProperty(weapon);

            return GetAmountLeft(wp.WeaponType, weapon);
        }

        /// <summary>
        /// The three codes must be distinct and the cannon and missile codes non-null, because the
        /// collection initializer and Add throw on a repeated or null key. The bomb is left out
        /// when its code is empty.
        /// </summary>
        public Dictionary<string, int> GetWeaponAmt(string cannon, string missile, string bomb)
        {
            var ret = new Dictionary<string, int>
            {
                { cannon, GetAmountLeft(WeaponType.Cannon, cannon) },
                { missile, GetAmountLeft(WeaponType.Missle, missile) }
            };
            if (!string.IsNullOrEmpty(bomb))
            {
                ret.Add(bomb, GetAmountLeft(WeaponType.Bomb, bomb));
            }

            return ret;
        }
      
        /// <summary>
        /// Order matters: a free weapon returns int.MaxValue before any entry is created. Other
        /// names get a zero entry if missing, and negative stored values read as 0. Fixed mode
        /// still creates the entry but then reports int.MaxValue.
        /// </summary>
        public int GetAmountLeft(WeaponType type, string name)
        {
            //免费炮弹
            if (WeaponPropertyCfgData.IsFreeWeapon(name))
            {
                return int.MaxValue;
            }

            if (!_weaponAmountLeft.ContainsKey(type))
            {
                _weaponAmountLeft.Add(type, new Dictionary<string, int>());
            }

            if (!_weaponAmountLeft[type].ContainsKey(name))
            {
                _weaponAmountLeft[type].Add(name, 0);
            }
            
            int result = _weaponAmountLeft[type][name];
            if (result < 0)
            {
                result = 0;
            }

            if (IsFixedWeapon())
            {
                return int.MaxValue;
            }
            return result;
        }

        /// <summary>
        /// Compares with the untrimmed active codes, so a chosen weapon with no stock left still
        /// counts as active.
        /// </summary>
        public bool IsWeaponActive(string weaponName)
        {
            WeaponPropertyCfgData cfg = CfgDataCollection.GetWeaponPropertyCfgData();
            WeaponProperty wp = cfg.GetWeaponProperty(weaponName);

            switch (wp.WeaponType)
            {
                case WeaponType.Cannon:
                    return ActiveCannon == weaponName;
                case WeaponType.Missle:
                    return ActiveMissile == weaponName;
                case WeaponType.Bomb:
                    return ActiveBomb == weaponName;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 取得存档中选中的武器Id
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetActiveWeaponId(WeaponType type)
        {
            // Uses the trimmed codes, so an empty stock yields the free weapon's id. The id is
            // everything after the first character. For example, "C3" gives "3" and then 3, and a
            // remainder that fails to parse gives 0.
            int result = 0;
            switch (type)
            {
                case WeaponType.Cannon:
                    int.TryParse(ActiveCannonTrim.Substring(1), out result);
                    return result;
                case WeaponType.Missle:
                    int.TryParse(ActiveMissileTrim.Substring(1), out result);
                    return result;
                case WeaponType.Bomb:
                    int.TryParse(ActiveBombTrim.Substring(1), out result);
                    return result;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// 取得存档中选中的武器Code
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetActiveWeaponCode(WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Cannon:
                    return ActiveCannon;
                case WeaponType.Missle:
                    return ActiveMissile;
                case WeaponType.Bomb:
                    return ActiveBomb;
                default:
                    break;
            }

            return String.Empty;
        }

        public void ReduceWeaponLeftAmount(WeaponType type, string name, int amount)
        {
            if (amount > 0)
            {
                amount = 0;
            }
            // Reads the stored count, floored at 0, and creates the entry if needed. Free weapon
            // counts are not stored.
            if (!WeaponPropertyCfgData.IsFreeWeapon(name))
            {
                if (!_weaponAmountLeft.ContainsKey(type))
                {
                    _weaponAmountLeft.Add(type, new Dictionary<string, int>());
                }
                int count;
                _weaponAmountLeft[type].TryGetValue(name, out count);
                _weaponAmountLeft[type][name] = Math.Max(count, 0) + amount;
            }
            
            // Listeners are told even for free weapons, whose stored count was not touched.
            switch (type)
            {
                case WeaponType.Missle:
                    Messenger.Broadcast("MissileLeftAmountUpdate");
                    break;
                case WeaponType.Bomb:
                    Messenger.Broadcast("BombLeftAmountUpdate");
                    break;
                case WeaponType.Cannon:
                    Messenger.Broadcast("CannonLeftAmountUpdate");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Negative counts are treated as 0. In fixed mode nothing is added, and
        /// GetConsumeWeaponAmount also reads 0, so the entry is reset to 0. For example, 3 already
        /// consumed plus 2 stores 5.
        /// </summary>
        public void ConsumeWeapon(WeaponType type, string name, int count)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (!_consumeWeaponAmount.ContainsKey(type))
            {
                _consumeWeaponAmount.Add(type, new Dictionary<string, int>());
            }

            if (!_consumeWeaponAmount[type].ContainsKey(name))
            {
                _consumeWeaponAmount[type].Add(name, 0);
            }
            if (count < 0)
            {
                count = 0;
            }
            if (IsFixedWeapon())
            {
                count = 0;
            }
            _consumeWeaponAmount[type][name] = GetConsumeWeaponAmount(type, name) + count;
        }

        /// <summary>
        /// Returns the live inner map, so caller changes affect consumption. An unknown type gets a
        /// new empty map that is not stored.
        /// </summary>
        public Dictionary<string, int> GetConsumeWeaponDic(WeaponType type)
        {
            if (!_consumeWeaponAmount.ContainsKey(type))
            {
                return new Dictionary<string, int>();
            }
            return _consumeWeaponAmount[type];

        }

        /// <summary>
        /// 获取不重复的武器种类数量(数量不为0)
        /// </summary>
        public int GetWeaponNumber(WeaponType type)
        {
            if(!_weaponAmountLeft.ContainsKey(type))
            {
                return 0;
            }
            return _weaponAmountLeft[type].Count(x => x.Value != 0);
        }

        /// <summary>
        /// 获取不重复的武器种类列表(数量不为0)
        /// </summary>
        public List<string> GetOwnWeapons(WeaponType type)
        {
            if (!_weaponAmountLeft.ContainsKey(type))
            {
                return new List<string>();
            }            
            // Dictionary keys are already unique, so Distinct does not change the result. Negative
            // values are included, as in GetWeaponNumber.
            return _weaponAmountLeft[type].Where(kv => kv.Value != 0).Select(kv => kv.Key).Distinct().ToList();
        }

        /// <summary>
        /// 武器单次购买等限购信息
        /// </summary>
        private struct WeaponGoodsInfo
        {
            public int PurchaseCannonTimes { get; set; }
            public int PurchaseMissileTimes { get; set; }
            public string WeaponDiscountTypeFlag { get; set; }
            public string DiscountCannon { get; set; }
            public string DiscountMissile { get; set; }
            public static WeaponGoodsInfo Empty { get { return _empty; } }
            private static WeaponGoodsInfo _empty = new WeaponGoodsInfo()
            {
                PurchaseCannonTimes = 0,
                PurchaseMissileTimes = 0,
                WeaponDiscountTypeFlag = string.Empty,
                DiscountCannon = string.Empty,
                DiscountMissile = string.Empty
            };
            /// <summary>
            /// Called on the profile's field, so assigning this and setting properties update the
            /// stored state. A null dictionary resets everything to Empty, and missing keys fall
            /// back to 0 or an empty string.
            /// </summary>
            public void LoadFromDic(Dictionary<string, object> subDic)
            {
                if (subDic == null)
                {
                    this = Empty;
                    return;
                }
                PurchaseCannonTimes = DataUtil.TryGetInt(subDic, "pct", 0);
                PurchaseMissileTimes = DataUtil.TryGetInt(subDic, "pmt", 0);
                WeaponDiscountTypeFlag = DataUtil.TryGetString(subDic, "dtf", "");
                DiscountCannon = DataUtil.TryGetString(subDic, "dc", "");
                DiscountMissile = DataUtil.TryGetString(subDic, "dm", "");
            }
        }

        /// <summary>
        /// The three templates are the only instances GetTemplateInfo hands out. FreeWeapon,
        /// LocalProfileKey and WeaponType can only be set by these initializers. Types other than
        /// the three return null.
        /// </summary>
        private class WeaponInfo
        {
            private static WeaponInfo _cannonTemplate = new WeaponInfo()
            {
                ActiveWeapon = WeaponPropertyCfgData.FreeCannon,
                FreeWeapon = WeaponPropertyCfgData.FreeCannon,
                WeaponType = WeaponType.Cannon,
                LocalProfileKey  = "Cannon"
            };

            private static WeaponInfo _missileTemplate = new WeaponInfo()
            {
                ActiveWeapon = WeaponPropertyCfgData.FreeMissile,
                FreeWeapon = WeaponPropertyCfgData.FreeMissile,
                WeaponType = WeaponType.Missle,
                LocalProfileKey = "Missile"
            };

            private static WeaponInfo _bombTemplate = new WeaponInfo()
            {
                ActiveWeapon = WeaponPropertyCfgData.FreeBomb,
                FreeWeapon = WeaponPropertyCfgData.FreeBomb,
                WeaponType = WeaponType.Bomb,
                LocalProfileKey = "Bomb"
            };

            public string ActiveWeapon { get; set; }
            public string FreeWeapon { get; private set; }
            public string LocalProfileKey { get; private set; }
            public WeaponType WeaponType { get; private set; }

            public static WeaponInfo GetTemplateInfo(WeaponType type)
            {
                switch (type)
                {
                    case WeaponType.Cannon:
                        return _cannonTemplate;
                    case WeaponType.Missle:
                        return _missileTemplate;
                    case WeaponType.Bomb:
                        return _bombTemplate;      
                    default:
                        break;
                }
                return null;
            }
        }
    }
}

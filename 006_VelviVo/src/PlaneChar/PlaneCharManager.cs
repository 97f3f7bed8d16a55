/*
 * Manages one plane's character effects: a chained own character built from id/level entries, plus
 * characters registered by other planes. The constructor builds the chain. Start and OnRevive
 * apply its effects, push the plane's properties through PropertyCfg, and hold back interval
 * checks for two steps of the server timestamp. IntervalUpdate then reconfigures only when the own
 * chain reports a change or a one-shot flag is pending; the flags are set when another plane's
 * character is added or removed, or when TriggerOnStartGameAfter5Sec is called.
 * GetAffectCharValues merges the strongest team character of each type with the own chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

namespace PlaneChar
{
    // 飞机角色管理
    public class PlaneCharManager
    {

        /// <summary>
        /// 处理受其他角色的buff影响的情况下的一次性刷新需求
        /// </summary>
        public bool EffectedByOtherOnce = false;
        /// <summary>
        /// 玩家特定条件触发下的一次性刷新需求
        /// </summary>
        private bool NeedTriggerOnce = false;
        /// <summary>
        /// 当前玩家装备的角色
        /// </summary>
        protected BasePlaneChar PlaneChar = null;
        /// <summary>
        /// 存储的游戏模式信息
        /// </summary>
        protected GameMode GameMode;
        /// <summary>
        /// Server timestamp before which IntervalUpdate returns false at once. It is 0 until Start
        /// or OnRevive is called, so checks run immediately before then.
        /// </summary>
        private int UpdateTimeOffset;

        public PlayerPlaneAction Player;

        /// <summary>
        /// 存储受其他飞机角色影响的ID
        /// </summary>
        private List<BasePlaneChar> charsFromOther = new List<BasePlaneChar>();
        /// <summary>
        /// Other planes' characters, grouped under the byte key that callers pass in. This map, not
        /// charsFromOther, feeds GetPlaneCharFromTeam and so the attribute values.
        /// </summary>
        private Dictionary<byte, List<BasePlaneChar>> charAffectedsFromOther = new Dictionary<byte, List<BasePlaneChar>>();
        /// <summary>
        /// A null charorgs leaves PlaneChar null, so every call that forwards to it does nothing.
        /// </summary>
        public PlaneCharManager(PlayerPlaneAction player, GameMode gameMode, List<object> charorgs = null) {
            Player = player;
            this.GameMode = gameMode;
            InitPlaneChars(charorgs);
        }

        /// <summary>
        /// 初始化角色管理器的角色
        /// </summary>
        private void InitPlaneChars(List<object> charorgs = null) {
            //角色数据的获取
            if (charorgs != null) {
                // Entries are chained: each accepted character receives the previous head through
                // SetComponent and becomes the new head. Example: passive entries A then B give B
                // wrapping A, with PlaneChar = B.
                this.PlaneChar = null;
                foreach (object item in charorgs) {
                    // Entries that are not dictionaries are skipped. A dictionary without an "id"
                    // key makes the indexer throw, and a null "lv" converts to 0.
                    Dictionary<string, object> charinfoDic = item as Dictionary<string, object>;
                    if (charinfoDic != null) {
                        string charid = charinfoDic["id"] as string;
                        int charlv = Convert.ToInt32(charinfoDic["lv"]);
                        BasePlaneChar planeCharObj = GetBasePlayeChar(charid, charlv);
                        // Active and TwoActive characters are left out, so only the other use
                        // modes join this chain.
                        if (planeCharObj.PlaneCharacter.UseMode == PlaneCharUseMode.Active || planeCharObj.PlaneCharacter.UseMode == PlaneCharUseMode.TwoActive ) {
                            continue;
                        }
                        if (planeCharObj != null) {
                            planeCharObj.SetComponent(this.PlaneChar);
                            this.PlaneChar = planeCharObj;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 在飞机行为中的影响
        /// </summary>
        public void AffectOnPlane() {
            if (PlaneChar != null) {
                PlaneChar.AffectOnPlane();
            }
        }


        /// <summary>
        /// 游戏准备好出发前的角色,目前包含:复活,开始游戏
        /// </summary>
        public void Start() {
            if (PlaneChar != null) {
                PlaneChar.AffectOnStartGame();
            }
            // Properties are reconfigured after the start effects, so PropertyCfg sees them.
            ConfigPlayer();
            // Example: starting at timestamp 1000 makes IntervalUpdate return false until the
            // timestamp reaches 1002.
            UpdateTimeOffset = GetCurTimeStamp() + 2;
        }

        /// <summary>
        /// 需求触发下一个条件判断
        /// </summary>
        public void TriggerOnStartGameAfter5Sec() {
            NeedTriggerOnce = true;
        }

        public void OnRevive() {
            //重置属性,再进行角色的影响判断
            AffectOnPlane();
            if (PlaneChar != null) {
                // Revive effects run after AffectOnPlane; then properties are reconfigured and
                // interval checks are held back the same way as in Start.
                PlaneChar.AffectOnRevive();
            }
            ConfigPlayer();
            UpdateTimeOffset = GetCurTimeStamp() + 2;
        }

        public void Die() {
            if (PlaneChar != null) {
                PlaneChar.Die();
            }
            ConfigPlayer();
        }
        /// <summary>
        /// 定期检查角色条件
        /// </summary>
        public bool IntervalUpdate() {
            if (GetCurTimeStamp() < UpdateTimeOffset) {
                return false;
            }
            bool result = false;
            if (PlaneChar != null) {
                result = PlaneChar.IntervalUpdate();
            }
            // Both one-shot flags are cleared only when a check gets past the time gate, so a flag
            // raised during the hold-off waits until then. Any one of the three sources forces a
            // single reconfigure.
            if (EffectedByOtherOnce) {
                EffectedByOtherOnce = false;
                result = true;
            }
            if (NeedTriggerOnce) {
                NeedTriggerOnce = false;
                result = true;
            }
            if (result) {
                // ConfigPlayer runs only when something changed, so an unchanged interval causes
                // no reconfiguration.
                ConfigPlayer();
            }
            return result;
        }
        public void ConfigPlayer() {
            PropertyCfg.ConfigPlayer(Player, GameMode, false);
        }

        /// <summary>
        /// 服务器判定条件需要的角色,需要1~6个数据 {id:角色类型,lv:角色等级}
        /// </summary>
        public List<object> GetActivatePlaneChars() {
            // The list is filled in this order: the own chain, then team entries, then
            // charsFromOther.
            List<object> result = new List<object>();
            if (PlaneChar != null) {
                PlaneChar.GetActivatePlaneChars(ref result);
            }
            var charsInTeam = GetPlaneCharFromTeam(includeSelf: true);
            foreach (KeyValuePair<string, BasePlaneChar> charinTeam in charsInTeam) {
                BasePlaneChar planeChar = charinTeam.Value;
                //由于本飞机触发且自己激活的
                if (charinTeam.Key.EndsWith("_self")) {
                    result.Add(planeChar.GetPlaneCharActivedInfo(true));
                }
                else {
                    //由于其他飞机的buff触发且自己激活的
                    result.Add(planeChar.GetPlaneCharActivedInfo(false));
                }

            }
            foreach (var charFromOther in charsFromOther) {
                // An entry is skipped when the team map's plain key for its type belongs to
                // another plane. The lookup uses the bare CharTypeId and never the "_self" key.
                if (charsInTeam.ContainsKey(charFromOther.PlaneCharacter.CharTypeId) && charsInTeam[charFromOther.PlaneCharacter.CharTypeId].PlayerPlane != Player) {
                    continue;
                }
                result.Add(charFromOther.GetPlaneCharActivedInfo(true));
            }
            return result;
        }



        /// <summary>
        /// 获得角色对象
        /// </summary>
        public BasePlaneChar GetBasePlayeChar(string fullTypeId, int level) {
            // Returns a new character object on every call, built from the type's config entry and
            // the shared misc config.
            PlaneCharacter cfg = CfgDataCollection.GetPlaneCharacterCfgData().GetPlaneCharacterByFullTypeId(fullTypeId);
            PlaneCharacterMiscCfgData charMiscCfg = CfgDataCollection.GetPlaneCharacterMiscCfgData();
            return new BasePlaneChar(cfg, level, Player, charMiscCfg);
        }

        /// <summary>
        /// 加入受其他飞机角色影响的角色
        /// </summary>
        public void InitPlaneCharsByOther(byte hashCode, BasePlaneChar planeChar) {
            // Keeps the first character of each CharTypeId and drops later ones of the same type.
            // Unlike AddPlaneCharsByOther, this sets no refresh flag.
            if (charsFromOther.Any(item => item.PlaneCharacter.CharTypeId == planeChar.PlaneCharacter.CharTypeId)) {
                return;
            }
            charsFromOther.Add(planeChar);
        }

        /// <summary>
        /// 加入受其他飞机角色影响的角色
        /// </summary>
        public void AddPlaneCharsByOther(byte hashCode, BasePlaneChar planeChar) {
            // The same object is added once under a given key, though it can still appear under
            // other keys. Each real addition raises EffectedByOtherOnce, so the next
            // IntervalUpdate past the time gate reconfigures.
            if (charAffectedsFromOther.ContainsKey(hashCode)) {
                var planeChars = charAffectedsFromOther[hashCode];
                //已经存在则不二次执行
                if (planeChars != null && planeChars.Contains(planeChar)) {
                    return;
                }
            }
            if (!charAffectedsFromOther.ContainsKey(hashCode)) {
                List<BasePlaneChar> inList = new List<BasePlaneChar>();
                charAffectedsFromOther.Add(hashCode, inList);
            }
            charAffectedsFromOther[hashCode].Add(planeChar);
            EffectedByOtherOnce = true;
        }

        /// <summary>
        /// 移除受其他飞机角色影响的角色
        /// </summary>
        public void RemovePlaneCharsByOther(byte hashCode, BasePlaneChar planeChar) {
            // Only an actual removal raises the flag, and an emptied list stays in the map.
            if (charAffectedsFromOther.ContainsKey(hashCode) && charAffectedsFromOther[hashCode] != null && charAffectedsFromOther[hashCode].Contains(planeChar)) {
                charAffectedsFromOther[hashCode].Remove(planeChar);
                EffectedByOtherOnce = true;
            }
        }
        /// <summary>
        /// 获得自己影响的方面
        /// </summary>
        /// <returns></returns>
        protected Dictionary<PlaneAttrType, float> GetAffectCharValuesFromTeam() {
            Dictionary<PlaneAttrType, float> result = new Dictionary<PlaneAttrType, float>();
            //自己及飞机队员的角色,什么影响自己
            Dictionary<string, BasePlaneChar> charsInTeam = GetPlaneCharFromTeam();
            foreach (KeyValuePair<string, BasePlaneChar> charinTeam in charsInTeam) {
                BasePlaneChar planeChar = charinTeam.Value;
                planeChar.GetCharSelfAffecteds(ref result);
            }
            //增益转换
            if (result.ContainsKey(PlaneAttrType.EnemyHitPlaneMaxMoveSpeed)) {
                var val = result[PlaneAttrType.EnemyHitPlaneMaxMoveSpeed];
                result.Remove(PlaneAttrType.EnemyHitPlaneMaxMoveSpeed);
                result.Add(PlaneAttrType.EnemyHitPlaneMaxMoveSpeed2, val);

            }
            if (result.ContainsKey(PlaneAttrType.EnemyHitPlaneMaxEnergy)) {
                var val = result[PlaneAttrType.EnemyHitPlaneMaxEnergy];
                result.Remove(PlaneAttrType.EnemyHitPlaneMaxEnergy);
                result.Add(PlaneAttrType.EnemyHitPlaneMaxEnergy2, val);
            }
            return result;
        }
        /// <summary>
        /// 获得正在管理的角色
        /// </summary>
        /// <param name="includeSelf">是否要获取自己的角色数值</param>
        /// <returns></returns>
        protected Dictionary<string, BasePlaneChar> GetPlaneCharFromTeam(bool includeSelf = false) {
            Dictionary<string, BasePlaneChar> charsInTeam = new Dictionary<string, BasePlaneChar>();
            //其他角色的影响
            foreach (KeyValuePair<byte, List<BasePlaneChar>> item in charAffectedsFromOther) {
                foreach (var charItem in item.Value) {
                    if (charsInTeam.ContainsKey(charItem.PlaneCharacter.CharTypeId)) {
                        BasePlaneChar charInTeam = charsInTeam[charItem.PlaneCharacter.CharTypeId];
                        // A strictly greater PlayerChar01Value takes the plain key, so on a tie
                        // the first character seen keeps it. With includeSelf, an own-plane
                        // character that loses the key is stored under CharTypeId + "_self", and
                        // Add throws if that key already exists.
                        if (charItem.PlayerChar01Value > charInTeam.PlayerChar01Value) {
                            charsInTeam[charItem.PlaneCharacter.CharTypeId] = charItem;
                            if (includeSelf && charInTeam.PlayerPlane == Player) {
                                //意味着已经存在了
                                charsInTeam.Add(charInTeam.PlaneCharacter.CharTypeId + "_self", charInTeam);
                            }
                        }else if (includeSelf && charItem.PlayerPlane == Player) {
                            charsInTeam.Add(charItem.PlaneCharacter.CharTypeId + "_self", charItem);
                        }
                    }
                    else {
                        charsInTeam.Add(charItem.PlaneCharacter.CharTypeId, charItem);
                    }
                }
            }
            return charsInTeam;
        }

        /// <summary>
        /// 获得所有影响玩家的方面
        /// </summary>
        /// <returns></returns>
        public Dictionary<PlaneAttrType, float> GetAffectCharValues() {
            Dictionary<PlaneAttrType, float> result = GetAffectCharValuesFromTeam();
            if (PlaneChar != null) {
                // The own chain adds its values after the team values, into the same dictionary.
                PlaneChar.GetCharAffecteds(ref result);
            }
            return result;
        }

        /// <summary>
        /// 获得当前的时间戳
        /// </summary>
        protected int GetCurTimeStamp() {
            // The server timestamp is cast to int, dropping any fraction.
            return (int)TimeManager.Inst.ServerTimestamp;
        }

        public float GetDamageAddOnHit(PlaneAttrType attrType) {
            if (PlaneChar != null) { 
                // Without an own character no extra damage is added.
                return PlaneChar.GetDamageAddOnHit(attrType);
            }
            return 0;
        }
    }
}

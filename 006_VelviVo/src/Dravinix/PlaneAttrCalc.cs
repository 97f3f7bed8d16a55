/*
 * Computes a plane's attribute values and scores from configuration tables plus optional modifiers
 * held on one calculator instance. SetPlane must come first, because SetTech, SetMax, the level
 * lookup and the overall score all read the stored plane code or category. Tech, equipment,
 * weapon, premium, level, character, egg and air-base modifiers are then set independently, and
 * GetAttr combines whichever are present through a per-attribute formula. GetPlaneScore turns
 * those attributes into per-category scores and an overall score. PremiumSnapshot and
 * TechPropertyWrapper supply the premium flags and the summed tech values that GetAttr reads.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Logic;

namespace Dravinix
{
    public class PlaneAttrCalc
    {
        /// <summary>
        /// Used only by GetLevelAddAttr, so it affects only Armor, BombAttack and SubBombAttack.
        /// </summary>
        int _planeLevel = 1;
        /// <summary>
        /// The plane's spec values per attribute; when null, or when an attribute is missing, spec
        /// counts as 0.
        /// </summary>
        IDictionary<PlaneAttrType, float> _attrVal;
        EquipmentAttrWrapper _equipmentAttrWrapper;
        PlaneCategory _planeCategory;
        string _planeCode;
        Dictionary<PlaneAttrType, float> _charAffecteds;
        /// <summary>
        /// Multiplies every premium value in GetPremiumVal; the default 1 leaves premiums
        /// unchanged, 0 turns them off.
        /// </summary>
        float _premiumGameModeModulus = 1;
        EggPlaneAttrAddCfgItem _eggPlaneAttrAdd;
        
        /// <summary>
        /// Shared tables loaded once at type initialization. SetEquipment and the overall score in
        /// GetPlaneScore read these fields, while GetAttr(), SetPlane, SetTech and the per-category
        /// score fetch tables from CfgDataCollection on each call.
        /// </summary>
        public static PlaneBasicAttrCfgData PlaneBasicAttrCfgData = CfgDataCollection.GetPlaneBasicAttrCfgData();
        public static PlaneSpecAttrCfgData PlaneSpecAttrCfgData = CfgDataCollection.GetPlaneSpecAttrCfgData();
        public static PlaneEtcInfoCfgData PlaneEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
        public static TechPropertyCfgData TechPropertyCfgData = CfgDataCollection.GetTechPropertyCfgData();
        public static EquipmentAttrCfgData EquipmentAttrCfgData = CfgDataCollection.GetEquipmentAttrCfgData();
        public static PremiumCfgData PremiumCfgData = CfgDataCollection.GetPremiumCfgData();
        public static PlaneUpgradeAttrCfgData PlaneUpgradeAttrCfgData = CfgDataCollection.GetPlaneUpgradeAttrCfgData();
        public static WeaponPropertyCfgData WeaponPropertyCfgData = CfgDataCollection.GetWeaponPropertyCfgData();
        public static PlaneScoreCfgData PlaneScoreCfgData = CfgDataCollection.GetPlaneScoreCfgData();
        /// <summary>
        /// Null means no premium bonus for any attribute.
        /// </summary>
        PremiumSnapshot _premiumSnapshot;

        public void SetPremiumGameModeModulus(float premiumGameModeModulus)
        {
            _premiumGameModeModulus = premiumGameModeModulus;
        }
        /// <summary>
        /// Clears tech, premium, equipment and level only; plane code, weapon, air-base buff,
        /// character, egg values, the premium modulus and the tech upgrade count keep their values.
        /// </summary>
        public void Reset()
        {
            _techPropertyWrapper = null;
            _premiumSnapshot = null;
            _planeLevel = 1;
            _equipmentAttrWrapper = null;
        }
        
        /// <summary>
        /// Loads the category, used for level bonuses, and the spec values for the code; both come
        /// from freshly fetched tables.
        /// </summary>
        public void SetPlane(string planeCode)
        {
            var planeEtcInfoCfg = CfgDataCollection.GetPlaneEtcInfoCfgData();
            var planeSpecAttrCfg = CfgDataCollection.GetPlaneSpecAttrCfgData();
            _planeCode = planeCode;
            _planeCategory = planeEtcInfoCfg.GetPlaneCategory(planeCode);
            _attrVal = planeSpecAttrCfg.GetSpecAttr(planeCode);

        }
        
        /// <summary>
        /// Same as the other overload but with the tables passed in, so a caller can reuse tables
        /// it already holds.
        /// </summary>
        public void SetPlane(string planeCode, PlaneEtcInfoCfgData planeEtcInfoCfgData, PlaneSpecAttrCfgData planeSpecAttrCfgData)
        {
            _planeCode = planeCode;
            _planeCategory = planeEtcInfoCfgData.GetPlaneCategory(planeCode);
            _attrVal = planeSpecAttrCfgData.GetSpecAttr(planeCode);
        }

        /// <summary>
        /// Fills tech, equipment, level and character values with their maxima; SetTech and the
        /// level lookup use the current plane code, so SetPlane must come first. Weapon, premium,
        /// air-base buff and egg values are left as they are.
        /// </summary>
        public void SetMax()
        {
            SetTech(CfgDataCollection.GetTechCfgData().GetMaxDataDic());
            SetMaxEquipment();
            SetPlaneLevel(CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(_planeCode));
            SetCharacterScoreRatio(true);
        }

        /// <summary>
        /// Three-state switch: true loads maximum values, null clears both values, and false (the
        /// default) sums them from the player's profile.
        /// </summary>
        public void SetCharacterScoreRatio(bool? isMax = false)
        {
            if (isMax.HasValue && isMax.Value)
            {
                this._characterScoreRatio = PlaneScoreCfgData.GetMaxCharacterScoreRatio(this._planeCode);
                // The total level is taken as four times the top of the SSS quality level range;
                // the min output is not used.
                CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCharQualityMinMaxLevel(PlaneCharQuality.SSS, out var min, out var max);
                this._characterTotalLevel = max * 4;
                return;
            }
            
            if (!isMax.HasValue)
            {
                this._characterScoreRatio = 0;
                this._characterTotalLevel = 0;
                return;
            }
            // Both values restart at 0 so a repeated call does not add onto an earlier result;
            // only slots in the Developmented state count, and a null list leaves both at 0.
            this._characterScoreRatio = 0;
            this._characterTotalLevel = 0;
            var characterInfoList = ProfileMgr.PlaneCharacterProfile.GetPlaneChar(_planeCode);
            if (characterInfoList != null)
            {
                var developmentedCharList = characterInfoList.Where((characterInfo) => characterInfo.SlotState == CharacterSlotState.Developmented);
                foreach (var characterInfo in developmentedCharList)
                {
                    this._characterScoreRatio += CfgDataCollection.GetPlaneScoreCfgData().GetCharacterFactor(characterInfo.CharLevel);
                    this._characterTotalLevel += characterInfo.CharLevel;
                }
            }
        }

        public WeaponProperty WeaponProp
        {
            get;
            private set;
        }
        /// <summary>
        /// A null or empty code clears the weapon, making every weapon term in GetAttr 0.
        /// </summary>
        public void SetWeapon(string weaponCode, WeaponPropertyCfgData weaponPropertyCfgData)
        {
            WeaponProp = string.IsNullOrEmpty(weaponCode) ? null : weaponPropertyCfgData.GetWeaponProperty(weaponCode);
        }

        public AirBaseBuffProperty AirBaseBuff
        {
            get;
            private set;
        }
        
        public void SetAirBaseBuff(AirBaseBuffProperty airBaseBuffProperty)
        {
            AirBaseBuff = airBaseBuffProperty;
        }

        TechPropertyWrapper _techPropertyWrapper;
        private int _techUpgradeCnt;
        private float _characterScoreRatio;
        private int _characterTotalLevel;

        /// <summary>
        /// The upgrade count is the sum of all tech levels, e.g. {1:3, 2:5} gives 8, and is added
        /// directly to the overall score. A null dictionary clears both the count and the wrapper.
        /// </summary>
        public void SetTech(Dictionary<int,int> techDic)
        {
            var planeEtcInfoCfg = CfgDataCollection.GetPlaneEtcInfoCfgData();
            var techCfg = CfgDataCollection.GetTechPropertyCfgData();
            _techUpgradeCnt = techDic != null ? techDic.Values.Sum() : 0;
            _techPropertyWrapper = techDic == null ? null : new TechPropertyWrapper(planeEtcInfoCfg.GetPlaneNature(_planeCode), techDic, techCfg);
        }
        
        /// <summary>
        /// Replaces only the wrapper; the upgrade count from an earlier SetTech is kept.
        /// </summary>
        public void SetTech2(TechPropertyWrapper techWrapper)
        {
            _techPropertyWrapper = techWrapper;
        }

        /// <summary>
        /// The wrapper built with true stands for maximum equipment.
        /// </summary>
        private void SetMaxEquipment()
        {
            _equipmentAttrWrapper = new EquipmentAttrWrapper(true);
        }
        
        /// <summary>
        /// A null list removes equipment, so every equipment term becomes 0; the strengthen list
        /// may stay null.
        /// </summary>
        public void SetEquipment(List<string> equipList, List<string> strengthenEquipList = null)
        {
            _equipmentAttrWrapper = equipList == null ? null : new EquipmentAttrWrapper(equipList, strengthenEquipList, EquipmentAttrCfgData);
        }
        /// <summary>
        /// Takes a prebuilt wrapper as is; null removes equipment.
        /// </summary>
        public void SetEquipment2(EquipmentAttrWrapper equipWrapper)
        {
            _equipmentAttrWrapper = equipWrapper;
        }

        /// <summary>
        /// Fetches the three tables from CfgDataCollection on every call and passes them to the
        /// full overload.
        /// </summary>
        public float GetAttr(PlaneAttrType attrType)
        {
            var planeBasicAttrCfgData = CfgDataCollection.GetPlaneBasicAttrCfgData();
            var premiumCfgData = CfgDataCollection.GetPremiumCfgData();
            var planeUpgradeAttrCfgData = CfgDataCollection.GetPlaneUpgradeAttrCfgData();
            return GetAttr(attrType, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
        }

        /// <summary>
        /// Gathers each modifier source for the attribute, each 0 when its source is not set or has
        /// no mapping, then combines them with the formula chosen by the switch and finally adds
        /// the egg bonus.
        /// </summary>
        public float GetAttr(PlaneAttrType attrType, PlaneBasicAttrCfgData planeBasicAttrCfgData, PremiumCfgData premiumCfgData, PlaneUpgradeAttrCfgData planeUpgradeAttrCfgData)
        {
            float basic = planeBasicAttrCfgData.GetBasicAttr(attrType);
            float spec = 0;
            // On a miss TryGetValue sets spec to 0.
            if (_attrVal != null)
                _attrVal.TryGetValue(attrType, out spec);
            float techVal = GetTechVal(attrType);
            float equipVal = GetEquipVal(attrType);
            float weaponVal = GetWeaponVal(attrType);
            float premiumVal = GetPremiumVal(attrType, premiumCfgData);
            float planeLevelAddAttr = GetLevelAddAttr(attrType, planeUpgradeAttrCfgData);
            float charAffected = GetCharAffected(attrType);

            float eggPlaneAffected = 0;
            bool isAdd;
            // isAdd is set by GetEggPlaneAffected and stays true when no egg entry applies.
            eggPlaneAffected = GetEggPlaneAffected(attrType, out isAdd);

            // A missing buff counts as 0.
            float airBaseBuffAffected = AirBaseBuff?.GetBuffTypeValue(attrType) ?? 0;

            // These two attributes also take the character value stored under another type, so
            // character data for Armor18Decrease raises MoveSpeed and for SpBossMove raises
            // SubMoveSpeed.
            if (attrType == PlaneAttrType.MoveSpeed)
                charAffected += GetCharAffected(PlaneAttrType.Armor18Decrease);
            else if (attrType == PlaneAttrType.SubMoveSpeed)
                charAffected +=  GetCharAffected(PlaneAttrType.SpBossMove);

            float combinedVal = 0;
            
            // A multiplicative egg entry becomes a fraction of the basic value, e.g. basic 50 with
            // egg 0.1 adds 5; a value of 0 or below is left as it is.
            if (eggPlaneAffected > 0)
            {
                if (!isAdd)
                {
                    eggPlaneAffected = basic * eggPlaneAffected;
                }
            }
            
            // Most formulas are basic plus spec, plus basic times the sum of percentage modifiers,
            // plus flat terms. For Armor, basic 100, spec 10, tech 0.2, equip 0.1 and no other
            // terms give 100 + 10 + 100 * 0.3 = 140, plus the level bonus.
            switch (attrType)
            {
                case PlaneAttrType.Structure:
                    // The whole sum is scaled by one minus the StructureAdd buff, e.g. a buff of
                    // 0.1 turns 200 into 180.
                    combinedVal = (basic + spec + basic*(techVal + equipVal + charAffected + airBaseBuffAffected)) * (1 - (AirBaseBuff?.GetBuffTypeValue(AirBaseBuffType.StructureAdd) ?? 0));
                    break;
                case PlaneAttrType.Armor:
                    combinedVal = basic + spec + basic*(techVal + equipVal + charAffected + airBaseBuffAffected) + planeLevelAddAttr + BattleBufArmorAdd; 
                    break;
                case PlaneAttrType.BombAttack:
                    combinedVal = basic + spec + basic*(techVal + equipVal + charAffected + airBaseBuffAffected) + weaponVal + basic*premiumVal + planeLevelAddAttr;
                    break;
                case PlaneAttrType.MissileReload:
                    combinedVal = basic + spec + basic*(techVal + premiumVal + charAffected) + weaponVal;
                    break;
                case PlaneAttrType.LongReachSpeed:
                    combinedVal = basic + spec + basic*(techVal + charAffected + airBaseBuffAffected) + weaponVal;
                    break;
                case PlaneAttrType.Speed:
                    combinedVal = basic + spec + basic*(techVal + charAffected);
                    break;
                case PlaneAttrType.Energy:
                    combinedVal = basic + spec + techVal + equipVal + charAffected;
                    break;
                case PlaneAttrType.MoveSpeed:
                    combinedVal = basic + spec + basic*(techVal + charAffected) + weaponVal;
                    break;
                case PlaneAttrType.BulletSpeed:
                    combinedVal = basic + spec + weaponVal + basic*charAffected;
                    break;
                case PlaneAttrType.MissileKill:
                    combinedVal = basic + weaponVal; 
                    break;
                case PlaneAttrType.AuxiliaryFightKill:
                    combinedVal = basic + weaponVal; 
                    break;
                case PlaneAttrType.BigNodeExtraBonus:
                    combinedVal = basic + weaponVal; 
                    break; 
                case PlaneAttrType.BombKillRadius:
                    combinedVal = basic; 
                    break;
                case PlaneAttrType.SubBombAttack:
                    combinedVal = basic + spec + basic*(techVal + equipVal + charAffected + airBaseBuffAffected) + weaponVal + basic*premiumVal + planeLevelAddAttr;
                    break;
                case PlaneAttrType.SubBulletKill:
                    combinedVal = basic + spec + basic*(techVal + charAffected) + weaponVal;
                    break;
                case PlaneAttrType.SubMissileKill:
                    combinedVal = basic + spec + basic*(techVal + charAffected) + weaponVal;
                    break;
                case PlaneAttrType.SubBulletSpeed:
                    combinedVal = basic + spec + weaponVal + basic*charAffected;
                    break;
                case PlaneAttrType.SubMoveSpeed:
                    combinedVal = basic + spec + weaponVal + basic*charAffected + basic*techVal;
                    break;
                case PlaneAttrType.SubSpeed:
                    combinedVal = basic + spec + basic*charAffected;
                    break;
                case PlaneAttrType.SmallNodeExtraBonus:
                    combinedVal = basic + weaponVal;
                    break;
                case PlaneAttrType.SpStructure:
                    combinedVal = (basic + spec + basic*(techVal + equipVal + charAffected + airBaseBuffAffected)) * (1 - (AirBaseBuff?.GetBuffTypeValue(AirBaseBuffType.StructureSpAdd) ?? 0));
                    break;
                case PlaneAttrType.SpSpeed:
                    combinedVal = basic + spec + basic*(techVal + charAffected);
                    break;
                case PlaneAttrType.SpBulletKill:
                    combinedVal = basic + spec + basic*(techVal + equipVal + charAffected) + BattleBufEnergyAdd;
                    break;
                case PlaneAttrType.SpBombAttack:
                    combinedVal = basic + spec + basic*(techVal + premiumVal + charAffected + airBaseBuffAffected);
                    break;
                case PlaneAttrType.SpCorrectionScore:
                    // Fractional sources stack multiplicatively rather than adding, e.g. basic 0.1
                    // and spec 0.2 give 1 - 0.9 * 0.8 = 0.28, so the result stays below 1 while
                    // every input is below 1.
                    combinedVal = 1-(1-basic)*(1-spec)*(1-techVal)*(1-equipVal)*(1-charAffected)*(1-airBaseBuffAffected);
                    break;
                case PlaneAttrType.SpDurationAdd:
                    combinedVal = basic + spec + basic*(techVal + equipVal + charAffected);
                    break;
                case PlaneAttrType.SpMax:
                    var v = (1 - basic) * (1 - spec) * (1 - techVal) * (1 - equipVal) * (1 - charAffected) * (1 - airBaseBuffAffected);
                    // Clamping the product at 1 keeps the result at 0 or above even if some factor
                    // exceeds 1 through a negative input.
                    combinedVal = 1 - Mathf.Min(v, 1);
                    break;
                case PlaneAttrType.SpMax2:
                    var v2 = (1 - basic) * (1 - spec) * (1 - techVal) * (1 - equipVal) * (1 - premiumVal) * (1 - charAffected) * (1 - airBaseBuffAffected);
                    combinedVal = 1 - Mathf.Min(v2, 1);
                    break;
                case PlaneAttrType.Sp16Loss:
                    combinedVal = 1-(1-basic)*(1-spec)*(1-techVal)*(1-equipVal)*(1-charAffected);
                    break;
                case PlaneAttrType.Sp16Loss2:
                    combinedVal = 1-(1-basic)*(1-spec)*(1-techVal)*(1-charAffected);
                    break;
                case PlaneAttrType.SpRecovery:
                    // The value comes from the premium alone; with no Armor premium it is 0.
                    combinedVal = premiumVal;
                    break;
                
                //big节点***********
                case PlaneAttrType.BigNodeRateW:
                    // Only character data scales this rate; the other colour rates add tech values
                    // flatly instead.
                    combinedVal = basic + charAffected*basic;
                    break;
                case PlaneAttrType.BigNodeRateB:
                    combinedVal = basic + techVal;
                    break;
                case PlaneAttrType.BigNodeRateR:
                    combinedVal = basic + techVal;
                    break;
                case PlaneAttrType.BigNodeRateG:
                    combinedVal = basic + techVal;
                    break;
                case PlaneAttrType.BigNodeRateP:
                    combinedVal = basic + techVal;
                    break;
                case PlaneAttrType.BigNodeRateY:
                    combinedVal = basic + techVal;
                    break;
                case PlaneAttrType.BigNodeRateO:
                    combinedVal = basic + techVal;
                    break;
                
                case PlaneAttrType.Sp20Increase:
                case PlaneAttrType.Sp20Increase2:
                case PlaneAttrType.Sp21Max:
                case PlaneAttrType.Sp21Increase:
                case PlaneAttrType.Sp21Decrease:
                case PlaneAttrType.Sp22Increase:
                case PlaneAttrType.Energy8Increase:
                case PlaneAttrType.BossRoundTime:
                case PlaneAttrType.BossEnergyRecover:
                case PlaneAttrType.BossEnergyCost:
                case PlaneAttrType.SpBulletKill2:
                case PlaneAttrType.Sp23Reduction:
                case PlaneAttrType.Sp23Increase:
                case PlaneAttrType.Sp24Increase:
                case PlaneAttrType.Sp24Decrease:
                    // These types take basic plus a flat character value and ignore every other
                    // source.
                    combinedVal = basic + charAffected;
                    break;
                case PlaneAttrType.Armor18Decrease:
                case PlaneAttrType.SpBossMove:
                    // These types come from character data only, with no basic value.
                    combinedVal = charAffected;
                    break;
                
                case PlaneAttrType.BulletSpeed57:
                    combinedVal = basic + weaponVal + basic*(airBaseBuffAffected + charAffected);
                    break;
                case PlaneAttrType.BulletSpeed60:
                    combinedVal = basic + weaponVal + airBaseBuffAffected + basic*charAffected;
                    break;
                case PlaneAttrType.BulletSpeed58:
                case PlaneAttrType.BulletSpeed59:
                case PlaneAttrType.BulletSpeed61:
                    combinedVal = basic + weaponVal + airBaseBuffAffected;
                    break;
                // Any type without its own case returns the basic value and ignores all modifiers
                // except the egg bonus.
                default:
                    combinedVal = basic;
                    break;
            }

            // The egg bonus is added after every formula, including the default case.
            return combinedVal + eggPlaneAffected;
        }

        /// <summary>
        /// With None the result is the overall score built from every category; any other type
        /// returns that category's score.
        /// </summary>
        public float GetPlaneScore(PlaneScoreType type = PlaneScoreType.None)
        {
            if (type == PlaneScoreType.None)
            {
                float score = -1;
                // Each category score is raised to its configured exponent and multiplied into a
                // running product; the -1 start makes the first category's power the product.
                foreach (PlaneScoreType pt in Enum.GetValues(typeof(PlaneScoreType)))
                {
                    if (pt != PlaneScoreType.None)
                    {
                        float fix = PlaneScoreCfgData.GetScoreItem(pt).ScoreFix;
                        float categoryPower = Mathf.Pow(GetPlaneScore(pt), fix);
                        // A running product of 0 or below is replaced by the next power rather
                        // than multiplied.
                        score = (score > 0 ? (score*categoryPower) : categoryPower);
                    }
                }
                float planeScoreFix = PlaneEtcInfoCfgData.GetPlaneEtcInfo(_planeCode).ScoreFix;

                // E.g. a product of 100 gives 100^0.52 ≈ 10.96; with character ratio 0.2 and plane
                // fix 1 that is ≈ 13.16, plus 8 tech upgrades and 0 character levels ≈ 21.16,
                // rounded to 21.
                return Mathf.Round(Mathf.Pow(score, 0.52f) * (1+_characterScoreRatio) * planeScoreFix + _techUpgradeCnt + _characterTotalLevel);
            }
            // The category score is the core item's distance above its lower limit, raised by the
            // normalized extras of the other items.
            PlaneScoreAttrItem[] attrItemArr = CfgDataCollection.GetPlaneScoreCfgData().GetAttrDataArr(type);
    
            float stand = 1;
            float up = 0;
            foreach (PlaneScoreAttrItem item in attrItemArr)
            {
                float cur = GetAttr(item.AttrType);
    
                if (item.IsCore)
                {
                    // If several items are marked core, the last one sets stand.
                    stand = cur - item.LowerLimit;
                }
                else
                {
                    // E.g. cur 30, lower 10, upper 40, factor 0.5 adds 0.25, so a core stand of
                    // 100 gives 100 * 1.25 = 125.
                    float extraTerm = (cur - item.LowerLimit)/item.UpperLimit * item.Factor;
                    up += extraTerm;
                }
            }
            return stand * (1+up);
        }

        /// <summary>
        /// Returns the raw normalized scores and, through scores, the same values as percentages
        /// boxed as objects for display.
        /// </summary>
        public float[] Get6DScoreArr(PlaneScoreType[] types, out object[] scores)
        {
            int dedims = types.Length;
            float[] scoreArr = new float[dedims];
            scores = new object[dedims];
            for (int i = 0; i < dedims; i++)
            {
                scoreArr[i] = Get6DScore(types[i]);
                // E.g. 0.12345 becomes Round(123.45) / 10 = 12.3.
                scores[i] = Mathf.Round(scoreArr[i]*1000)/10f;
            }
            return scoreArr;
        }
        
        /// <summary>
        /// Normalizes a category score with the category's lower and upper limits; None yields 0.
        /// </summary>
        private float Get6DScore(PlaneScoreType type)
        {
            if (type == PlaneScoreType.None)
            {
                return 0;
            }
            float score = GetPlaneScore(type);
            var info = CfgDataCollection.GetPlaneScoreCfgData().GetScoreItem(type);

            return (score - info.LowerLimit) / info.UpperLimit;
        }

        /// <summary>
        /// Attribute types missing here are queried under TechPropertyType.None in GetTechVal.
        /// </summary>
        static readonly Dictionary<PlaneAttrType, TechPropertyType> PlaneAttrToTech = new Dictionary<PlaneAttrType, TechPropertyType>
        {
            {PlaneAttrType.Structure, TechPropertyType.StructureAdd},
            {PlaneAttrType.Armor, TechPropertyType.ArmorAdd},
            {PlaneAttrType.BombAttack, TechPropertyType.BombDamageAdd},
            {PlaneAttrType.MissileReload, TechPropertyType.ReloadAdd},
            {PlaneAttrType.Speed, TechPropertyType.SpeedAdd},
            {PlaneAttrType.Energy, TechPropertyType.EnergyAdd},
            {PlaneAttrType.MoveSpeed, TechPropertyType.MoveSpeedAdd},
            {PlaneAttrType.SubBombAttack, TechPropertyType.SubBombDamageAdd},
            {PlaneAttrType.SubBulletKill, TechPropertyType.SubBulletDamageAdd},
            {PlaneAttrType.SubMissileKill, TechPropertyType.SubMissileDamageAdd},
            {PlaneAttrType.SpStructure, TechPropertyType.AirLifeExceed},
            {PlaneAttrType.SpSpeed, TechPropertyType.SpSpeedAdd},
            {PlaneAttrType.SpBulletKill, TechPropertyType.AirShotExceed},
            {PlaneAttrType.SpBombAttack, TechPropertyType.BombExceed},
            {PlaneAttrType.SpCorrectionScore, TechPropertyType.SpCorrectionScore},
            {PlaneAttrType.SpDurationAdd, TechPropertyType.SpTimeAdd},
            {PlaneAttrType.SpMax, TechPropertyType.SpMax},
            {PlaneAttrType.SpMax2, TechPropertyType.SpMax2},
            {PlaneAttrType.Sp16Loss, TechPropertyType.Sp16Loss},
            {PlaneAttrType.Sp16Loss2, TechPropertyType.Sp16Loss2},
            {PlaneAttrType.BigNodeRateB, TechPropertyType.BBigNode},
            {PlaneAttrType.BigNodeRateR, TechPropertyType.RBigNode},
            {PlaneAttrType.BigNodeRateG, TechPropertyType.GBigNode},
            {PlaneAttrType.BigNodeRateP, TechPropertyType.PBigNode},
            {PlaneAttrType.BigNodeRateY, TechPropertyType.YBigNode},
            {PlaneAttrType.BigNodeRateO, TechPropertyType.OBigNode},
            {PlaneAttrType.SubMoveSpeed, TechPropertyType.SubMoveSpeedAdd},
            {PlaneAttrType.LongReachSpeed, TechPropertyType.LongSkillSpeedAdd}

        };

        /// <summary>
        /// Attribute types missing here are queried under EquipmentEffect.None in GetEquipVal.
        /// </summary>
        static readonly Dictionary<PlaneAttrType, EquipmentEffect> PlaneAttrToEquipment = new Dictionary<PlaneAttrType, EquipmentEffect>(new PlaneAttrTypeComparer())
        {
            {PlaneAttrType.Structure, EquipmentEffect.Structure},
            {PlaneAttrType.Armor, EquipmentEffect.Armor},
            {PlaneAttrType.BombAttack, EquipmentEffect.BombAttack},
            {PlaneAttrType.Energy,EquipmentEffect.Energy},
            {PlaneAttrType.SubBombAttack, EquipmentEffect.SubBombAttack},
            {PlaneAttrType.SpStructure, EquipmentEffect.SpStructure},
            {PlaneAttrType.SpBulletKill, EquipmentEffect.SpBulletKill},
            {PlaneAttrType.SpCorrectionScore, EquipmentEffect.SpCorrectionScore},
            {PlaneAttrType.SpDurationAdd, EquipmentEffect.SpDurationAdd},
            {PlaneAttrType.SpMax, EquipmentEffect.SpMax},
            {PlaneAttrType.SpMax2, EquipmentEffect.SpMax2},
            {PlaneAttrType.Sp16Loss,EquipmentEffect.Sp16Loss}
        };

        /// <summary>
        /// Attribute types missing here are queried under WeaponPropertyType.None in GetWeaponVal;
        /// each weapon property type appears once, so the reverse lookup below has a single answer.
        /// </summary>
        static readonly Dictionary<PlaneAttrType, WeaponPropertyType> PlaneAttrToWeapon = new Dictionary<PlaneAttrType, WeaponPropertyType>()
        {
            {PlaneAttrType.BombAttack, WeaponPropertyType.BombDamgeAdd},
            {PlaneAttrType.MissileReload, WeaponPropertyType.ReloadCdDecrease},
            {PlaneAttrType.LongReachSpeed, WeaponPropertyType.LongReachSpeed},
            {PlaneAttrType.MoveSpeed, WeaponPropertyType.MoveSpeedAdd},
            {PlaneAttrType.BulletSpeed, WeaponPropertyType.BulletSpeedAdd},
            {PlaneAttrType.MissileKill, WeaponPropertyType.MissileBulletAdd},
            {PlaneAttrType.AuxiliaryFightKill, WeaponPropertyType.BulletDamageAdd},
            {PlaneAttrType.BigNodeExtraBonus, WeaponPropertyType.BigNodeExtraBonus},
            {PlaneAttrType.SubBombAttack, WeaponPropertyType.SubBombDamageAdd},
            {PlaneAttrType.SubBulletKill, WeaponPropertyType.SubBulletDamageAdd},
            {PlaneAttrType.SubMissileKill, WeaponPropertyType.SubMissileDamageAdd},
            {PlaneAttrType.SubBulletSpeed, WeaponPropertyType.SubBulletSpeedAdd},
            {PlaneAttrType.SubMoveSpeed, WeaponPropertyType.SubMoveSpeedAdd},
            {PlaneAttrType.SmallNodeExtraBonus, WeaponPropertyType.SmallNodeExtraBonus},
            {PlaneAttrType.BulletSpeed57, WeaponPropertyType.TwinBulletspeedAdd},
            {PlaneAttrType.BulletSpeed58, WeaponPropertyType.ThreeBulletspeedAdd},
            {PlaneAttrType.BulletSpeed59, WeaponPropertyType.BlastBulletspeedAdd},
            {PlaneAttrType.BulletSpeed61, WeaponPropertyType.ChopBulletspeedAdd},
            {PlaneAttrType.BulletSpeed60, WeaponPropertyType.SpeedBulletspeedAdd},
        };

        /// <summary>
        /// Linear reverse lookup through the weapon table; returns PlaneAttrType.None when the
        /// weapon type has no entry.
        /// </summary>
        public static PlaneAttrType WeaponPropertyTypeToPlaneAttrType(WeaponPropertyType wpType)
        {
            PlaneAttrType pType = PlaneAttrType.None;
            foreach (KeyValuePair<PlaneAttrType, WeaponPropertyType> pair in PlaneAttrToWeapon)
            {
                if (pair.Value == wpType)
                {
                    pType = pair.Key;
                    break;
                }
            }

            return pType;
        }

        /// <summary>
        /// Added flat to Armor and to SpBulletKill respectively in GetAttr.
        /// </summary>
        private float BattleBufArmorAdd;
        private float BattleBufEnergyAdd;
        
        /// <summary>
        /// Returns 0 without a tech wrapper; otherwise the summed tech value for the mapped
        /// property, which the wrapper reports as 0 when absent.
        /// </summary>
        private float GetTechVal(PlaneAttrType attrType)
        {
            float ret = 0;
            if (_techPropertyWrapper == null)
            {
                return ret;
            }
            TechPropertyType propType;
            if (!PlaneAttrToTech.TryGetValue(attrType, out propType))
            {
                propType = TechPropertyType.None;
            }
            ret = _techPropertyWrapper.GetAttrOrDefault(propType);
            return ret;
        }

        /// <summary>
        /// Returns 0 when no character data is set or the attribute has no entry.
        /// </summary>
        private float GetCharAffected(PlaneAttrType attrType)
        {
            if (_charAffecteds == null)
                return 0;
            
            float charAffected;
            if (!_charAffecteds.TryGetValue(attrType, out charAffected))
            {
                return 0;
            }
            return charAffected;
        }

        /// <summary>
        /// An AddType of 1 marks a flat addition; any other value makes GetAttr treat the result as
        /// a fraction of the basic value.
        /// </summary>
        private float GetEggPlaneAffected(PlaneAttrType attrType, out bool isAdd)
        {
            isAdd = true;
            if (_eggPlaneAttrAdd == null)
            {
                return 0;
            }

            if (!_eggPlaneAttrAdd.AttrAdds.ContainsKey(attrType))
            {
                return 0;
            }

            var attrAdd = _eggPlaneAttrAdd.AttrAdds[attrType];
            isAdd = attrAdd.AddType == 1;
            return attrAdd.AttrVal;
        }

        /// <summary>
        /// Returns 0 without equipment; otherwise the wrapper's value for the mapped equipment
        /// effect.
        /// </summary>
        public float GetEquipVal(PlaneAttrType attrType)
        {
            float ret = 0;
            if (_equipmentAttrWrapper == null)
            {
                return ret;
            }
            EquipmentEffect propType;
            if (!PlaneAttrToEquipment.TryGetValue(attrType, out propType))
            {
                propType = EquipmentEffect.None;
            }
            ret = _equipmentAttrWrapper.GetEquipmentAttrValue(propType);
            return ret;
        }
        
        /// <summary>
        /// The two node bonus types are read through the weapon's extra attributes; all others use
        /// the plain attribute value.
        /// </summary>
        private float GetWeaponVal(PlaneAttrType attrType)
        {
            float ret = 0;
            if (WeaponProp == null)
            {
                return ret;
            }
            WeaponPropertyType propType;
            if (!PlaneAttrToWeapon.TryGetValue(attrType, out propType))
            {
                propType = WeaponPropertyType.None;
            }

            if (propType == WeaponPropertyType.BigNodeExtraBonus || propType == WeaponPropertyType.SmallNodeExtraBonus)
            {
                ret = WeaponProp.GetExtraAttrValue(propType).Value;
            }
            else
            {
                ret = WeaponProp.GetAttrValue(propType);
            }

            return ret;
        }

        public void SetPremium(PremiumSnapshot premiumSnapshot)
        {
            _premiumSnapshot = premiumSnapshot;
        }
        
        /// <summary>
        /// Only five attribute groups can get a premium, each needing its flag on the snapshot and
        /// a matching premium in the table. The result is scaled by the mode modulus, e.g. Affect
        /// 0.1 with modulus 0.5 gives 0.05.
        /// </summary>
        private float GetPremiumVal(PlaneAttrType attrType, PremiumCfgData premiumCfgData)
        {
            float ret = 0;
            if (_premiumSnapshot == null)
            {
                return ret;
            }
            switch (attrType)
            {
                case PlaneAttrType.BombAttack:
                case PlaneAttrType.SubBombAttack:
                    if (_premiumSnapshot.Attack)
                    {
                        Premium premium = premiumCfgData.GetPremium(PremiumType.Attack);
                        if (premium != null)
                        {
                            ret = premium.Affect;
                        }
                    }
                    break;
                case PlaneAttrType.SpRecovery:
                    if (_premiumSnapshot.Armor)
                    {
                        Premium premium = premiumCfgData.GetPremium(PremiumType.Armor);
                        if (premium != null)
                        {
                            ret = premium.Affect;
                        }
                    }
                    break;
                case PlaneAttrType.MissileReload:
                    if (_premiumSnapshot.MissileReload)
                    {
                        Premium premium = premiumCfgData.GetPremium(PremiumType.MissileReload);
                        if (premium != null)
                        {
                            ret = premium.Affect;
                        }
                    }
                    break;
                case PlaneAttrType.SpBombAttack:
                    if (_premiumSnapshot.EnergyRecover)
                    {
                        Premium premium = premiumCfgData.GetPremium(PremiumType.EnergyRecover);
                        if (premium != null)
                        {
                            ret = premium.Affect;
                        }
                    }
                    break;
                case PlaneAttrType.SpMax2:
                    if (_premiumSnapshot.DamageReduce)
                    {
                        Premium premium = premiumCfgData.GetPremium(PremiumType.DamageReduce);
                        if (premium != null)
                        {
                            ret = premium.Affect;
                        }
                    }
                    break;
                default:
                    ret = 0;
                    break;
            }
            
            return ret*_premiumGameModeModulus;
        }
        
        public void SetPlaneLevel(int level)
        {
            _planeLevel = level;
        }
        
        /// <summary>
        /// Keeps the caller's dictionary itself, so later changes to it show up in GetAttr.
        /// </summary>
        public void SetPlaneChar(Dictionary<PlaneAttrType, float> planeChar)
        {
            _charAffecteds = planeChar;
        }

        /// <summary>
        /// Null removes every egg bonus.
        /// </summary>
        public void SetEggPlaneAffecteds(EggPlaneAttrAddCfgItem eggPlaneAttrAdd)
        {
            _eggPlaneAttrAdd = eggPlaneAttrAdd;
        }
        
        /// <summary>
        /// Only Armor, SubBombAttack and BombAttack get a cumulative bonus from the upgrade table
        /// for the current category and level; other types get 0.
        /// </summary>
        float GetLevelAddAttr(PlaneAttrType attrType, PlaneUpgradeAttrCfgData planeUpgradeAttrCfgData)
        {
            float levelAddAttr = 0;
            switch (attrType)
            {
                case PlaneAttrType.Armor:
                    levelAddAttr = planeUpgradeAttrCfgData.GetTotalAddAttr(_planeCategory, attrType, _planeLevel);
                    break;
                case PlaneAttrType.SubBombAttack:
                    levelAddAttr = planeUpgradeAttrCfgData.GetTotalAddAttr(_planeCategory, attrType, _planeLevel);
                    break;
                case PlaneAttrType.BombAttack:
                    levelAddAttr = planeUpgradeAttrCfgData.GetTotalAddAttr(_planeCategory, attrType, _planeLevel);
                    break;
                default:
                    levelAddAttr = 0;
                    break;
            }
            return levelAddAttr;
        }
    }

    /// <summary>
    /// Each flag is true when its premium's integer id is in ActivePremiums; a null list makes
    /// every flag false.
    /// </summary>
    public class PremiumSnapshot
    {
        public bool Exp => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.Exp);
        public bool Gold => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.Gold);
        public bool Attack => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.Attack);
        public bool Armor => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.Armor);
        public bool MissileReload => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.MissileReload);
        public bool EnergyRecover => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.EnergyRecover);
        public bool DamageReduce => ActivePremiums != null && ActivePremiums.Contains((int)PremiumType.DamageReduce);
        public IList<int> ActivePremiums;
    }

    /// <summary>
    /// Collapses tech levels into one summed value per tech property type for a plane nature.
    /// </summary>
    public class TechPropertyWrapper
    {
        readonly Dictionary<TechPropertyType, float> _attrDic;
        
        /// <summary>
        /// Tech keys that resolve to the same property type accumulate, e.g. two keys giving 0.05
        /// and 0.1 for StructureAdd store 0.15. Keys with no property for the nature are skipped,
        /// and a null dictionary leaves the wrapper empty.
        /// </summary>
        public TechPropertyWrapper(PlaneNature nature, Dictionary<int, int> tech, TechPropertyCfgData techPropertyMgr)
        {
            _attrDic = new Dictionary<TechPropertyType, float>(new TechPropertyTypeComparer());
            if (tech == null)
            {
                return;
            }
            foreach (KeyValuePair<int, int> kvPair in tech)
            {
                int techKey = kvPair.Key;
                int techVal = kvPair.Value;
                TechProperty proper = techPropertyMgr.GetTechProperty(nature, techKey);
                if (proper != null)
                {
                    float curVal;
                    if (!_attrDic.TryGetValue(proper.TpType, out curVal))
                    {
                        curVal = 0;
                    }
                    float propertyVal = proper.GetPropertyValue(techVal);
                    _attrDic[proper.TpType] = curVal + propertyVal;
                }
            }
        }

        /// <summary>
        /// Missing property types yield 0.
        /// </summary>
        public float GetAttrOrDefault(TechPropertyType pType)
        {
            if (_attrDic.ContainsKey(pType))
            {
                return _attrDic[pType];
            }
            return 0;
        }
    }
}

/*
 * Builds the runtime property objects for a plane and its weapons by combining config tables with
 * a pilot's profile data. ConfigPlayer gathers equipment, tech, premium and character modifiers
 * for a player, hands them to ConfigPlane, and writes the seven resulting properties back onto the
 * player. ConfigPlane builds equipment and tech wrappers once and then derives the plane, missile,
 * cannon and bomb properties, plus spare free-weapon properties. Each of these goes through a
 * freshly configured PlaneAttrCalc, whose GetAttr consults the basic, premium and upgrade tables.
 * AI and spy planes take a simpler path that reads per-grade values straight from the AI attribute
 * table instead of the calculator.
 */
using System.Collections.Generic;
using Dravinix.Base.EF5;
using Dravinix.ObscuredTypes;

namespace Dravinix
{
    public static class PropertyCfg
    {
        /// <summary>
        /// Config tables kept for the class's lifetime, most of them filled by the static
        /// constructor. ConfigPlane and ConfigSpyPlane read these cached fields, whereas
        /// ConfigAIPlaneWithSimpleAttr and the ConfigXxxProperty builders fetch their tables from
        /// CfgDataCollection on every call.
        /// </summary>
        public static PlaneEtcInfoCfgData PlaneEtcInfoCfgData;
        public static TechPropertyCfgData TechPropertyCfgData;
        public static EquipmentAttrCfgData EquipmentAttrCfgData;
        public static AIPlaneAttrCfgData AIPlaneAttrCfgData;
        public static AIPlaneExtraAttrCfgData AIPlaneExtraAttrCfgData;
        public static WeaponPropertyCfgData WeaponPropertyCfgData;
        public static AIPlaneFullAttrCfgData AIPlaneFullAttrCfgData;
        public static PlaneBasicAttrCfgData PlaneBasicAttrCfgData;
        public static EggPlaneAttrAddCfgData EggPlaneAttrAddCfgData;

        /// <summary>
        /// Runs once, before the first access to any static member, so CfgDataCollection must be
        /// able to supply these tables by the time PropertyCfg is first touched.
        /// </summary>
        static PropertyCfg()
        {
            PlaneEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
            TechPropertyCfgData = CfgDataCollection.GetTechPropertyCfgData();
            EquipmentAttrCfgData = CfgDataCollection.GetEquipmentAttrCfgData();
            AIPlaneAttrCfgData = CfgDataCollection.GetAIPlaneAttrCfgData();
            AIPlaneExtraAttrCfgData = CfgDataCollection.GetAIPlaneExtraAttrCfgData();
            WeaponPropertyCfgData = CfgDataCollection.GetWeaponPropertyCfgData();
            AIPlaneFullAttrCfgData = CfgDataCollection.GetAIPlaneFullAttrCfgData();
            EggPlaneAttrAddCfgData = CfgDataCollection.GetEggPlaneAttrAddCfgData();
        }

        /// <summary>
        /// Recomputes every property slot of the player from its current plane, plane level and
        /// equipped weapon codes. The existing PlaneProperty, MissileProperty and CannonProperty
        /// are dereferenced to read those values, so they must be non-null on entry. BombProperty
        /// may be null, in which case a null bomb code is passed and no equipped bomb is built.
        /// </summary>
        public static void ConfigPlayer(PlayerPlaneAction player, GameMode gameMode, bool needReset = true)
        {
            string planeCode = player.PlaneCode;

            // Equipment and tech records are looked up per plane code; the premium snapshot is not
            // keyed by plane.
            List<string> equipProfileList = ProfileMgr.EquipProfile.GetAllActiveEquipments(planeCode);
            List<string> strengthenEquipProfileList = ProfileMgr.EquipProfile.GetAllStrengthenEquipments(planeCode);
            var techLevelDict = ProfileMgr.TechProfile.GetTechRecordDic(planeCode);
            var premiumSnapshot = ProfileMgr.PremiumsProfile.Snapshot;
            ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(planeCode);

            // Character-driven attribute modifiers; they are passed through ConfigPlane into every
            // calculator, including the bomb one.
            var CharAffecteds = player.PlaneCharManager.GetAffectCharValues();

            PlaneProperty   planeProperty;
            MissileProperty missileProperty;
            CannonProperty  cannonProperty;
            BombProperty    bombProperty;
            MissileProperty freeMissileProperty;
            CannonProperty  freeCannonProperty;
            BombProperty    freeBombProperty;
            // All arguments are read from the player's current properties before any slot is
            // overwritten below, so the old codes and level decide the new loadout.
            ConfigPlane(player.PlaneCode, player.EggPlaneCode, (int)player.PlaneProperty.PlaneLevel, player.MissileProperty.MissileCode, player.CannonProperty.CannonCode, player.BombProperty?.BombCode,
                techLevelDict, equipProfileList, strengthenEquipProfileList, premiumSnapshot,
                out planeProperty, out missileProperty, out cannonProperty, out bombProperty, out freeMissileProperty, out freeCannonProperty, out freeBombProperty, gameMode, CharAffecteds);
            // The free slots may receive null, either when the equipped weapon already is the free
            // one or, for bombs, when the game mode forbids them.
            player.PlaneProperty       = planeProperty;
            player.CannonProperty      = cannonProperty;
            player.MissileProperty     = missileProperty;
            player.BombProperty        = bombProperty;
            player.FreeCannonProperty  = freeCannonProperty;
            player.FreeMissileProperty = freeMissileProperty;
            player.FreeBombProperty    = freeBombProperty;
        }

        /// <summary>
        /// Produces all seven properties for one plane loadout. The tech and equipment wrappers are
        /// built once and shared by the plane, missile and cannon calculations, so the same bonuses
        /// reach each of them; bombs use neither wrapper. Equipped ammo counts come from the weapon
        /// profile, while free weapons get int.MaxValue as their count.
        /// </summary>
        public static void ConfigPlane(string planeCode, string eggPlaneCode, int planeLevel, string missile, string cannon, string bomb,
            Dictionary<int, int> tech, IEnumerable<string> equipList, IList<string> strengthenEquip, PremiumSnapshot premiumSnapshot,
            out PlaneProperty  planeProperty, out MissileProperty missileProperty, out CannonProperty cannonProperty, out BombProperty bombProperty,
            out MissileProperty freeMissileProperty, out CannonProperty freeCannonProperty, out BombProperty freeBombProperty, GameMode gameMode, Dictionary<PlaneAttrType, float> CharAffecteds = null)
        {
            // Tech bonuses are resolved against the value GetPlaneNature returns for this plane,
            // not against the plane code itself.
            TechPropertyWrapper    planeTechWrapper  = new TechPropertyWrapper(PlaneEtcInfoCfgData.GetPlaneNature(planeCode), tech, TechPropertyCfgData);
            EquipmentAttrWrapper   equipmentWrapper  = new EquipmentAttrWrapper(equipList, strengthenEquip, EquipmentAttrCfgData);
            planeProperty = ConfigPlaneProperty(planeCode, eggPlaneCode, equipmentWrapper, planeTechWrapper, premiumSnapshot, planeLevel, gameMode, CharAffecteds);

            // Remaining ammo is looked up by weapon type and code in the weapon profile,
            // independent of which plane carries it.
            int missileCount = ProfileMgr.WeaponProfile.GetAmountLeftWithConsume(WeaponType.Missile, missile);
            missileProperty = ConfigMissilePropertyToAir(planeCode, eggPlaneCode, equipmentWrapper, planeTechWrapper, missile, missileCount, premiumSnapshot, planeLevel, gameMode, CharAffecteds);
            int cannonCount = ProfileMgr.WeaponProfile.GetAmountLeftWithConsume(WeaponType.Cannon, cannon);
            cannonProperty = ConfigCannonProperty(planeCode, eggPlaneCode, equipmentWrapper, planeTechWrapper, cannon, cannonCount, premiumSnapshot, planeLevel, gameMode, CharAffecteds);

            // 作战模式决定是否能用炸弹
            bombProperty = null;
            // An equipped bomb property exists only when a bomb code is given and the mode allows
            // bombs; otherwise it stays null. Passing the still-null bombProperty makes
            // ConfigBombProperty create a new object.
            if (!string.IsNullOrEmpty(bomb) && GameModeHelper.CanUseBomb(gameMode))
            {
                int bombCount = ProfileMgr.WeaponProfile.GetAmountLeftWithConsume(WeaponType.Bomb, bomb);
                bombProperty = ConfigBombProperty(bomb, bombCount, bombProperty, CharAffecteds);
            }

            freeCannonProperty = null;
            // A spare free cannon is built only when the equipped cannon differs from the
            // configured free one, using the same plane, tech and equipment modifiers. When they
            // match, the equipped property already covers it and the free slot stays null.
            if (cannon != WeaponPropertyCfgData.FreeCannon)
            {
                freeCannonProperty = ConfigCannonProperty(planeCode, eggPlaneCode, equipmentWrapper, planeTechWrapper, WeaponPropertyCfgData.FreeCannon, int.MaxValue, premiumSnapshot, planeLevel, gameMode, CharAffecteds);
            }

            freeMissileProperty = null;
            // Same rule as the free cannon: a spare free missile with unlimited count is built
            // only when the equipped missile is not already the free one.
            if (missile != WeaponPropertyCfgData.FreeMissile)
            {
                freeMissileProperty = ConfigMissilePropertyToAir(planeCode, eggPlaneCode, equipmentWrapper, planeTechWrapper, WeaponPropertyCfgData.FreeMissile, int.MaxValue, premiumSnapshot, planeLevel, gameMode, CharAffecteds);
            }

            freeBombProperty = null;
            // Unlike the equipped bomb, this test does not require a bomb code. With no bomb
            // equipped and bombs allowed, a free bomb property is still produced, as long as
            // FreeBomb differs from the given code.
            if (bomb != WeaponPropertyCfgData.FreeBomb && GameModeHelper.CanUseBomb(gameMode))
            {
                freeBombProperty = ConfigBombProperty(WeaponPropertyCfgData.FreeBomb, int.MaxValue, null, CharAffecteds);
            }
        }

        /// <summary>
        /// Overwrites five movement and HP fields of an existing PlaneProperty in place from the AI
        /// attribute row for the grade; all other fields keep whatever they held. HP is taken from
        /// the Radius attribute, as in the other plane paths.
        /// </summary>
        public static void ConfigSpyPlane(int grade, PlaneProperty planeProperty)
        {
            var attr = AIPlaneAttrCfgData.GetAttr(grade);
            planeProperty.RotateSpeed = attr.GetAttrValueOrDefault(PlaneAttrType.RotateSpeed);
            planeProperty.OriginalHP = attr.GetAttrValueOrDefault(PlaneAttrType.Radius);
            planeProperty.NormalSpeed = attr.GetAttrValueOrDefault(PlaneAttrType.NormalSpeed);
            // Speed bounds use the same formulas as ConfigPlaneProperty. MaxSpeed is NormalSpeed
            // times AccArg, and MinSpeed shrinks as NormalSpeed grows. For example, if
            // SpeedDownBasic were 10, SpeedDownArg 200 and NormalSpeed 50, MinSpeed would be 10 +
            // 200/50 = 14.
            planeProperty.MaxSpeed = (float)planeProperty.NormalSpeed * SupplementPropertyData.AccArg;
            planeProperty.MinSpeed = SupplementPropertyData.SpeedDownBasic + (float)SupplementPropertyData.SpeedDownArg / planeProperty.NormalSpeed;
        }

        #region AI玩家

        /// <summary>
        /// Builds plane, cannon and missile properties for an AI opponent purely from the per-grade
        /// AI attribute row, with no equipment, tech, premium, level or character modifiers. When
        /// that row sets UseExtraAttrScale, rotate speed, HP, cannon damage and missile damage are
        /// multiplied by per-nature scales from the extra-attribute table; otherwise each scale
        /// stays 1.0. Both weapons get unlimited counts.
        /// </summary>
        public static void ConfigAIPlaneWithSimpleAttr(int grade, string planeCode, out PlaneProperty  planeProperty, out MissileProperty missileProperty, out CannonProperty cannonProperty)
        {
            // Tables are fetched from CfgDataCollection here rather than read from the cached
            // static fields.
            var aiPlaneAttrCfgData = CfgDataCollection.GetAIPlaneAttrCfgData();
            var planeEtcInfoCfg    = CfgDataCollection.GetPlaneEtcInfoCfgData();
            var aiPlaneExtraAttrConfig = CfgDataCollection.GetAIPlaneExtraAttrCfgData();
            var weaponConfig = CfgDataCollection.GetWeaponPropertyCfgData();

            var aiPlaneAttr = aiPlaneAttrCfgData.GetAttr(grade);

            planeProperty = new PlaneProperty();
            cannonProperty = new CannonProperty();
            missileProperty = new MissileProperty();

            var planeNature = planeEtcInfoCfg.GetPlaneNature(planeCode);
            //增加机型额外属性
            float rotateScale = 1.0f;
            float hp = 1.0f;
            // Scales default to 1.0, so a grade without UseExtraAttrScale gets the raw table
            // values. For example, a scale of 1.2 turns a table HP of 500 into 600.
            if (aiPlaneAttr.UseExtraAttrScale)
            {
                rotateScale = aiPlaneExtraAttrConfig.GetExtraAttrScale(planeNature, PlaneAttrType.RotateSpeed);
                hp = aiPlaneExtraAttrConfig.GetExtraAttrScale(planeNature, PlaneAttrType.Radius);
            }
            planeProperty.RotateSpeed = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.RotateSpeed) * rotateScale;
            planeProperty.OriginalHP = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.Radius) * hp;
            planeProperty.NormalSpeed = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.NormalSpeed);
            // AI speed bounds are fixed ratios of NormalSpeed rather than the
            // SupplementPropertyData formulas: a NormalSpeed of 50 gives MaxSpeed 100 and MinSpeed
            // 30. baseMaxSpeed records the same starting maximum.
            planeProperty.MaxSpeed = (float)planeProperty.NormalSpeed * 2;
            planeProperty.baseMaxSpeed = planeProperty.MaxSpeed;
            planeProperty.MinSpeed = (float)planeProperty.NormalSpeed * 0.6f;

            
            float cannonDmgScale = 1.0f;
            if (aiPlaneAttr.UseExtraAttrScale)
            {
                cannonDmgScale = aiPlaneExtraAttrConfig.GetExtraAttrScale(planeNature, PlaneAttrType.CannonDamage);
            }

            //机炮
            int cannonId = aiPlaneAttr.CannonID;
            // If no cannon config matches the id, WeaponId keeps its default, and the remaining
            // stats still come from the grade row.
            var weaponProperty = weaponConfig.GetWeaponProperty(WeaponType.Cannon, cannonId);
            if (weaponProperty != null)
            {
                cannonProperty.WeaponId = (byte)weaponProperty.Id;
            }
            cannonProperty.Speed = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.CannonSpeed);
            cannonProperty.ColliderSize = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.CannonSize);
            cannonProperty.HotTime = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.CannonHotTime);
            cannonProperty.Damage = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.CannonDamage) * cannonDmgScale;
            cannonProperty.Distance = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.CannonRange);
            // The spark interval is the reciprocal of the per-second spark count from the grade
            // row.
            cannonProperty.SparkInterval = 1 / aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.CannonPerSecFireSparkCount);
            cannonProperty.Count = int.MaxValue;//不限弹数

            //导弹
            int missileID = aiPlaneAttr.MissileID;
            // The same id lookup is done for the missile; a missing config again leaves WeaponId
            // at its default.
            weaponProperty = weaponConfig.GetWeaponProperty(WeaponType.Missile, missileID);
            if (weaponProperty != null)
            {
                missileProperty.WeaponId = (byte)weaponProperty.Id;
            }

            //增加机型额外属性
            float missileDmgScale = 1.0f;
            if (aiPlaneAttr.UseExtraAttrScale)
            {
                missileDmgScale = aiPlaneExtraAttrConfig.GetExtraAttrScale(planeNature, PlaneAttrType.MissileDamage);
            }
            missileProperty.ColliderSize = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileSize);
            // Lock time and reload interval are reciprocals of per-second rates, so a lock speed
            // of 2 per second gives 0.5. A rate of 0 yields float infinity rather than an
            // exception.
            missileProperty.LockTime = 1.0f / aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileLockPerSecSpeed);
            missileProperty.ReloadTime = 1.0f / aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissilePerSecBulletCount);
            // AI missile lifetime is a fixed 8, not read from config.
            missileProperty.LiveTime = 8;
            missileProperty.Speed = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileSpeed);
            missileProperty.SpeedUp = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileAccSpeed);
            missileProperty.MaxRotateAngle = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileMaxRotateAngle);
            missileProperty.LockDistance = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileLockDistance);
            missileProperty.TraceAbility = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileTrackingRate);

            missileProperty.Damage = aiPlaneAttr.GetAttrValueOrDefault(PlaneAttrType.MissileDamage) * missileDmgScale;
            missileProperty.Count = int.MaxValue;//不限弹数
        }

        #endregion

        /// <summary>
        /// Computes the full plane property for a player loadout. A new PlaneAttrCalc is loaded
        /// with plane, equipment, tech, premium, level, character and egg-plane modifiers, and each
        /// attribute is then read through GetAttr with the basic, premium and upgrade tables.
        /// </summary>
        private static PlaneProperty ConfigPlaneProperty(string planeCode, string eggPlaneCode, EquipmentAttrWrapper equip, TechPropertyWrapper tech, PremiumSnapshot premiumSnapshot, int planeLevel, GameMode gameMode, Dictionary<PlaneAttrType, float> CharAffecteds = null)
        {
            PlaneBasicAttrCfgData planeBasicAttrCfgData = CfgDataCollection.GetPlaneBasicAttrCfgData();
            PremiumCfgData premiumCfgData = CfgDataCollection.GetPremiumCfgData();
            PlaneUpgradeAttrCfgData planeUpgradeAttrCfgData = CfgDataCollection.GetPlaneUpgradeAttrCfgData();
            PlaneEtcInfoCfgData planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData(); 
            PlaneSpecAttrCfgData planeSpecAttrCfgData = CfgDataCollection.GetPlaneSpecAttrCfgData();
            EggPlaneAttrAddCfgData eggPlaneAttrAddCfgData = CfgDataCollection.GetEggPlaneAttrAddCfgData();
            var result = new PlaneProperty();

            PlaneAttrCalc planeAttrCalc = new PlaneAttrCalc();
            // The premium modulus is 0.5 in PVP or CLG modes and 1 elsewhere. The missile and
            // cannon builders repeat this rule, so all three must stay in step.
            float premiumGameModeModulus = GameModeHelper.IsPVPOrCLGMode(gameMode) ? 0.5f : 1f;
            planeAttrCalc.SetPremiumGameModeModulus(premiumGameModeModulus);
            planeAttrCalc.SetPlane(planeCode, planeEtcInfoCfgData, planeSpecAttrCfgData);
            planeAttrCalc.SetEquipment2(equip);
            planeAttrCalc.SetTech2(tech);
            planeAttrCalc.SetPremium(premiumSnapshot);
            planeAttrCalc.SetPlaneLevel(planeLevel);
            planeAttrCalc.SetPlaneChar(CharAffecteds);
            // Egg-plane additions are looked up by eggPlaneCode, which is null or empty for a
            // plane without an egg plane.
            planeAttrCalc.SetEggPlaneAffecteds(eggPlaneAttrAddCfgData.GetEggPlaneAttrAdd(eggPlaneCode));

            // PlaneLevel is copied as given; the calculator does not recompute it.
            result.PlaneLevel = planeLevel;
            result.RotateSpeed 			            = planeAttrCalc.GetAttr(PlaneAttrType.RotateSpeed, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.Acceleration                     = planeAttrCalc.GetAttr(PlaneAttrType.Acceleration, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.OriginalHP					    = planeAttrCalc.GetAttr(PlaneAttrType.Radius, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.NormalSpeed			            = planeAttrCalc.GetAttr(PlaneAttrType.NormalSpeed, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // MaxSpeed and MinSpeed are derived from the calculated NormalSpeed, so NormalSpeed
            // must be assigned first. baseMaxSpeed then records this starting maximum.
            result.MaxSpeed 				        = (float)result.NormalSpeed * SupplementPropertyData.AccArg;
            result.MinSpeed 				        = SupplementPropertyData.SpeedDownBasic + (float)SupplementPropertyData.SpeedDownArg / result.NormalSpeed;
            result.baseMaxSpeed                     = result.MaxSpeed;
            result.EnergyAddPerSec                  = planeAttrCalc.GetAttr(PlaneAttrType.EnergyAddPerSec, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // The HPRecoverPerSec attribute feeds the ArmorRecoverPerSec field.
            result.ArmorRecoverPerSec               = planeAttrCalc.GetAttr(PlaneAttrType.HPRecoverPerSec, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.MissileDmgReduce                 = planeAttrCalc.GetAttr(PlaneAttrType.MissileDmgReduce, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.CannonDmgReduce                  = planeAttrCalc.GetAttr(PlaneAttrType.CannonDmgReduce, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.LowEnergy_EnergyRec              = planeAttrCalc.GetAttr(PlaneAttrType.LowEnergy_EnergyRec, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.HighEnergy_DmgRdc                = planeAttrCalc.GetAttr(PlaneAttrType.HighEnergy_DmgRdc, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.Aero_DmgRdc                      = planeAttrCalc.GetAttr(PlaneAttrType.Aero_DmgRdc, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.LowArmor_DmgRdc                  = planeAttrCalc.GetAttr(PlaneAttrType.LowArmor_DmgRdc, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.HightEnergy_Atk                  = planeAttrCalc.GetAttr(PlaneAttrType.HightEnergy_Atk, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.HighArmor_EnergyRec              = planeAttrCalc.GetAttr(PlaneAttrType.HighArmor_EnergyRec, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.DodgeMotionSpd                   = planeAttrCalc.GetAttr(PlaneAttrType.DodgeMotionSpd, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.MaxEnergy                        = planeAttrCalc.GetAttr(PlaneAttrType.MaxEnergy, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);            
            result.InterferMTraceAbility            = planeAttrCalc.GetAttr(PlaneAttrType.InterferMTraceAbility, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.InterferMLockRng                 = planeAttrCalc.GetAttr(PlaneAttrType.InterferMLockRng, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.InterferMLockSpd                 = planeAttrCalc.GetAttr(PlaneAttrType.InterferMLockSpd, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.SpeedScaleOnClimb                = planeAttrCalc.GetAttr(PlaneAttrType.SpeedScaleOnClimb, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.EnergyConsumeSubScaleOnAcc       = planeAttrCalc.GetAttr(PlaneAttrType.EnergyConsumeSubScaleOnAcc, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.SpeedDownScaleOnDecelerate       = planeAttrCalc.GetAttr(PlaneAttrType.SpeedDownScaleOnDecelerate, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.AllStuntRangeAddScale            = planeAttrCalc.GetAttr(PlaneAttrType.AllStuntRangeAddScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.RollStuntRangeAddScale           = planeAttrCalc.GetAttr(PlaneAttrType.RollStuntRangeAddScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.PitchStuntRangeAddScale          = planeAttrCalc.GetAttr(PlaneAttrType.PitchStuntRangeAddScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // The backflip fields read the attribute types BackflipRangeAddScale and
            // BackflipEnergySubScale.
            result.BackflipStuntRangeAddScale       = planeAttrCalc.GetAttr(PlaneAttrType.BackflipRangeAddScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.AllStuntEnergySubScale           = planeAttrCalc.GetAttr(PlaneAttrType.AllStuntEnergySubScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.RollStuntEnergySubScale          = planeAttrCalc.GetAttr(PlaneAttrType.RollStuntEnergySubScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.PitchStuntEnergySubScale         = planeAttrCalc.GetAttr(PlaneAttrType.PitchStuntEnergySubScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.BackflipStuntEnergySubScale      = planeAttrCalc.GetAttr(PlaneAttrType.BackflipEnergySubScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.TeammateMTraceAbilityAddScale    = planeAttrCalc.GetAttr(PlaneAttrType.TeammateMTraceAbilityAddScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.MTraceAbilityAddScaleByTeammate  = planeAttrCalc.GetAttr(PlaneAttrType.MTraceAbilityAddScaleByTeammate, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.TeammateMTraceAbilityAddArea     = planeAttrCalc.GetAttr(PlaneAttrType.TeammateMTraceAbilityAddArea, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.TeammateCPrecisionAddScale       = planeAttrCalc.GetAttr(PlaneAttrType.TeammateCPrecisionAddScale, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.CPrecisionAddScaleByTeammate     = planeAttrCalc.GetAttr(PlaneAttrType.CPrecisionAddScaleByTeammate, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.TeammateCPrecisionAddArea        = planeAttrCalc.GetAttr(PlaneAttrType.TeammateCPrecisionAddArea, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            return result;
        }

        /// <summary>
        /// Builds an air-to-air missile property for the given missile code and ammo count. Besides
        /// the plane-level modifiers, it loads the weapon's own config through SetWeapon, which
        /// exposes WeaponProp for the electric-damage and missile-parameter fields. A new object is
        /// created on every call.
        /// </summary>
        public static MissileProperty ConfigMissilePropertyToAir(string planeCode, string eggPlaneCode, EquipmentAttrWrapper equip, TechPropertyWrapper tech, string missileCode, int missileCount, PremiumSnapshot premiumSnapshot, int planeLevel, GameMode gameMode, Dictionary<PlaneAttrType, float> CharAffecteds = null)
        {
            PlaneEtcInfoCfgData planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
            PlaneSpecAttrCfgData planeSpecAttrCfgData = CfgDataCollection.GetPlaneSpecAttrCfgData();
            WeaponPropertyCfgData weaponPropertyCfgData = CfgDataCollection.GetWeaponPropertyCfgData();

            PlaneBasicAttrCfgData planeBasicAttrCfgData = CfgDataCollection.GetPlaneBasicAttrCfgData();
            PremiumCfgData premiumCfgData = CfgDataCollection.GetPremiumCfgData();
            PlaneUpgradeAttrCfgData planeUpgradeAttrCfgData = CfgDataCollection.GetPlaneUpgradeAttrCfgData();
            EggPlaneAttrAddCfgData eggPlaneAttrAddCfgData = CfgDataCollection.GetEggPlaneAttrAddCfgData();

            MissileProperty result = null;
            if (result == null)
            {
                // WeaponId comes from WeaponProperty.CodeToId and is narrowed to a byte.
                // IsEggPlane is true whenever an egg-plane code is supplied.
                result = new MissileProperty
                {
                    IsEggPlane   = !string.IsNullOrEmpty(eggPlaneCode),
                    MissileCode  = missileCode,
                    WeaponId     = (byte)WeaponProperty.CodeToId(missileCode),
                    Count = missileCount
                };
            }

            PlaneAttrCalc planeAttrCalc = new PlaneAttrCalc();
            float premiumGameModeModulus = GameModeHelper.IsPVPOrCLGMode(gameMode) ? 0.5f : 1f;
            planeAttrCalc.SetPremiumGameModeModulus(premiumGameModeModulus);
            planeAttrCalc.SetPlane(planeCode, planeEtcInfoCfgData, planeSpecAttrCfgData);
            planeAttrCalc.SetEquipment2(equip);
            planeAttrCalc.SetTech2(tech);
            // SetWeapon makes missile-specific base values available to the calculator; the plane,
            // equipment and tech setup matches ConfigPlaneProperty.
            planeAttrCalc.SetWeapon(missileCode, weaponPropertyCfgData);
            planeAttrCalc.SetPremium(premiumSnapshot);
            planeAttrCalc.SetPlaneLevel(planeLevel);
            planeAttrCalc.SetPlaneChar(CharAffecteds);
            planeAttrCalc.SetEggPlaneAffecteds(eggPlaneAttrAddCfgData.GetEggPlaneAttrAdd(eggPlaneCode));

            result.Damage = planeAttrCalc.GetAttr(PlaneAttrType.MissileDamage, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.TraceAbility = planeAttrCalc.GetAttr(PlaneAttrType.MissileTrackingRate, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.LockDistance = planeAttrCalc.GetAttr(PlaneAttrType.MissileLockDistance, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // The game-mode lock-distance scale is applied after all calculator modifiers.
            result.LockDistance = ModifyMissileLockDisByGameMode(result.LockDistance, gameMode);

            // Electric damage is filled only when the missile code resolved to a weapon config;
            // otherwise ElecDamageProb and ElecDamage keep their defaults.
            if (planeAttrCalc.WeaponProp != null)
            {
                result.ElecDamageProb = planeAttrCalc.WeaponProp.GetExtraAttrValue(WeaponPropertyType.LightningProb).Prob;
                result.ElecDamage = planeAttrCalc.GetAttr(PlaneAttrType.MissileElecDamage, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            }

            float lockTime = planeAttrCalc.GetAttr(PlaneAttrType.MissileLockPerSecSpeed, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // Lock speed per second becomes a lock time, so 4 per second gives 0.25. A zero rate
            // gives float infinity.
            result.LockTime = 1 / lockTime;

            float reloadTime = planeAttrCalc.GetAttr(PlaneAttrType.MissilePerSecBulletCount, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // Likewise, 2 missiles per second becomes a reload interval of 0.5.
            result.ReloadTime = 1 / reloadTime;

            result.X2DamageProbability = planeAttrCalc.GetAttr(PlaneAttrType.MissileX2DmgProb, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.Speed = planeAttrCalc.GetAttr(PlaneAttrType.MissileSpeed, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.SpeedUp = planeAttrCalc.GetAttr(PlaneAttrType.MissileAccSpeed, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.ColliderSize = planeAttrCalc.GetAttr(PlaneAttrType.MissileSize, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // Player missiles use a fixed lifetime of 7, not a calculated value.
            result.LiveTime = 7;
            result.MaxRotateAngle = planeAttrCalc.GetAttr(PlaneAttrType.MissileMaxRotateAngle, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            
            // 导弹参数
            if (planeAttrCalc.WeaponProp != null)
            {
                // These parameters come straight from the weapon config, without any plane, tech
                // or premium modifiers, and stay at their defaults when no config was found.
                result.ParamY = planeAttrCalc.WeaponProp.GetAttrValue(WeaponPropertyType.MissileParamY);
                result.TraceAbilityAdd = planeAttrCalc.WeaponProp.GetAttrValue(WeaponPropertyType.MissileTraceAbilityAdd);
            }

            return result;
        }

        /// <summary>
        /// Builds a cannon property the same way as the missile builder, but with the cannon
        /// attribute set. The ammo count and WeaponId come from the arguments and the code, and
        /// every stat is recomputed on each call.
        /// </summary>
        public static CannonProperty ConfigCannonProperty(string planeCode, string eggPlaneCode, EquipmentAttrWrapper equip, TechPropertyWrapper tech, string cannonCode, int cannonCount, PremiumSnapshot premiumSnapshot, int planeLevel, GameMode gameMode, Dictionary<PlaneAttrType, float> CharAffecteds = null)
        {
            PlaneEtcInfoCfgData planeEtcInfoCfgData = CfgDataCollection.GetPlaneEtcInfoCfgData();
            PlaneSpecAttrCfgData planeSpecAttrCfgData = CfgDataCollection.GetPlaneSpecAttrCfgData();
            WeaponPropertyCfgData weaponPropertyCfgData = CfgDataCollection.GetWeaponPropertyCfgData();

            PlaneBasicAttrCfgData planeBasicAttrCfgData = CfgDataCollection.GetPlaneBasicAttrCfgData();
            PremiumCfgData premiumCfgData = CfgDataCollection.GetPremiumCfgData();
            PlaneUpgradeAttrCfgData planeUpgradeAttrCfgData = CfgDataCollection.GetPlaneUpgradeAttrCfgData();
            EggPlaneAttrAddCfgData eggPlaneAttrAddCfgData = CfgDataCollection.GetEggPlaneAttrAddCfgData();

            CannonProperty result = null;
            if (result == null)
            {
                result = new CannonProperty();
                result.CannonCode = cannonCode;
                result.Count = cannonCount;
                result.WeaponId = (byte)WeaponProperty.CodeToId(cannonCode);
            }

            PlaneAttrCalc planeAttrCalc = new PlaneAttrCalc();
            float premiumGameModeModulus = GameModeHelper.IsPVPOrCLGMode(gameMode) ? 0.5f : 1f;
            planeAttrCalc.SetPremiumGameModeModulus(premiumGameModeModulus);
            planeAttrCalc.SetPlane(planeCode, planeEtcInfoCfgData, planeSpecAttrCfgData);
            planeAttrCalc.SetEquipment2(equip);
            planeAttrCalc.SetTech2(tech);
            planeAttrCalc.SetWeapon(cannonCode, weaponPropertyCfgData);
            planeAttrCalc.SetPremium(premiumSnapshot);
            planeAttrCalc.SetPlaneLevel(planeLevel);
            planeAttrCalc.SetPlaneChar(CharAffecteds);
            planeAttrCalc.SetEggPlaneAffecteds(eggPlaneAttrAddCfgData.GetEggPlaneAttrAdd(eggPlaneCode));

            // Damage, collider size and heat time pass through the calculator unchanged; the rate
            // attributes below are turned into intervals.
            result.Damage = planeAttrCalc.GetAttr(PlaneAttrType.CannonDamage, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.ColliderSize = planeAttrCalc.GetAttr(PlaneAttrType.CannonSize, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.HotTime = planeAttrCalc.GetAttr(PlaneAttrType.CannonHotTime, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);

            // Pierce damage and its chance, taken from the ricochet probability, are filled only
            // when the cannon code resolved to a weapon config.
            if(planeAttrCalc.WeaponProp != null)
            {
                result.PierceDamageProb = planeAttrCalc.WeaponProp.GetExtraAttrValue(WeaponPropertyType.RicochetProb).Prob;
                result.PierceDamage = planeAttrCalc.GetAttr(PlaneAttrType.CannonPierceDamage, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            }
            
            float coldTime = planeAttrCalc.GetAttr(PlaneAttrType.CannonPerSecBulletCount, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // ColdTime is the gap between shots: 10 bullets per second gives 0.1.
            result.ColdTime = 1 / coldTime;

            result.Distance = planeAttrCalc.GetAttr(PlaneAttrType.CannonRange, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            result.Speed = planeAttrCalc.GetAttr(PlaneAttrType.CannonSpeed, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);            

            float sparkSpeed = planeAttrCalc.GetAttr(PlaneAttrType.CannonPerSecFireSparkCount, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // SparkInterval follows the same reciprocal rule for the per-second spark count.
            result.SparkInterval = 1 / sparkSpeed;
            return result;
        }

        /// <summary>
        /// Builds a bomb property. If bombProperty is null, a new one is created with the given
        /// code, count and WeaponId. Otherwise the passed object keeps its own code, count and id,
        /// and only its stat fields are overwritten.
        /// </summary>
        public static BombProperty ConfigBombProperty(string bombCode, int bombCount, BombProperty bombProperty, Dictionary<PlaneAttrType, float> CharAffecteds = null)
        {
            WeaponPropertyCfgData weaponPropertyCfgData = CfgDataCollection.GetWeaponPropertyCfgData();
            PlaneBasicAttrCfgData planeBasicAttrCfgData = CfgDataCollection.GetPlaneBasicAttrCfgData();
            PremiumCfgData premiumCfgData = CfgDataCollection.GetPremiumCfgData();
            PlaneUpgradeAttrCfgData planeUpgradeAttrCfgData = CfgDataCollection.GetPlaneUpgradeAttrCfgData();

            if (bombProperty == null)
            {
                bombProperty = new BombProperty();
                bombProperty.BombCode = bombCode;
                bombProperty.Count = bombCount;
                bombProperty.WeaponId = (byte)WeaponProperty.CodeToId(bombCode);
            }

            // The calculator receives only the weapon and character modifiers, so no plane,
            // equipment, tech, premium, level or egg-plane bonus affects bombs.
            PlaneAttrCalc planeAttrCalc = new PlaneAttrCalc();
            planeAttrCalc.SetWeapon(bombCode, weaponPropertyCfgData);
            planeAttrCalc.SetPlaneChar(CharAffecteds);

            bombProperty.Damage = planeAttrCalc.GetAttr(PlaneAttrType.BombDamage, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            bombProperty.Precision = planeAttrCalc.GetAttr(PlaneAttrType.BombPrecision, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            bombProperty.BlastArea = planeAttrCalc.GetAttr(PlaneAttrType.BombBlastArea, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            float perSecBombReload = planeAttrCalc.GetAttr(PlaneAttrType.BombPerSecBombReload, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            // Reload time is the reciprocal of bombs reloaded per second, so 0.5 per second gives
            // 2.
            bombProperty.ReloadTime = 1 / perSecBombReload;

            float gravity = planeAttrCalc.GetAttr(PlaneAttrType.BombGravity, planeBasicAttrCfgData, premiumCfgData, planeUpgradeAttrCfgData);
            bombProperty.Gravity = gravity;

            return bombProperty;
        }

        /// <summary>
        /// 竞技模式导弹锁敌距离按系数调整
        /// </summary>
        private static float ModifyMissileLockDisByGameMode(float sourceDis, GameMode gameMode)
        {
            // Only PVP or CLG modes scale the distance; for example, a scale of 0.8 turns a lock
            // distance of 100 into 80. Other modes return the input unchanged.
            float lockDis = sourceDis;
            if (GameModeHelper.IsPVPOrCLGMode(gameMode))
            {
                lockDis *= SupplementPropertyData.PvpMissileLockDisScale;
            }

            return lockDis;
        }
    }
}

/*
 * Holds the local player's profile as a singleton. Some values live here or in ClientData, but
 * most string properties are write-only entry points that hand server data to the matching
 * ProfileMgr profile's loader. Init collects the writable public properties by reflection once.
 * ImportUserData then sets each one whose name appears as a key in a server result, so a
 * property's name is the server field it receives. TriggerProfileUpdate uses the same list to
 * choose which update message to broadcast, and setting Exp recomputes Level and ExpProgress,
 * whose setter raises the level events.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Dravinix.GameFramework;

namespace Dravinix
{
internal class UserProfile : Singleton<UserProfile>
{
    public int id
    {
        get { return ClientData.PlayerId; }
        set { ClientData.PlayerId = value;}
    }

    public int PlayerId
    {
        get { return id; }
    }

    public string GameCenterId { private get; set; }
    public string GooglePlayId { private get; set; }
    public string AmazonId { private get; set; }

    /// <summary>
    /// Picks the social account id for the build platform; the three id getters are private, so
    /// this is the only way to read them, and any other platform gets an empty string.
    /// </summary>
    public string SocialUserId
    {
        get
        {
            if (GameConfig.Platform == Platform.Android)
                return this.GooglePlayId;
            if (GameConfig.Platform == Platform.IOS)
                return this.GameCenterId;
            if (GameConfig.Platform == Platform.AmazonAndroid)
                return this.AmazonId;

            return String.Empty;
        }
    }

    public string UserAlias
    {
        get { return ClientData.UserAlias; }
        set { ClientData.UserAlias = value; }
    }

    /// <summary>
    /// Like the other forwarding properties below, the value is not kept here, only passed to a
    /// profile's loader; the property exists so ImportUserData can find it by name.
    /// </summary>
    public string UserAliasData
    {
        set { ProfileMgr.UserAliasProfile.LoadProfile(value); }
    }

    public string UserAvatar { get; set; }

    public string PlayerTag
    {
        get
        {
            return TagUtils.Encode(this.id);
        }
    }

    public static Action<int> OnLevelChanged;
    public static Action<int> OnLevelSet;
    public int Level
    {
        get
        {
            return ClientData.PlayerLevel;
        }
        private set
        {
            var origLv = ClientData.PlayerLevel;
            ClientData.PlayerLevel = value;
            // Only a rise from a level above zero counts as a level-up: 4 to 5 fires
            // OnLevelChanged, while 0 to 5 and 5 to 4 do not.
            if (origLv > 0 && origLv < value)
            {
                OnLevelChanged?.Invoke(value);
            }
            // Reset stores -1, so the first level set after a Reset skips OnLevelSet, while Reset
            // itself fires OnLevelSet(-1) unless the level was already -1.
            if (origLv != -1)
            {
                OnLevelSet?.Invoke(value);
            }
        }
    }

    int _exp;
    public static Action<int, int> OnExpChanged;
    public int Exp
    {
        get
        {
            return _exp;
        }
        set 
        {
            // Listeners get the old and new experience before _exp is replaced and before Level
            // and ExpProgress are recomputed from the config.
            if (OnExpChanged != null)
                OnExpChanged(this._exp, value);

            this._exp = value;
            this.Level = CfgDataCollection.GetExpCfgData().GetLevel(_exp);
            this.ExpProgress = CfgDataCollection.GetExpCfgData().CalcLevelProgress(_exp);

            // At or above the configured max level the progress is pinned at 1, whatever
            // CalcLevelProgress returned.
            if (this.Level >= CfgDataCollection.GetExpCfgData().MaxLevel)
                this.ExpProgress = 1;
        }
    }

    public float ExpProgress { get; private set; }

    int gold;
    public int Gold
    {
        get
        {
            return gold;
        }
        set
        {
            // Negative amounts are stored as zero, so taking more gold than is held leaves 0.
            if (value < 0)
                value = 0;
            gold = value;
        }
    }
    int diamond;
    public int Diamond
    {
        get
        {
            // Returns the stored count minus CreditDiamond: stored 100 with 30 credit reads as 70,
            // and the result goes negative when credit exceeds the stored count, since the setter
            // clamps only the stored total.
            return diamond - CreditDiamond;
        }
        set
        {
            if (value < 0)
                value = 0;
            diamond = value;
        }
    }

    public int CreditDiamond{ get; set; }

    public int TodayFreeDiamondCnt { get; set; }

	public int TodayVideoAdRewardCount { get; set; }

    /// <summary>
    /// Has no setter, so Init leaves it out of the import list; the value always comes from the
    /// medal profile's current season.
    /// </summary>
    public int Medal
    {
        get
        {
            return ProfileMgr.MedalProfile.GetCurrentSeasonMedal();
        }
    }

    public string OwnerPlanes
    {
        set { ProfileMgr.PlaneProfile.LoadProfile(value); }
    }

    public string OwnerEggPlanes
    {
        set { ProfileMgr.EggPlaneProfile.LoadEggPlanes(value); }
    }

    public string Weapon
    {
        set { ProfileMgr.WeaponProfile.LoadProfile(value); }
    }

    public string OwnerTechnology
    {
        set { ProfileMgr.TechProfile.LoadProfile(value); }
    }

    public string OwnerPlaneCharacter
    {
        set { ProfileMgr.PlaneCharacterProfile.LoadProfile(value); }
    }
    public string Achievements
    {
        set { ProfileMgr.AchievementProfile.LoadProfile(value); }
    }

    public string BattleRecord
    {
        set { ProfileMgr.BattleRecordProfile.LoadProfile(value); }
    }

    public string Premiums
    {
        set { ProfileMgr.PremiumsProfile.LoadProfile(value); }
    }

    /// <summary>
    /// 玩家所属工会或联盟的id
    /// </summary>
    public int TeamId
    {
        get => ClientData.TeamId;
        set => ClientData.TeamId = value;
    }

    public bool IsMe(int playerId)
    {
        return this.id == playerId;
    }

    public string TutorialStage
    {
        set { ProfileMgr.TutorialProfile.LoadProfile(value); }
    }

    public int ADShow { get; set; }

    public int Linked { get; set; }

    public int SharedPlane { get; set; }

    public int GHostHouseKey { get; set; }

    public string PushPlaneData
    {
        set { ProfileMgr.PushPlaneProfile.LoadProfile(value); }
    }

    public double MarketCurID
    {
        set { ProfileMgr.MarketProfile.MarketCurID = value; }
    }

    public string MarketCurList
    {
        set { ProfileMgr.MarketProfile.LoadProfile(value); }
    }

    public string Parts
    {
        set { ProfileMgr.PartsProfile.LoadProfile(value); }
    }

    public string RawMat
    {
        set { ProfileMgr.RawMatProfile.LoadProfile(value); }
    }

    public string Equipment
    {
        set { ProfileMgr.EquipProfile.LoadActiveEquipmentsRecord(value); }
    }

    public string SpareEquipment
    {
        set { ProfileMgr.EquipProfile.LoadSpareSlotRecord(value); }
    }

    public string MapStatus
    {
        set { ProfileMgr.MapBuildingProfile.LoadProfile(value); }
    }

    double _timeZone;
    /// <summary>
    /// Time-zone offset used by day comparisons such as the sign-in profile's IsSameDay check;
    /// every set, even of an unchanged value, makes TimeManager refresh and then take the new
    /// offset.
    /// </summary>
    public double Zoom
    {
        get { return _timeZone; }
        set { 
            _timeZone = value; 
            MonoSingleton<TimeManager>.Inst.RefreshAfterTimeZoneUpdated();
            MonoSingleton<TimeManager>.Inst.UpdateTimezone(_timeZone);
        }
    }

    public string PvpBonusPkg
    {
        set { ProfileMgr.PvpBonusPkgProfile.LoadProfile(value); }
    }

    public string RndBonusPkg
    {
        set { ProfileMgr.RndBonusPkgProfile.LoadProfile(value); }
    }

    public string Timing
    {
        set { ProfileMgr.TimingProfile.LoadProfile(value); }
    }

    public string IAPRecord
    {
        set { ProfileMgr.IAPRecordProfile.LoadProfile(value); }
    }

    public string BlueprintGift
    {
        set { ProfileMgr.BlueprintGiftProfile.LoadProfile(value); }
    }
    
    public string MedalRecord
    {
        set { ProfileMgr.MedalProfile.LoadProfile(value); }
    }

    public string PlaneLevel
    {
        set { ProfileMgr.PlaneLevelProfile.LoadProfile(value); }
    }

    public string Blueprint
    {
        set { ProfileMgr.BlueprintProfile.LoadProfile(value); }
    }

    public string ActivityMode
    {
        set { ProfileMgr.ActivityModeProfile.LoadProfile(value); }
    }
    
    /// <summary>
    /// Compares ClientData.TeamId, the same value the TeamId property reads and writes, with the
    /// team profile's empty-team marker.
    /// </summary>
    public bool InTeam
    {
        get
        {
            return ClientData.TeamId != ProfileMgr.TeamProfile.TEAMID_NULL;
        }
    }

    public string TeamEtc
    {
        set { ProfileMgr.TeamPvpBonusProfile.LoadProfile(value); }
    }

    public string CreateAt { get; set; }

    public string ScoreChest
    {
        set { ProfileMgr.ScoreChestProfile.LoadProfile(value); }
    }

    public string CommonTask
    {
        set { ProfileMgr.CommonTaskProfile.LoadProfile(value); }
    }

    public string FreeChest
    {
        set { ProfileMgr.FreeChestProfile.LoadProfile(value); }
    }

    public string LuaDebug
    {
        set 
        { 
        }
    }

    public string OAProfile
    {
        set { ProfileMgr.OAProfile.LoadProfile(value); }
    }

    public string BattleChest
    {
        set { ProfileMgr.BattleChestProfile.LoadProfile(value); }
    }

    public string GameEtc
    {
        set { ProfileMgr.GameEtcProfile.LoadProfile(value); }
    }

    public long Vip
    {
        set { ProfileMgr.VipProfile.LoadProfile(value); }
    }


    public string MiscRes
    {
        set { ProfileMgr.MiscResProfile.LoadProfile(value); }
    }

    string _ownAvatar;
    /// <summary>
    /// Unlike the write-only forwarders, the raw string is kept for reading back as well as passed
    /// to the avatar profile.
    /// </summary>
    public string OwnAvatar
    {
        get { return _ownAvatar; }
        set
        {
            _ownAvatar = value;
            ProfileMgr.AvatarProfile.LoadProfile(value);
        }
    }

    public string Reputation
    {
        set { ProfileMgr.ReputationProfile.LoadProfile(value); }
    }

    public string ProAcc
    {
        set { ProfileMgr.ProgressAccProfile.LoadProfile(value); }
    }

    /// <summary>
    /// Stores the given string unchanged in ClientData.HostNameMD5, which HostNameMd5 reads back.
    /// </summary>
    public string HostName
    {
        set { ClientData.HostNameMD5 = value; }
    }

    public string HostNameMd5
    {
        get { return ClientData.HostNameMD5; }
    }

    public string SznMan
    {
        set { ProfileMgr.SeasonManualProfile.LoadProfile(value); }
    }

    public string ExchangeGift
    {
        set { ProfileMgr.ExchangeGiftProfile.LoadProfile(value); }
    }

    public string KeyBonusPkg
    {
        set { ProfileMgr.KeyBonusPkgProfile.LoadProfile(value); }
    }

    public int ChampionsBattleTimeIndex
    {
        get { return ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex;}
        set { ProfileMgr.ChampionsLeagueProfile.ChampionsBattleTimeIndex = value;}
    }

    public string VGRecommendTK2
    {
        set { ProfileMgr.VGRecommendTK2Profile.LoadProfile(value); }
    }

    public string VGRecommendRTS
    {
        set { ProfileMgr.VGRecommendRTSProfile.LoadProfile(value); }
    }

    public string AcePlane
    {
        set { ProfileMgr.AcePlaneProfile.LoadProfile(value); }
    }

    public string ChampionsLeaguehHonour { get; set; }

    public string ChampionsLeaguehRwd
    {
        get; set;
    }

    public int HonorCoin { get; set; }

    public string GameFunction
    {
        set { ProfileMgr.GameFunctionProfile.LoadProfile(value); }
    }

    public long _sn { get; set; }

    /// <summary>
    /// 0 可领取 1 不可领 2 已领取
    /// </summary>
    public int LevelRwd { get; set; }
    public void TakeSnapshot()
    {
        ProfileMgr.WeaponProfile.TakeSnapshot();
        ProfileMgr.PremiumsProfile.TakeSnapshoot();
    }

    public void Reset()
    {
        // Goes through the Level setter, so listeners see -1, while _exp is set directly,
        // bypassing OnExpChanged and the level recomputation.
        this.Level = -1;
        this._exp = 0;
    }

    static bool inited = false;
    static List<PropertyInfo> ProfilePropertyInfos;
    /// <summary>
    /// Must run before ImportUserData or TriggerProfileUpdate, which iterate ProfilePropertyInfos
    /// and would hit a null list otherwise; repeat calls return early. Only properties with a set
    /// accessor are kept, so getter-only ones such as PlayerId, Medal or InTeam are never imported.
    /// </summary>
    public static void Init()
    {
        if (inited)
            return;
        ProfilePropertyInfos = new();
        var type = Singleton<UserProfile>.Inst.GetType();
        var properties = type.GetProperties();
        foreach (var propertyInfo in properties)
        {
            if (!propertyInfo.CanWrite)
                continue;
    
            ProfilePropertyInfos.Add(propertyInfo);
        }
        inited = true;
    }

    public void ImportUserData(JsonRPCResult result)
    {
        // Properties whose names are absent keep their current values, so a partial result updates
        // only the fields it carries.
        foreach (var propertyInfo in ProfilePropertyInfos)
        {
            if (!result.ContainsKey(propertyInfo.Name))
                continue;

            try
            {
                var value = result[propertyInfo.Name];
                // ConvertToType adapts the raw value to the property type; a failure is logged
                // with the expected and actual types, and the loop goes on to the next property.
                propertyInfo.SetValue(this, DataUtil.ConvertToType(value, propertyInfo.PropertyType));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError($"ImportUserData : \n" +
                               $"{propertyInfo.Name} excepted type : {propertyInfo.PropertyType}, " +
                               $"realType : {result[propertyInfo.Name].GetType()}, " +
                               $"value : {result[propertyInfo.Name].ToStringExt()}");
            }
        }
    }

    public void TriggerProfileUpdate(JsonRPCResult result)
    {
        // Stops at the first property name found in the result; exactly one of the two messages is
        // broadcast, never both.
        var hk = false;
        foreach (var propertyInfo in ProfilePropertyInfos)
        {
            if (result.ContainsKey(propertyInfo.Name))
            {
                hk = true;
                break;
            }
        }

        if (hk)
        {
            Messenger.Broadcast("UserProfileUpdate");
            return;
        }
        Messenger.Broadcast("MSG_GameDataUpdate"); 
    }
}
}

/*
 * Drives the map building for one enemy airbase slot, which may be empty, an AI base or a real
 * player's base. SetBuildingData copies the slot data into bound properties: a rank icon for
 * filled slots, a name from the AI config or the user-name cache, a level of at least 1, and the
 * challenger flag. While enabled it ticks each second after a one-second delay, refreshing the
 * change-enemy flag and the challenger countdown. When a challenger expires, the slot is shown as
 * empty, ticking stops, its bubble is closed and a forced map-building refresh is requested. When
 * the "AfterBuildingFocused" message names this position, a challenger plays its effect for six
 * seconds.
 */
using Dravinix;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
public class UGUIMapBuilding_AirbaseEnemy : UGUIMapBuilding
    {
        /// <summary>
        /// Typed copy of the data set in SetBuildingData; OnFocusEnd returns early while it is
        /// null.
        /// </summary>
        private MapBuilding_AirbaseEnemy _buildingData;
        readonly Property<string> _privateUserAliasProperty = new Property<string>();
        public string UserAlias
        {
            get { return _privateUserAliasProperty.GetValue(); }
            set { _privateUserAliasProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateIconProperty = new Property<string>();
        public string Icon
        {
            get { return _privateIconProperty.GetValue(); }
            set { _privateIconProperty.SetValue(value, false); }
        }
        readonly Property<int> _privateAirbaseLevelProperty = new Property<int>();
        public int AirbaseLevel
        {
            get { return _privateAirbaseLevelProperty.GetValue(); }
            set { _privateAirbaseLevelProperty.SetValue(value, false); }
        }
        readonly Property<bool> _privateCanChangeEnemyProperty = new Property<bool>();
        public bool CanChangeEnemy
        {
            get { return _privateCanChangeEnemyProperty.GetValue(); }
            set { _privateCanChangeEnemyProperty.SetValue(value, false); }
        }
        readonly BoolProperty _privateIsEmptyProperty = new BoolProperty();
        public bool IsEmpty
        {
            get { return _privateIsEmptyProperty.GetValue(); }
            set { _privateIsEmptyProperty.SetValue(value, false); }
        }
        readonly BoolProperty _privateIsChallengerProperty = new BoolProperty();
        public bool IsChallenger
        {
            get { return _privateIsChallengerProperty.GetValue(); }
            set { _privateIsChallengerProperty.SetValue(value, false); }
        }
        readonly Property<string> _privateChallengerLeftTimeProperty = new Property<string>();
        public string ChallengerLeftTime
        {
            get { return _privateChallengerLeftTimeProperty.GetValue(); }
            set { _privateChallengerLeftTimeProperty.SetValue(value, false); }
        }
        readonly BoolProperty _privatePlayChallengerEffectProperty = new BoolProperty();
        public bool PlayChallengerEffect
        {
            get { return _privatePlayChallengerEffectProperty.GetValue(); }
            set { _privatePlayChallengerEffectProperty.SetValue(value, false); }
        }
        public override void SetBuildingData(MapBuilding buildingData)
        {
            // Any data that is not a MapBuilding_AirbaseEnemy makes this cast throw
            // InvalidCastException.
            _buildingData = (MapBuilding_AirbaseEnemy)buildingData;
            IsEmpty = _buildingData.IsEmpty;

            // The rank icon is set only for a filled slot; an empty slot keeps whatever Icon held
            // before.
            if (!IsEmpty)
            {
                var r = _buildingData.SeasonScore;
                var cfg = CfgDataCollection.GetAirBaseSeasonStageRewardCfgData().GetForwardConfigByScore(r);
                Icon = UIDataUtils.GetAirBaseSeasonLevelIcon(cfg.SeasonLevelId);
            }

            IsChallenger = false;
            if(_buildingData.IsAI)
            {
                // For AI bases, PlayerId is used as the key into the AI config to get the shown
                // name.
                UserAlias = CfgDataCollection.GetAirbaseAICfgData().GetAirbaseAIConfig(_buildingData.PlayerId).AIName;
            }
            else if (_buildingData.PlayerId>0)
            {
                
                // The name arrives through a callback and may land after later data is set.
                // IsChallenger is only taken from the data for real players; AI bases and id 0
                // are reset to false.
                UserNameCacheUtils.GetUserName(_buildingData.PlayerId, userAlias => { UserAlias = userAlias; });
                IsChallenger = _buildingData.IsChallenger;
            }

            // Shown level never drops below 1; for example, CenterLevel 0 displays as 1.
            AirbaseLevel = Mathf.Max(1, _buildingData.CenterLevel);
            CanChangeEnemy = _buildingData.CanChangeEnemy;
        }

        void OnEnable()
        {
            // The first tick comes after one second, then every second.
            InvokeRepeating("TimeInvoke", 1, 1);
            Messenger<string>.AddListener("AfterBuildingFocused", OnFocusEnd);
        }
        void OnDisable()
        {
            // The effect is turned off when the building is disabled, so it does not resume on
            // enable.
            ClearChallengerEffect();
            CancelInvoke("TimeInvoke");
            Messenger<string>.RemoveListener("AfterBuildingFocused", OnFocusEnd);
        }
        void OnFocusEnd(string posId)
        {
            if (_buildingData ==null)
            {
                return;
            }
            if (posId == _buildingData.PosId)
            {
                // Only challenger slots play the effect, and only for the position named in the
                // message.
                if(IsChallenger)
                {
                    PlayChallengerEffect = true;
                    Invoke("ClearChallengerEffect", 6);//6秒特效播完
                }
            }
        }
        void ClearChallengerEffect()
        {
            PlayChallengerEffect = false;
        }
        /// <summary>
        /// CanChangeEnemy is re-read each tick, so it follows the data between SetBuildingData
        /// calls.
        /// </summary>
        void TimeInvoke()
        {
            CanChangeEnemy = _buildingData.CanChangeEnemy;
            UpdateChallengerLeftTime();
        }

        public void OnTapBuilding()
        {
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
                return;
            // Taps on an empty slot do nothing here; OnTapEmpty shows its tip instead.
            if (IsEmpty)
                return;
            UnitsAudioHelper.PlayUIClip("ClickBuilding");
            MonoSingletonAC<BubbleManager>.Inst.Show("AirbaseEnemyBubble", BubbleDirection.Right
                , PageParam.Hash(new object[] { "building", _buildingData }));

        }
        public void OnTapEmpty()
        {
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
                return;
            MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Right
                , PageParam.Hash(new object[] {
                    "title", LanguageManager.GetValue("Tip"),
                    "msg",LanguageManager.GetValue("AirbaseEnemyPosTip")
                }));
        }
        /// <summary>
        /// Time left is born time plus AirbaseUtils.ChallengerExpiredTime minus server time. For
        /// example, born 1000, expiry 3600 and now 4000 leave 600, which is shown; at now 4700 it
        /// is -100 and the challenger has expired. A value of exactly 0 is still shown.
        /// </summary>
        void UpdateChallengerLeftTime()
        {
            if (IsChallenger)
            {
                var bornTime = _buildingData.ChallengerBornTime;
                var time=MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                var timeLeft = bornTime + AirbaseUtils.ChallengerExpiredTime - time; 
                if (timeLeft<0)
                {
                    IsEmpty = true;
                    // Ticking stops so the expiry branch, and its forced refresh request, runs
                    // only once per enable.
                    CancelInvoke("TimeInvoke");
                    if (PageMgr.IsPageActive("AirbaseEnemyBubble"))
                    {
                        MonoSingletonAC<BubbleManager>.Inst.HideCurrentBubble();
                    }
                    // Forced so the map data is requested again even if a refresh would otherwise
                    // be skipped; the new data reaches the building through RefreshBuildings.
                    ProfileMgr.MapBuildingProfile.TryRequestRefresh(force: true);
                }
                else 
                {
                    ChallengerLeftTime = TimeFormatter.FormatTime(timeLeft, TimeFormatter.TimeUnitType.ShortHour);
                }
            }
            else
            {
                ChallengerLeftTime = string.Empty;
            }
        }
    }
}

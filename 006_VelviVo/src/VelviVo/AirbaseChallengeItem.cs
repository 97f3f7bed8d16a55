/*
 * Backs one row of an airbase challenge list and, on tap, loads that player's airbase and enters
 * it in challenge mode. The bound properties hold the row's display values, while PlayerId and
 * Rank feed the request and the cached airbase.
 */
using System;
using Dravinix;
using GA;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;

namespace VelviVo
{
    public class AirbaseChallengeItem : ItemContext 
    {
        /// <summary>
        /// A plain property, unlike the bound values below. It selects whose airbase the tap
        /// requests.
        /// </summary>
        public int PlayerId { get; set; }
        
        private readonly IntProperty _privateRankProperty = new IntProperty();
        public int Rank
        {
            get => _privateRankProperty.GetValue();
            set => _privateRankProperty.SetValue(value);
        }

        private readonly Property<string> _privateIconRankProperty = new Property<string>();
        public string IconRank
        {
            get => _privateIconRankProperty.GetValue();
            set => _privateIconRankProperty.SetValue(value);
        }

        private readonly IntProperty _privateLevelProperty = new IntProperty();
        public int Level
        {
            get => _privateLevelProperty.GetValue();
            set => _privateLevelProperty.SetValue(value);
        }

        private readonly BoolProperty _privateIsVipProperty = new BoolProperty();
        public bool IsVip
        {
            get => _privateIsVipProperty.GetValue();
            set => _privateIsVipProperty.SetValue(value);
        }

        private readonly Property<string> _privateUserAliasProperty = new Property<string>();
        public string UserAlias
        {
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }

        private readonly IntProperty _privateAliasTypeProperty = new IntProperty();
        public int AliasType
        {
            get => _privateAliasTypeProperty.GetValue();
            set => _privateAliasTypeProperty.SetValue(value);
        }

        private readonly Property<string> _privateAirbaseRankIconProperty = new Property<string>();
        public string AirbaseRankIcon
        {
            get => _privateAirbaseRankIconProperty.GetValue();
            set => _privateAirbaseRankIconProperty.SetValue(value);
        }

        /// <summary>
        /// Because this is async void, the caller does not wait for it, and a failed request leaves
        /// the screen as it was.
        /// </summary>
        public async void OnTapChallenge()
        {
            var result = await ProfileMgr.AirbaseProfile.ViewBeChallengedAirbase(PlayerId);
            if (result.Success)
            {
                // Records the return scene according to whether a Level2 instance exists at tap
                // time.
                SGData.Put("EnterAirbaseFromWhere", MonoSingleton<Level2>.Exist() ? "Level2" : "Level2_Airbase", SGData.DataScope.Game);
                ViewOtherAirbaseUtils.UpdateCachedAirbase(result, out CachedAirbase cachedAirbase);
                // The cached airbase takes this row's rank rather than keeping the one filled in
                // from the result.
                cachedAirbase.Rank = Rank;

                string attackRes = result.TryGetString("ViewAttackRes", "");
                // The key is stored only when the result value is non-empty; otherwise this call
                // leaves that key untouched.
                if (!string.IsNullOrEmpty(attackRes))
                {
                    SGData.Put("ChallengeAttackRes", attackRes, SGData.DataScope.Game);
                }
                ViewOtherAirbaseUtils.EnterAirbase(cachedAirbase, AirbaseViewState.Challenge);
            }
        }
    }
}

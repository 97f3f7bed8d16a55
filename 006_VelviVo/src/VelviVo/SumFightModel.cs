/*
 * Row model for one cumulative-battle task, filled by Activity_SumFight with tip, state, progress,
 * rewards and the task's limit type and value. In state 0 its button navigates by limitType.
 * "FJ-CA" opens the main page with the player's current plane of the category named by limitVal,
 * or that category's basic plane if none is set. "FJ-ID" opens the main page with the plane whose
 * id is limitVal if it is owned, and the push-plane store otherwise. State 1 claims the reward at
 * PositionIndex.
 */
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.BW;

namespace VelviVo
{
    [Continent(GameContinent.Prefeture)]
    public class SumFightModel : ItemContext
    {
        /// <summary>
        /// Copied from the task's config by Activity_SumFight and compared against "FJ-CA" and
        /// "FJ-ID" in OnTapBtn.
        /// </summary>
        public string limitType;
        /// <summary>
        /// Holds a PlaneCategory enum name for "FJ-CA" and a plane id for "FJ-ID".
        /// </summary>
        public string limitVal;

        public string Tip
        {
            get
            {
                return _privateTipProperty.GetValue();
            }
            set
            {
                _privateTipProperty.SetValue(value, false);
            }
        }

        public int State
        {
            get
            {
                return _privateStateProperty.GetValue();
            }
            set
            {
                _privateStateProperty.SetValue(value, false);
            }
        }

        public float Progress
        {
            get
            {
                return _privateProgressProperty.GetValue();
            }
            set
            {
                _privateProgressProperty.SetValue(value, false);
            }
        }

        public string ProgressStr
        {
            get
            {
                return _privateProgressStrProperty.GetValue();
            }
            set
            {
                _privateProgressStrProperty.SetValue(value, false);
            }
        }

        public Collection<ActivityRewardModel> RewardList
        {
            get
            {
                return _privateRewardList;
            }
        }

        private readonly Property<string> _privateTipProperty = new Property<string>();
        private readonly IntProperty _privateStateProperty = new IntProperty();
        private readonly FloatProperty _privateProgressProperty = new FloatProperty();
        private readonly Property<string> _privateProgressStrProperty = new Property<string>();
        private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

        public void OnTapBtn()
        {
            if (State == 0)
            {
                // Go
                if (limitType == "FJ-CA")
                {
                    string planeCategory = limitVal;
                    // Enum.Parse requires limitVal to match a PlaneCategory member name exactly,
                    // and throws otherwise.
                    PlaneCategory category = (PlaneCategory)System.Enum.Parse(typeof(PlaneCategory), planeCategory);
                    string planeId = ProfileMgr.PlaneProfile.GetCurrentCategoryPlane(category);
                    if (string.IsNullOrEmpty(planeId))
                    {
                        // An empty or null current plane falls back to the basic plane configured
                        // for the category.
                        planeId = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(category);
                    }
                    PageHepler.ToMainPage(planeId);
                }
                else if (limitType == "FJ-ID")
                {
                    string planeId = limitVal;
                    if (ProfileMgr.PlaneProfile.IsPlaneOwned(planeId))
                    {
                        PageHepler.ToMainPage(planeId);
                    }
                    else
                    {
                        PageHepler.ToStore(PageHepler.StoreType.PushPlane);
                    }
                }
                // Runs for every limitType in state 0, so any other limit type closes the activity
                // page without navigating anywhere.
                MonoSingletonAC<ActivityManager>.Inst.CloseOAPage(false);
            }
            else if (State == 1)
            {
                // Get
                ProfileMgr.SumFestivalFightRwdProfile.ReceiveActivePeriodReward(PositionIndex);
            }
        }
    }
}

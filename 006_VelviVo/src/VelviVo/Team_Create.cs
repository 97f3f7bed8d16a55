/*
 * Runs the team form page, which creates a team or, when the user is already in one, edits its
 * avatar, type, medal requirement and description. OnCreate wires the input filters and reads the
 * limits and diamond cost from config. OnBringIn loads either the current team's values or
 * defaults, and Refresh copies the two condition indexes into bound properties. The arrow taps
 * cycle those indexes with wraparound. OnTapCreate charges diamonds before "TeamLogic:CreateTeam",
 * while OnTapConfirm sends "TeamLogic:EditTeam" only when a field differs.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class Team_Create : AbstractPage
    {
        private readonly UIBinding.Property<string> _privateTeamAvatarProperty = new UIBinding.Property<string>();
        
        public string TeamAvatar
        {
            get => _privateTeamAvatarProperty.GetValue();
            set => _privateTeamAvatarProperty.SetValue(value);
        }
        
        private readonly UIBinding.Property<string> _privateCondition1Property = new UIBinding.Property<string>();

        public string Condition1
        {
            get => _privateCondition1Property.GetValue();
            set => _privateCondition1Property.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateCondition2Property = new UIBinding.IntProperty();

        public int Condition2
        {
            get => _privateCondition2Property.GetValue();
            set => _privateCondition2Property.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateMoneyEnoughProperty = new UIBinding.BoolProperty();

        public bool MoneyEnough
        {
            get => _privateMoneyEnoughProperty.GetValue();
            set => _privateMoneyEnoughProperty.SetValue(value);
        }
        
        private readonly UIBinding.BoolProperty _privateInTeamProperty = new UIBinding.BoolProperty();

        public bool InTeam
        {
            get => _privateInTeamProperty.GetValue();
            set => _privateInTeamProperty.SetValue(value);
        }
        
        private readonly UIBinding.IntProperty _privateCostValProperty = new UIBinding.IntProperty();

        public int CostVal
        {
            get => _privateCostValProperty.GetValue();
            set => _privateCostValProperty.SetValue(value);
        }
        
        public InputField input_Name;
        public InputField input_Desc;
        
        /// <summary>
        /// condition1Index is a TeamTypeEnum value as an int. condition2Index is the medal
        /// requirement divided by 100.
        /// </summary>
        int condition1Index;
        int condition2Index;

        /// <summary>
        /// Set once in OnCreate. condition1 cycles from 0 to condition1Limit - 1, and condition2
        /// from 0 to condition2Limit inclusive.
        /// </summary>
        int condition1Limit;
        int condition2Limit;

        public override void OnCreate()
        {
            // Each edit is replaced by the filtered text, with newlines removed and the name
            // length limit applied.
            input_Name.onValueChanged.AddListener(text =>
            {
                input_Name.text = ProcessNameInput(text);
            });
            input_Name.characterLimit = CfgDataCollection.GetMiscCfgData().TeamNameCharacterLimit;
            input_Desc.onValueChanged.AddListener(text =>
            {
                input_Desc.text = InputFilter.Filter(text, CfgDataCollection.GetMiscCfgData().TeamDescCharacterLimit);
            });
            input_Desc.characterLimit = CfgDataCollection.GetMiscCfgData().TeamDescCharacterLimit;

            condition1Limit = System.Enum.GetValues(typeof(TeamTypeEnum)).Length;
            // Integer division sets the step count. For example, a config limit of 2550 gives 25,
            // so the requirement runs from 0 to 2500 in steps of 100.
            condition2Limit = CfgDataCollection.GetMiscCfgData().TeamMedalRequireLimit / 100;
            CostVal = CfgDataCollection.GetMiscCfgData().CreateTeamDiamond;
        }

        public override void OnBringIn()
        {
            InTeam = UserProfile.Inst.InTeam;
            if(InTeam)
            {
                // TryPopGet takes an avatar handed back from the avatar editor and removes it.
                // Otherwise the current team avatar is used.
                TeamAvatar = Param.TryPopGet("TeamAvatar", ProfileMgr.TeamProfile.TeamAvatar);
                input_Name.text = ProfileMgr.TeamProfile.TeamName;
                input_Desc.text = ProfileMgr.TeamProfile.TeamDesc;
                condition1Index = (int)ProfileMgr.TeamProfile.TeamType;
                // Truncates to a whole step. For example, a requirement of 350 gives index 3,
                // which Refresh shows as 300.
                condition2Index = ProfileMgr.TeamProfile.TeamRequire / 100;
            }
            else
            {
                // Without a passed avatar, a fixed default id is used. MoneyEnough is only
                // computed on this creation path.
                TeamAvatar = Param.TryPopGet("TeamAvatar", "11");
                MoneyEnough = ResHelper.IsResEnough("diamond", CostVal);
                condition1Index = 0;
                condition2Index = 0;
            }
            Refresh();
        }

        /// <summary>
        /// Removes every listener on both inputs, not only the ones added in OnCreate.
        /// </summary>
        public override void OnDestroy()
        {
            if (input_Name != null)
            {
                input_Name.onValueChanged.RemoveAllListeners();
            }
            if (input_Desc != null)
            {
                input_Desc.onValueChanged.RemoveAllListeners();
            }
            base.OnDestroy();
        }

        void Refresh()
        {
            Condition1 = LocalizeUtils.GetTeamType(condition1Index);
            // Condition2 holds the requirement value itself, and that value is what the create and
            // edit requests send.
            Condition2 = condition2Index * 100;
        }

        string ProcessNameInput(string text)
        {
            text = InputFilter.RemoveNewline(text);
            return InputFilter.Filter(text, CfgDataCollection.GetMiscCfgData().TeamNameCharacterLimit);
        }

        //Button
        public void OnTapEdit()
        {
            PageMgr.ShowPopTabPage("PopPage_Team", "Team_EditAvatar", PageParam.Hash("TeamAvatar", TeamAvatar));
        }

        /// <summary>
        /// Wraps within 0 to limit - 1. For example, with a limit of 3, index 2 plus 1 becomes 0
        /// and index 0 minus 1 becomes 2. param[0] must be a boxed int, or the cast throws.
        /// </summary>
        public void OnTapCondition1(object[] param)
        {
            if (param.Length == 0)
            {
                return;
            }
            var step = (int)param[0];

            condition1Index += step;
            if (condition1Index < 0)
            {
                condition1Index = condition1Limit - 1;
            }
            else if (condition1Index >= condition1Limit)
            {
                condition1Index = 0;
            }
            Refresh();
        }

        /// <summary>
        /// Wraps within 0 to limit inclusive. For example, with a limit of 25, index 25 plus 1
        /// becomes 0 and index 0 minus 1 becomes 25.
        /// </summary>
        public void OnTapCondition2(object[] param)
        {
            if (param.Length == 0)
            {
                return;
            }
            var step = (int)param[0];

            condition2Index += step;
            if (condition2Index < 0)
            {
                condition2Index = condition2Limit;
            }
            else if (condition2Index > condition2Limit)
            {
                condition2Index = 0;
            }
            Refresh();
        }

        public void OnTapCreate()
        {
            // An empty or whitespace-only name is rejected with a red tip before any purchase
            // starts.
            if (string.IsNullOrEmpty(input_Name.text) || input_Name.text.Trim() == string.Empty)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("TeamNameIsNull"), Color.red);
                return;
            }
            var cost = new ResCost("diamond", CostVal);
            // The create request and the analytics event run only from the success callback of the
            // diamond purchase.
            PurchaseWorkflow.Inst.StartPurchase(cost,
            () =>
            {
                RequestCreate();
                GA.GameAnalysis.GA_CreateTeam(cost);
            }, null, null);
        }

        void RequestCreate()
        {
            // Checks team membership again at request time. On success it shows the team page and
            // refreshes achievements.
            if (!UserProfile.Inst.InTeam)
            {
                Client.BlockedRequest("TeamLogic:CreateTeam", input_Name.text, TeamAvatar,
                    condition1Index, Condition2, input_Desc.text).OnRequestSuccess(task =>
                {
                    PageHepler.ShowMyTeam();
                    ProfileMgr.AchievementProfile.RefreshAchievement();
                });
            }
            else
            {
                Debug.LogError("you are in a team");
            }
        }

        public void OnTapConfirm()
        {
            // Computed before the request so the success callback knows whether to show the logo
            // tip. The name is not compared or sent here.
            var changeAvatar = ProfileMgr.TeamProfile.TeamAvatar != TeamAvatar;
            if (ProfileMgr.TeamProfile.TeamDesc != input_Desc.text
                || ProfileMgr.TeamProfile.TeamRequire != Condition2
                || (int)ProfileMgr.TeamProfile.TeamType != condition1Index
                || changeAvatar)
            {
                // Edits are sent only when the user is in a team and CanEditTeam allows the
                // current user. Otherwise only an error is logged.
                if (UserProfile.Inst.InTeam
                    && ProfileMgr.TeamProfile.CanEditTeam(UserProfile.Inst.id))
                {
                    Client.BlockedRequest("TeamLogic:EditTeam", TeamAvatar,
                        condition1Index, Condition2, input_Desc.text).OnRequestSuccess(task =>
                    {
                        PageHepler.ShowMyTeam();
                        if (changeAvatar)
                        {
                            TipsMgr.Inst.Create("LogoModifiedSuccess_Tip");
                            GA.GameAnalysis.GA_ChangeAvatar(TeamAvatar);
                        }
                    });
                }
                else
                {
                    Debug.LogError("you are not in a team or not commander");
                }
            }
            else
            {
                // When nothing changed, it just goes back, and only if the parent is a
                // PopTabsPage.
                if (ParentPage is PopTabsPage popPage)
                {
                    popPage.OnTapBack();
                }
            }
        }

        void OnTapChangeName()
        {
            PageMgr.ShowPopPage("PopPage_ChangeTeamName");
        }
    }
}

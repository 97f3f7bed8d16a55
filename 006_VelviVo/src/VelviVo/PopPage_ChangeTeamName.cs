/*
 * Lets the player rename their team for a diamond price read from config. OnCreate sets the title,
 * caps the input length and strips newlines when editing ends. OnBringIn fills the field with the
 * current name and works out the cost and whether it can be paid. OnTapRightBtn trims and checks
 * the name and charges through the purchase workflow. The purchase callback sends the rename
 * request, and on success the page hides and the team view opens.
 */
using UIBinding;

using UnityEngine.UI;
using System;
using Dravinix;
using YooAsset;
using UnityEngine.Events;


namespace VelviVo
{
    public class PopPage_ChangeTeamName : AbstractPage
    {

        public string Title
        {
            get => this._privateTitleProperty.GetValue();
            set => this._privateTitleProperty.SetValue(value);
        }

        public int Diamond
        {
            get => this._privateDiamondProperty.GetValue();
            set => this._privateDiamondProperty.SetValue(value);
        }

        public bool MoneyEnough
        {
            get => this._privateMoneyEnoughProperty.GetValue();
            set => this._privateMoneyEnoughProperty.SetValue(value);
        }

        public string TeamName
        {
            get => this._privateTeamNameProperty.GetValue();
            set => this._privateTeamNameProperty.SetValue(value);
        }

        public InputField input;

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        private readonly IntProperty _privateDiamondProperty = new IntProperty();

        private readonly BoolProperty _privateMoneyEnoughProperty = new BoolProperty();

        private readonly Property<string> _privateTeamNameProperty = new Property<string>();

        public override void OnBringIn()
        {
            input.text = ProfileMgr.TeamProfile.TeamName;
            Diamond = CfgDataCollection.GetMiscCfgData().TeamChangeNameCost;
            // MoneyEnough is computed once per opening, so it does not follow balance changes
            // while the page stays open.
            MoneyEnough = ResHelper.IsResEnough("diamond", Diamond);
        }

        public override void OnCreate()
        {
            Title = LanguageManager.GetValue("战队名称修改");
            if (input != null)
            {
                input.onEndEdit.AddListener((string text) =>
                {
                    input.text = InputFilter.RemoveNewline(text);
                });
                input.characterLimit = CfgDataCollection.GetMiscCfgData().TeamNameCharacterLimit;
            }
        }

        void  OnTapLeftBtn()
        {
            OnTapClose();
        }

        public void OnTapRightBtn()
        {
            // Trim runs only on a non-empty name, and emptiness is checked again afterwards, so an
            // all-space name is rejected with NameIsNull.
            if (!string.IsNullOrEmpty(TeamName))
            {
                TeamName = TeamName.Trim();
            }
            if(string.IsNullOrEmpty(TeamName))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NameIsNull"), UnityEngine.Color.white);
                return;
            }

            bool hasBadWords = false;
            FilterWordManager.Filter(TeamName, out hasBadWords);
            if(hasBadWords)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("SensitiveWordsWarning"), UnityEngine.Color.white);
                return;
            }

            // Filtered again to the configured length limit; an empty result returns silently,
            // with no tip.
            TeamName = InputFilter.Filter(TeamName, CfgDataCollection.GetMiscCfgData().TeamNameCharacterLimit);
            if(TeamName.Length <= 0)
            {
                return;
            }
            // Compared after trimming and filtering, so a name that differs only by surrounding
            // spaces counts as unchanged.
            if(TeamName == ProfileMgr.TeamProfile.TeamName)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NameNotChanged"), UnityEngine.Color.white);
                return;
            }
            ResCost cost = new ResCost("diamond", Diamond);
            // The rename request is sent only from the purchase callback, using TeamName as it is
            // when the callback runs.
            PurchaseWorkflow.Inst.StartPurchase(cost, () =>
            {
                RequestChangeName(TeamName);
            });
        }

        private void RequestChangeName(string newName)
        {
            // Sends the request only when the user is in a team and may edit it; otherwise the
            // method does nothing.
            if(UserProfile.Inst.InTeam && ProfileMgr.TeamProfile.CanEditTeam(UserProfile.Inst.id))
            {
                Client.BlockedRequest("TeamLogic:ChangeTeamName", newName).OnRequestSuccess((task) =>
                {
                    Hide();
                    PageHepler.ShowMyTeam();
                    MonoSingletonAC<TipsMgr>.Inst.Create("战队名称修改成功");
                    GA.GameAnalysis.GA_ChangeTeamName();
                });
            }
        }
    }
}

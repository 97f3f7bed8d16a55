/*
 * Popup shown when blueprints run short for a plane. It offers ways to get more: a chest or a PvP
 * match, the supply store, a team donation request, or an item used on the open blueprint page.
 * Bringing it in may also ask the server to add a blueprint gift for the plane's category.
 */
using UnityEngine;
using VelviVo;
using Dravinix;

namespace VelviVo
{
    public class PopPage_LackBluePrint : AbstractPage
    {
        readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value, false); }
        }

        readonly UIBinding.Property<string> _privateChestIconProperty = new UIBinding.Property<string>();
        public string ChestIcon
        {
            get { return _privateChestIconProperty.GetValue(); }
            set { _privateChestIconProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            var planeId = Param.Get<string>("plane");
            Dravinix.PlaneEtcInfo planeEtc = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeId);
            // Trigger ids are offset by the plane's category, e.g. category 2 gives 332; the gift
            // request is only sent when IAPRecordProfile allows that id.
            var triggerId = 330 + (int)planeEtc.Category;
            if (ProfileMgr.IAPRecordProfile.CanTriggerBlueprint(triggerId.ToString()))
            {
                Client.Request("StoreLogic:AddTriggerBlueprintGift", triggerId);
            }
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("NotEnoughBlueprint"));
            var highestLevel = ProfileMgr.BattleChestProfile.GetHighestLevelBox();
            ChestIcon = UIDataUtils.GetChestIcon(highestLevel);
        }


        /// <summary>
        /// Returns from the current page first, then opens the chest popup if a chest is held,
        /// otherwise the PvP choice popup.
        /// </summary>
        void OnTapChest()
        {
            PageMgr.ReturnPage();
            if (ProfileMgr.BattleChestProfile.HasChest())
            {
                PageMgr.ShowPopPage("PopPage_Chest");
            }
            else
            {
                PageMgr.ShowPopPage("PopPage_ChoosePvpPage");
            }
            Hide(true);
        }

        void OnTapSupply()
        {
            Hide(true);
            PageHepler.ToStore(PageHepler.StoreType.SupplyBox);
        }

        /// <summary>
        /// The social page opens on tab 1 before any check, so players without the team feature
        /// still land there. Team members get the donation popup only when CanRequest allows it;
        /// players outside a team get the team search tab instead.
        /// </summary>
        void OnTapRequestDonation()
        {
            PageMgr.ShowBasePage("SocialPage", PageParam.Hash("index", 1));
            if (!GameFuncMgr.IsTeamOpened())
            {
                return;
            }
            if (Singleton<UserProfile>.Inst.InTeam)
            {
                int unused;
                var successRequest = ProfileMgr.TeamProfile.GetTeamMember(Singleton<UserProfile>.Inst.id).DonationRequestProfile.CanRequest(out unused);
                if (successRequest)
                {
                    PageMgr.ShowPopPage("PopPage_DonateRequest");
                }
            }
            else
            {
                PageMgr.ShowPopTabPage("PopPage_Team", "Team_Search");
                return;
            }
        }

        /// <summary>
        /// When no Alteration_BlueprintPage exists, this only hides the popup.
        /// </summary>
        void OnTapItem()
        {
            var page = PageMgr.GetExistedPage("Alteration_BlueprintPage") as VelviVo.Alteration_BlueprintPage;
            if (page != null)
            {
                page.SelectIt2Use();
            }
            Hide(true);
        }
    }
}

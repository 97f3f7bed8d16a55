/*
 * Backs one team gift entry in a list. SetUp copies a TeamGift into bindable properties, picks a
 * season-book layout or a plain layout by gift type, and works out whether the viewer can still
 * claim the gift. SetUp then calls UpdatePerSec, which refreshes the countdown and the VIP flag
 * and hides the entry once time runs out. OnTapReceive claims the gift by id and shows either a
 * reward panel or a diamond tip from the reply. SetUp must run before UpdatePerSec, because
 * UpdatePerSec reads the stored gift.
 */
namespace VelviVo {
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using UnityEngine;
    using UIBinding;
    using Dravinix;
    using Dravinix.MiniJSON;
    
    public class GiftModel : ItemContext
    {
        int id;
        TeamGift _gift;
        /// <summary>
        /// Server timestamp at which the tycoon's VIP ends. SetUp writes it only when the gift is
        /// VIP and the tycoon is found among the team members; otherwise it keeps its previous
        /// value, which is 0 for a fresh item.
        /// </summary>
        long vipEndTime;

        public int Quantity { get {return _privateQuantityProperty.GetValue(); } set { _privateQuantityProperty.SetValue(value); } }
        private readonly IntProperty _privateQuantityProperty = new IntProperty();

        public int GiftCount { get {return _privateGiftCountProperty.GetValue(); } set { _privateGiftCountProperty.SetValue(value); } }
        private readonly IntProperty _privateGiftCountProperty = new IntProperty();

        public bool YouAreTycoon { get {return _privateYouAreTycoonProperty.GetValue(); } set { _privateYouAreTycoonProperty.SetValue(value); } }
        private readonly BoolProperty _privateYouAreTycoonProperty = new BoolProperty();

        public string TycoonName { get {return _privateTycoonNameProperty.GetValue(); } set { _privateTycoonNameProperty.SetValue(value); } }
        private readonly Property<string> _privateTycoonNameProperty = new Property<string>();

        public bool IsVip { get {return _privateIsVipProperty.GetValue(); } set { _privateIsVipProperty.SetValue(value); } }
        private readonly BoolProperty _privateIsVipProperty = new BoolProperty();

        public int State { get {return _privateStateProperty.GetValue(); } set { _privateStateProperty.SetValue(value); } }
        private readonly IntProperty _privateStateProperty = new IntProperty();

        public string LeftCountStr { get {return _privateLeftCountStrProperty.GetValue(); } set { _privateLeftCountStrProperty.SetValue(value); } }
        private readonly Property<string> _privateLeftCountStrProperty = new Property<string>();

        public string LeftTime { get {return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateLeftTimeProperty = new Property<string>();

        public bool IsSeasonManual { get {return _privateIsSeasonManualProperty.GetValue(); } set { _privateIsSeasonManualProperty.SetValue(value); } }
        private readonly BoolProperty _privateIsSeasonManualProperty = new BoolProperty();

        public string SentTip { get {return _privateSentTipProperty.GetValue(); } set { _privateSentTipProperty.SetValue(value); } }
        private readonly Property<string> _privateSentTipProperty = new Property<string>();
        
        public string SMTicketIcon { get {return _privateSMTicketIconProperty.GetValue(); } set { _privateSMTicketIconProperty.SetValue(value); } }
        private readonly Property<string> _privateSMTicketIconProperty = new Property<string>();
        
        public void OnTapReceive() {
            // The request is keyed by the gift id that SetUp saved. Only the success path is
            // handled, and a reply without "@rwdResponse" shows nothing.
            Client.BlockedRequest("TeamLogic:ReceiveTeamGift", id).OnRequestSuccess(delegate(JsonRPCResult task) {
                if (task.ContainsKey("@rwdResponse")) {
                    // The reward data arrives as a JSON string inside the reply. If it does not
                    // parse to an object, rewardResponse is null and nothing is shown.
                    var rewardResponse = Json.Deserialize((string)task["@rwdResponse"]) as Dictionary<string, object>;
                    if (rewardResponse != null) {
                        int type = DataUtil.TryGetInt(rewardResponse, "@giftType", 0);
                        // A missing "@giftType" reads as 0, so it takes the diamond path. On that
                        // path a missing "diamond" shows the tip with 0.
                        if (type == 1) {
                            var items = RewardResponseHandler.ExtractGeneralRewardItems(rewardResponse);
                            RewardResponseHandler.DisplayGeneralRewardContent(items);
                        }else {
                            int diamondAmount = DataUtil.TryGetInt(rewardResponse, "diamond", 0);
                            MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ReceiveTeamGiftSuccess", (object)diamondAmount));
                        }
                    }
                }
            });
        }
        
        public void OnTapInfo() {
            PageMgr.ShowPopPage("PopPage_TeamGiftDetail");
        }
        
        public bool Visible { get {return _privateVisibleProperty.GetValue(); } set { _privateVisibleProperty.SetValue(value); } }
        private readonly BoolProperty _privateVisibleProperty = new BoolProperty();
        
        public void SetUp(TeamGift gift) {
            _gift = gift;
            id = gift.id;
            Quantity = gift.Quantity;
            YouAreTycoon = (gift.TycoonId == Singleton<UserProfile>.Inst.id);
            if (gift.GiftType == 1)
            {
                IsSeasonManual = true;
                // Prefer the season that was active at the gift's time; if no season covers that
                // time, fall back to the player's current season.
                SeasonManualCfgSeason seasonById = CfgDataCollection.GetSeasonManualCfgData()
                    .GetSeasonAtGivenTime(gift.Time);
                if (seasonById == null)
                {
                    seasonById = CfgDataCollection.GetSeasonManualCfgData()
                        .GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
                }

                // Season id 4 gives "S4_GoldSeasonBook". LeftCountStr becomes "3/10" when 3 remain
                // of a configured 10.
                SMTicketIcon = "S" + seasonById.id + "_GoldSeasonBook";
                LeftCountStr = gift.LeftCount.ToString() + "/" + CfgDataCollection.GetMiscCfgData().SznManTeamGiftCount.ToString();
            }
            else
            {
                IsSeasonManual = false;
                LeftCountStr = LanguageManager.GetValue("GiftLeft") + gift.LeftCount.ToString();
            }
            
            // State is assigned only for non-tycoons. It is 2 when the player's id is already in
            // ReceiveInfo, otherwise 0 while LeftCount is above 0, otherwise 1. The order matters:
            // a player who already received the gift reads 2 even if gifts remain.
            if (!YouAreTycoon)
            {
                if (gift.ReceiveInfo.Contains(Singleton<UserProfile>.Inst.id))
                {
                    State = 2;
                }
                else if (gift.LeftCount > 0)
                {
                    State = 0;
                }
                else
                {
                    State = 1;
                }
            }    
                
            if (!YouAreTycoon) {
                TycoonName = gift.TycoonAilas;
                IsVip = gift.IsVip;
                SentTip = IsSeasonManual ? LanguageManager.GetValue("GainAcePassSuccessTip") : LanguageManager.GetValue("SentAGift");
            }
            
            if (gift.IsVip)
            {
                TeamMember teamMember = ProfileMgr.TeamProfile.GetTeamMember(gift.TycoonId);
                if (teamMember != null)
                {
                    vipEndTime = teamMember.Vip;
                }
            }
            
            Visible = true;
            UpdatePerSec();
        }
        
        public void UpdatePerSec() {
            if (!Visible) {
                return;
            }
            // Seconds remaining. Once this reaches 0 or less, Visible turns false and later calls
            // return at the guard, so the entry stays hidden until SetUp runs again.
            double leftTime = _gift.GetLeftTime();
            LeftTime = TimeFormatter.FormatTime(leftTime, TimeFormatter.TimeUnitType.Second);
            // Clears IsVip once the stored VIP end time is earlier than the server clock.
            if (vipEndTime < MonoSingleton<TimeManager>.Inst.ServerTimestamp) {
                IsVip = false;
            }
            if (leftTime <= 0) {
                Visible = false;
            }
        }
        
        public void ShowSMBubble() {
            // The bubble applies only to season-book gifts; for other gifts the tap does nothing.
            if (IsSeasonManual)
            {
                string bubbleTitle = LanguageManager.GetValue("AcePassGift");
                string bubbleMsg = LanguageManager.GetValue("TapTipGiftPack");
                MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.TopCenter, PageParam.Hash("title", bubbleTitle, "msg", bubbleMsg));
            }
        }
    }
}

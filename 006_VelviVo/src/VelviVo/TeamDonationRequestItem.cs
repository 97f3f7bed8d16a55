/*
 * Shows a team chat entry for a member's blueprint donation request. It displays the requested
 * plane, the donations received out of the limit, the viewer's own blueprint stock and whether the
 * viewer may donate. SetUp fills everything from one message dictionary. Update then re-evaluates
 * eligibility at most twice a second and stores the refusal code in _reason. OnTapDonation reads
 * that stored code to choose a red tip; when no listed code matches, it donates through the local
 * profile and then sends the donation to the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using Dravinix.Realtime;
using VelviVo;

namespace VelviVo
{
    public sealed class TeamDonationRequestItem : TextMsgItem
    {
        public Vector3 BubblePosition
        {
            get { return _privateBubblePositionProperty.GetValue(); }
            set { _privateBubblePositionProperty.SetValue(value); }
        }

        private readonly UIBinding.Vector3Property _privateBubblePositionProperty = new UIBinding.Vector3Property();

        /// <summary>
        /// Time.time of the last eligibility check, used to throttle Update.
        /// </summary>
        private float _lastUpdateTime = 0;

        /// <summary>
        /// The largest number of donations this request accepts; it is the denominator of the
        /// progress bar.
        /// </summary>
        private int _limitNuml;
        /// <summary>
        /// Refusal code from the last CanDonation call. It is 0 until the first check, and
        /// OnTapDonation reads it.
        /// </summary>
        private int _reason;
        private int _receiveNum;
        private long _requestTime;
        private string _planeCode;
        private int _playerId;
        
        private void SetReceiveNum(int receiveNum)
        {
            _receiveNum = receiveNum;
            // Adding 0f forces float division. For example, 3 received out of a limit of 10 gives
            // the text "3/10" and progress 0.3, where integer division would give 0.
            ProgressText = _receiveNum + "/" + _limitNuml;
            Progress = (_receiveNum + 0f) / _limitNuml;
        }
        
        public void SetUp(IDictionary<string, object> msg)
        {
            Visible = true;
            _playerId = msg.GetMessageContent("SenderId", 0);
            Msg = msg.GetMessageContent<string>("TextContent");
            IsVip = msg.GetMessageContent("IsVip", false);
            // These keys are read and cast directly. The message must hold RequestTime as a boxed
            // long, PlaneCode as a string, and Limit and ReceiveNum as boxed ints; a missing key
            // or a different type throws.
            _requestTime = (long)msg["RequestTime"];
            _planeCode = (string)msg["PlaneCode"];
            PlaneIcon = UIDataUtils.GetBlueprintPlaneTexturePath(_planeCode);
            // The viewer's own request shows the localized "YOU" label instead of the sender
            // alias.
            IsMe = _playerId == UserProfile.Inst.PlayerId;
            Alias = IsMe
                ? LanguageManager.GetValue("YOU")
                : msg.GetMessageContent<string>("SenderAlias");
            AliasType = PageHepler.GetAliasType(IsVip, msg.GetMessageContent("SMT", false));
            // Limit is set before the SetReceiveNum call at the end, which divides by it.
            _limitNuml = (int)msg["Limit"];

            DonationMsg = LanguageManager.GetValue("DonationRequestNow",
                LanguageManager.GetValue("BpType", CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(_planeCode)),
                LocalizeUtils.GetPlaneShortName(_planeCode));
            
            SetReceiveNum((int)msg["ReceiveNum"]);
        }

        public void Update()
        {
            // Limits the checks to at most one per half second of Time.time, however often Update
            // is called.
            if (Time.time - _lastUpdateTime > 0.5f)
            {
                _lastUpdateTime = Time.time;
                
                // The out parameter records the refusal code for OnTapDonation. The viewer's own
                // request is never donatable, even when the profile check passes.
                CanDonation = ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationProfile.CanDonation(_playerId, _requestTime, _planeCode, out _reason) && !IsMe;

                // Shows the blueprints owned against the count needed to upgrade the plane from
                // its current level.
                var ownBp = ProfileMgr.BlueprintProfile.GetOwnBlueprint(_planeCode);
                var planeLv = ProfileMgr.PlaneLevelProfile.GetPlaneLevel(_planeCode);
                var neededBp = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(_planeCode, planeLv);
            
                BlueprintCount = $"{LanguageManager.GetValue("YouOwn")}{ownBp} / {neededBp}";

                // Only this refusal shows a countdown; every other case clears it.
                if (!CanDonation && !IsMe && _reason == 3) //3为cd，需要显示
                {
                    NeedCoolDown = true;
                    DonationCoolingTime = TimeFormatter.FormatTime(ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationProfile.DonationCoolingTime);
                }
                else
                {
                    NeedCoolDown = false;
                }
            }
        }
        
        private readonly UIBinding.Property<string> _privateBlueprintCountProperty = new UIBinding.Property<string>();
        
        public string BlueprintCount
        {
            get { return _privateBlueprintCountProperty.GetValue(); }
            set { _privateBlueprintCountProperty.SetValue(value); }
        }
        
        private readonly UIBinding.BoolProperty _privateNeedCoolDownProperty = new UIBinding.BoolProperty();
         
        public bool NeedCoolDown
        {
            get { return _privateNeedCoolDownProperty.GetValue(); }
            set { _privateNeedCoolDownProperty.SetValue(value); }
        }
        
        
        
        private readonly UIBinding.FloatProperty _privateProgressProperty = new UIBinding.FloatProperty();

        public float Progress
        {
            get { return _privateProgressProperty.GetValue(); }
            set { _privateProgressProperty.SetValue(value); }
        }
        
        
        
        private readonly UIBinding.Property<string> _privateProgressTextProperty = new UIBinding.Property<string>();

        public string ProgressText
        {
            get { return _privateProgressTextProperty.GetValue(); }
            set { _privateProgressTextProperty.SetValue(value); }
        }
        
        
        
        private readonly UIBinding.Property<string> _privateDonationCoolingTimeProperty = new UIBinding.Property<string>();

        public string DonationCoolingTime
        {
            get { return _privateDonationCoolingTimeProperty.GetValue(); }
            set { _privateDonationCoolingTimeProperty.SetValue(value); }
        }
        
        
        
        private readonly UIBinding.BoolProperty _privateCanDonationProperty = new UIBinding.BoolProperty();

        public bool CanDonation
        {
            get { return _privateCanDonationProperty.GetValue(); }
            set { _privateCanDonationProperty.SetValue(value); }
        }
        
        
        
        private readonly UIBinding.Property<string> _privatePlaneIconProperty = new UIBinding.Property<string>();

        public string PlaneIcon
        {
            get { return _privatePlaneIconProperty.GetValue(); }
            set { _privatePlaneIconProperty.SetValue(value); }
        }
        
        
        
        private readonly UIBinding.Property<string> _privateDonationMsgProperty = new UIBinding.Property<string>();

        public string DonationMsg
        {
            get { return _privateDonationMsgProperty.GetValue(); }
            set { _privateDonationMsgProperty.SetValue(value); }
        }
        
        
        
        
        public void OnTapDonation()
        {
            // Codes are checked in turn, and each shows a red tip and stops. A code outside 1 to 7
            // falls through to the donation.
            Debug.Log("不能捐赠的原因：" + _reason);
            if (_reason == 1) 
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("CanotDonateSelf"),Color.red);
                return;
            }
            if (_reason == 2)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("NewerCanotDonate"),Color.red);
                return;
            }
            var planeEtcInfo = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(_planeCode);
            var rank = CfgDataCollection.GetRankEtcCfgData().GetRank(UserProfile.Inst.Medal);
            // limit is only used in the tip for code 6.
            var limit = CfgDataCollection.GetRankEtcCfgData().GetBpDonateLimit(rank, planeEtcInfo.Category);
            
            if (_reason == 3)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("DonateLater"),Color.red);
                return;
            }
            if (_reason == 4)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("CanotDonateYet", planeEtcInfo.Category.ToString()),Color.red);
                return;
            }
            if (_reason == 5)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("CanotDonateToday", planeEtcInfo.Category.ToString()),Color.red);
                return;
            }
            if (_reason == 6)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("DonateLimit", limit),Color.red);
                return;
            }
            if (_reason == 7)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("HaveNoEnoughBp"),Color.red);
                return;
            }

            // The local donation profile decides first. The server request is sent only when it
            // returns true, and the gold tip appears only if the response carries DonatePlaneCode.
            if (ProfileMgr.TeamProfile.GetTeamMember(UserProfile.Inst.id).DonationProfile.Donation(_planeCode, _playerId, _requestTime))
            {
                Client.BlockedRequest("TeamLogic:Donation", _planeCode, _playerId, _requestTime).OnRequestSuccess((task) =>
                {
                    if (task.ContainsKey("DonatePlaneCode"))
                    {
                        var donatePlaneCode = task["DonatePlaneCode"].ToString();
                        // The gold reward is looked up by the category of the plane named in the
                        // response, not by _planeCode.
                        var goldNum = CfgDataCollection.GetPlaneUpgradeCfgData().GetDonationGold(CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(donatePlaneCode));

                        TipsMgr.Inst.Create($"+{LanguageManager.GetValue("DonationGoldReward", goldNum)}", Color.white);
                    }
                });
            }
        }
        
        
        
        public void OnTapInfo()
        {
            BubbleManager.Inst.Show(BubbleKey.DonationDataBubble, BubbleDirection.Right);
        }
    }
}

/*
 * Drives the bulletin page. Refresh fills the bound button list from the bulletins the profile
 * reports for display. Selecting a button records it as the current bulletin, and RefreshContent
 * then sets the bound header, message, reward and button flags from that bulletin's config layout.
 * OnTapButton branches on the same layout strings to claim a reward, open a promotion link, or
 * record a store redirect and schedule a refresh. _lastClickBtn and currentId carry the selection
 * between these methods. RefreshModelMark recomputes each button's badge text from the same
 * layouts, and Messenger listeners added in OnBringIn and removed in OnDismiss re-run these
 * refreshes.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    /// <summary>
    /// Each public property below forwards to one of the private binding fields declared at the end
    /// of the class.
    /// </summary>
    public class OA_Bulletin : AbstractPage
    {
        /// <summary>
        /// Rows are reused and refilled by Refresh; each ActivityBtnModel carries its own id, badge
        /// text and Selected flag.
        /// </summary>
        public Collection<ActivityBtnModel> BtnList => _privateBtnList;
        public string Head
        {
            get => _privateHeadProperty.GetValue();
            set => _privateHeadProperty.SetValue(value);
        }
        public string Message
        {
            get => _privateMessageProperty.GetValue();
            set => _privateMessageProperty.SetValue(value);
        }
        /// <summary>
        /// Set by DisplayReward from the resource key found in the bulletin's reward string.
        /// </summary>
        public string Icon
        {
            get => _privateIconProperty.GetValue();
            set => _privateIconProperty.SetValue(value);
        }
        public bool ShowButton
        {
            get => _privateShowButtonProperty.GetValue();
            set => _privateShowButtonProperty.SetValue(value);
        }
        public bool ShowRwd
        {
            get => _privateShowRwdProperty.GetValue();
            set => _privateShowRwdProperty.SetValue(value);
        }
        /// <summary>
        /// Kept as the inverse of ShowButton in the Reward layout and the already-bound BindAccount
        /// layout, and false in the promotion layouts.
        /// </summary>
        public bool ShowBtnReceived
        {
            get => _privateShowBtnReceivedProperty.GetValue();
            set => _privateShowBtnReceivedProperty.SetValue(value);
        }
        public bool ShowBotBar
        {
            get => _privateShowBotBarProperty.GetValue();
            set => _privateShowBotBarProperty.SetValue(value);
        }
        /// <summary>
        /// Set by DisplayReward from the number after the colon in the reward string.
        /// </summary>
        public int RwdVal
        {
            get => _privateRwdValProperty.GetValue();
            set => _privateRwdValProperty.SetValue(value);
        }
        /// <summary>
        /// Localized text chosen per layout in RefreshContent, such as Receive, FreeDownload or
        /// JustBinding.
        /// </summary>
        public string BtnTxt
        {
            get => _privateBtnTxtProperty.GetValue();
            set => _privateBtnTxtProperty.SetValue(value);
        }

        public override void OnCreate() { }

        /// <summary>
        /// Rebuilds the list before anything is selected, so item 0 is already filled when it is
        /// auto-selected. The handler is attached on every bring-in and detached in OnDismiss,
        /// which keeps one subscription per showing.
        /// </summary>
        public override void OnBringIn()
        {
            Refresh();
            // OnDismiss removes a new delegate built for the same method and target; C# delegate
            // equality matches it, so the handler added here is the one removed.
            BtnList.OnItemSelect += new Action<ItemContext>(this.BtnList_OnItemSelect);
            if (this._lastClickBtn == null)
            {
                // Only when nothing has been selected yet is the first bulletin selected; on later
                // showings the previous selection is kept.
                this.BtnList_OnItemSelect(this.BtnList.GetItem(0));
            }

            // UserProfileUpdate re-runs both the content and the badges, while OAMarkUpdate
            // re-runs only the badges.
            Messenger.AddListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.AddListener("OAMarkUpdate", RefreshMark);
        }

        public override void OnDismiss(bool destroyed)
        {
            BtnList.OnItemSelect -= new Action<ItemContext>(this.BtnList_OnItemSelect);
            base.OnDismiss(destroyed);

            Messenger.RemoveListener("UserProfileUpdate", OnUserProfileUpdate);
            Messenger.RemoveListener("OAMarkUpdate", RefreshMark);
        }
        /// <summary>
        /// A null context is ignored. Otherwise the bulletin is marked viewed and its badge
        /// recomputed, then currentId is recorded for OnTapButton, the new model is selected, the
        /// previous one is deselected, and the content panel is refreshed.
        /// </summary>
        private void BtnList_OnItemSelect(ItemContext itemContext)
        {
            if (itemContext == null)
            {
                return;
            }
            var model = itemContext as ActivityBtnModel;
            this.MarkNewBulletinViewed(model.actId);
            this.RefreshModelMark(model);
            this.currentId = model.actId;
            model.Selected = true;
            // Tapping the button that is already selected leaves it selected instead of toggling
            // it off.
            if ((this._lastClickBtn != null) && this._lastClickBtn != model)
            {
                this._lastClickBtn.Selected = false;
            }
            this._lastClickBtn = model;
            RefreshContent();
        }
        /// <summary>
        /// Row i is filled from displayed bulletin i, in the order the profile returns them, with
        /// its id, the fixed Overview type, a localized title and theme from the bulletin tag, and
        /// its badge.
        /// </summary>
        private void Refresh()
        {
            List<Dravinix.BulletinCfgItem> displayBulletins = Dravinix.ProfileMgr.BulletinProfile.GetAllNeedDisplayBulletin();
            int Count = displayBulletins.Count;
            for (int i = 0; i < Count; i++)
            {
                ActivityBtnModel btnItem = UIBindingHelper.GetItem<ActivityBtnModel>(i, BtnList);
                Dravinix.BulletinCfgItem newsItem = displayBulletins[i];
                btnItem.actId = newsItem.id;
                btnItem.actType = Dravinix.ActivityType.Overview;
                btnItem.Title = Dravinix.LocalizeUtils.GetActivityTitle(newsItem.tag);
                btnItem.Theme = Dravinix.LocalizeUtils.GetActivityTheme(newsItem.tag, null);
                this.RefreshModelMark(btnItem);
            }
            // Receives the count of filled rows so that rows left over from a longer earlier list
            // can be dropped.
            PageHepler.RemoveMoreoutItem(Count, BtnList);
        }
        /// <summary>
        /// Does nothing without a selection or when the selected id is 0 or below. Otherwise it
        /// looks the bulletin up in config, sets the header and sub-header from its tag, and sets
        /// the bottom bar by layout. An unrecognised layout hides the bottom bar and leaves the
        /// other flags as they were.
        /// </summary>
        private void RefreshContent()
        {
            if (this._lastClickBtn != null)
            {
                if (this._lastClickBtn.actId > 0)
                {
                    Dravinix.BulletinCfgData btnCfg = Dravinix.CfgDataCollection.GetBulletinCfgData();

                    Dravinix.BulletinCfgItem curItem = btnCfg.GetBulletinCfgItem(this._lastClickBtn.actId);
                    Head = Dravinix.LocalizeUtils.GetActivityHead(curItem.tag);
                    Message = Dravinix.LocalizeUtils.GetActivitySubHead(curItem.tag);

                    switch (curItem.layout)
                    {
                        // The claim button shows until the bulletin is checked and is then
                        // replaced by the received marker; the reward stays visible throughout.
                        case "Reward":
                            {
                                this.ShowBotBar = true;
                                this.BtnTxt = LanguageManager.GetValue("Receive");
                                this.ShowButton = !Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id); ;
                                this.ShowBtnReceived = !this.ShowButton;
                                this.ShowRwd = true;
                                this.DisplayReward(curItem.reward);
                                break;
                            }
                        // Always shows a download button, with no reward and no received marker.
                        case "Promotion":
                            {
                                this.ShowBotBar = true;
                                this.ShowButton = true;
                                this.ShowRwd = false;
                                this.ShowBtnReceived = false;
                                this.BtnTxt = LanguageManager.GetValue("FreeDownload");
                                break;
                            }
                        // Three states. Before the redirect, it shows the reward with a download
                        // button. After OnTapButton records the redirect, it shows the reward with
                        // a receive button. Once the reward is claimed, the reward hides and the
                        // button goes back to download.
                        case "Promotion2":
                            {
                                this.ShowBotBar = true;
                                this.ShowBtnReceived = false;
                                this.ShowButton = true;
                                this.DisplayReward(curItem.reward);

                                var received = Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id);
                                this.ShowRwd = !received;
                                if (received)
                                {
                                    this.BtnTxt = LanguageManager.GetValue("FreeDownload");
                                }
                                else if (Dravinix.ProfileMgr.LocalUserProfile.IsCheckedRedirectToStoreBulletin(curItem.id))
                                {
                                    this.BtnTxt = LanguageManager.GetValue("Receive");
                                }
                                else
                                {
                                    this.BtnTxt = LanguageManager.GetValue("FreeDownload");
                                }
                                break;
                            }
                        // While the account still needs binding, the button prompts binding and
                        // the reward is shown; after binding, it behaves like the Reward layout.
                        case "BindAccount":
                            {
                                this.ShowBotBar = true;
                                if (Dravinix.Utils.NeedBindAccount())
                                {
                                    this.BtnTxt = LanguageManager.GetValue("JustBinding");
                                    this.ShowButton = true;
                                    this.ShowRwd = true;
                                    this.ShowBtnReceived = false;
                                    this.DisplayReward(curItem.reward);
                                }
                                else
                                {
                                    this.BtnTxt = LanguageManager.GetValue("Receive");
                                    this.ShowButton = !Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id); ;
                                    this.ShowBtnReceived = !this.ShowButton;
                                    this.ShowRwd = true;
                                    this.DisplayReward(curItem.reward);
                                }
                                break;
                            }
                        default:
                            {
                                this.ShowBotBar = false;
                                break;
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Parses a reward string of the form prefix:number. For example, "item-coin:50" splits
        /// into "item-coin" and "50", so RwdVal becomes 50 and "coin" is passed through UnifyResId
        /// to pick the icon. "item:50" has no hyphen, so it keeps the "gold" key. A string with no
        /// colon leaves Icon and RwdVal unchanged, and a non-numeric count makes int.Parse throw.
        /// </summary>
        private void DisplayReward(string rewardStr)
        {
            string[] t1 = rewardStr.Split(new string[] { ":" }, StringSplitOptions.None);
            if (t1.Length > 1)
            {
                int rewardNumber = int.Parse(t1[1]);
                string resUnifyKey = "gold";
                string[] t2 = t1[0].Split(new string[] { "-" }, StringSplitOptions.None);
                if (t2.Length > 1)
                {
                    // With several hyphens, only the second segment is used, so "a-b-c" gives "b".
                    resUnifyKey = Dravinix.ResHelper.UnifyResId(t2[1]);
                }
                Icon = Dravinix.UIDataUtils.GetCostSprite(resUnifyKey, false);
                RwdVal = rewardNumber;
            }
        }

        /// <summary>
        /// Acts on currentId, the bulletin last selected, and re-reads its config on each tap; a
        /// layout with no case below does nothing.
        /// </summary>
        public void OnTapButton()
        {
            Dravinix.BulletinCfgData btnCfg = Dravinix.CfgDataCollection.GetBulletinCfgData();
            Dravinix.BulletinCfgItem curItem = btnCfg.GetBulletinCfgItem(this.currentId);
            switch (curItem.layout)
            {
                // Claims only while the bulletin is unchecked, handing the claim to
                // PageHepler.Workflow_CheckBulletinReward.
                case "Reward":
                    {
                        if (!Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id))
                        {
                            PageHepler.Workflow_CheckBulletinReward(this.currentId);
                        }
                        break;
                    }
                case "Promotion":
                    {
                        Dravinix.DravinixApplication.OpenURL(ServerConfig.GetPromotionUrl(curItem.extra));
                        break;
                    }
                // Follows the same three states as RefreshContent's button text: once claimed it
                // opens the link, once redirected it claims, and otherwise it handles the first
                // visit below.
                case "Promotion2":
                    {
                        if (Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id))
                        {
                            Dravinix.DravinixApplication.OpenURL(ServerConfig.GetPromotionUrl(curItem.extra));
                        }
                        else if (Dravinix.ProfileMgr.LocalUserProfile.IsCheckedRedirectToStoreBulletin(curItem.id))
                        {
                            PageHepler.Workflow_CheckBulletinReward(this.currentId);
                        }
                        else
                        {
                            var url = ServerConfig.GetPromotionUrl(curItem.extra);


                            // Records the redirect before opening the link, then uses Unity's
                            // Invoke to schedule OnUserProfileUpdate in 5 seconds so the button
                            // text switches to Receive. CancelInvoke first ensures that repeated
                            // taps leave only one pending call.
                            Dravinix.ProfileMgr.LocalUserProfile.AddCheckedRedirectToStoreBulletin(this.currentId);
                            this.CancelInvoke("OnUserProfileUpdate");
                            this.Invoke("OnUserProfileUpdate", 5);

                            Dravinix.DravinixApplication.OpenURL(url);
                        }
                        break;
                    }
                case "BindAccount":
                    {
                        // Nothing happens while the account still needs binding; after that, the
                        // reward can be claimed once.
                        if (!Dravinix.Utils.NeedBindAccount() && !Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id))
                        {
                            PageHepler.Workflow_CheckBulletinReward(this.currentId);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Expects at least two entries: objs[0] is the link type and objs[1] is the text shown in
        /// the bubble. The bubble allows a jump only when the type is exactly "url".
        /// </summary>
        public void OnTapLink(object[] objs)
        {
            string type = objs[0].ToString();
            string content = objs[1].ToString();

            Dravinix.MonoSingletonAC<BubbleManager>.
                Inst.Show(
                "MailBubble",
                BubbleDirection.Upper,
                PageParam.Hash("text", content, "canJump", type == "url"));
        }

        /// <summary>
        /// Runs from the UserProfileUpdate message and from the delayed Invoke in OnTapButton,
        /// which looks the method up by this name.
        /// </summary>
        private void OnUserProfileUpdate()
        {
            RefreshContent();
            RefreshMark();
        }
        /// <summary>
        /// Only overwrites an existing OANew_Bulletin_&lt;id&gt; pref with -1; if the key is
        /// absent, no pref is created.
        /// </summary>
        private void MarkNewBulletinViewed(int bulletinId)
        {
            string key = "OANew_Bulletin_" + bulletinId.ToString();
            if (Dravinix.ProfileMgr.LocalUserProfile.Prefs.HasKey(key))
            {
                Dravinix.ProfileMgr.LocalUserProfile.Prefs.SetInt(key, -1);
            }
        }

        /// <summary>
        /// Recomputes the badge of every row currently in BtnList.
        /// </summary>
        private void RefreshMark()
        {
            int itemCnt = BtnList.Count;
            for (int i = 0; i < itemCnt; i++)
            {
                ActivityBtnModel btnItem = BtnList.GetItem(i);
                RefreshModelMark(btnItem);
            }
        }

        /// <summary>
        /// The Reward, Promotion2 and BindAccount layouts each count one while the bulletin is
        /// unchecked; any other layout counts one while ActivityManager reports the bulletin as
        /// new.
        /// </summary>
        private void RefreshModelMark(ActivityBtnModel model)
        {
            int markCnt = 0;
            Dravinix.BulletinCfgItem curItem = Dravinix.CfgDataCollection.GetBulletinCfgData().GetBulletinCfgItem(model.actId);
            if (curItem.layout == "Reward")
            {
                if (!Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id))
                {
                    markCnt += 1;
                }
            }
            else if (curItem.layout == "Promotion2")
            {
                if (!Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id))
                {
                    markCnt += 1;
                }
            }
            else if (curItem.layout == "BindAccount")
            {
                if (!Dravinix.ProfileMgr.BulletinProfile.IsBulletinChecked(curItem.id))
                {
                    markCnt += 1;
                }
            }
            else if (Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.IsNewBulletin(model.actId))
            {
                markCnt += 1;
            }
            // The text is empty for zero, "9+" above nine, and the digits otherwise.
            string markTxt;
            if (markCnt == 0)
                markTxt = string.Empty;
            else if (markCnt > 9)
                markTxt = "9+";
            else
                markTxt = markCnt.ToString();
            // The text is written only when it changes, and only then, if a MarkMgr exists, is the
            // mark refresh broadcast; unchanged badges send nothing.
            if (model.MarkCnt != markTxt)
            {
                model.MarkCnt = markTxt;
                if (Dravinix.MonoSingletonAC<UIMark.MarkMgr>.Exist())
                {
                    Messenger<List<int>>.Broadcast("MSG_RefrehMarkItem", new List<int>() { 139, 138, 105 });
                }
            }
        }

        private readonly Collection<ActivityBtnModel> _privateBtnList = new Collection<ActivityBtnModel>();
        private readonly Property<string> _privateHeadProperty = new Property<string>();
        private readonly Property<string> _privateMessageProperty = new Property<string>();
        private readonly Property<string> _privateIconProperty = new Property<string>();
        private readonly BoolProperty _privateShowButtonProperty = new BoolProperty();
        private readonly BoolProperty _privateShowRwdProperty = new BoolProperty();
        private readonly BoolProperty _privateShowBtnReceivedProperty = new BoolProperty();
        private readonly BoolProperty _privateShowBotBarProperty = new BoolProperty();
        private readonly IntProperty _privateRwdValProperty = new IntProperty();
        private readonly Property<string> _privateBtnTxtProperty = new Property<string>();
        /// <summary>
        /// The currently selected row. It stays null until the first selection and is kept across
        /// dismiss and bring-in.
        /// </summary>
        private ActivityBtnModel _lastClickBtn;
        /// <summary>
        /// Id of the selected bulletin, read by OnTapButton.
        /// </summary>
        private int currentId;
    }
}

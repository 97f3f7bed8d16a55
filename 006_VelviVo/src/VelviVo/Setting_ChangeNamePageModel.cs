/*
 * Backs the change-name dialog with bindable properties and handles its buttons. OnTapRightBtn
 * checks the typed alias in order: trim, empty, sensitive words, input filter, then
 * unchanged-from-current. Any failure returns and leaves the dialog open, and all but the filter
 * check show a tip. A first-time rename sends the ChangeAlias request at once. Later renames go
 * through a confirmation dialog, then either a diamond purchase or a free request. Each accepted
 * submission ends in Close, which completes the ChangeAlias tutorial stage, so the page's next
 * OnBringIn shows the normal rename mode.
 */
namespace VelviVo
{
    using System;

    using UnityEngine;

    using Dravinix;

    /// <summary>
    /// 设置名称界面Model。
    /// </summary>
    public class Setting_ChangeNamePageModel : AbstractModel
    {
        public Setting_ChangeNamePageModel(AbstractPage basePage) : base(basePage)
        {
        }

        // 按下叉号按钮。
        protected override void OnTapClose()
        {
            // Tells Setting_ChangeNamePage.OnFinishDismiss that no name was submitted.
            Setting_ChangeNamePage.HasChangedName = false;
            Close();
        }

        /// <summary>
        /// The stage is completed before the base close runs. Because of this, even closing without
        /// a name ends first-name mode.
        /// </summary>
        private void Close()
        {
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ChangeAlias))
            {
                ProfileMgr.TutorialProfile.CompleteStage(TutorialStage.ChangeAlias, 1);
            }

            base.OnTapClose();
        }

        /// <summary>
        /// 按下左侧的Btn。
        /// </summary>
        public void OnTapLeftBtn()
        {
            OnTapClose();
        }

        /// <summary>
        /// 按下右侧的Btn。
        /// </summary>
        public void OnTapRightBtn()
        {
            // Trims only non-empty input, so null is never trimmed. A whitespace-only alias
            // becomes empty and fails the next check.
            if (!string.IsNullOrEmpty(UserAlias))
            {
                UserAlias = UserAlias.Trim();
            }

            if (string.IsNullOrEmpty(UserAlias))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NameIsNull"), Color.white);
                return;
            }

            bool containsKeyWord = false;
            // Only the out flag is used; the returned string is discarded.
            FilterWordManager.Filter(UserAlias, out containsKeyWord);
            if (containsKeyWord)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("SensitiveWordsWarning"), Color.white);
                return;
            }

            // Filtering can shorten the alias to the config limit. If nothing is left, the method
            // returns silently with no tip.
            UserAlias = InputFilter.Filter(UserAlias, CfgDataCollection.GetMiscCfgData().UserAliasCharacterLimit);
            if (UserAlias.Length <= 0)
            {
                return;
            }

            // This compares the filtered alias, not the raw input, against the profile's current
            // alias.
            if (UserAlias == Singleton<UserProfile>.Inst.UserAlias)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("NameNotChanged"), Color.white);
                return;
            }

            // This runs before Close, so it still sees the stage as incomplete on the first
            // rename.
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.ChangeAlias))
            {
                Setting_ChangeNamePage.HasChangedName = true;

                //第一次修改昵称，发送修改昵称请求时短暂阻断引导请求
                KVRepLite.SetKeyValue("BlockTutorialRequest", true, 3f);

                Client.BlockedRequest("ProfileLogic:ChangeAlias", UserAlias);
            }
            else
            {
                // The dialog shows the confirm message, a blank line, then the alias. The Close
                // call below runs as soon as the dialog is shown, so the OK callback reads
                // UserAlias and NeedDiamond after this page has closed.
                DialogPage.Show("ChangeNameConfirmTitle", LanguageManager.GetValue("ChangeNameConfirmMsg") + Environment.NewLine + Environment.NewLine + UserAlias,
                            string.Empty, "OK",
                            () =>
                            {
                                if (NeedDiamond)
                                {
                                    //花费钻石修改昵称
                                    ResCost cost = new ResCost("diamond", CfgDataCollection.GetMiscCfgData().ChangeNameDiamond);
                                    // The request and the analytics event are sent only from the
                                    // purchase callback. The cost uses the config value directly,
                                    // not the Diamond property.
                                    Singleton<PurchaseWorkflow>.Inst.StartPurchase(cost, () =>
                                    {
                                        Client.BlockedRequest("ProfileLogic:ChangeAlias", UserAlias);
                                        GA.GameAnalysis.GA_ChangeName(cost);
                                    });
                                }
                                else
                                {
                                    //不花费钻石直接修改昵称
                                    Client.BlockedRequest("ProfileLogic:ChangeAlias", UserAlias);
                                }
                            });
            }

            Close();
        }

        /// <summary>
        /// 左侧Btn文字。
        /// </summary>
        public string LeftBtnTxt
        {
            get => _privateLeftBtnTxtProperty.GetValue();
            set => _privateLeftBtnTxtProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateLeftBtnTxtProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 右侧Btn文字。
        /// </summary>
        public string RightBtnTxt
        {
            get => _privateRightBtnTxtProperty.GetValue();
            set => _privateRightBtnTxtProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateRightBtnTxtProperty = new UIBinding.Property<string>();

        /// <summary>
        /// Title。
        /// </summary>
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 提示。
        /// </summary>
        public string Message
        {
            get => _privateMessageProperty.GetValue();
            set => _privateMessageProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateMessageProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 修改昵称是否需要钻石。
        /// </summary>
        public bool NeedDiamond
        {
            // Set by the page's OnBringIn and read only when the rename confirmation is accepted.
            get => _privateNeedDiamondProperty.GetValue();
            set => _privateNeedDiamondProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateNeedDiamondProperty = new UIBinding.BoolProperty();

        /// <summary>
        /// 钻石。
        /// </summary>
        public int Diamond
        {
            get => _privateDiamondProperty.GetValue();
            set => _privateDiamondProperty.SetValue(value);
        }
        private readonly UIBinding.IntProperty _privateDiamondProperty = new UIBinding.IntProperty();

        /// <summary>
        /// 钻石数量字颜色。
        /// </summary>
        public Color DiamondTxtColor
        {
            get => _privateDiamondTxtColorProperty.GetValue();
            set => _privateDiamondTxtColorProperty.SetValue(value);
        }
        private readonly UIBinding.ColorProperty _privateDiamondTxtColorProperty = new UIBinding.ColorProperty();

        /// <summary>
        /// UserAlias。
        /// </summary>
        public string UserAlias
        {
            // Holds the typed alias. OnTapRightBtn trims and filters it in place.
            get => _privateUserAliasProperty.GetValue();
            set => _privateUserAliasProperty.SetValue(value);
        }
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();

        /// <summary>
        /// 是否静默（第一次修改昵称）。
        /// </summary>
        public bool Silence
        {
            // True only in first-name mode, where no cost or paid/free message is set.
            get => _privateSilenceProperty.GetValue();
            set => _privateSilenceProperty.SetValue(value);
        }
        private readonly UIBinding.BoolProperty _privateSilenceProperty = new UIBinding.BoolProperty();
    }
}

/*
 * Pop-up for an airbase cup reward. It shows a title, icon and effect text from the "resId"
 * parameter, a season label built from the server season id minus one, and a countdown to the
 * season end updated every second. When IsMySelf is true, its button toggles whether the
 * last-season cup rank is displayed, through an awaited profile call. OnDismiss cancels the
 * countdown started in OnBringIn.
 */
using Dravinix;
namespace VelviVo {
    public class PopPage_AirbaseCup : AbstractPage {
        public string Title { get => _privateTitleProperty.GetValue(); set => _privateTitleProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
		public bool CloseVisible { get => _privateCloseVisibleProperty.GetValue(); set => _privateCloseVisibleProperty.SetValue(value, false); }
		private readonly UIBinding.Property<bool> _privateCloseVisibleProperty = new UIBinding.Property<bool>();
		public string CupIcon { get => _privateCupIconProperty.GetValue(); set => _privateCupIconProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateCupIconProperty = new UIBinding.Property<string>();
		public string Tips { get => _privateTipsProperty.GetValue(); set => _privateTipsProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateTipsProperty = new UIBinding.Property<string>();
		public string TimeLeft { get => _privateTimeLeftProperty.GetValue(); set => _privateTimeLeftProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateTimeLeftProperty = new UIBinding.Property<string>();
		public string Name { get => _privateNameProperty.GetValue(); set => _privateNameProperty.SetValue(value, false); }
		private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
		public bool IsMySelf { get => _privateIsMySelfProperty.GetValue(); set => _privateIsMySelfProperty.SetValue(value, false); }
		private readonly UIBinding.Property<bool> _privateIsMySelfProperty = new UIBinding.Property<bool>();
		public string BtnText { get => _privateBtnTextProperty.GetValue(); set => _privateBtnTextProperty.SetValue(value, false); }

        private readonly UIBinding.Property<string> _privateBtnTextProperty = new UIBinding.Property<string>();

		public override void OnCreate(){
            // This is set once on creation, not on each bring-in.
            this.CloseVisible = true;
		}

        public override void OnBringIn() {
            var resId = this.Param.Get<string>("resId");
            // A missing "isMySelf" parameter counts as false.
            this.IsMySelf = this.Param.Get("isMySelf", false);
            this.Title = LocalizeUtils.GetRewardResName(resId).ToTitleUpper();
            this.CupIcon = UIDataUtils.GetRewardIcon(resId);
            this.Tips = LocalizeUtils.GetAirBaseCupEffectDesc(resId);
            // For example, a server season id of 12 labels the cup as season 11.
            this.Name = LanguageManager.GetValue("CupSeasonInfo",ProfileMgr.AirbaseSeasonProfile.ServerSeasonId - 1);
            this.RefreshPage();
            InvokeRepeating("RefreshPerSec", 0, 1);
        }

		public override void OnDismiss(bool destroyed) {
			CancelInvoke();
		}

		/// <summary>
		/// Once the remaining time is zero or less, the label shows zero and the page hides when
		/// CheckSeasonEnd returns false; since this repeats each second, that check runs on every
		/// tick until the page goes.
		/// </summary>
		private void RefreshPerSec() {
			var current = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            var end = ProfileMgr.AirbaseSeasonProfile.SeasonEndTime;
            var leftTime = end - current;
            if (leftTime <= 0) {
                TimeLeft = TimeFormatter.FormatTime(0);
                if (!ProfileMgr.AirbaseSeasonProfile.CheckSeasonEnd()) {
					this.Hide(true);
                }
            } 
            else {
	            TimeLeft = TimeFormatter.FormatTime(leftTime);
            }
		}

        /// 刷新界面
        private void RefreshPage() {
            // The button text is only set for the player's own cup.
            if (this.IsMySelf) {
                var show = ProfileMgr.AirbaseProfile.ShowLastSeasonCupRank;
                this.BtnText = LanguageManager.GetValue(show?"CupHide":"CupDispaly");
            }
        }

        /// <summary>
        /// The current flag is flipped and sent. After the await, the label is re-read from the
        /// profile, while the tip is chosen from the requested value.
        /// </summary>
        public async void OnTapShow() {
            var showCup = !ProfileMgr.AirbaseProfile.ShowLastSeasonCupRank;
            await ProfileMgr.AirbaseProfile.ShowLastSeasonCup(showCup);
            this.RefreshPage();
            MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue(showCup?"CupDispalySuccessTip":"CancelCupDispalyTip"));
        }
    }
}

/*
 * Drives server choice before entering the game. SelectServerPage shows the chosen server's name,
 * fluency icon and maintenance flag, and opens the PopPage_SelectServer popup, which builds one
 * ServerItem per visible server, sorted by ping. Clicking an item writes GameConfig.ServerId,
 * rebuilds the list and hides the popup. The main page waits until the popup is no longer shown,
 * then rereads GameConfig.ServerId, so that field is the state the two pages share. Entering the
 * game copies it to ServerConfig.SelectedServer and OneSDKMgr.Inst.ServerId and runs StartAction
 * once.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using UIBinding;
using UnityEngine;
using Dravinix;
using Dravinix.GameFramework;
using Dravinix.OneSDK;
using Dravinix.LanviRo;
using LocalizeUtils = Dravinix.LocalizeUtils;
using UserAgreementMgr = Dravinix.UserAgreementMgr;

namespace VelviVo {
	public class ServerItem : ItemContext {
		private ServerRegion _region;
		private ServerUrl    _serverUrl;
		private PopPage_SelectServer          _page;

		private readonly Property<string> _privateFluencyIconProperty      = new();
		private readonly Property<string> _privateServerNameProperty       = new();
		private readonly BoolProperty     _privateHasAccountProperty       = new();
		private readonly BoolProperty     _privateRecommendVisibleProperty = new();

		public string FluencyIcon {
			get => _privateFluencyIconProperty.GetValue();
			set => _privateFluencyIconProperty.SetValue(value);
		}

		public string ServerName {
			get => _privateServerNameProperty.GetValue();
			set => _privateServerNameProperty.SetValue(value);
		}

		public bool HasAccount {
			get => _privateHasAccountProperty.GetValue();
			set => _privateHasAccountProperty.SetValue(value);
		}

		public bool RecommendVisible {
			get => _privateRecommendVisibleProperty.GetValue();
			set => _privateRecommendVisibleProperty.SetValue(value);
		}

		/// <summary>
		/// Must run before Update or Click, because both use the stored ServerUrl, and Click also
		/// uses the stored page.
		/// </summary>
		public void SetUp(ServerUrl serverUrl, bool recommend, PopPage_SelectServer page) {
			_page           = page;
			_serverUrl      = serverUrl;
			RecommendVisible = recommend;

			ServerName = LocalizeUtils.GetServerName(serverUrl.Id);

			Update();
		}

		/// <summary>
		/// Rereads the state and the role info from the ServerUrl this item already holds, so the
		/// icons can be refreshed without rebuilding the list.
		/// </summary>
		public void Update() {
			var state = (ServerState)_serverUrl.State;
			
			FluencyIcon = UIDataUtils.GetFluencyIcon(state);

			HasAccount = OneSDKAccountMgr.HasRoleInfo(_serverUrl.Id);
		}

		/// <summary>
		/// Sets the shared server id that SelectServerPage reads once this popup is no longer
		/// shown.
		/// </summary>
		public override void Click() {
			GameConfig.ServerId = _serverUrl.Id;
			_page.UpdatePage();
			_page.Hide(true);
		}
	}

	public class PopPage_SelectServer :AbstractPage {
		private readonly Collection<ServerItem> _privateItemList = new();
		public Collection<ServerItem>           ItemList => _privateItemList;

		private readonly Property<string> _privateTitleProperty = new();
		public string                     Title {
			get => _privateTitleProperty.GetValue();
			set => _privateTitleProperty.SetValue(value);
		}

		private readonly BoolProperty _privateSilenceProperty = new();
		public bool                   Silence {
			get => _privateSilenceProperty.GetValue();
			set => _privateSilenceProperty.SetValue(value);
		}

		/// <summary>
		/// Reuses items by position through index, then removes items beyond the last one filled.
		/// Test servers are skipped outside the editor unless the access level is at least Player.
		/// The recommend flag uses i, which counts every server, so it marks only the lowest-ping
		/// server. If that server is hidden, nothing is marked. Example: pings 30 (test), 50 and 80
		/// for a lower-level player outside the editor give items for 50 and 80, neither
		/// recommended, and index ends at 2.
		/// </summary>
		public void UpdatePage() {
			var index = 0;
			var accessLevel = RoleAccessLevelMgr.GetAccessLevel();
			var serverList = ServerConfig.ServerUrls.Values.OrderBy(t => t.PingValue).ToList();
			for (int i = 0; i < serverList.Count; i++) {
				var sever = serverList[i];
				if (Application.isEditor || !sever.IsTest || accessLevel >= AccessLevel.Player) {
					var item = UIBindingHelper.GetItem<ServerItem>(index, ItemList);
					bool recommend = i == 0;
					item.SetUp(sever,recommend, this);
					index++;
				}
			}
			PageHepler.RemoveMoreoutItem<Collection<ServerItem>>(index, ItemList);
		}

		public override void OnCreate() {
			Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SelectSever"));
			
			UpdatePage();
		}

		public override void OnBringIn() {
		}

		public override void OnDismiss(bool destroyed) {
		}
		
		/// <summary>
		/// When called, refreshes each item's icon and account flag in place. Null entries are
		/// skipped.
		/// </summary>
		private void Update() {
			for (int i = 0; i < ItemList.Count; i++) {
				ServerItem item = ItemList.GetItem(i);
				item?.Update();
			}
		}

		protected override void OnTapClose() {
			Hide(true);
		}
	}

	public class SelectServerPage : AbstractPage {
		public Action StartAction;

		private readonly Property<string> _privateFluencyIconProperty = new();

		public string FluencyIcon {
			get => _privateFluencyIconProperty.GetValue();
			set => _privateFluencyIconProperty.SetValue(value);
		}

		private readonly Property<string> _privateServerNameProperty = new();

		public string ServerName {
			get => _privateServerNameProperty.GetValue();
			set => _privateServerNameProperty.SetValue(value);
		}

		private readonly Property<string> _privateTipProperty = new();

		public string Tip {
			get => _privateTipProperty.GetValue();
			set => _privateTipProperty.SetValue(value);
		}

		private readonly BoolProperty _privateCADPAVisibleProperty = new();

		public bool CADPAVisible {
			get => _privateCADPAVisibleProperty.GetValue();
			set => _privateCADPAVisibleProperty.SetValue(value);
		}

		private CompanyInfos companyInfos;
		
		public override void OnCreate() {
			companyInfos = Loader.ScriptableConfigLoader<CompanyInfos>("CompanyInfos");
			ShowTip();
		}

		private string _selectedServer;

		private bool _isMaintain;
		/// <summary>
		/// Each time the page is brought in, the selection resets to the saved server.
		/// </summary>
		public override void OnBringIn() {
			_selectedServer = ServerConfig.SelectedServer;
			UpdatePage(_selectedServer);
		}

		/// <summary>
		/// If the saved server is not found, GameConfig.ServerId and the display keep their earlier
		/// values.
		/// </summary>
		private void UpdatePage(string selectServer) {
			Debug.Log("UpdatePage : " + selectServer);
			var serverUrl = ServerConfig.GetServerAddress(selectServer);
			if (serverUrl != null) {
				GameConfig.ServerId = serverUrl.Id;
				RefreshServerState();
			}
		}

		/// <summary>
		/// _isMaintain changes only when the server is found; otherwise the earlier value is kept.
		/// </summary>
		private void RefreshServerState() {
			var serverUrl = ServerConfig.GetServerAddress(GameConfig.ServerId);
			Debug.Log("Selected ServerId: " + GameConfig.ServerId + " " + serverUrl);
			if (serverUrl != null) {
				var state = (ServerState)serverUrl.State;
				FluencyIcon = UIDataUtils.GetFluencyIcon(state);
				ServerName = LocalizeUtils.GetServerName(serverUrl.Id);
				_isMaintain = state == ServerState.Maintain;
			}
		}

		public void ShowTip() {
			if (GameConfigExtensions.IsAppStoreChina() || GameConfig.Platform == Platform.IOS || GameConfig.Platform == Platform.Editor ) {
				Tip          = companyInfos.CopyrightInfo;
				CADPAVisible = true;
			} else {
				Tip          = string.Empty;
				CADPAVisible = false;
			}
		}

		public void ClickAgreement() {
			DravinixApplication.OpenURL(companyInfos.AgreementInfoUrl);
		}

		public void ClickPolicy() {
			DravinixApplication.OpenURL(companyInfos.PolicyInfoUrl);
		}

		public override void OnDismiss(bool destroyed) {
		}

		/// <summary>
		/// Checks the popup each frame until it is no longer shown, then refreshes from
		/// GameConfig.ServerId, whether or not an item was clicked.
		/// </summary>
		public async void OnTapChangeServer() {
			var page = PageMgr.ShowPopPage("PopPage_SelectServer");
			await UniTask.WaitUntil(() => !page.Shown);
			Debug.Log("GameConfig.ServerId : " + GameConfig.ServerId);
			RefreshServerState();
		}

		/// <summary>
		/// The BGM fades out before the maintenance check, so it also fades when the maintenance
		/// page is shown instead.
		/// </summary>
		public void OnTapEnterGame() {
			if (string.IsNullOrWhiteSpace(GameConfig.ServerId)) return;

			BGMController.Inst.FadeOut();

			if (_isMaintain) {
				PageHepler.ShowMaintainQuitPage();
				return;
			}

			ServerConfig.SelectedServer = GameConfig.ServerId;
			OneSDKMgr.Inst.ServerId        = GameConfig.ServerId;
			// StartAction is cleared after it runs, so each assigned action runs at most once.
			if (StartAction!=null) {
				StartAction();
				StartAction = null;
			}
			Hide(false);
		}

		public void OnTapChangeAccount() {
			Dravinix.Utils.SwitchAccount();
		}

		public async void OnTapAgreement() {
			await UserAgreementMgr.Show();
		}
		public void OnTapCADPA() {
			LanviRoBasePage.ShowPop<LanviRoPopupCADPA>().Forget();
		}
	}
}

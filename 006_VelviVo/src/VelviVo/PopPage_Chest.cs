/*
 * Drives the chest popup: it builds one model per chest slot, fills each from the battle chest
 * profile, and keeps timers, prices and queue order current while the page is shown. OnBringIn
 * runs a full Refresh, listens for "UserProfileUpdate" to repeat it, and starts RefreshPerSec once
 * a second; OnDismiss undoes all three. Refresh rebuilds ownership, the key count and the
 * open-time reduction, then calls RefreshPerSec. RefreshPerSec reuses RefreshChestDisplay for each
 * slot's state and numbers the waiting chests by start time.
 */
namespace VelviVo
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UIBinding;
	using UnityEngine;
	using UnityEngine.UI;
	using Dravinix;

	public partial class PopPage_Chest : AbstractPage
	{
		public RectTransform keyTran;
		public RectTransform accTran;


		public override void OnCreate()
		{
			this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("Chest"));
			this.AccTip = LanguageManager.GetValue("VipInEffect");

			for (int i = ProfileMgr.BattleChestProfile.SlotCount, ii = 0; ii < i; ii++)
			{
				var model = UIBindingHelper.GetItem(ii, ChestList);

				int idIndex = ii + 1;
				string sId = "s" + idIndex;
				model.slotId = sId;

				BattleChest chest = ProfileMgr.BattleChestProfile.GetBattleChest(sId);
				model.Own = chest != null;
				// Only slots 5 and 6 get a purchase price from config; the other slots keep
				// whatever SlotPrice their model already had.
				if (idIndex == 5)
				{
					model.SlotPrice = CfgDataCollection.GetMiscCfgData().Slot5Price;
				}
				else if (idIndex == 6)
				{
					model.SlotPrice = CfgDataCollection.GetMiscCfgData().Slot6Price;
				}

			}
		}

		public override void OnBringIn()
		{
			// Map finger input is turned off only while the map controller exists and is in map
			// mode; OnDismiss checks the same condition before turning it back on.
			if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
			{
				UGUIMapController.IgnoreFinger(true);
			}

			this.Refresh ();

			// OnDismiss removes this listener and cancels the repeat, so no refresh runs after the
			// page is gone.
			Messenger.AddListener ("UserProfileUpdate", this.Refresh);
			InvokeRepeating("RefreshPerSec", 0f, 1);
		}

		public override void OnDismiss(bool destroyed)
		{
			if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
			{
				UGUIMapController.IgnoreFinger(false);
			}

			Messenger.RemoveListener("UserProfileUpdate", this.Refresh);
			CancelInvoke();

			base.OnDismiss (destroyed);

			// Sets each child Animation's clip time to the clip length, which is its last frame.
			var animations = this.gameObject.GetComponentsInChildren<Animation>();
			foreach (var anim in animations)
			{
				anim[anim.clip.name].time = anim[anim.clip.name].length;
			}

		}

		private void Refresh()
		{
			double timestamp = TimeManager.Inst.ServerTimestamp;
			// The rates add up. With a VIP add of 0.1 and an active acceleration add of 0.2,
			// addRate is 0.3, and AccRate becomes a minus sign, 30 as formatted by FormatFloat,
			// and a percent sign.
			float addRate = 0;
			if (ProfileMgr.VipProfile.IsVip())
			{
				addRate += CfgDataCollection.GetMiscCfgData().VipOpenChestAdd;
			}

			if (ProfileMgr.ProgressAccProfile.IsAccelerating(4, timestamp))
			{
				addRate += CfgDataCollection.GetMiscCfgData().AccOpenChestAdd;
			}

			this.IsAccelerating = addRate > 0;
			this.AccRate = "-" + Dravinix.UIDataUtils.FormatFloat(addRate * 100) + "%";

			int needkeyNum = CfgDataCollection.GetMiscCfgData().CKeyTipNum;
			int ownKeyAmt = ProfileMgr.BattleChestProfile.GetOwnKeyAmt();
			this.KeyStr = ownKeyAmt.ToString();
			ShowIconTip = ownKeyAmt >= needkeyNum;

			bool hasPriv = ProfileMgr.SeasonManualProfile.HasPrivilege();
			bool isAnyOneInWaitingQueue = ProfileMgr.BattleChestProfile.IsAnyOneInWaitingQueue();
			bool isAnyOneCountingDown = ProfileMgr.BattleChestProfile.IsAnyOneCountingDown();
			for (int i = ProfileMgr.BattleChestProfile.SlotCount, ii = 0; ii < i; ii++)
			{

				// Measured before GetItem. Slots at or past the list's current count get their id
				// and price set here; index 4 takes the slot 5 price and any other index the slot
				// 6 price.
				var isExceeded = ii >= ChestList.Count;
				var model = UIBindingHelper.GetItem(ii, ChestList);
				if (isExceeded)
				{
					model.slotId = "s" + (ii + 1);
					model.SlotPrice = ii == 4 ? CfgDataCollection.GetMiscCfgData().Slot5Price : CfgDataCollection.GetMiscCfgData().Slot6Price;
				}

				model.chest = ProfileMgr.BattleChestProfile.GetBattleChest(model.slotId);
				model.Own = model.chest != null;

				if (model.Own)
				{
					this.RefreshChestDisplay(model, isAnyOneCountingDown, isAnyOneInWaitingQueue, hasPriv);
					string viewCheckKey = "btSt_" + model.slotId;
					// The stored value defaults to -1. The one-time animation starts only for a
					// chest in state 1 whose value is 0, and the value is set back to -1 first, so
					// later refreshes skip it.
					var viewChecked = SGData.GetInt(viewCheckKey, -1, SGData.DataScope.Game);
					if (model.ChestState == 1 && viewChecked == 0)
					{
						SGData.Put(viewCheckKey, -1, SGData.DataScope.Game);
						StartCoroutine(PlayAnim(model));
					}
				}
				else
				{
					// -1 marks an empty slot, and MoneyEnough tells whether the player has enough
					// diamonds to buy it.
					model.ChestState = -1;
					model.MoneyEnough = ResHelper.IsResEnough("diamond", model.SlotPrice, false);
				}
				model.BgIcon = UIDataUtils.GetBattleChestBgIcon(model.ChestState, model.IsCounting);
			}

			RefreshPerSec();
		}

		/// <summary>
		/// CanOpen is checked first, so it returns 3 even while the chest is in the Timing or Got
		/// state.
		/// </summary>
		private int GetChestState(BattleChest chest)
		{
			if (chest.CanOpen)
			{
				return 3;
			}
			else if (chest.RealtimeState == BattleChestState.Timing)
			{
				return 2;
			}
			else if (chest.RealtimeState == BattleChestState.Got)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		private IEnumerator PlayAnim(BattleChestModel model)
		{
			// Checks once per frame until the Level3 scene is no longer loaded, then keeps the
			// animation flag on for five seconds.
			while (UnityEngine.SceneManagement.SceneManager.GetSceneByName("Level3").isLoaded)
			{
				yield return null;
			}
			if (model != null)
			{
				model.AnimEnable = true;
			}
			yield return Yielders.GetWaitForSeconds(5);
			model.AnimEnable = false;
			
		}

		private void RefreshPerSec()
		{
			int cnt = ProfileMgr.BattleChestProfile.SlotCount;
			bool hasPriv = ProfileMgr.SeasonManualProfile.HasPrivilege();
			bool isAnyOneInWaitingQueue = ProfileMgr.BattleChestProfile.IsAnyOneInWaitingQueue();
			bool isAnyOneCountingDown = ProfileMgr.BattleChestProfile.IsAnyOneCountingDown();

			_waitingChests.Clear();
			for (int i = 0; i < cnt; i++)
			{
				var model = UIBindingHelper.GetItem(i, ChestList);
				this.RefreshChestDisplay(model, isAnyOneCountingDown, isAnyOneInWaitingQueue, hasPriv);

				BattleChest chest = model.chest;
				if (chest != null && chest.IsWaiting)
				{
					_waitingChests.Add((i, model.chest.startTime));
				}
			}
			// Waiting chests are numbered from 1 by start time: if slot 0 started at 200 and slot
			// 2 at 100, slot 2 gets WaitingIndex 1 and slot 0 gets 2.
			_waitingChests.Sort((a, b) => a.Item2.CompareTo(b.Item2));
			int idx = 0;
			foreach (var item in _waitingChests)
			{
				var model = UIBindingHelper.GetItem(item.Item1, ChestList);
				model.WaitingIndex = ++idx;
			}
		}

		private readonly List<ValueTuple<int, double>> _waitingChests = new List<ValueTuple<int, double>>();

		private void RefreshChestDisplay(BattleChestModel model, bool anyCountdown, bool anyOneInQueue, bool hasPrivilege)
		{
			// Empty or unowned slots keep the -1 state and the price fields set by Refresh.
			if (model.chest == null || (!model.Own))
			{
				return;
			}
			
			BattleChest chest = model.chest;
			bool canQueue = false;
			model.ChestState = GetChestState(chest);

			switch (model.ChestState)
			{
				case 1:
					model.LeftTime = TimeFormatter.FormatTime(chest.RealSustain, TimeFormatter.TimeUnitType.Raw);
					model.ChestIcon = UIDataUtils.GetChestIcon(chest.chestId);
					// Only state-1 chests can be queued, and only when the season privilege is
					// held.
					canQueue = hasPrivilege;
					break;
				case 2:
					model.LeftTime = TimeFormatter.FormatTime(chest.Time2Finish, TimeFormatter.TimeUnitType.Raw);
					// The early-finish diamond cost and whether it can be paid are recomputed each
					// second. IsCounting is true for a timing chest that is not waiting.
					model.AdvancePrice = ProfileMgr.BattleChestProfile.GetNeedDiamond(model.slotId, 0);
					model.ChestIcon = UIDataUtils.GetChestIcon(chest.chestId);
					model.MoneyEnough = ResHelper.IsResEnough("diamond", model.AdvancePrice, false);

					model.IsCounting = !chest.IsWaiting;
					break;
				case 3:
					model.ChestIcon = UIDataUtils.GetChestIcon(chest.chestId);
					break;
				default:
					break;
			}
			
			model.LeagueStr = UIDataUtils.GetChestLeagueTitle(chest, out var playingBattle);
			model.BgIcon = UIDataUtils.GetBattleChestBgIcon(model.ChestState, model.IsCounting);
			model.AnyCountdown = anyCountdown;
			model.CanQueue = canQueue;
		}


		public void OnTapKeyInfo()
		{
			var content = LanguageManager.GetValue("ActRwd_CKey", CfgDataCollection.GetMiscCfgData().CKeyMax);

			MonoSingletonAC<BubbleManager>.Inst.Show("OARewardBubble", BubbleDirection.BELOW, PageParam.Hash(
				"content", content
				));
		}

		public void OnTapAccTip()
		{
			if (accTran != null)
			{
				string msg = LanguageManager.GetValue("DecreaseBattleChestOpenTime", this.AccRate);
				// Places the bubble below accTran using its world position and rect size; the
				// message includes the current AccRate text.
				MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.BELOW, PageParam.Hash(
					"title", string.Empty, "msg", msg, "pos", accTran.position, "size", accTran.rect.size, "dir", BubbleDirection.BELOW
				));
			}
		}
	}
}

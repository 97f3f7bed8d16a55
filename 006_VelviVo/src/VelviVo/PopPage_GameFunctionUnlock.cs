/*
 * Runs the popup that announces a newly unlocked game function. EnterPage stores a list of unlock
 * types under the "types" page parameter, and OnBringIn pops it. Only the first type is then
 * displayed: its icon, localized title and description are shown, and the unlock is recorded to
 * the server. On close, the icon flies to the matching button on an active MainPage while
 * shrinking to zero, and the page hides when that tween finishes. After the dismissal completes, a
 * tutorial stage mapped from the first type is started, if there is one.
 */
using UnityEngine;
using Dravinix;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Dravinix.Unity;
using System.Linq;

namespace VelviVo
{
	public class PopPage_GameFunctionUnlock : AbstractPage
	{
		public string Icon
		{
			get
			{
				return this._privateIconProperty.GetValue();
			}
			set
			{
				this._privateIconProperty.SetValue(value, false);
			}
		}

		public string Name
		{
			get
			{
				return this._privateNameProperty.GetValue();
			}
			set
			{
				this._privateNameProperty.SetValue(value, false);
			}
		}

		public string Desc
		{
			get
			{
				return this._privateDescProperty.GetValue();
			}
			set
			{
				this._privateDescProperty.SetValue(value, false);
			}
		}

		public bool HideBg
		{
			get
			{
				return ((UIBinding.Property<bool>)this._privateHideBgProperty).GetValue();
			}
			set
			{
				((UIBinding.Property<bool>)this._privateHideBgProperty).SetValue(value, false);
			}
		}

		public string GlowBg
		{
			get
			{
				return this._privateGlowBgProperty.GetValue();
			}
			set
			{
				this._privateGlowBgProperty.SetValue(value, false);
			}
		}

		public Image IconImg;

		private readonly global::UIBinding.Property<string> _privateIconProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.Property<string> _privateNameProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.Property<string> _privateDescProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.BoolProperty _privateHideBgProperty = new global::UIBinding.BoolProperty();

		private readonly global::UIBinding.Property<string> _privateGlowBgProperty = new global::UIBinding.Property<string>();

		/// <summary>
		/// Filled from the page parameters on each bring-in; only its first element drives the
		/// display.
		/// </summary>
		private List<FunctionUnlockType> _functionUnLockTypes;
		private FunctionUnlockType _curType;

		/// <summary>
		/// The icon's starting anchored position is captured once here, so ResetAniState can undo
		/// the fly-away tween each time the page is shown again.
		/// </summary>
		public override void OnCreate()
		{
			iconImageInitialAnchorPos = IconImg.rectTransform.anchoredPosition3D;
			GlowBg = "UnLockGlow";
		}

		public override void OnBringIn()
		{
			// Popping the parameter consumes it, so a later bring-in needs EnterPage to supply the
			// list again. Without a list the page closes at once.
			_functionUnLockTypes = Param.TryPopGet<List<FunctionUnlockType>>("types", null);
			if (_functionUnLockTypes == null)
			{
				OnTapClose();
				return;
			}

			_curType = _functionUnLockTypes.First();
			Icon = UIDataUtils.GetUnLockIcon(_curType);
			// Formatting an enum with string.Format uses its member name, so DailyTask yields the
			// key "FunctionUnlockTitle_DailyTask".
			Name = LanguageManager.GetValue(string.Format("FunctionUnlockTitle_{0}", _curType));
			Desc = LanguageManager.GetValue(string.Format("FunctionUnlockDesc_{0}", _curType));
			ProfileMgr.GameEtcProfile.FunctionUnLockRecord2Server(_curType);

			// Restores the icon's position and scale and shows the background again, undoing any
			// earlier close animation.
			ResetAniState();
			if (_functionUnLockTypes != null)
			{
				// Cleared on every bring-in so a stage from a previous showing cannot fire after
				// this one.
				_needGuidePoint = TutorialStage.None;
				TutorialStage stage;
				if (_functionUnLockTypes.Count > 0 && unlockGuideMap.TryGetValue(_functionUnLockTypes[0], out stage))
				{
					_needGuidePoint = stage;
				}
			}
			UnitsAudioHelper.PlayUIClip("Light0188", false);
		}

		/// <summary>
		/// Kills a running sequence before moving the icon, so a tween left over from the last
		/// close cannot overwrite the restored position.
		/// </summary>
		private void ResetAniState()
		{
			_sequence?.Kill();
			IconImg.rectTransform.anchoredPosition3D = iconImageInitialAnchorPos;
			IconImg.transform.localScale = Vector3.one;
			HideBg = false;
		}

		/// <summary>
		/// Only WeaponFriend is mapped; every other type leaves _needGuidePoint at None.
		/// </summary>
		static readonly Dictionary<FunctionUnlockType, TutorialStage> unlockGuideMap = new Dictionary<FunctionUnlockType, TutorialStage>
		{
			{FunctionUnlockType.WeaponFriend,TutorialStage.FactoryRepairFuselege},
		};

		private TutorialStage _needGuidePoint = TutorialStage.None;

		private Sequence _sequence = null;

		Vector3 iconImageInitialAnchorPos;

		/// <summary>
		/// HideBg is set before the tween starts, so the background disappears while the icon is
		/// still flying. Move and scale are joined, so both run in parallel for 0.5 seconds. The
		/// page is hidden immediately if there is no icon or no target button.
		/// </summary>
		protected override void OnTapClose()
		{
			HideBg = true;
			_sequence?.Kill();
			if (IconImg && GetFunctionButtonPosition(_curType, out var targetPos))
			{
				_sequence = DOTween.Sequence();
				_sequence.Join(IconImg.transform.DOMove(targetPos, 0.5f));
				_sequence.Join(IconImg.transform.DOScale(0f, 0.5f));
				_sequence.OnComplete(() =>
				{
					this.Hide(true);
				});
			}
			else
			{
				Hide(true);
			}
		}

		/// <summary>
		/// Returns true with the button's world position only when MainPage exists and is active in
		/// the hierarchy, the type has a case below, and Transform.Find resolves the path.
		/// Otherwise it returns false with worldPos left at zero.
		/// </summary>
		private bool GetFunctionButtonPosition(FunctionUnlockType functionType, out Vector3 worldPos)
		{
			Transform target = null;
			worldPos = Vector3.zero;
			var existedPage = PageMgr.GetExistedPage<MainPage>();
			if (existedPage != null && existedPage.gameObject.activeInHierarchy)
			{
				switch (functionType)
				{
					case FunctionUnlockType.DailyTask:
						target = existedPage.transform.Find("Right/Btns/DailyTask");
						break;
					case FunctionUnlockType.FriendButton:
					case FunctionUnlockType.AreaWarFriend:
					case FunctionUnlockType.SendHeart:
					case FunctionUnlockType.AreaWarWeeklyBoss:
						target = existedPage.transform.Find("Bottom/Btns/Social");
						break;
					case FunctionUnlockType.Weapon:
					case FunctionUnlockType.WeaponFriend:
					case FunctionUnlockType.WeaponBackTab:
						target = existedPage.transform.Find("Bottom/Weapon");
						break;
					case FunctionUnlockType.FightButton:
						target = existedPage.transform.Find("Bottom/Btns/BuyOrFight");
						break;
					case FunctionUnlockType.BoxButton:
						target = existedPage.transform.Find("Bottom/Btns/World");
						break;
					case FunctionUnlockType.FigaroChallengeBoss:
						target = existedPage.transform.Find("Left/Chanmpios");
						break;
					case FunctionUnlockType.PlayArea:
					case FunctionUnlockType.AreaBall:
					case FunctionUnlockType.AreaWarOpen:
					case FunctionUnlockType.AreaWarBerryAward:
					case FunctionUnlockType.AreaWarLeaveAward:
					case FunctionUnlockType.AreaWarLeaveRank:
					case FunctionUnlockType.SuperTeamFight:
					case FunctionUnlockType.SuperTeamOpen:
					case FunctionUnlockType.SuperTeamAward:
					case FunctionUnlockType.SuperTeamBoss:
						target = existedPage.transform.Find("Bottom/Btns/Map");
						break;
					case FunctionUnlockType.AreaPlaneModify:
						target = existedPage.transform.Find("Bottom/Btns/Alteration");
						break;
					case FunctionUnlockType.GameEtcSetting:
						target = existedPage.transform.Find("Right/Btns/OA");
						break;
					default:
						break;
				}
			}

			// Uses Unity's object truthiness, so a path that Find could not resolve lands here as
			// false.
			if (target)
			{
				worldPos = target.position;
				return true;
			}
			return false;
		}

		#region 

		/// <summary>
		/// Convenience overload that lets callers pass unlock types inline; they are copied into a
		/// list for the main overload.
		/// </summary>
		public static PopPage_GameFunctionUnlock EnterPage(params FunctionUnlockType[] types)
		{
			return EnterPage(types.ToList());
		}
		public static PopPage_GameFunctionUnlock EnterPage(List<FunctionUnlockType> types)
		{
			return PageMgr.ShowPopPage<PopPage_GameFunctionUnlock>(PageParam.Hash(
					"types", types
				));
		}

		#endregion

		/// <summary>
		/// The tutorial starts only after the base dismissal has finished, so it does not begin
		/// while the popup is still closing.
		/// </summary>
		public override void OnFinishDismiss(bool destroyed)
		{
			base.OnFinishDismiss(destroyed);

			if (_needGuidePoint != TutorialStage.None)
			{
				MonoSingletonAC<TutorialMgr>.Inst.TryStartWork(_needGuidePoint);
			}
		}
	}
}

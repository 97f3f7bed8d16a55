/*
 * Lists planes as blueprint cards in two bound collections, owned and not owned, then highlights
 * and scrolls to the focused plane. AnalyzeDisplayPlanes builds two sorted code lists from config
 * and profile data. The first Refresh binds them and fades the page in. Later refreshes come from
 * OnRefresh or from messenger events registered in OnBringIn, and they re-analyze and rebind
 * through RefreshItems. TryFocus waits half a second, then moves the highlight onto the card at
 * _highlightIndex and scrolls to it, while a once-per-second timer watches a rented egg plane.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class Blueprint_BlueprintPage : AbstractPage
    {
        public ScrollRect scroll;
        public Transform highlight;

        /// <summary>
        /// Items are reused by index on every rebind, and surplus items are either removed or
        /// deactivated depending on which refresh path runs.
        /// </summary>
        private readonly Collection<BlueprintItem> _privateOwnPlane = new Collection<BlueprintItem>();

        public Collection<BlueprintItem> OwnPlane
        {
            get { return _privateOwnPlane; }
        }

        private readonly Collection<BlueprintItem> _privateNoOwnedPlane = new Collection<BlueprintItem>();

        public Collection<BlueprintItem> NoOwnedPlane
        {
            get { return _privateNoOwnedPlane; }
        }

        private readonly Property<string> _privateTitleProperty = new Property<string>();

        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        private readonly FloatProperty _privateAlphaProperty = new FloatProperty ();
		public float
			Alpha {
			get { return _privateAlphaProperty.GetValue (); }
			set { _privateAlphaProperty.SetValue (value); }
		}

        /// <summary>
        /// This class only ever sets it to false, both at first build and in Refresh.
        /// </summary>
        private readonly BoolProperty _privateShowCircleProperty = new BoolProperty ();
		public bool
			ShowCircle {
			get { return _privateShowCircleProperty.GetValue (); }
			set { _privateShowCircleProperty.SetValue (value); }
		}

        /// <summary>
        /// Set to true only for the Blueprint template. It decides whether the parameterless
        /// RefreshItems also rebinds the not-owned list.
        /// </summary>
        private readonly BoolProperty _privateShowNotOwnedProperty = new BoolProperty ();
		public bool
			ShowNotOwned {
			get { return _privateShowNotOwnedProperty.GetValue (); }
			set { _privateShowNotOwnedProperty.SetValue (value); }
		}

        // 是否移动完成
        public bool IsMoveEnd { get; private set; }

        /// <summary>
        /// 模板类型
        /// </summary>
        public BlueprintTemplate Template;

        /// <summary>
        /// Holds the index within whichever collection contains the focused plane. Both binding
        /// loops write it, so the last match wins. TryFocus pairs it with the "OwnedPlane" or
        /// "NotOwnedPlane" child, chosen by ownership.
        /// </summary>
        private int _highlightIndex;

        private readonly List<string> _ownedPlanes = new List<string>();
        private readonly List<string> _notOwnedPlanes = new List<string>();

        /// <summary>
        /// When non-empty, this code replaces the current plane as the focus target in
        /// RefreshItems(bool) and TryFocus.
        /// </summary>
        private string _needRecodePlaneCode;

        /// <summary>
        /// Stays false until the first Refresh. OnRefresh uses it to pick either the full first
        /// build with fade-in or the lighter rebind-and-refocus path.
        /// </summary>
        private bool _isInit;

#pragma warning disable 169
        /// <summary>
        /// Listeners are registered before the lists are built. The repeating egg-plane check
        /// starts only when the current plane shows an egg plane that is rented and not owned.
        /// </summary>
        public override void OnBringIn()
        {
            AddListener();

            OnRefresh();

            var eggPlaneCode = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(Han.Inst.CurrentPlaneCode, false);
            if (!eggPlaneCode.IsNullOrWhiteSpace()
                && !Dravinix.ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlaneCode)
                && Dravinix.ProfileMgr.EggPlaneProfile.IsRentingEggPlane(eggPlaneCode))
            {
                // Invoked by method name, first with no delay and then every second. It is
                // cancelled in OnDismiss, or by the method itself once the egg plane becomes
                // owned.
                InvokeRepeating("RefreshEggPlaneTime", 0, 1);
            }
        }

        public override void OnRefresh ()
		{
			// When returning to this page, the template and ShowNotOwned keep their earlier
			// values. Otherwise "template" is read from the parameters and defaults to Blueprint
			// when absent.
			if(!IsReturning){
                Template = Param.TryPopGet<BlueprintTemplate>("template", BlueprintTemplate.Blueprint);
                ShowNotOwned = Template == BlueprintTemplate.Blueprint;
			}
			// Alpha starts at 0 on the first build so that Refresh can tween it up to 1.
			if (_isInit) {
				RefreshItems ();
				StartCoroutine (TryFocus ());
			} else {
				Alpha = 0;
				ShowCircle = false;
				AnalyzeDisplayPlanes ();
				Refresh ();
			}
            // Only when hosted inside PopPage_Alteration does the parent's model resync its
            // sub-page button state.
            var param = (ParentPage as PopPage_Alteration);
            if (param != null)
            {
                param.StandardModel.CorrectSubPageBtnState(2);
            }
        }

        public override void OnDismiss (bool destroyed)
		{
			RemoveListener ();
            // Resets the static exchanging flag, so the next opening lists every category unless
            // the flag is set again.
            Alteration_BlueprintPage.IsForExchanging = false;
            CancelInvoke("RefreshEggPlaneTime");
		}

		public override void OnCreate ()
		{
			Title = LanguageManager.GetValue ("Blueprint");
			highlight.GetComponent<Image> ().enabled = false;
		}

        void BindPlaneInfo(BlueprintItem item, string planeCode, bool isOwned)
        {
            item.SetUp(planeCode, isOwned, Template);
        }
#pragma warning restore 169

        /// <summary>
        /// Skips closed planes. While exchanging, it also skips planes whose category differs from
        /// the target, unless the target is None. A plane counts as owned if it is owned directly
        /// or through an owned egg-plane suit. An unowned plane is listed only once it is past its
        /// unlock date, and is otherwise dropped entirely.
        /// </summary>
        void AnalyzeDisplayPlanes ()
		{
			_ownedPlanes.Clear ();
			_notOwnedPlanes.Clear ();

			PlaneEtcInfo[] planeInfos = CfgDataCollection.GetPlaneEtcInfoCfgData ().GetPlaneEtcInfoList ();
			for (int i = 0, imax = planeInfos.Length; i < imax; i++) {
				// 图纸未开放，则不显示
				var etcInfo = planeInfos [i];
				if (!etcInfo.IsOpen)
					continue;
                // 是交换图则作特殊处理
                if (Alteration_BlueprintPage.IsForExchanging)
                {
                    // 只选取对应类型的飞机
                    if (Alteration_BlueprintPage.ExchangeTargetPlaneCategory != etcInfo.Category &&
                        Alteration_BlueprintPage.ExchangeTargetPlaneCategory != PlaneCategory.None)
                        continue;
                }
                var planeCode = etcInfo.ID;
				if (ProfileMgr.PlaneProfile.IsPlaneOwned (planeCode) || ProfileMgr.EggPlaneProfile.HasOwnedEggPlaneSuitPlane (planeCode)) {
					_ownedPlanes.Add (planeCode);
				} else if (etcInfo.IsAfterUnlockDate ()) {
					_notOwnedPlanes.Add (planeCode);
				}
			}

			// Card order follows this sort rather than the config order.
			Han.BlueprintSortPlaneDisplayOrder (_ownedPlanes);
			Han.BlueprintSortPlaneDisplayOrder (_notOwnedPlanes);
		}

		/// <summary>
		/// Alpha tweens from its current value, 0 on first use, to 1 over 0.2 s linearly. If the
		/// tutorial is waiting at ST_5_2_ChooseBlueprintUpgrade, that step is completed here.
		/// </summary>
		void Refresh ()
        {
            RefreshItemsIEnumerator();

			// 设置组件的状态
			ShowCircle = false;

            // 播放一段渐显动画
            DOTween.To (() => Alpha, (val) => {
				Alpha = val;
			}, 1, 0.2f).SetEase(Ease.Linear);

			this._isInit = true;

			// 检测：当前引导进度是否处于下一步为进入图纸升级的状态。如果是则直接结束当前步骤（点击当前飞机）
			if (HangarGuider.Inst.CurStateIs (TutorialStep.ST_5_2_ChooseBlueprintUpgrade)) {
				HangarGuider.Inst.CompleteCurrentState ();
			}
		}

        /// <summary>
        /// Binds both collections through GetItem by a running index and trims the surplus with
        /// RemoveMoreoutItem. The index advances only for planes that pass the category filter. For
        /// example, with three owned planes where the middle one is filtered out, cards 0 and 1
        /// hold the first and third. The not-owned list is bound here regardless of ShowNotOwned.
        /// </summary>
        void RefreshItemsIEnumerator()
        {
            var planeCode = Han.Inst.CurrentPlaneCode;
            var ownPlaneDatas = OwnPlane;
            List<string> planes = _ownedPlanes;
            int index = 0;
            int imax = planes.Count;
            PlaneCategory selCategory = Alteration_BlueprintPage.IsForExchanging ? Alteration_BlueprintPage.ExchangeTargetPlaneCategory : PlaneCategory.None;
            for (int c = 0; c < imax; c++)
            {
                var code = planes[c];
                PlaneCategory planeCategory = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(code);
                if (selCategory!=PlaneCategory.None && planeCategory!=selCategory) continue;
                var item = UIBindingHelper.GetItem<BlueprintItem>(index, ownPlaneDatas);
                BindPlaneInfo(item, code, true);
                if (code == planeCode)
                {
                    _highlightIndex = index;
                }
                index++;
            }
            PageHepler.RemoveMoreoutItem(index, ownPlaneDatas);

            ownPlaneDatas = NoOwnedPlane;
            index = 0;
            planes = _notOwnedPlanes;
            for (int i = 0; i < planes.Count; i++)
            {
                var code = planes[i];
                var planeCategory = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(code);
                if (selCategory != PlaneCategory.None && planeCategory != selCategory) continue;
                var item = UIBindingHelper.GetItem<BlueprintItem>(index, ownPlaneDatas);
                BindPlaneInfo(item, code, false);
                if (code == planeCode)
                {
                    _highlightIndex = index;
                }
                index++;
            }
            PageHepler.RemoveMoreoutItem(index, ownPlaneDatas);

            // TryFocus is started after both lists are bound, so _highlightIndex is already set by
            // then.
            StartCoroutine(TryFocus());

        }

#pragma warning disable 169
        /// <summary>
        /// After the 0.5 s wait, ownership is re-checked from the profile to pick the scroll child.
        /// While exchanging, or when the plane is in neither list, the highlight is hidden instead.
        /// </summary>
        private IEnumerator TryFocus ()
		{
			IsMoveEnd = false;

			var planeCode = String.IsNullOrEmpty(_needRecodePlaneCode) ? Han.Inst.CurrentPlaneCode : _needRecodePlaneCode;
			yield return new WaitForSeconds (0.5f);

			// 检测是否存在
			if (!Alteration_BlueprintPage.IsForExchanging &&
                (_ownedPlanes.Contains (planeCode) || _notOwnedPlanes.Contains (planeCode)))
            {
				string title = ProfileMgr.PlaneProfile.IsPlaneOwned (planeCode) || ProfileMgr.EggPlaneProfile.HasOwnedEggPlaneSuitPlane (planeCode) ? "OwnedPlane" : "NotOwnedPlane";
                Transform target = scroll.transform.FindChild (title).GetChild (_highlightIndex);

				highlight.SetParent (target);
				// Offset 16 on the local y axis. Scale and rotation are reset so the highlight
				// matches the card's space, and SetAsFirstSibling draws it beneath the card's
				// other children.
				highlight.localPosition = new Vector3 (0, 16, 0);
				highlight.localScale = Vector3.one;
				highlight.localRotation = Quaternion.identity;
				highlight.SetAsFirstSibling ();
				highlight.GetComponent<Image> ().enabled = true;

				// The scroll takes 1 s, and IsMoveEnd turns true only in its completion callback.
				if (scroll != null && target != null) {
					// 移动到该位置
					scroll.Move2TargetPosition ((target.transform as RectTransform), 1, Vector2.zero, Ease.Linear, () => {
						IsMoveEnd = true;
					});
				}
			} else {
				highlight.GetComponent<Image> ().enabled = false;
				if (scroll != null) {
					// A vertical normalized position of 1 is the top of the list.
					scroll.verticalNormalizedPosition = 1;
					IsMoveEnd = true;
				}
			}
		}
#pragma warning restore 169

        /// <summary>
        /// Binds by plain list index with no category filter here, because AnalyzeDisplayPlanes
        /// already applied it. Leftover items are deactivated rather than removed. The content
        /// layout is then rebuilt immediately, before any refocus scrolls to a card.
        /// </summary>
        private void RefreshItems(bool isOwned)
        {
            var collection = isOwned ? OwnPlane : NoOwnedPlane;
            var planes = isOwned ? _ownedPlanes : _notOwnedPlanes;

            int index = 0;
            for (; index < planes.Count; index++)
            {
                var code = planes[index];
                var item = collection.GetOrAddItem(index);
                BindPlaneInfo(item, code, isOwned);
                var planeCode = String.IsNullOrEmpty(_needRecodePlaneCode) ? Han.Inst.CurrentPlaneCode : _needRecodePlaneCode;
                if (code == planeCode)
                {
                    _highlightIndex = index;
                }
            }
            for (var i = index; i < collection.Count; i++)
            {
                collection.GetOrAddItem(i).Active = false;
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>());
            if (!String.IsNullOrEmpty(_needRecodePlaneCode))
            {
                StartCoroutine(TryFocus());
                // Cleared after the coroutine starts; the coroutine has read the field before its
                // delay.
                _needRecodePlaneCode = String.Empty;
            }
        }


        /// <summary>
        /// On the AcePlane template, the open popup is shown unless the star is shown and the open
        /// reward is received, in which case the task popup is shown. While exchanging, the confirm
        /// popup is shown for a matching category (or a None target) when CanExchange holds.
        /// Otherwise a tip appears only if the plane is at max level or has enough blueprints. In
        /// all other cases, the upgrade page opens for owned, season-experiencing or usable egg
        /// planes, and plane info opens for the rest.
        /// </summary>
        void OnTapItem(ItemContext itemContext)
        {
            var item = (BlueprintItem) itemContext;
            if ((BlueprintTemplate)item.Template == BlueprintTemplate.AcePlane)
            {
                if (!item.ShowStar || !ProfileMgr.AcePlaneProfile.IsReceiveOpenReward(item.PlaneCode))
                {
                    PageMgr.ShowPopPage("PopPage_AcePlaneOpen", PageParam.Hash("planeCode", item.PlaneCode));
                }
                else
                {
                    PageMgr.ShowPopPage("PopPage_AcePlaneTask", PageParam.Hash("planeCode", item.PlaneCode));
                }
            }
            else if (Alteration_BlueprintPage.IsForExchanging)
            {
                var selCategory = Alteration_BlueprintPage.ExchangeTargetPlaneCategory;
                if ((selCategory == PlaneCategory.None || item.PlaneCategory==selCategory) && item.CanExchange)
                {
                    PageMgr.ShowPopPage("PopPage_BPExchangeConfirm", PageParam.Hash("planeCode", item.PlaneCode));
                }
                else
                {
                    if (item.IsLevelMax || item.IsBpEnough)
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create("ChooseLackBlueprintMsg");
                    }
                }
            }
            else
            {
                var eggPlaneCode = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(item.PlaneCode, false);
                var hasAvailableEggPlane = !eggPlaneCode.IsNullOrWhiteSpace()
                                         && Dravinix.ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneCode);

                if (item.IsOwned || Dravinix.ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(item.PlaneCode)
                    || hasAvailableEggPlane)
                {
                    PageMgr.ShowPopPage("PopPage_UpgradePlanePage", PageParam.Hash("planeCode", item.PlaneCode));
                }
                else
                {
                    PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", item.PlaneCode));
                }
            }
            // Both selections are cleared after every tap, so no card stays selected.
            this.OwnPlane.SelectedItem = null;
            this.NoOwnedPlane.SelectedItem = null;
        }

#pragma warning disable 169

		void AddListener ()
		{
			// Both events go to the parameterless RefreshItems, which re-analyzes the lists.
			// RemoveListener must detach the same handlers.
			Messenger.AddListener ("UserProfileUpdate", RefreshItems);
            Messenger.AddListener("MSG_RefreshBlueprint", RefreshItems);
		    Messenger.AddListener("MSG_EggEndChangeToProtoPlane", OnEggEndChangeToProtoPlane);
            OwnPlane.OnItemSelect += OnTapItem;
            NoOwnedPlane.OnItemSelect += OnTapItem;
        }

		void RemoveListener ()
		{
			Messenger.RemoveListener ("UserProfileUpdate", RefreshItems);
            Messenger.RemoveListener("MSG_RefreshBlueprint", RefreshItems);
            Messenger.RemoveListener("MSG_EggEndChangeToProtoPlane", OnEggEndChangeToProtoPlane);
            OwnPlane.OnItemSelect -= OnTapItem;
            NoOwnedPlane.OnItemSelect -= OnTapItem;
        }

		/// <summary>
		/// Owned cards are always rebound. Not-owned cards are rebound only under ShowNotOwned, so
		/// with other templates that collection keeps whatever it last held.
		/// </summary>
		void RefreshItems ()
		{
			AnalyzeDisplayPlanes ();

            // 优先刷新所拥有的
            RefreshItems(true);
			if (ShowNotOwned) {
                RefreshItems(false);
			}
		}

        /// <summary>
        /// Hides the upgrade popup only when it exists and is active.
        /// </summary>
        void ClosePageWhenEggEnd()
        {
            var eggPlanePage = PageMgr.GetExistedPage("PopPage_UpgradePlanePage");
            if (eggPlanePage != null && eggPlanePage.isActiveAndEnabled)
            {
                eggPlanePage.Hide(true);
            }
        }

        void OnEggEndChangeToProtoPlane()
        {
            ClosePageWhenEggEnd();
            RefreshItems();
        }

        private double _lastEggPlaneTime;
        /// <summary>
        /// Returns silently when no egg plane is shown. The popup closes only on the tick where the
        /// left time reaches 0 after being positive, so a sequence of 1 then 0 closes it once,
        /// while 0 then 0 does nothing.
        /// </summary>
        void RefreshEggPlaneTime()
        {
            var eggPlaneCode = Dravinix.ProfileMgr.LocalUserProfile.GetShownEggPlane(Han.Inst.CurrentPlaneCode, false);
            if (eggPlaneCode.IsNullOrWhiteSpace())
            {
                return;
            }
            if (Dravinix.ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlaneCode))
            {
                CancelInvoke("RefreshEggPlaneTime");
                return;
            }

            var eggLeftTime = Dravinix.ProfileMgr.EggPlaneProfile.GetRentingEggPlaneLeftTime(eggPlaneCode);
            if (eggLeftTime == 0 && _lastEggPlaneTime > 0)
            {
                ClosePageWhenEggEnd();
            }
            _lastEggPlaneTime = eggLeftTime;
        }
#pragma warning restore 169
    }

}

/*
 * Shows the rank list with two tabs, history (TabIndex 0) and weekly (TabIndex 1). Each tab first
 * redraws its cached last result, then asks the profile for fresh data and redraws from the
 * TopPlayers list in the reply. Each tab keeps its own scroll position, swapped into Position when
 * a reply arrives. Tapping another player's row opens a bubble for that player. Tab sub-pages
 * opened through ShowTabPage are kept on a stack that drives the back button.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	public class PopPage_DrGhostRank : AbstractPage
	{
		private readonly Collection<DrGhostRankItem> _privateItemList = new Collection<DrGhostRankItem>();

		private readonly IntProperty _privateTabIndexProperty = new IntProperty();

		private readonly BoolProperty _privateNoDataProperty = new BoolProperty();

		private readonly BoolProperty _privateConnectingProperty = new BoolProperty();

		private readonly BoolProperty _privateBaseContentVisibleProperty = new BoolProperty();

		private readonly BoolProperty _privateSubContentVisibleProperty = new BoolProperty();

		private readonly FloatProperty _privatePositionProperty = new FloatProperty();

		[InspectorReadOnly]
		private readonly BoolProperty _privateBackVisibleProperty = new BoolProperty();

		private readonly BoolProperty _privateCloseVisibleProperty = new BoolProperty();

		/// <summary>
		/// The saved scroll position of each tab. Both are reset to 1 on bring-in.
		/// </summary>
		private float _historyScrollPosition;

		private float _weeklyScrollPosition;

		/// <summary>
		/// The last reply for each tab, shown at once when the tab is selected again. Before the
		/// first reply it is null, and ShowRankItems then leaves the rows untouched.
		/// </summary>
		private JsonRPCResult tmpHistoryResult;

		private JsonRPCResult tmpWeekResult;

		private Vector2 _bubblePosToRightEdge = new Vector2(-600f, 0f);

		/// <summary>
		/// Names of the shown tab pages, most recent on top. ShowTabPage pushes a name; OnTapBack
		/// and ClearSubContent pop and hide them.
		/// </summary>
		private Stack<string> _lastTabs = new Stack<string>();

		public Collection<DrGhostRankItem> ItemList
		{
			get
			{
				return _privateItemList;
			}
		}

		public int TabIndex
		{
			get
			{
				return _privateTabIndexProperty.GetValue();
			}
			set
			{
				_privateTabIndexProperty.SetValue(value, force: false);
			}
		}

		public bool NoData
		{
			get
			{
				return _privateNoDataProperty.GetValue();
			}
			set
			{
				_privateNoDataProperty.SetValue(value, force: false);
			}
		}

		public bool Connecting
		{
			get
			{
				return _privateConnectingProperty.GetValue();
			}
			set
			{
				_privateConnectingProperty.SetValue(value, force: false);
			}
		}

		public bool BaseContentVisible
		{
			get
			{
				return _privateBaseContentVisibleProperty.GetValue();
			}
			set
			{
				_privateBaseContentVisibleProperty.SetValue(value, force: false);
			}
		}

		public bool SubContentVisible
		{
			get
			{
				return _privateSubContentVisibleProperty.GetValue();
			}
			set
			{
				_privateSubContentVisibleProperty.SetValue(value, force: false);
			}
		}

		public float Position
		{
			get
			{
				return _privatePositionProperty.GetValue();
			}
			set
			{
				_privatePositionProperty.SetValue(value, force: false);
			}
		}

		public bool BackVisible
		{
			get
			{
				return _privateBackVisibleProperty.GetValue();
			}
			set
			{
				_privateBackVisibleProperty.SetValue(value, force: false);
			}
		}

		public bool CloseVisible
		{
			get
			{
				return _privateCloseVisibleProperty.GetValue();
			}
			set
			{
				_privateCloseVisibleProperty.SetValue(value, force: false);
			}
		}

		public override void OnCreate()
		{
		}

		public override void OnBringIn()
		{
			ItemList.OnItemSelect += OnItemClick;
			_historyScrollPosition = 1f;
			_weeklyScrollPosition = 1f;
			Position = 1f;
			BackVisible = false;
			// TabIndex -1 lets the guard in OnTapWeek pass, so the weekly tab always loads first
			// on bring-in.
			TabIndex = -1;
			CloseVisible = true;
			BaseContentVisible = true;
			OnTapWeek();
		}

		public override void OnDismiss(bool destroyed)
		{
			ItemList.OnItemSelect -= OnItemClick;
			_lastTabs.Clear();
		}

		public void OnTapHistory()
		{
			// Tapping the tab that is already selected does nothing.
			if (TabIndex != 0)
			{
				TabIndex = 0;
				ShowRankItems(tmpHistoryResult);
				ProfileMgr.GM_DrGhostProfile.SeekHistoryRank(delegate(JsonRPCResult result)
				{
					tmpHistoryResult = result;
					ClearSubContent();
					// When the reply arrives, the live scroll position is saved as the weekly one
					// and the history tab's saved position is restored.
					_weeklyScrollPosition = Position;
					Position = _historyScrollPosition;
					DoSearching();
					ShowRankItems(result);
				});
			}
		}

		public void OnTapWeek()
		{
			if (TabIndex != 1)
			{
				TabIndex = 1;
				ShowRankItems(tmpWeekResult);
				ProfileMgr.GM_DrGhostProfile.SeekWeekRank(delegate(JsonRPCResult result)
				{
					tmpWeekResult = result;
					ClearSubContent();
					_historyScrollPosition = Position;
					Position = _weeklyScrollPosition;
					DoSearching();
					ShowRankItems(result);
				});
			}
		}

		private void ClearSubContent()
		{
			BackVisible = false;
			BaseContentVisible = true;
			SubContentVisible = false;
			// Hides every stacked tab page without a tween and leaves the stack empty.
			while (_lastTabs.Count != 0)
			{
				PageMgr.Hide(_lastTabs.Pop(), withTween: false);
			}
		}

		private void DoSearching()
		{
			NoData = false;
			Connecting = true;
		}

		private void ShowRankItems(JsonRPCResult result)
		{
			Connecting = false;
			// When the result is null or has no TopPlayers key, only Connecting is cleared and the
			// current rows stay. When TopPlayers is not a list, all rows go and NoData is set.
			if (result != null && result.ContainsKey("TopPlayers"))
			{
				if (result["TopPlayers"] is List<object> list)
				{
					for (int i = 0; i < list.Count; i++)
					{
						DrGhostRankItem item = UIBindingHelper.GetItem(i, ItemList);
						// An entry that is not a List<object> is passed to Set as null.
						List<object> list2 = list[i] as List<object>;
						item.Set(i, list2);
					}
					NoData = (list.Count == 0);
					PageHepler.RemoveMoreoutItem(list.Count, ItemList);
				}
				else
				{
					PageHepler.RemoveMoreoutItem(0, ItemList);
					NoData = true;
				}
			}
		}

		private void OnItemClick(ItemContext item)
		{
			DrGhostRankItem drGhostRankItem = item as DrGhostRankItem;
			// Clicks on the viewer's own row are ignored. For other rows the bubble is placed from
			// the row size, with a center-to-right-edge anchor and the -600 x offset.
			if (drGhostRankItem.PlayerId != Singleton<UserProfile>.Inst.id)
			{
				Vector2 pos = PageHepler.CalcNewAnchorPos(drGhostRankItem.ItemSize, new Vector2(0.5f, 0.5f), new Vector2(1f, 0.5f), _bubblePosToRightEdge);
				PageHepler.CallDrGhostRankBubble(drGhostRankItem.PlayerId, drGhostRankItem.Name, drGhostRankItem.TeamId, pos);
				ItemList.SelectedItem = null;
			}
		}
		public void ShowTabs(string tabPageName)
		{
			// The page name is not used; only the base and sub content visibility are switched.
			BaseContentVisible = false;
			SubContentVisible = true;
		}

		public override AbstractPage ShowTabPage(string pageName, PageParam param = null)
		{
			// The name is pushed after the base call and the back button is shown, so every tab
			// page shown here can be undone by OnTapBack.
			AbstractPage result = base.ShowTabPage(pageName, param);
			BackVisible = true;
			_lastTabs.Push(pageName);
			return result;
		}

		public void OnTapBack()
		{
			// Needs at least one name on the stack, because Pop on an empty Stack throws. With [A,
			// B] and B on top: B is hidden, A is popped and shown again, and ShowTabPage pushes A
			// back, leaving [A].
			string key = _lastTabs.Pop();
			PageMgr.Hide(key, withTween: false);
			if (_lastTabs.Count != 0)
			{
				key = _lastTabs.Pop();
				ShowTabPage(key);
			}
			else
			{
				BackVisible = false;
				BaseContentVisible = true;
				SubContentVisible = false;
			}
		}
    }
}

/*
 * Shows the champions league honour wall. Refresh parses the user's reward JSON: a "rwd" map from
 * season key to reward type, plus an optional "wall" list of seasons on display. It builds one
 * slot per season in numeric order, marks the seasons on display, and pads with empty slots.
 * Tapping change wall enters edit mode. There, OnItemSelected toggles season keys in
 * curSelectedSeasonTitles, capped at three. Leaving edit mode sends that list to SetHonourWall.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using MiniJSON = Dravinix.MiniJSON;

namespace VelviVo
{
	/// <summary>
	/// Model for one wall slot. Empty marks a padding slot, SeasonKey is the season key stored in
	/// the wall list, and CanSelect follows the page's edit mode.
	/// </summary>
	public class PersonChampionsHonourItem : UIBinding.ItemContext
	{
		private readonly UIBinding.Property<bool> _privateEmptyProperty = new UIBinding.Property<bool>();
        
		public bool Empty
		{
			get { return _privateEmptyProperty.GetValue(); }
			set { _privateEmptyProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        
		public string Icon
		{
			get { return _privateIconProperty.GetValue(); }
			set { _privateIconProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<UnityEngine.Vector3> _privateIconScaleProperty = new UIBinding.Property<UnityEngine.Vector3>();
        
		public UnityEngine.Vector3 IconScale
		{
			get { return _privateIconScaleProperty.GetValue(); }
			set { _privateIconScaleProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<string> _privateSeasonTitleProperty = new UIBinding.Property<string>();
        
		public string SeasonTitle
		{
			get { return _privateSeasonTitleProperty.GetValue(); }
			set { _privateSeasonTitleProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<bool> _privateSelectedProperty = new UIBinding.Property<bool>();
		public string SeasonKey;
		public string ConstType;
		
		public bool Selected
		{
			get { return _privateSelectedProperty.GetValue(); }
			set { _privateSelectedProperty.SetValue(value); }
		}
        
		private readonly UIBinding.Property<bool> _privateCanSelectProperty = new UIBinding.Property<bool>();
        
		public bool CanSelect
		{
			get { return _privateCanSelectProperty.GetValue(); }
			set { _privateCanSelectProperty.SetValue(value); }
		}

		public void OnTapIcon()
		{
			string name = "";
			string desc = "";
			// Same parse rule as the title: "S" followed by digits, otherwise Int32.Parse throws.
			LocalizeUtils.GetChampionsRewardNameAndDesc(ConstType, System.Int32.Parse(SeasonTitle.Replace("S", "")), out name, out desc);
			MonoSingletonAC<BubbleManager>.Inst.Show("GeneralBubble", BubbleDirection.Top,
				PageParam.Hash(
					"title", name,
					"msg", desc,
					"posOffset", new UnityEngine.Vector2(0, -37)
				));
		}
	}

	public class Person_ChampionsLeague : AbstractPage
	{
		public UIBinding.Collection<PersonChampionsHonourItem> ChampionsHonourList => _privateChampionsHonourList;
		
		private readonly UIBinding.Collection<PersonChampionsHonourItem> _privateChampionsHonourList = new UIBinding.Collection<PersonChampionsHonourItem>();
		
		private readonly UIBinding.Property<bool> _privateInSelectedStateProperty = new UIBinding.Property<bool>();
        
		public bool InSelectedState
		{
			get { return _privateInSelectedStateProperty.GetValue(); }
			set { _privateInSelectedStateProperty.SetValue(value); }
		}		
		
		public override void OnCreate()
		{
	
		}

		public override void OnBringIn()
		{
			// The collection selection and curSelectedSeasonTitles are cleared before Refresh, so
			// the selection is rebuilt from profile data alone. The handler is removed again in
			// OnDismiss.
			ChampionsHonourList.SelectedItem = null;
			InSelectedState = false;
			ChampionsHonourList.OnItemSelect += OnItemSelected;
			curSelectedSeasonTitles.Clear();
			Refresh();
		}

		public override void OnDismiss(bool destroyed)
		{
			ChampionsHonourList.SelectedItem = null;
			InSelectedState = false;
			ChampionsHonourList.OnItemSelect -= OnItemSelected;
			curSelectedSeasonTitles.Clear();
			base.OnDismiss(destroyed);
		}

		private void Refresh()
		{
			// With no reward string, nothing is built and the collection keeps its current items.
			if (!string.IsNullOrEmpty(Singleton<UserProfile>.Inst.ChampionsLeaguehRwd))
			{
				Dictionary<string, object> pfRwd = MiniJSON.Json.Deserialize(Singleton<UserProfile>.Inst.ChampionsLeaguehRwd) as Dictionary<string, object>;

				if (pfRwd.ContainsKey("rwd"))
				{
					Dictionary<string, object> reward = pfRwd["rwd"] as Dictionary<string, object>;
					if (reward == null)
					{
						return;
					}

					int index = 0;
					List<string> JoyJBRwdWallKey = null;
					// When "wall" is present, its entries are turned into strings so they can be
					// matched against the season keys.
					if (pfRwd.ContainsKey("wall"))
					{
						JoyJBRwdWallKey = (pfRwd["wall"] as List<object>).ConvertAll(t => t.ToString());
					}

					List<string> seasons = reward.Keys.ToList();
					// Sorts by the whole number after "S", so "S12" sorts as 12 and follows
					// "S9".
					seasons.Sort((a, b) => int.Parse(a.Substring(1)).CompareTo(int.Parse(b.Substring(1))));
					for (int i = 0; i < seasons.Count; i++)
					{
						string season = seasons[i];
						string rewardCOnstType = reward[season].ToString();
						PersonChampionsHonourItem model = UIBinding.UIBindingHelper.GetItem<PersonChampionsHonourItem>(index++, ChampionsHonourList);
						model.SeasonTitle = season;
						model.Icon = UIDataUtils.GetChampionsRewardIcon(rewardCOnstType);
						model.SeasonKey = season;
						model.ConstType = rewardCOnstType;
						if (JoyJBRwdWallKey != null && JoyJBRwdWallKey.Contains(season))
						{
							model.Selected = true;
							if(!curSelectedSeasonTitles.Contains(season))
								curSelectedSeasonTitles.Add(season);
						}
						else if (JoyJBRwdWallKey == null)
		         		{
		         			// With no saved wall, the last three seasons are shown by default. For
		         			// example, with 5 seasons, indices 2, 3 and 4 are selected.
		         			if (i >= seasons.Count - 3)
		         			{
			         			model.Selected = true;
			         			if(!curSelectedSeasonTitles.Contains(season))
			         				curSelectedSeasonTitles.Add(season);
		         			}
		         		}
		         		else
						{
			         		// Seasons that are missing from a saved wall are shown unselected.
			         		model.Selected = false;
						}
						model.CanSelect = false;
						model.Empty = false;

						SetChampionsRwdWallIconPos(model, rewardCOnstType);
					}

					// Pads to whole rows of three with at least nine slots. With 4 seasons, 3 - 1
					// gives 2 slots, 6 is under 9, so 5 slots make 9 in total. With 10 seasons, 2
					// slots make 12. With 9 or 12 seasons, no padding is added.
					if (seasons.Count % 3 != 0 || seasons.Count < 9)
					{
						int emptyNum = 0;
						if (seasons.Count % 3 == 0)
						{
							emptyNum = 3;
						}
						else
						{
							emptyNum = 3 - seasons.Count % 3;
						}

						if (emptyNum + seasons.Count < 9)
						{
							emptyNum = 9 - seasons.Count;
						}
						for (int i = 0; i < emptyNum; i++)
						{
							PersonChampionsHonourItem model = UIBinding.UIBindingHelper.GetItem<PersonChampionsHonourItem>(index++, ChampionsHonourList);
							model.Empty = true;
						}
					}

					// index counts both real and empty slots, so it is the total number of slots
					// filled.
					PageHepler.RemoveMoreoutItem<UIBinding.Collection<PersonChampionsHonourItem>>(index, ChampionsHonourList);
				}
			}
		}

		/// <summary>
		/// Reward types JB-1, JB-2 and JB-3 get a 0.55 scale; every other type gets 0.6.
		/// </summary>
		void SetChampionsRwdWallIconPos(PersonChampionsHonourItem model, string constType)
		{
			if (constType == "JB-1")
			{
				model.IconScale = UnityEngine.Vector3.one * 0.55f;
			}
			else if (constType == "JB-2")
			{
				model.IconScale = UnityEngine.Vector3.one * 0.55f;
			}
			else if (constType == "JB-3")
			{
				model.IconScale = UnityEngine.Vector3.one * 0.55f;
			}
			else
			{
				model.IconScale = UnityEngine.Vector3.one * 0.6f;
			}
		}
		
		/// <summary>
		/// Entering edit mode makes non-empty slots selectable; leaving it makes every slot
		/// unselectable. If more than three titles are selected on leaving, nothing is sent and
		/// InSelectedState does not flip.
		/// </summary>
		public void OnTapChangeWall()
		{
			for (int i = 0; i < ChampionsHonourList.Count; i++)
			{
				var model = UIBinding.UIBindingHelper.GetItem<PersonChampionsHonourItem>(i, ChampionsHonourList);
				if (!model.Empty)
				{
					model.CanSelect = !InSelectedState;
				}
				else
				{
					model.CanSelect = false;
				}
			}

			if (InSelectedState)
			{
				if (curSelectedSeasonTitles.Count > 3)
				{
					return;
				}
				
				// The flip below happens at once, before the server replies. On success a tip
				// shows whether the wall was cleared or shown, and then OnRefresh runs.
				ProfileMgr.ChampionsLeagueProfile.SetHonourWall(curSelectedSeasonTitles, (JsonRPCResult t) =>
				{
					if (t.Success)
					{
						if (curSelectedSeasonTitles.Count == 0)
						{
							MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("CancelDisplay"));
						}
						else if (curSelectedSeasonTitles.Count > 0)
						{
							MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("Displayed"));
						}
						
						OnRefresh();
					}
				});
			}
			InSelectedState = !InSelectedState;
		}

		/// <summary>
		/// Season keys chosen for the wall. Refresh seeds it from the saved or default selection,
		/// OnItemSelected edits it, and the same list is passed to SetHonourWall.
		/// </summary>
		private List<string> curSelectedSeasonTitles = new List<string>();
		
		public void OnItemSelected(UIBinding.ItemContext itemContext)
		{
			PersonChampionsHonourItem model = itemContext as PersonChampionsHonourItem;
			if (model == null)
			{
				return;
			}

			// At three selected, only adding is blocked; tapping a selected slot still removes it.
			if (curSelectedSeasonTitles.Count >= 3 && !model.Selected)
			{
				MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("MaxMedalShowTip"));
				return;
			}

			// The collection's own selection is cleared; the choice is tracked in Selected and
			// curSelectedSeasonTitles instead.
			ChampionsHonourList.SelectedItem = null;
			
			if (!model.Selected)
			{
				if (!curSelectedSeasonTitles.Contains(model.SeasonKey))
				{
					curSelectedSeasonTitles.Add(model.SeasonKey);
					model.Selected = true;
				}
			}
			else
			{
				curSelectedSeasonTitles.Remove(model.SeasonKey);
				model.Selected = false;
			}
			
		}
	}
}

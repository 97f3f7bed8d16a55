/*
 * Lists one row per chest level of mode 101, from the configured minimum to maximum level
 * inclusive. Each row shows the level, the wave range that yields that level, and three reward
 * icons built from the chest's total gold, T1 and LT_RY amounts. Rows are refilled on every
 * bring-in, and the list scrolls back to the top.
 */
using System;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
	/// <summary>
	/// One chest-level row: the level and wave texts plus a RewardList with three reward entries.
	/// </summary>
	public class DrGhostBoxItem : ItemContext
	{
		private readonly Property<string> _privateLevelProperty = new Property<string>();

		private readonly Property<string> _privateWaveProperty = new Property<string>();

		private readonly Collection<ActivityRewardModel> _privateRewardList = new Collection<ActivityRewardModel>();

		public string Level
		{
			get
			{
				return _privateLevelProperty.GetValue();
			}
			set
			{
				_privateLevelProperty.SetValue(value, force: false);
			}
		}

		public string Wave
		{
			get
			{
				return _privateWaveProperty.GetValue();
			}
			set
			{
				_privateWaveProperty.SetValue(value, force: false);
			}
		}

		public Collection<ActivityRewardModel> RewardList
		{
			get
			{
				return _privateRewardList;
			}
		}
	}

	public class PopPage_DrGhostBox : AbstractPage
	{
		private readonly Property<string> _privateTopIconProperty = new Property<string>();

		private readonly Property<string> _privateTitleProperty = new Property<string>();

		private readonly Collection<DrGhostBoxItem> _privateItemList = new Collection<DrGhostBoxItem>();

		/// <summary>
		/// Found once in OnCreate; OnBringIn uses it without a check, so the page needs a
		/// ScrollRect child.
		/// </summary>
		private UnityEngine.UI.ScrollRect _scrollRect;

		public string TopIcon
		{
			get
			{
				return _privateTopIconProperty.GetValue();
			}
			set
			{
				_privateTopIconProperty.SetValue(value, force: false);
			}
		}

		public string Title
		{
			get
			{
				return _privateTitleProperty.GetValue();
			}
			set
			{
				_privateTitleProperty.SetValue(value, force: false);
			}
		}

		public Collection<DrGhostBoxItem> ItemList
		{
			get
			{
				return _privateItemList;
			}
		}

		public override void OnCreate()
		{
			TopIcon = "Top_Bar_Doctor";
			_scrollRect = GetComponentInChildren<UnityEngine.UI.ScrollRect>();
		}

		public override void OnBringIn()
		{
			// A normalized vertical position of 1 is the top of a Unity ScrollRect.
			_scrollRect.verticalNormalizedPosition = 1f;
			int minChestLevel = CfgDataCollection.GetModeChestRewardCfgData().GetMinChestLevel(101);
			int maxChestLevel = CfgDataCollection.GetModeChestRewardCfgData().GetMaxChestLevel(101);
			int rowIndex = 0;
			// If the minimum level is above the maximum, the loop fills no rows.
			for (int i = minChestLevel; i <= maxChestLevel; i++)
			{
				// rowIndex counts rows from 0 while i walks the chest levels, so levels 3 to 7 fill
				// rows 0 to 4.
				DrGhostBoxItem item = UIBindingHelper.GetItem(rowIndex++, ItemList);
				ModeChestCfgContent modeChestTotalReward = CfgDataCollection.GetModeChestRewardCfgData().GetModeChestTotalReward(101, i);
				item.Level = LanguageManager.GetValue("Lev", i);
				ValueTuple<int, int> wave = CfgDataCollection.GetDrGhostMissionCfgData().GetWave(i);
				// GetWave gives a pair shown as "first~second", for example "10~19".
				item.Wave = LanguageManager.GetValue("Waves", $"{wave.Item1}~{wave.Item2}");
				// Slot 0 is gold, 1 is T1 and 2 is LT_RY, each with that chest level's total. A
				// goldNum of 500 becomes "gold:500".
				for (int j = 0; j < 3; j++)
				{
					ActivityRewardModel rewardModel = UIBindingHelper.GetItem(j, item.RewardList);
					switch (j)
					{
					case 0:
						rewardModel.Init(new RewardContentItem($"gold:{modeChestTotalReward.goldNum}"), false);
						break;
					case 1:
						rewardModel.Init(new RewardContentItem($"T1:{modeChestTotalReward.chipNum}"), false);
						break;
					case 2:
						rewardModel.Init(new RewardContentItem($"LT_RY:{modeChestTotalReward.blueprintNum}"), false);
						break;
					}
				}
			}
		}
	}
}

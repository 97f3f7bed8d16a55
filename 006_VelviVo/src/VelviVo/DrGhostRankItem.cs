/*
 * Holds the values shown on one row of the rank list. Set fills the row from a server entry: a
 * list of at least six values read by position. It also derives the rank number, the medal icon
 * for the top three and the row background.
 */
using System;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
	public class DrGhostRankItem : ItemContext
	{
		private readonly IntProperty _privateIndexProperty = new IntProperty();

		private readonly Property<string> _privateItemBgProperty = new Property<string>();

		private readonly Property<string> _privateTagProperty = new Property<string>();

		private readonly IntProperty _privateLevelProperty = new IntProperty();

		private readonly Property<string> _privateNameProperty = new Property<string>();

		private readonly IntProperty _privateWaveProperty = new IntProperty();
        private readonly Property<string> _privateCostTimeProperty = new Property<string>();

		private readonly Vector2Property _privateItemSizeProperty = new Vector2Property();

		public int Index
		{
			get
			{
				return _privateIndexProperty.GetValue();
			}
			set
			{
				_privateIndexProperty.SetValue(value, force: false);
			}
		}

		public string ItemBg
		{
			get
			{
				return _privateItemBgProperty.GetValue();
			}
			set
			{
				_privateItemBgProperty.SetValue(value, force: false);
			}
		}

		public string Tag
		{
			get
			{
				return _privateTagProperty.GetValue();
			}
			set
			{
				_privateTagProperty.SetValue(value, force: false);
			}
		}

		public int Level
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

		public string Name
		{
			get
			{
				return _privateNameProperty.GetValue();
			}
			set
			{
				_privateNameProperty.SetValue(value, force: false);
			}
		}

		public int Wave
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

		public string CostTime
		{
			get
			{
				return _privateCostTimeProperty.GetValue();
			}
			set
			{
				_privateCostTimeProperty.SetValue(value, force: false);
			}
		}

		public Vector2 ItemSize
		{
			get
			{
				return _privateItemSizeProperty.GetValue();
			}
			set
			{
				_privateItemSizeProperty.SetValue(value, force: false);
			}
		}

		public int PlayerId
		{
			get;
			private set;
		}

		public int TeamId
		{
			get;
			private set;
		}

		public void Set(int index, List<object> list)
		{
			// Index is one-based, so list position 0 becomes rank 1. Tag is only written for ranks
			// 1 to 3, so on rank 4 and below it keeps whatever value this item held before.
			Index = index + 1;
			if (Index < 4)
			{
				Tag = UIDataUtils.GetRankIcon(Index);
			}
			// Positions read from the entry: 0 is a time value for FormatTime, 1 is an experience
			// value turned into a level, 2 is the player id, 3 is the team id, 4 is the name and 5
			// is the wave. A list shorter than six values throws when it is indexed.
			Level = CfgDataCollection.GetExpCfgData().GetLevel(Convert.ToInt32(list[1]));
			Name = Convert.ToString(list[4]);
			Wave = Convert.ToInt32(list[5]);
			CostTime = TimeFormatter.FormatTime(Convert.ToInt32(list[0]), TimeFormatter.TimeUnitType.SMART_LOWER);
			PlayerId = Convert.ToInt32(list[2]);
			TeamId = Convert.ToInt32(list[3]);
			// The viewer's own row gets the highlight background whatever its rank. Other rows
			// alternate: rank 1 (Index 1, odd) gets "ClickableItem" and rank 2 gets
			// "ClickableItem2".
			if (PlayerId == Singleton<UserProfile>.Inst.id)
			{
				ItemBg = "ClickableItem_Me";
			}
			else if (Index % 2 == 0)
			{
				ItemBg = "ClickableItem2";
			}
			else
			{
				ItemBg = "ClickableItem";
			}
		}
	}
}

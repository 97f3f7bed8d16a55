/*
 * Holds the display state for one chosen plane entry in a UI-bound list. It carries a presence
 * flag, icon, name, level, score, type icon and egg-act icon. Each public property reads from and
 * writes to its own readonly UIBinding.Property field, always passing false as the second SetValue
 * argument.
 */
using Dravinix;
using UIBinding;
using UnityEngine;
using DG.Tweening;
using Dravinix.Unity.Particle;
using Dravinix.Realtime;

namespace VelviVo
{
	/// <summary>
	/// An item context, so one instance backs one element of a UIBinding collection rather than a
	/// whole page.
	/// </summary>
	public class InfiniteBattlePlaneChoosedItem : UIBinding.ItemContext
	{

		/// <summary>
		/// Shows whether a plane is present for this entry.
		/// </summary>
		public bool HavPlane
		{
			get
			{
				return this._privateHavPlaneProperty.GetValue();
			}
			set
			{
				this._privateHavPlaneProperty.SetValue(value, false);
			}
		}

		public string PlaneIcon
		{
			get
			{
				return this._privatePlaneIconProperty.GetValue();
			}
			set
			{
				this._privatePlaneIconProperty.SetValue(value, false);
			}
		}

		public string PlaneName
		{
			get
			{
				return this._privatePlaneNameProperty.GetValue();
			}
			set
			{
				this._privatePlaneNameProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// The level is kept as a string, so the caller formats it before assigning.
		/// </summary>
		public string PlaneLevel
		{
			get
			{
				return this._privatePlaneLevelProperty.GetValue();
			}
			set
			{
				this._privatePlaneLevelProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Score is the only numeric value here; the remaining values besides the flag are strings.
		/// </summary>
		public int Score
		{
			get
			{
				return this._privateScoreProperty.GetValue();
			}
			set
			{
				this._privateScoreProperty.SetValue(value, false);
			}
		}

		public string TypeIcon
		{
			get
			{
				return this._privateTypeIconProperty.GetValue();
			}
			set
			{
				this._privateTypeIconProperty.SetValue(value, false);
			}
		}

		public string EggActIcon
		{
			get
			{
				return this._privateEggActIconProperty.GetValue();
			}
			set
			{
				this._privateEggActIconProperty.SetValue(value, false);
			}
		}

		/// <summary>
		/// Each backing property is created with the instance and never replaced, which lets
		/// bindings attached to it stay valid for the item's lifetime.
		/// </summary>
		private readonly global::UIBinding.Property<bool> _privateHavPlaneProperty = new global::UIBinding.Property<bool>();

		private readonly global::UIBinding.Property<string> _privatePlaneIconProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.Property<string> _privatePlaneNameProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.Property<string> _privatePlaneLevelProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.Property<int> _privateScoreProperty = new global::UIBinding.Property<int>();

		private readonly global::UIBinding.Property<string> _privateTypeIconProperty = new global::UIBinding.Property<string>();

		private readonly global::UIBinding.Property<string> _privateEggActIconProperty = new global::UIBinding.Property<string>();
	}
}

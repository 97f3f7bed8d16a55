/*
 * Holds the bound display state for one level of a star-manual reward track. It covers a common
 * reward slot, a rare reward slot, the box, lock-icon values, the level header and star progress.
 * Every public property forwards its get and set to a private holder field declared right after
 * it, and the setter always passes false as its second argument. The partner partial part declares
 * CfgItem and the reward contents. Its tap handlers read CommonState, RareState, HasTicket and
 * Level, and write the two state values back once a claim succeeds.
 */
using UIBinding;
using UnityEngine;

namespace VelviVo
{
    public partial class AirBaseStarManualReward : ItemContext
    {
		/// <summary>
		/// The string in each Field attribute is the name exposed to the binding, camel-cased here
		/// while the property is Pascal-cased. Properties tagged DependsOn(nameof(CfgItem)) are
		/// declared as depending on the level's config entry; the untagged ones further down carry
		/// no such declaration.
		/// </summary>
		[Field("commonBg"), DependsOn(nameof(CfgItem))]
		public string CommonBg
		{
			get { return _privateCommonBgProperty.GetValue(); }
			set { _privateCommonBgProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateCommonBgProperty = new Property<string>();
		[Field("commonIcon"), DependsOn(nameof(CfgItem))]
		public string CommonIcon
		{
			get { return _privateCommonIconProperty.GetValue(); }
			set { _privateCommonIconProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateCommonIconProperty = new Property<string>();
		[Field("commonAmt"), DependsOn(nameof(CfgItem))]
		public int CommonAmt
		{
			get { return _privateCommonAmtProperty.GetValue(); }
			set { _privateCommonAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateCommonAmtProperty = new IntProperty();
		[Field("commonScale"), DependsOn(nameof(CfgItem))]
		public Vector3 CommonScale
		{
			get { return _privateCommonScaleProperty.GetValue(); }
			set { _privateCommonScaleProperty.SetValue(value, false); }
		}
        private readonly Vector3Property _privateCommonScaleProperty = new Vector3Property();
		/// <summary>
		/// Stores an AirBaseSznStageRewardState value as an int. The tap handler compares it with
		/// NonReceive to choose between claiming the reward and showing a preview bubble, and sets
		/// it to Received once the claim callback runs.
		/// </summary>
		[Field("commonState"), DependsOn(nameof(CfgItem))]
		public int CommonState
		{
			get { return _privateCommonStateProperty.GetValue(); }
			set { _privateCommonStateProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateCommonStateProperty = new IntProperty();
		[Field("rareBg"), DependsOn(nameof(CfgItem))]
		public string RareBg
		{
			get { return _privateRareBgProperty.GetValue(); }
			set { _privateRareBgProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateRareBgProperty = new Property<string>();
		[Field("rareIcon"), DependsOn(nameof(CfgItem))]
		public string RareIcon
		{
			get { return _privateRareIconProperty.GetValue(); }
			set { _privateRareIconProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateRareIconProperty = new Property<string>();
		[Field("rareEffect"), DependsOn(nameof(CfgItem))]
		public string RareEffect
		{
			get { return _privateRareEffectProperty.GetValue(); }
			set { _privateRareEffectProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateRareEffectProperty = new Property<string>();
		[Field("rareScale"), DependsOn(nameof(CfgItem))]
		public Vector3 RareScale
		{
			get { return _privateRareScaleProperty.GetValue(); }
			set { _privateRareScaleProperty.SetValue(value, false); }
		}
        private readonly Vector3Property _privateRareScaleProperty = new Vector3Property();
		[Field("rareAmt"), DependsOn(nameof(CfgItem))]
		public int RareAmt
		{
			get { return _privateRareAmtProperty.GetValue(); }
			set { _privateRareAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateRareAmtProperty = new IntProperty();
		/// <summary>
		/// Uses the same state encoding as CommonState, for the rare slot, which is claimed with
		/// reward index 1.
		/// </summary>
		[Field("rareState"), DependsOn(nameof(CfgItem))]
		public int RareState
		{
			get { return _privateRareStateProperty.GetValue(); }
			set { _privateRareStateProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateRareStateProperty = new IntProperty();
		/// <summary>
		/// IsOpen has no DependsOn declaration, unlike most properties above, so it is not tied to
		/// CfgItem.
		/// </summary>
		[Field("open")]
		public bool IsOpen
		{
			get { return _privateIsOpenProperty.GetValue(); }
			set { _privateIsOpenProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateIsOpenProperty = new BoolProperty();
		[Field("boxState"), DependsOn(nameof(CfgItem))]
		public int BoxState
		{
			get { return _privateBoxStateProperty.GetValue(); }
			set { _privateBoxStateProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateBoxStateProperty = new IntProperty();
		/// <summary>
		/// Read only when the rare slot is not claimable; a false value adds the locked tip before
		/// the rare reward bubble is shown.
		/// </summary>
		[Field("hasTicket")]
		public bool HasTicket
		{
			get { return _privateHasTicketProperty.GetValue(); }
			set { _privateHasTicketProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateHasTicketProperty = new BoolProperty();
		[Field("progressActive")]
		public bool ProgressActive
		{
			get { return _privateProgressActiveProperty.GetValue(); }
			set { _privateProgressActiveProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateProgressActiveProperty = new BoolProperty();
		[Field("UnlockEffect")]
		public string UnlockEffect
		{
			get { return _privateUnlockEffectProperty.GetValue(); }
			set { _privateUnlockEffectProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateUnlockEffectProperty = new Property<string>();
		[Field("lockIconScale")]
		public Vector3 LockIconScale
		{
			get { return _privateLockIconScaleProperty.GetValue(); }
			set { _privateLockIconScaleProperty.SetValue(value, false); }
		}
        private readonly Vector3Property _privateLockIconScaleProperty = new Vector3Property();
		[Field("lockIconAlpha")]
		public float LockIconAlpha
		{
			get { return _privateLockIconAlphaProperty.GetValue(); }
			set { _privateLockIconAlphaProperty.SetValue(value, false); }
		}
        private readonly FloatProperty _privateLockIconAlphaProperty = new FloatProperty();
		[Field("LineName")]
		public string LineName
		{
			get { return _privateLineNameProperty.GetValue(); }
			set { _privateLineNameProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateLineNameProperty = new Property<string>();
		[Field("seasonId")]
		public int SeasonId
		{
			get { return _privateSeasonIdProperty.GetValue(); }
			set { _privateSeasonIdProperty.SetValue(value, false); }
		}
        private readonly Property<int> _privateSeasonIdProperty = new Property<int>();
		[Field("starProgress"), DependsOn(nameof(CfgItem))]
		public float StarProgress
		{
			get { return _privateStarProgressProperty.GetValue(); }
			set { _privateStarProgressProperty.SetValue(value, false); }
		}
        private readonly Property<float> _privateStarProgressProperty = new Property<float>();
		[Field("requireScore"), DependsOn(nameof(CfgItem))]
		public int RequireScore
		{
			get { return _privateRequireScoreProperty.GetValue(); }
			set { _privateRequireScoreProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateRequireScoreProperty = new IntProperty();
		/// <summary>
		/// The level number is passed as the stage to ReceiveStageReward and to
		/// GetAirBaseLevelTitle for the common bubble's title, so it has to match the level that
		/// CfgItem describes.
		/// </summary>
		[Field("level")]
		public int Level
		{
			get { return _privateLevelProperty.GetValue(); }
			set { _privateLevelProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateLevelProperty = new IntProperty();
		[Field("levelIcon"), DependsOn(nameof(CfgItem))]
		public string LevelIcon
		{
			get { return _privateLevelIconProperty.GetValue(); }
			set { _privateLevelIconProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateLevelIconProperty = new Property<string>();
		[Field("levelName"), DependsOn(nameof(CfgItem))]
		public string LevelName
		{
			get { return _privateLevelNameProperty.GetValue(); }
			set { _privateLevelNameProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateLevelNameProperty = new Property<string>();
    }
}

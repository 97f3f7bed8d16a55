/*
 * Popup listing the contents of the season-manual treasure box. OnCreate loads the configs, sets
 * the B, A and S tier labels, and builds one description per reward type from the config's
 * per-batch amounts. OnBringIn resolves the season; only when the profile reports the treasure
 * open does it fill today's first-win check, pick the row to highlight and recompute totals. Each
 * total is the profile's batch count for a key multiplied by the config's per-batch amount, and
 * the blueprint total is then split into tiers by the chest config.
 */
using VelviVo;
using cfgdata;
using UnityEngine;
using UIBinding;
using Dravinix;

namespace VelviVo
{
	using GAM = GA.GameAnalysis;
    public class PopPage_SMBoxContent : AbstractPage
	{
		private SeasonManualCfgSeason season;
		private SeasonManualRewardCfgData rwdCfg;
		private SeasonManualCfgData sznManCfg;
		/// <summary>
		/// Per-batch amounts, read once in InitTreasureList under the config keys gold, XP, LT and
		/// MK, in that order.
		/// </summary>
		private int goldBatchAmt;
		private int chipBatchAmt;
		private int bpBatchAmt;
		private int pmBatchAmt;

		public string Title
		{
			get { return _privateTitleProperty.GetValue(); }
			set { _privateTitleProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateTitleProperty = new Property<string>();
		public bool TreasureOpen
		{
			get { return _privateTreasureOpenProperty.GetValue(); }
			set { _privateTreasureOpenProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateTreasureOpenProperty = new BoolProperty();
		public bool WinComplete
		{
			get { return _privateWinCompleteProperty.GetValue(); }
			set { _privateWinCompleteProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateWinCompleteProperty = new BoolProperty();
		public string WinCheck
		{
			get { return _privateWinCheckProperty.GetValue(); }
			set { _privateWinCheckProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateWinCheckProperty = new Property<string>();
		public string FirstWinStr
		{
			get { return _privateFirstWinStrProperty.GetValue(); }
			set { _privateFirstWinStrProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateFirstWinStrProperty = new Property<string>();
		public int GoldAmt
		{
			get { return _privateGoldAmtProperty.GetValue(); }
			set { _privateGoldAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateGoldAmtProperty = new IntProperty();
		public int ChipAmt
		{
			get { return _privateChipAmtProperty.GetValue(); }
			set { _privateChipAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateChipAmtProperty = new IntProperty();
		public int MKAmt
		{
			get { return _privateMKAmtProperty.GetValue(); }
			set { _privateMKAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateMKAmtProperty = new IntProperty();
		public int SeasonId
		{
			get { return _privateSeasonIdProperty.GetValue(); }
			set { _privateSeasonIdProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateSeasonIdProperty = new IntProperty();
		public string CatB
		{
			get { return _privateCatBProperty.GetValue(); }
			set { _privateCatBProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateCatBProperty = new Property<string>();
		public string CatA
		{
			get { return _privateCatAProperty.GetValue(); }
			set { _privateCatAProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateCatAProperty = new Property<string>();
		public string CatS
		{
			get { return _privateCatSProperty.GetValue(); }
			set { _privateCatSProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateCatSProperty = new Property<string>();
		public int BPTotalAmt
		{
			get { return _privateBPTotalAmtProperty.GetValue(); }
			set { _privateBPTotalAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateBPTotalAmtProperty = new IntProperty();
		public int BPBAmt
		{
			get { return _privateBPBAmtProperty.GetValue(); }
			set { _privateBPBAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateBPBAmtProperty = new IntProperty();
		public int BPAAmt
		{
			get { return _privateBPAAmtProperty.GetValue(); }
			set { _privateBPAAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateBPAAmtProperty = new IntProperty();
		public int BPSAmt
		{
			get { return _privateBPSAmtProperty.GetValue(); }
			set { _privateBPSAmtProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateBPSAmtProperty = new IntProperty();
		public string GoldDes
		{
			get { return _privateGoldDesProperty.GetValue(); }
			set { _privateGoldDesProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateGoldDesProperty = new Property<string>();
		public string BpDes
		{
			get { return _privateBpDesProperty.GetValue(); }
			set { _privateBpDesProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateBpDesProperty = new Property<string>();
		public string ChipDes
		{
			get { return _privateChipDesProperty.GetValue(); }
			set { _privateChipDesProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privateChipDesProperty = new Property<string>();
		public string PmDes
		{
			get { return _privatePmDesProperty.GetValue(); }
			set { _privatePmDesProperty.SetValue(value, false); }
		}
        private readonly Property<string> _privatePmDesProperty = new Property<string>();
		public int GainIndex
		{
			get { return _privateGainIndexProperty.GetValue(); }
			set { _privateGainIndexProperty.SetValue(value, false); }
		}
        private readonly IntProperty _privateGainIndexProperty = new IntProperty();
		public bool IsSpecialSeason
		{
			get { return _privateIsSpecialSeasonProperty.GetValue(); }
			set { _privateIsSpecialSeasonProperty.SetValue(value, false); }
		}
        private readonly BoolProperty _privateIsSpecialSeasonProperty = new BoolProperty();

		public override void OnCreate()
		{
			this.Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("AceVault"));
			this.rwdCfg = CfgDataCollection.GetSeasonManualRewardCfgData();
			this.sznManCfg = CfgDataCollection.GetSeasonManualCfgData();

			// These strings are both bound labels and the keys looked up in the blueprint split in
			// RefreshBoxContent, so changing them changes which tier amounts are found.
			this.CatB = "B";
            this.CatA = "A";
            this.CatS = "S";

			// Has to run after sznManCfg is assigned, because it reads batch amounts from it.
			this.InitTreasureList();
		}

		public override void OnBringIn()
		{
			double timestamp = TimeManager.Inst.ServerTimestamp;
			this.season = this.sznManCfg.GetSeasonAtGivenTime(timestamp);
            // Uses the same resolution as the other season-manual popups: the current season by
            // server time, else the profile's saved season. One of these must exist, since its id
            // is read unchecked.
            if(this.season == null)
            {
                this.season = this.sznManCfg.GetSeasonById(ProfileMgr.SeasonManualProfile.GetSeasonId());
            }
			this.SeasonId = this.season.id;
			// True only when the season id equals the integer value of SeasonType.FIRST_WIN_CHECK.
			this.IsSpecialSeason = (int) SeasonType.FIRST_WIN_CHECK == this.SeasonId;

			this.TreasureOpen = ProfileMgr.SeasonManualProfile.IsTreasureOpen();
			// When the treasure is not open, the win, highlight and amount properties are left
			// untouched and keep whatever they held from the previous bring-in.
			if(this.TreasureOpen)
			{
				int dailyWinCount = ProfileMgr.SeasonManualProfile.GetDailyWinCount();
				// Clamped to 1 so several wins count as one: 3 wins give 1, WinComplete true and a
				// counter of 1/1.
				dailyWinCount = Mathf.Min(dailyWinCount, 1);
				this.WinComplete = dailyWinCount > 0;
				// A completed check uses a different sprite name for season id 10 than for other
				// seasons; an incomplete one always uses the background sprite.
				this.WinCheck = this.WinComplete ? (this.SeasonId == 10 ? "Sign_CheckMark" : "SM_CheckMark") : "SM_CheckMark_Bg";
				this.FirstWinStr = LanguageManager.GetAddColonValue("FisrtPvPVictoryToday") + string.Format("<color=#fefe32>{0}</color>/1", Mathf.Min(dailyWinCount, 1));

                // 根据gain的奖励，在box content中高亮召唤的项
                if(dailyWinCount > 0)
                {
                    // Highlight index by the last treasure key: gold 1, LT 2, XP 3, MK 4, and
                    // anything else 0. Index 0 is also used when no win has been counted today.
                    switch(ProfileMgr.SeasonManualProfile.LastGotTreasure)
                    {
                    case "gold":
                        this.GainIndex = 1;
                    break;

                    case "LT":
                        this.GainIndex = 2;
                    break;

                    case "XP":
                        this.GainIndex = 3;
                    break;

                    case "MK":
                        this.GainIndex = 4;
                    break;

                    default:
                        this.GainIndex = 0;
                    break;
                    }
                }else
                {
                    this.GainIndex = 0;
                }

				this.RefreshBoxContent();
			}
		}

		private void InitTreasureList()
		{
            // Each description is the localized name, an x, and the per-batch amount.
            this.goldBatchAmt = this.sznManCfg.GetTreasureBatchAmount("gold");
			this.GoldDes = LanguageManager.GetValue("gold") + "x" + this.goldBatchAmt.ToString();
			
			this.chipBatchAmt = this.sznManCfg.GetTreasureBatchAmount("XP");
			this.ChipDes = LanguageManager.GetValue("CostName_XP") + "x" + this.chipBatchAmt.ToString();
			
            this.bpBatchAmt = this.sznManCfg.GetTreasureBatchAmount("LT");
			this.BpDes = LanguageManager.GetValue("RandomBlueprint") + "x" + this.bpBatchAmt.ToString();

			this.pmBatchAmt = this.sznManCfg.GetTreasureBatchAmount("MK");
			this.PmDes = LanguageManager.GetValue("MK") + "x" + this.pmBatchAmt.ToString();
		}

		/// <summary>
		/// Called only from OnBringIn while the treasure is open; the MK key feeds MKAmt through
		/// pmBatchAmt.
		/// </summary>
		private void RefreshBoxContent()
		{
			var profile = ProfileMgr.SeasonManualProfile;
			// For example, a profile batch count of 3 and a config batch of 500 gold give GoldAmt
			// 1500.
			this.GoldAmt = profile.GetTreasureBatchAmount("gold") * this.goldBatchAmt;
			this.ChipAmt = profile.GetTreasureBatchAmount("XP") * this.chipBatchAmt;
			this.MKAmt = profile.GetTreasureBatchAmount("MK") * this.pmBatchAmt;

            this.BPTotalAmt = profile.GetTreasureBatchAmount("LT") * this.bpBatchAmt;
            // Gives the same product as BPTotalAmt, but reads the per-batch amount from config
            // again instead of using bpBatchAmt.
            int totalBp = profile.GetTreasureBatchAmount("LT") * sznManCfg.GetTreasureBatchAmount("LT");
            // Splits the blueprint total into a dictionary keyed by tier, passing the constant 305
            // as given.
            var partsAmt = CfgDataCollection.GetChestCfgData().CalcSznManTreasureBlueprint(totalBp, 305);
            // A tier absent from the split shows 0 rather than throwing on a missing key.
            this.BPBAmt = partsAmt.ContainsKey(CatB) ? partsAmt[CatB] : 0;
            this.BPAAmt = partsAmt.ContainsKey(CatA) ? partsAmt[CatA] : 0;
            this.BPSAmt = partsAmt.ContainsKey(CatS) ? partsAmt[CatS] : 0;
		}
    }
}

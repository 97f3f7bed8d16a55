/*
 * Shows the result popup for an infinite-style battle. OnBringIn resets the tab state and the
 * share button, then OnRefresh parses the JSON string passed as the "data" parameter and turns
 * each entry of its "ps" list into a BattleDetailInfiniteData. The entries are kept unsorted in
 * _battleDetails for the detail tab. A second list, sorted by rank, fills the Scores collection
 * with one BattleDetailInfiniteItem row per player. The "md" mode value chooses the result text,
 * color, subtitle and team score fields, and is passed to each row so the row can pick its
 * background color. OnTapBattleInfo switches between the overview and a detail tab page, and
 * OnTapShare forwards the same raw JSON to the share popup.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    public class PopPage_BattleDetailInfinite : AbstractPage
    {
        #region UIProperty

        private readonly UIBinding.Property<bool> _privateShareVisibleProperty = new UIBinding.Property<bool>();
        public bool ShareVisible
        {
            get { return _privateShareVisibleProperty.GetValue(); }
            set { _privateShareVisibleProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<string> _privateMenuBtnTxtProperty = new UIBinding.Property<string>();
        public string MenuBtnTxt
        {
            get { return _privateMenuBtnTxtProperty.GetValue(); }
            set { _privateMenuBtnTxtProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.BoolProperty _privateVictoryVisibleProperty = new UIBinding.BoolProperty();
        public bool VictoryVisible
        {
            get { return _privateVictoryVisibleProperty.GetValue(); }
            set { _privateVictoryVisibleProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<string> _privateResultProperty = new UIBinding.Property<string>();
        public string Result
        {
            get { return _privateResultProperty.GetValue(); }
            set { _privateResultProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.ColorProperty _privateResultColorProperty = new UIBinding.ColorProperty();
        public UnityEngine.Color ResultColor
        {
            get { return _privateResultColorProperty.GetValue(); }
            set { _privateResultColorProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.Property<string> _privateSubTitleProperty = new UIBinding.Property<string>();
        public UIBinding.Property<string> SubTitleProperty
        {
            get
            {
                return this._privateSubTitleProperty;
            }
        }

        public string SubTitle
        {
            get
            {
                return this.SubTitleProperty.GetValue();
            }
            set
            {
                this.SubTitleProperty.SetValue(value, false);
            }
        }

        private readonly UIBinding.Property<string> _privateClientClamp01TotalScoreProperty = new UIBinding.Property<string>();
        public string ClientClamp01TotalScore
        {
            get { return _privateClientClamp01TotalScoreProperty.GetValue(); }
            set { _privateClientClamp01TotalScoreProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateClientClamp02TotalScoreProperty = new UIBinding.Property<string>();
        public string ClientClamp02TotalScore
        {
            get { return _privateClientClamp02TotalScoreProperty.GetValue(); }
            set { _privateClientClamp02TotalScoreProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<string> _privateClientClamp03TotalScoreProperty = new UIBinding.Property<string>();
        public string ClientClamp03TotalScore
        {
            get { return _privateClientClamp03TotalScoreProperty.GetValue(); }
            set { _privateClientClamp03TotalScoreProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Holds the raw integer read from "md". OnRefresh casts it to Dravinix.Base.EF5.GameMode
        /// for its branches and passes the int unchanged to every row's Init.
        /// </summary>
        private readonly UIBinding.Property<int> _privateGameModeProperty = new UIBinding.Property<int>();
        public int GameMode
        {
            get { return _privateGameModeProperty.GetValue(); }
            set { _privateGameModeProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Set in OnRefresh only when an entry's PlayerId equals the record's "id". It is not reset
        /// first, so if no entry matches, it keeps the value from the previous refresh (0 on first
        /// use).
        /// </summary>
        private readonly UIBinding.Property<int> _privateMyRankProperty = new UIBinding.Property<int>();
        public int MyRank
        {
            get { return _privateMyRankProperty.GetValue(); }
            set { _privateMyRankProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Property<int> _privateCampScoreTweenAniProperty = new UIBinding.Property<int>();
        public int CampScoreTweenAni
        {
            get { return _privateCampScoreTweenAniProperty.GetValue(); }
            set { _privateCampScoreTweenAniProperty.SetValue(value, false); }
        }

        private readonly UIBinding.Collection<BattleDetailInfiniteItem> _privateScores = new UIBinding.Collection<BattleDetailInfiniteItem>();
        public UIBinding.Collection<BattleDetailInfiniteItem> Scores
        {
            get
            {
                return _privateScores;
            }
        }

        protected readonly UIBinding.Property<string> _privateScoreProperty = new UIBinding.Property<string>();
        public string Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Stores the DetailState as its int value; the getter casts it back.
        /// </summary>
        public readonly UIBinding.IntProperty _privateBattleInfoStateProperty = new UIBinding.IntProperty();
        public DetailState BattleInfoState
        {
            get { return (DetailState)_privateBattleInfoStateProperty.GetValue(); }
            set { _privateBattleInfoStateProperty.SetValue((int)value, false); }
        }

        /// <summary>
        /// Set true on create, but every refresh overwrites it through SetDispBattleInfo, based on
        /// the record's "ver" string.
        /// </summary>
        protected readonly UIBinding.Property<bool> _privateDispBattleInfoProperty = new UIBinding.Property<bool>();
        public bool DispBattleInfo
        {
            get { return _privateDispBattleInfoProperty.GetValue(); }
            set { _privateDispBattleInfoProperty.SetValue(value, false); }
        }

        #endregion

        #region private

        /// <summary>
        /// The raw JSON string from the "data" parameter, kept so OnTapShare can hand the same
        /// record to the share popup.
        /// </summary>
        private string _data;
        private int _playerId;
        /// <summary>
        /// Player entries in the order of the "ps" list, not sorted by rank; this is the list given
        /// to the detail tab page.
        /// </summary>
        private readonly List<BattleDetailData> _battleDetails = new List<BattleDetailData>();
        private string _createVersion;
        #endregion

        #region Stage

        public override void OnCreate()
        {
            DispBattleInfo = true;
        }

        /// <summary>
        /// Runs each time the page is shown, so the view always starts on the overview tab. The
        /// share button needs both the "shareVisible" parameter and the misc config flag equal to
        /// 1.
        /// </summary>
        public override void OnBringIn()
        {
            BattleInfoState = DetailState.DataOverview;
            ShareVisible = Param.Get("shareVisible", false) && CfgDataCollection.GetMiscCfgData().NewChatFeatureOpen == 1;
            MenuBtnTxt = LanguageManager.GetValue("Return");
            OnRefresh();
        }

        public override void OnRefresh()
        {
            // The parameter must hold a JSON object. Besides the keys read below, "_s1" to "_s3"
            // are read later for team scores, with 0 used when a key is absent.
            this._data = this.Param.Get<string>("data", null);
            Dictionary<string, object> dictionary = Dravinix.MiniJSON.Json.Deserialize<Dictionary<string, object>>(this._data);

            this._createVersion = DataUtil.TryGetString(dictionary, "ver", "");

            int outcome = DataUtil.TryGetInt(dictionary, "w", 0);
            GameMode = DataUtil.TryGetInt(dictionary, "md", 0);
            var gameMode = (Dravinix.Base.EF5.GameMode)GameMode;
            List<object> ps = DataUtil.TryGetList(dictionary, "ps");
            this._playerId = dictionary.Get<int>("id", 0);
            // Must come after _createVersion is read just above, because the visibility check
            // depends on it.
            this.SetDispBattleInfo(true);
            List<BattleDetailInfiniteData> tempRankList = new List<BattleDetailInfiniteData>();

            // The same page instance can be refreshed with a new record; clearing here keeps
            // earlier players from piling up in the detail list.
            _battleDetails.Clear();
            foreach (object playerEntry in ps)
            {
                BattleDetailInfiniteData battleDetailInfiniteData = new BattleDetailInfiniteData(playerEntry);
                this._battleDetails.Add(battleDetailInfiniteData);
                tempRankList.Add(battleDetailInfiniteData);

                if (battleDetailInfiniteData.PlayerId == this._playerId)
                {
                    MyRank = battleDetailInfiniteData.Rank;
                }
            }
            
            // Ascending by Rank, so the lowest rank fills the first row; ranks 3, 1, 2 become rows
            // 1, 2, 3.
            tempRankList.Sort((a, b) => a.Rank - b.Rank);
            Scores.Clear();

            // Only the three mode branches below set Result, ResultColor and SubTitle. For any
            // other mode those keep the values from the previous refresh, while VictoryVisible and
            // Score are reset here.
            bool isVictory = outcome == 1;
            VictoryVisible = false;
            Score = string.Empty;

            if (gameMode == Dravinix.Base.EF5.GameMode.AirInfinite)
            {
                // An outcome of 0 picks the Result_Planish text, 1 picks Victory, and any other
                // value picks Result_MapFailed.
                Result = outcome == 0 ? LanguageManager.GetValue("Result_Planish") : isVictory ? LanguageManager.GetValue("Victory") : LanguageManager.GetValue("Result_MapFailed");
                // isVictory is false for outcome 0, so a 0 outcome gets the same color as a loss.
                ResultColor = isVictory ? new UnityEngine.Color32(193, 239, 114, 255) : new UnityEngine.Color32(255, 136, 105, 255);
                SubTitle = LanguageManager.GetValue("AirSupremacy_CaptureFlag");
            }
            else if (gameMode == Dravinix.Base.EF5.GameMode.AirfightInfinity)
            {
                // This mode ignores the outcome field. The text comes from MyRank, and ranks up to
                // 3 get the first color: rank 2 gets it, rank 4 gets the other.
                Result = LocalizeUtils.GetInfiniteBattleRankStr(MyRank);
                ResultColor = MyRank <= 3 ? new UnityEngine.Color32(193, 239, 114, 255) : new UnityEngine.Color32(255, 136, 105, 255);
                SubTitle = LanguageManager.GetValue("AirSupremacy_Scuffle");
            }
            else if(gameMode == Dravinix.Base.EF5.GameMode.Fleet_Strike_RadarConvoy)
            {
                Result = outcome == 0 ? LanguageManager.GetValue("Result_Planish") : isVictory ? LanguageManager.GetValue("Victory") : LanguageManager.GetValue("Result_MapFailed");
                ResultColor = isVictory ? new UnityEngine.Color32(193, 239, 114, 255) : new UnityEngine.Color32(255, 136, 105, 255);
                SubTitle = LanguageManager.GetValue("AirSupremacy_FleetRaid");
                VictoryVisible = isVictory;
            }

            if (this.GameMode == (int)Dravinix.Base.EF5.GameMode.AirInfinite)
            {
                // The local player's camp. Each row compares its own camp against this value to
                // choose its background color.
                int self = tempRankList.Find((BattleDetailInfiniteData p) => p.PlayerId == _playerId).Camp;
                for (int i = 0; i < tempRankList.Count; i++)
                {
                    // Rows are added by index after the collection is cleared above, so no rows
                    // from a longer earlier list remain.
                    var item = Scores.GetOrAddItem(i);
                    item.Init(tempRankList[i], this._playerId, this.GameMode, self);
                }

                // Team totals are shown as text, each falling back to "0" when its key is missing.
                ClientClamp01TotalScore = DataUtil.TryGetInt(dictionary, "_s1", 0).ToString();
                ClientClamp02TotalScore = DataUtil.TryGetInt(dictionary, "_s2", 0).ToString();
                ClientClamp03TotalScore = DataUtil.TryGetInt(dictionary, "_s3", 0).ToString();

            }
            else if(gameMode == Dravinix.Base.EF5.GameMode.Fleet_Strike_RadarConvoy)
            {
                int self = tempRankList.Find((BattleDetailInfiniteData p) => p.PlayerId == _playerId).Camp;
                for (int i = 0; i < tempRankList.Count; i++)
                {
                    var item = Scores.GetOrAddItem(i);
                    item.Init(tempRankList[i], this._playerId, this.GameMode, self);
                }

                int score1 = DataUtil.TryGetInt(dictionary, "_s1", 0);
                int score2 = DataUtil.TryGetInt(dictionary, "_s2", 0);
                // Puts the local player's team first. With _s1 = 5 and _s2 = 3, camp 1 sees "5:3"
                // and any other camp sees "3:5".
                if (self == 1)
                {
                    Score = $"{score1}:{score2}";
                }
                else
                {
                    Score = $"{score2}:{score1}";
                }
            }
            else
            {
                // Modes with no camp logic pass camp 0, and each row then colors itself by whether
                // it is the local player.
                for (int i = 0; i < tempRankList.Count; i++)
                {
                    var item = Scores.GetOrAddItem(i);
                    item.Init(tempRankList[i], this._playerId, this.GameMode, 0);
                }
            }
        }
        #endregion



        #region OnTap

        /// <summary>
        /// Passes OnTapMenu as the "cb" callback, so whenever the share popup invokes it, this page
        /// hides and clears its params.
        /// </summary>
        private void OnTapShare()
        {
            PageMgr.ShowPopPage("PopPage_ShareToSocial", PageParam.Hash(
                "type", SocialShareType.BattleDetail,
                "cb", new System.Action(this.OnTapMenu),
                "data", _data));
        }

        /// <summary>
        /// Clears Param after hiding, so the next refresh has no "data" unless the page is opened
        /// with new params.
        /// </summary>
        private void OnTapMenu()
        {
            this.Hide(true);
            this.Param.Clear();
        }

        /// <summary>
        /// Toggles between the two states. Entering detail opens the tab page with the unsorted
        /// player list; leaving it hides whatever tab page is shown, if any.
        /// </summary>
        private void OnTapBattleInfo()
        {
            if (BattleInfoState == DetailState.DataOverview)
            {
                BattleInfoState = DetailState.DataDetail;
                this.ShowTabPage("BattleDetailDataPage", PageParam.Hash(
                    "playerId", _playerId,
                    "battleDetails", _battleDetails,
                    "gameMode", (Dravinix.Base.EF5.GameMode)this.GameMode));
            }
            else
            {
                BattleInfoState = DetailState.DataOverview;
                this.CurrentShownTabPage?.Hide(false);
            }
        }

        /// <summary>
        /// The button shows only for records whose version is 3.2.0 or higher; parts compare as
        /// numbers, so "3.10.0" shows it and "3.1.9" hides it. An empty version hides it, and a
        /// string System.Version cannot parse throws here.
        /// </summary>
        private void SetDispBattleInfo(bool disp)
        {
            if (string.IsNullOrEmpty(_createVersion))
            {
                disp = false;
            }
            else
            {
                var ver = new System.Version(_createVersion);
                disp = ver >= new System.Version("3.2.0");
            }
            this.DispBattleInfo = disp;
        }
        #endregion
    }

    /// <summary>
    /// One score row. Init copies a player's stats, fills the two icon collections, and picks a
    /// background color by mode.
    /// </summary>
    public class BattleDetailInfiniteItem : InfiniteBattleScoreItem
    {
        /// <summary>
        /// In AirInfinite rows, the local player's camp always uses the camp-01 color, and the
        /// other two camps get the 02 and 03 colors.
        /// </summary>
        public static UnityEngine.Color32 KillInfoCamp01Color = new UnityEngine.Color32(84, 182, 215, 255);
        public static UnityEngine.Color32 KillInfoCamp02Color = new UnityEngine.Color32(221, 142, 91, 255);
        public static UnityEngine.Color32 KillInfoCamp03Color = new UnityEngine.Color32(161, 108, 209, 255);
        public static UnityEngine.Color32 MyPageColor = new UnityEngine.Color32(84, 182, 215, 255);
        public static UnityEngine.Color32 OtherPageColor = new UnityEngine.Color32(195, 73, 74, 204);

        public void Init(BattleDetailInfiniteData player, int playerId, int gameMode, int myCamp=0)
        {
            Name = player.NickName;
            // The tag is the encoded player id with a "#" prefix.
            this.PlayerTag = "#" + TagUtils.Encode(player.PlayerId, 9);
            this.TeamName = player.TeamName;
            this.Level = player.Level;
            this.TeamAvatar = player.TeamAvatar;
            this.Rank = player.Rank;
            this.FlagScore = player.FlagCount;
            this.Kill = player.KillCount;
            this.Death = player.DeadCount;
            this.Damage = player.TotalDamage;
            this.Score = player.Score;
            // Turns the total life count into remaining lives: with _lc = 5 and 2 deaths,
            // LifeCount is 3 and PlaneCnt shows "3/5".
            this.LifeCount = player.LifeCount - player.DeadCount;
            this.PlaneCnt = this.LifeCount.ToString() + "/" + player.LifeCount.ToString();
            this.IsMySelf = playerId == player.PlayerId;
            IsInactive = false;
            this.DispRankState = false;
            GameMode = gameMode;
            // Each helper returns the number of icons it set, and a count of 0 turns off the
            // matching Has flag.
            int prmCnt = SetPremiumIcons(player.Premiums, Prototypes);
            HasPrototypes = prmCnt > 0;
            int equipCnt = SetEquipIcons(player.Equips, MySteries);
            HasMySteries = equipCnt > 0;

            // Colors are relative to the viewer. For viewer camp 1, camp 2 gets the 02 color and
            // others get 03; for viewer camp 2, camp 1 gets 02 and others get 03; for any other
            // viewer camp, camp 1 gets 03 and others get 02.
            if(gameMode == (int)Dravinix.Base.EF5.GameMode.AirInfinite)
            {
                if (myCamp == 1)
                {
                    BgColor = player.Camp == myCamp ? KillInfoCamp01Color : (player.Camp == 2) ? KillInfoCamp02Color : KillInfoCamp03Color;
                }
                else if(myCamp == 2)
                {
                    BgColor = player.Camp == myCamp ? KillInfoCamp01Color : (player.Camp == 1) ? KillInfoCamp02Color : KillInfoCamp03Color;
                }
                else
                {
                    BgColor = player.Camp == myCamp ? KillInfoCamp01Color : (player.Camp == 1) ? KillInfoCamp03Color : KillInfoCamp02Color;
                }
            }
            else if(GameModeHelper.IsFleetStrikeMode((Dravinix.Base.EF5.GameMode)gameMode))
            {
                DispRankState = false;
                BgColor = player.Camp == myCamp ? MyPageColor : OtherPageColor;
            }
            else
            {
                // With no camp logic, only the local player's own row gets MyPageColor.
                BgColor = playerId == player.PlayerId ? MyPageColor : OtherPageColor;
            }            
        }

        /// <summary>
        /// Reuses collection items by index, setting each sprite from the equipment id, then passes
        /// the count and the collection to PageHepler.RemoveMoreoutItem. A null list clears the
        /// collection and returns 0.
        /// </summary>
        private int SetEquipIcons(IList<string> buffs, UIBinding.Collection<BuffItem> collection)
        {
            if (buffs == null)
            {
                collection.Clear();
                return 0;
            }

            int buffCount = buffs.Count;
            for (int i = 0; i < buffCount; i++)
            {
                UIBinding.UIBindingHelper.GetItem<BuffItem>(i, collection).Sprite = UIDataUtils.GetEquipmentBuffIconInBattle(buffs[i], true);
            }

            PageHepler.RemoveMoreoutItem(buffCount, collection);
            return buffCount;
        }
        /// <summary>
        /// Same flow as SetEquipIcons, but each entry is an int cast to PremiumType before the icon
        /// lookup.
        /// </summary>
        private int SetPremiumIcons(IList<int> buffs, UIBinding.Collection<BuffItem> collection)
        {
            if (buffs == null)
            {
                collection.Clear();
                return 0;
            }

            int buffCount = buffs.Count;
            for (int i = 0; i < buffCount; i++)
            {
                UIBinding.UIBindingHelper.GetItem<BuffItem>(i, collection).Sprite = UIDataUtils.GetBuffIconInBattle((PremiumType)buffs[i], true);
            }
            PageHepler.RemoveMoreoutItem(buffCount, collection);
            return buffCount;
        }
    }

    /// <summary>
    /// Adds the infinite-mode fields to the player entry that the base constructor parses from the
    /// same object. Premiums and Equips stay null when their keys are absent, which makes the row
    /// clear its icons.
    /// </summary>
    public class BattleDetailInfiniteData : BattleDetailData
    {
        public int LifeCount;
        public int Score;
        public int FlagCount;
        public int Rank = 0;
        public List<int> Premiums;
        public List<string> Equips;

        public BattleDetailInfiniteData(object obj)
            :base(obj)
        {
            // The entry must be a Dictionary<string, object>; any other type makes this cast
            // throw.
            Dictionary<string, object> player = (Dictionary<string, object>)obj;
            LifeCount = DataUtil.TryGetInt(player, "_lc", 0);
            Score = DataUtil.TryGetInt(player, "_s", 0);
            FlagCount = DataUtil.TryGetInt(player, "fc", 0);
            Rank = DataUtil.TryGetInt(player, "_r", 0);

            List<object> prmList = DataUtil.TryGetList(player, "_pr");
            if (prmList != null)
            {
                // Parses each item's string form, so whole numbers work whatever numeric type they
                // were boxed as. A fractional or non-numeric item makes int.Parse throw.
                Premiums = prmList.Select(a => int.Parse(a.ToString())).ToList();
            }
            List<object> equipList = DataUtil.TryGetList(player, "_eq");
            if (equipList != null)
            {
                // A direct cast, so a non-string item throws.
                Equips = equipList.Select(a => (string)a).ToList();
            }
        }
    }
}

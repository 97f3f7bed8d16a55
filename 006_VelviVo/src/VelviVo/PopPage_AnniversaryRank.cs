/*
 * Shows a ranking popup for one of three activity types and a chosen tab, listing the top players
 * and the viewer's own row. The static RequestData must run first. It fetches a tab's top-player
 * list from the matching profile and caches it together with the server time, reusing it for 60
 * timestamp units. OnBringIn reads the tab and activity type from the page parameters and fills
 * the title, tip, icons and the viewer's rank and score. RefreshList then turns the cached entries
 * into AnniversaryRankItem rows, each of which reads its fields from one entry's dictionary.
 * OnDestroy clears the static cache, so the next page that opens fetches again.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{

    /// <summary>
    /// One leaderboard row. TabIndex and ActivityType must be set before SetUp, because together
    /// they decide which score key and which icon it uses.
    /// </summary>
    public class AnniversaryRankItem : UIBinding.ItemContext
    {
        private readonly UIBinding.BoolProperty _isMeProperty = new();
        private readonly UIBinding.Property<int> _rankProperty = new();
        private readonly UIBinding.Property<string> _rankDescProperty = new();
        private readonly UIBinding.BoolProperty _showIconRankProperty = new();
        private readonly UIBinding.Property<int> _levelProperty = new();
        private readonly UIBinding.Property<string> _userAliasProperty = new();
        private readonly UIBinding.IntProperty _scoreProperty = new();
        private readonly UIBinding.IntProperty _tabIndexProperty = new();
        private readonly UIBinding.Property<string> _iconScoreProperty = new();

        public bool IsMe
        {
            get => _isMeProperty.GetValue();
            set => _isMeProperty.SetValue(value, false);
        }

        public int Rank
        {
            get => _rankProperty.GetValue();
            set => _rankProperty.SetValue(value, false);
        }

        public string RankDesc
        {
            get => _rankDescProperty.GetValue();
            set => _rankDescProperty.SetValue(value, false);
        }

        public bool ShowIconRank
        {
            get => _showIconRankProperty.GetValue();
            set => _showIconRankProperty.SetValue(value, false);
        }

        public int Level
        {
            get => _levelProperty.GetValue();
            set => _levelProperty.SetValue(value, false);
        }

        public string UserAlias
        {
            get => _userAliasProperty.GetValue();
            set => _userAliasProperty.SetValue(value, false);
        }

        public int Score
        {
            get => _scoreProperty.GetValue();
            set => _scoreProperty.SetValue(value, false);
        }

        public int TabIndex
        {
            get => _tabIndexProperty.GetValue();
            set => _tabIndexProperty.SetValue(value, false);
        }

        public string IconScore
        {
            get => _iconScoreProperty.GetValue();
            set => _iconScoreProperty.SetValue(value, false);
        }

        /// <summary>
        /// Kept from the entry so the tap bubble can pass the player and team ids on. PlayerId also
        /// decides IsMe.
        /// </summary>
        public int PlayerId { get; private set; }
        public int TeamId { get; private set; }

        public ActivityType ActivityType { get; set; }

        /// <summary>
        /// Fills the row from one server rank entry and the 1-based position that RefreshList
        /// passes in.
        /// </summary>
        public void SetUp(Dictionary<string, object> data, int rank)
        {
            Rank = rank;
            RankDesc = rank.ToString();
            // Only ranks 1 to 3 show the rank icon, the same rule the page applies to its own row.
            ShowIconRank = rank <= 3;
            // The displayed level is worked out from the entry's experience through the experience
            // config; the entry does not hold a level.
            Level = CfgDataCollection.GetExpCfgData().GetLevel(DataUtil.TryGetInt(data, "Exp"));
            UserAlias = DataUtil.TryGetString(data, "UserAlias");

            // Anniversary8 entries hold one score per tab, so TabIndex 2 reads "Score2". Other
            // activity types read the single "Score" key.
            string scoreKey = ActivityType == ActivityType.Anniversary8
                ? $"Score{TabIndex}"
                : $"Score";

            Score = DataUtil.TryGetInt(data, scoreKey);
            PlayerId = DataUtil.TryGetInt(data, "PlayerId");
            IsMe = PlayerId == UserProfile.Inst.PlayerId;
            TeamId = DataUtil.TryGetInt(data, "TeamId");

            // Any other activity type leaves IconScore unchanged, which for a reused row is the
            // value it had before.
            switch (ActivityType)
            {
                case ActivityType.Anniversary8:
                {
                    IconScore = PopPage_AnniversaryRank.ScoreIcons[TabIndex];
                    break;
                }
                case ActivityType.EggPlane:
                {
                    IconScore = "Medal_AceofAce_S";
                    break;
                }
                case ActivityType.ThemedEvent:
                {
                    IconScore = "Medal_AceofAce_A";
                    break;
                }
            }
        }
    }

    public class PopPage_AnniversaryRank : AbstractPage
    {
        /// <summary>
        /// Static cache shared by all instances. _timeDic holds the server time of the last
        /// successful fetch for each tab index, and _rankDic holds the entries fetched then. The
        /// key is the tab index alone, whatever the activity type.
        /// </summary>
        private static Dictionary<int, double> _timeDic;
        private static Dictionary<int, List<object>> _rankDic;

        public UIBinding.Collection<AnniversaryRankItem> ItemList { get; } = new();

        private readonly UIBinding.Property<string> _titleProperty = new();
        private readonly UIBinding.Property<string> _tipProperty = new();

        private readonly UIBinding.BoolProperty _isMeProperty = new();
        private readonly UIBinding.IntProperty _rankProperty = new();
        private readonly UIBinding.Property<string> _rankDescProperty = new();
        private readonly UIBinding.BoolProperty _hasRankProperty = new();
        private readonly UIBinding.BoolProperty _showIconRankProperty = new();
        private readonly UIBinding.Property<int> _levelProperty = new();
        private readonly UIBinding.Property<string> _userAliasProperty = new();
        private readonly UIBinding.IntProperty _scoreProperty = new();
        private readonly UIBinding.Property<string> _iconScoreProperty = new();
        private readonly UIBinding.Property<string> _iconTopBgProperty = new();
        private readonly UIBinding.IntProperty _tabIndexProperty = new();
        private readonly UIBinding.BoolProperty _isEmptyProperty = new();

        private readonly UIBinding.Property<bool> _showInfoProperty = new();

        public string Title
        {
            get => _titleProperty.GetValue();
            set => _titleProperty.SetValue(value, false);
        }

        public string Tip
        {
            get => _tipProperty.GetValue();
            set => _tipProperty.SetValue(value, false);
        }

        public bool IsMe
        {
            get => _isMeProperty.GetValue();
            set => _isMeProperty.SetValue(value, false);
        }

        public int Rank
        {
            get => _rankProperty.GetValue();
            set => _rankProperty.SetValue(value, false);
        }

        public string RankDesc
        {
            get => _rankDescProperty.GetValue();
            set => _rankDescProperty.SetValue(value, false);
        }

        public bool HasRank
        {
            get => _hasRankProperty.GetValue();
            set => _hasRankProperty.SetValue(value, false);
        }

        public bool ShowIconRank
        {
            get => _showIconRankProperty.GetValue();
            set => _showIconRankProperty.SetValue(value, false);
        }

        public int Level
        {
            get => _levelProperty.GetValue();
            set => _levelProperty.SetValue(value, false);
        }

        public string UserAlias
        {
            get => _userAliasProperty.GetValue();
            set => _userAliasProperty.SetValue(value, false);
        }

        public int Score
        {
            get => _scoreProperty.GetValue();
            set => _scoreProperty.SetValue(value, false);
        }

        public string IconScore
        {
            get => _iconScoreProperty.GetValue();
            set => _iconScoreProperty.SetValue(value, false);
        }

        public string IconTopBg
        {
            get => _iconTopBgProperty.GetValue();
            set => _iconTopBgProperty.SetValue(value, false);
        }

        public int TabIndex
        {
            get => _tabIndexProperty.GetValue();
            set => _tabIndexProperty.SetValue(value, false);
        }

        public bool IsEmpty
        {
            get => _isEmptyProperty.GetValue();
            set => _isEmptyProperty.SetValue(value, false);
        }

        public bool ShowInfo
        {
            get => _showInfoProperty.GetValue();
            set => _showInfoProperty.SetValue(value, false);
        }

        /// <summary>
        /// Score icons indexed by tab; the field is public because rows use it for Anniversary8.
        /// The other page arrays are indexed by tab too, and all four arrays have four entries, so
        /// Anniversary8 tab indices run from 0 to 3.
        /// </summary>
        public static readonly string[] ScoreIcons =
        {
            "Medal_Killer_C",
            "Medal_Damage_B",
            "Medal_Damage_A",
            "Medal_Killer_S"
        };

        /// <summary>
        /// Localization keys for each Anniversary8 tab's title; the same key with "Tip" appended
        /// gives the tip.
        /// </summary>
        private readonly string[] _keys =
        {
            "ClassCKillsRanking",
            "ClassBVictoryRanking",
            "ClassADamageRanking",
            "ClassSKillsRanking"
        };

        private readonly string[] _topBGs =
        {
            "8th_Challenge_RankBg_C",
            "8th_Challenge_RankBg_B",
            "8th_Challenge_RankBg_A",
            "8th_Challenge_RankBg_S"
        };

        /// <summary>
        /// Localization key prefixes for the info page; "Title", "Time" and "Des" are appended to
        /// them.
        /// </summary>
        private readonly string[] _prefix =
        {
            "ClassCKillsRanking",
            "ClassBVictoryRanking",
            "ClassADamageRanking",
            "ClassSKillsRanking"
        };

        private ScrollRect _scrollRect;

        /// <summary>
        /// Activity type read in OnBringIn and copied onto each row in RefreshList.
        /// </summary>
        private ActivityType _activityType;

        public override void OnCreate()
        {
            ItemList.OnItemSelect += OnTapItem;
            // The scroll rect is looked up once among the children; OnBringIn resets its position
            // each time the page is shown.
            _scrollRect = GetComponentInChildren<ScrollRect>();
        }

        /// <summary>
        /// Once the static cache is cleared here, RequestData must run again before another
        /// instance's OnBringIn, because RefreshList reads _rankDic without creating it.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            _timeDic = null;
            _rankDic = null;
        }

        /// <summary>
        /// Clears the selection at once, so the row does not stay selected. It then opens the
        /// leaderboard bubble with the row's alias, player id and team id, and "PopPage_ChatInfo"
        /// as the page name.
        /// </summary>
        private void OnTapItem(UIBinding.ItemContext item)
        {
            ItemList.SelectedItem = null;

            AnniversaryRankItem aitem = (AnniversaryRankItem)item;

            BubbleManager.Inst.Show("LeaderboardBubble", BubbleDirection.Right, PageParam.Hash(
                "alias", aitem.UserAlias,
                "playerId", aitem.PlayerId,
                "teamId", aitem.TeamId,
                "ppName","PopPage_ChatInfo",
                "posOffset",Vector2.zero));
        }

        public override void OnBringIn()
        {
            // In a Unity scroll rect a vertical normalized position of 1 is the top, so each
            // showing starts at the first rank.
            _scrollRect.verticalNormalizedPosition = 1;

            // When a parameter is absent, the tab defaults to 0 and the activity type to
            // Anniversary8.
            TabIndex = Param.TryPopGet("TabIndex", 0);

            _activityType = Param.TryPopGet("activityType", ActivityType.Anniversary8);

            // Casting to PlaneCategory and back to int gives TabIndex again, so _keys is read at
            // the same index as the other arrays.
            PlaneCategory planeCategory = (PlaneCategory)TabIndex;

            switch (_activityType)
            {
                case ActivityType.Anniversary8:
                    Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue(_keys[(int)planeCategory]));
                    Tip = LanguageManager.GetValue(_keys[(int)planeCategory] + "Tip");
                    Rank = ProfileMgr.AnniversaryRankProfile.GetCacheRank(TabIndex);
                    Score = ProfileMgr.AnniversaryRankProfile.ScoreArr[TabIndex];
                    IconScore = ScoreIcons[TabIndex];
                    IconTopBg = _topBGs[TabIndex];
                    ShowInfo = true;
                    break;
                case ActivityType.EggPlane:
                {
                    EggPlaneConfig config = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();

                    string tcode = config.EggPlaneCode;

                    // Drops the last two characters of the plane code before looking up its short
                    // name; a 6-character code keeps its first 4.
                    string tname = LocalizeUtils.GetPlaneShortName(tcode.Substring(0, tcode.Length - 2));

                    Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("EggPlaneRank", tname));
                    Tip = LanguageManager.GetValue("EggPlaneRankTip", tname);
                    Rank = ProfileMgr.EggPlaneProfile.GetCacheRank();
                    Score = ProfileMgr.EggPlaneProfile.Score;
                    IconScore = "Medal_AceofAce_S";
                    IconTopBg = config.ImgPrefix + "_Challenge_RankBg";
                    // Only Anniversary8 sets ShowInfo to true, so OnTapInfo does nothing for the
                    // other activity types.
                    ShowInfo = false;
                    break;
                }
                case ActivityType.ThemedEvent:
                {
                    Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("NewVersionRank"));
                    Tip = LanguageManager.GetValue("NewVersionRankTip");
                    Rank = ProfileMgr.ThemedEventProfile.GetCacheRank();
                    Score = ProfileMgr.ThemedEventProfile.Score;
                    IconScore = "Medal_AceofAce_A";
                    IconTopBg = "8th_Challenge_RankBg_A";
                    ShowInfo = false;
                    break;
                }
            }

            // The header row always describes the viewer, using the rank and score set just above.
            IsMe = true;
            // A rank of 0 or below means the viewer is not listed: the text becomes the
            // "NotListed" string and no rank icon shows. Ranks 1 to 3 get the icon, matching the
            // rule in the rows.
            HasRank = Rank > 0;
            RankDesc = HasRank ? Rank.ToString() : LanguageManager.GetValue("NotListed");
            ShowIconRank = Rank is > 0 and < 4;
            Level = UserProfile.Inst.Level;
            UserAlias = UserProfile.Inst.UserAlias;
            RefreshList();
        }

        /// <summary>
        /// Returns true when the tab's cached list is still fresh or has just been replaced.
        /// Returns false when the activity type is not handled or the request fails, and a failure
        /// leaves any earlier cache entry as it was.
        /// </summary>
        public static async UniTask<bool> RequestData(int tabIndex, ActivityType activityType = ActivityType.Anniversary8)
        {
            double nowTime = TimeManager.Inst.ServerTimestamp;

            _timeDic ??= new Dictionary<int, double>();

            _rankDic ??= new Dictionary<int, List<object>>();

            // A tab that has never been fetched reads a time of 0, so it is fetched whenever the
            // server time is above 60.
            _timeDic.TryGetValue(tabIndex, out double time);

            // Fetches again only when more than 60 units of the server timestamp have passed since
            // this tab was last fetched.
            if (nowTime > 60 + time)
            {
                JsonRPCResult result;
                switch (activityType)
                {
                    case ActivityType.Anniversary8:
                    {
                        result = await ProfileMgr.AnniversaryRankProfile.GetTopPlayers(tabIndex);
                        break;
                    }
                    case ActivityType.EggPlane:
                    {
                        result = await ProfileMgr.EggPlaneProfile.GetTopPlayers(tabIndex);
                        break;
                    }
                    case ActivityType.ThemedEvent:
                        // The ThemedEvent request ignores tabIndex, but its result is still stored
                        // under tabIndex.
                        result = await ProfileMgr.ThemedEventProfile.GetRankData();
                        break;
                    default:
                        return false;
                }
                
                if (!result.Success)
                {
                    return false;
                }

                // The timestamp and list are saved only after a successful result, so a failed
                // call tries again on the next request.
                List<object> list = DataUtil.TryGetList(result, "Rank");
                
                _timeDic[tabIndex] = nowTime;
                _rankDic[tabIndex] = list;
            }

            return true;
        }

        /// <summary>
        /// Builds one row for each cached entry of the current tab, in list order, so each row's
        /// 1-based position is its rank. Every entry must be a Dictionary&lt;string, object&gt;.
        /// Rows are reused by index and extra rows are removed. IsEmpty is set when the tab has no
        /// entries or no cache entry.
        /// </summary>
        private void RefreshList()
        {
            _rankDic.TryGetValue(TabIndex, out List<object> rankList);

            int count = 0;

            if (rankList != null)
            {
                for (int i = 0; i < rankList.Count; i++)
                {
                    var data = (Dictionary<string, object>)rankList[i];

                    AnniversaryRankItem item = UIBinding.UIBindingHelper.GetItem<AnniversaryRankItem>(count, ItemList);

                    // TabIndex and ActivityType are set on the row before SetUp, because SetUp
                    // reads both.
                    item.TabIndex = TabIndex;
                    
                    item.ActivityType = _activityType;

                    item.SetUp(data, count + 1);

                    count++;
                }
            }

            IsEmpty = count == 0;
            PageHepler.RemoveMoreoutItem(count, ItemList);
        }

        /// <summary>
        /// Opens the rules page for the current Anniversary8 tab. The activity period comes from
        /// the rank config, with both dates formatted as year-month-day without leading zeros and
        /// joined by a tilde.
        /// </summary>
        public void OnTapInfo()
        {
            if (!ShowInfo)
            {
                return;
            }

            AnniversaryRankActConfig config = CfgDataCollection.GetAnniversaryRankCfgData().ActList[TabIndex];

            string prefix = _prefix[TabIndex];

            PageHepler.ShowInfoPageWithTitle(
                LanguageManager.GetValue(prefix + "Title"),
                LanguageManager.GetValue("ActivityTime"),
                LanguageManager.GetValue(prefix + "Time", config.StartTime.ToString("yyyy-M-d") + "~" + config.EndTime.ToString("yyyy-M-d")),
                LanguageManager.GetValue("ActivityRule"),
                LanguageManager.GetValue(prefix + "Des"));
        }
    }

    /// <summary>
    /// Binding context for one resource entry, holding a name, an amount and an icon.
    /// </summary>
    public class AnniversaryRankEggItem : UIBinding.ItemContext
    {
        private readonly UIBinding.Property<string> _resNameProperty = new();
        private readonly UIBinding.IntProperty _amountProperty = new();
        private readonly UIBinding.Property<string> _iconResProperty = new();

        public string ResName
        {
            get => _resNameProperty.GetValue();
            set => _resNameProperty.SetValue(value, false);
        }

        public int Amount
        {
            get => _amountProperty.GetValue();
            set => _amountProperty.SetValue(value, false);
        }

        public string IconRes
        {
            get => _iconResProperty.GetValue();
            set => _iconResProperty.SetValue(value, false);
        }
    }
}

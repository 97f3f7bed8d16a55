/*
 * Shows a ranking popup for one leaderboard type, together with the current player's own row. On
 * bring-in the page reads the type from its id parameter and sets the title and tip text. If the
 * same type was requested less than 20 seconds ago, it rebuilds from the cached response in
 * rankDic; otherwise it requests the top players from the server. InitList fills the bindable
 * RankList from positional player entries, reading different columns per type. InitMyInfo fills
 * the My* properties either from the player's own row or from PopPage_RecruitsAct.myInfoDic, then
 * scrolls to that row. Rows and the page open RecruitsRankBubble with a comma-separated plane
 * string.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using VelviVo;
using YooAsset;

namespace Dravinix
{
    /// <summary>
    /// One leaderboard row. The plain fields playerId, teamId and topPlaneStr are not bound to the
    /// UI and are read only by the tap handlers. Each property wraps a UIBinding Property.
    /// </summary>
    public class RecruitsRankItem: ItemContext
        {
            public int playerId;
            public int teamId;
            public string topPlaneStr;
            
            private readonly Property<string> _privateRankIconProperty = new Property<string>();
            public string RankIcon
            {
                get { return _privateRankIconProperty.GetValue(); }
                set { _privateRankIconProperty.SetValue(value); }
            }
    
            private readonly Property<int> _privateIndexProperty = new Property<int>();
            public int Index
            {
                get { return _privateIndexProperty.GetValue(); }
                set { _privateIndexProperty.SetValue(value); }
            }
    
            private readonly Property<string> _privateNameProperty = new Property<string>();
            public string Name
            {
                get { return _privateNameProperty.GetValue(); }
                set { _privateNameProperty.SetValue(value); }
            }
    
            private readonly Property<int> _privateTypeIdxProperty = new Property<int>();
            public int TypeIdx
            {
                get { return _privateTypeIdxProperty.GetValue(); }
                set { _privateTypeIdxProperty.SetValue(value); }
            }
    
            private readonly Property<int> _privateLevelProperty = new Property<int>();
            public int Level
            {
                get { return _privateLevelProperty.GetValue(); }
                set { _privateLevelProperty.SetValue(value); }
            }
    
            private readonly Property<string> _privatePlaneNameProperty = new Property<string>();
            public string PlaneName
            {
                get { return _privatePlaneNameProperty.GetValue(); }
                set { _privatePlaneNameProperty.SetValue(value); }
            }
    
            private readonly Property<int> _privateScoreProperty = new Property<int>();
            public int Score
            {
                get { return _privateScoreProperty.GetValue(); }
                set { _privateScoreProperty.SetValue(value); }
            }
    
            private readonly Property<int> _privateWaveProperty = new Property<int>();
            public int Wave
            {
                get { return _privateWaveProperty.GetValue(); }
                set { _privateWaveProperty.SetValue(value); }
            }
    
            private readonly Property<string> _privateTimeProperty = new Property<string>();
            public string Time
            {
                get { return _privateTimeProperty.GetValue(); }
                set { _privateTimeProperty.SetValue(value); }
            }
    
            private readonly Property<int> _privateMedalProperty = new Property<int>();
            public int Medal
            {
                get { return _privateMedalProperty.GetValue(); }
                set { _privateMedalProperty.SetValue(value); }
            }
    
            private readonly Property<string> _privateBKGSpriteProperty = new Property<string>();
            public string BKGSprite
            {
                get { return _privateBKGSpriteProperty.GetValue(); }
                set { _privateBKGSpriteProperty.SetValue(value); }
            }
    
            private readonly Property<bool> _privateIsVipProperty = new Property<bool>();
            public bool IsVip
            {
                get { return _privateIsVipProperty.GetValue(); }
                set { _privateIsVipProperty.SetValue(value); }
            }
    
            /// <summary>
            /// The new modifier hides an inherited AliasType member. The value comes from
            /// PageHepler.GetAliasType and is copied into the page's own AliasType when this row
            /// belongs to the player.
            /// </summary>
            protected readonly IntProperty _privateAliasTypeProperty = new IntProperty();
            public new int AliasType
            {
                get { return _privateAliasTypeProperty.GetValue(); }
                set { _privateAliasTypeProperty.SetValue(value); }
            }
            
            /// <summary>
            /// Passes this row's topPlaneStr to the bubble; InitList assigns that field only in the
            /// branch for type 5 and unknown types.
            /// </summary>
            public void OnTapLook()
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("RecruitsRankBubble", BubbleDirection.Natural,
                    PageParam.Hash("planeStr", topPlaneStr));
            }
            
            public void OnTapClick()
            {
                // Tapping the player's own row does nothing. Any other row opens the leaderboard
                // bubble with its alias, player id, team id and a zero offset.
                if (playerId != Singleton<UserProfile>.Inst.id)
                {
                    MonoSingletonAC<BubbleManager>.Inst.Show("LeaderboardBubble", BubbleDirection.Bottom,
                        PageParam.Hash("alias", Name, "playerId", playerId, "teamId", teamId, "ppName", "PopPage_ChatInfo", "posOffset", Vector2.zero));
                }
            }
        }
        
        /// <summary>
        /// State is kept per leaderboard type, keyed by MyTypeIdx, and lasts as long as the page
        /// instance. rankDic caches the last server list and LeaderboardTimeRecord caches the last
        /// request time.
        /// </summary>
        public class PopPage_RecruitsRank : AbstractPage
        {
            private readonly Property<string> _privateTitleProperty = new Property<string>();
            public string Title // 标题
            {
                get { return _privateTitleProperty.GetValue(); }
                set { _privateTitleProperty.SetValue(value); }
            }
            
            private readonly Property<string> _privateTitleBgProperty = new Property<string>();
            public string TitleBg // 标题背景图
            {
                get { return _privateTitleBgProperty.GetValue(); }
                set { _privateTitleBgProperty.SetValue(value); }
            }
            
            private readonly Property<string> _privateTipProperty = new Property<string>();
            public string Tip // 提示
            {
                get { return _privateTipProperty.GetValue(); }
                set { _privateTipProperty.SetValue(value); }
            }
            
            private readonly Property<string> _privateMyRankIconProperty = new Property<string>();
            public string MyRankIcon // 玩家RankIcon
            {
                get { return _privateMyRankIconProperty.GetValue(); }
                set { _privateMyRankIconProperty.SetValue(value); }
            }
            
            /// <summary>
            /// MyIndex is a string so it can hold the localized NotListed text, or stay empty for
            /// ranks 1 to 3, where only the rank icon is set.
            /// </summary>
            private readonly Property<string> _privateMyIndexProperty = new Property<string>();
            public string MyIndex // 玩家Index
            {
                get { return _privateMyIndexProperty.GetValue(); }
                set { _privateMyIndexProperty.SetValue(value); }
            }
            
            private readonly Property<string> _privateMyNameProperty = new Property<string>();
            public string MyName // 玩家名称
            {
                get { return _privateMyNameProperty.GetValue(); }
                set { _privateMyNameProperty.SetValue(value); }
            }
            /// <summary>
            /// MyPlaneStr is assigned only in the type 5 and default branch of InitMyInfo, and
            /// OnTapLook passes it to the bubble.
            /// </summary>
            private string MyPlaneStr;
            
            private readonly Property<int> _privateMyTypeIdxProperty = new Property<int>();
            public int MyTypeIdx // 玩家处于哪个排行类型的列表
            {
                get { return _privateMyTypeIdxProperty.GetValue(); }
                set { _privateMyTypeIdxProperty.SetValue(value); }
            }
            
            private readonly Property<int> _privateMyLevelProperty = new Property<int>();
            public int MyLevel // 玩家等级
            {
                get { return _privateMyLevelProperty.GetValue(); }
                set { _privateMyLevelProperty.SetValue(value); }
            }
            
            private readonly Property<string> _privateMyPlaneNameProperty = new Property<string>();
            public string MyPlaneName // 玩家飞机名称
            {
                get { return _privateMyPlaneNameProperty.GetValue(); }
                set { _privateMyPlaneNameProperty.SetValue(value); }
            }
            
            private readonly Property<int> _privateMyScoreProperty = new Property<int>();
            public int MyScore // 玩家分数
            {
                get { return _privateMyScoreProperty.GetValue(); }
                set { _privateMyScoreProperty.SetValue(value); }
            }
            
            private readonly Property<int> _privateMyWaveProperty = new Property<int>();
            public int MyWave // 玩家关底
            {
                get { return _privateMyWaveProperty.GetValue(); }
                set { _privateMyWaveProperty.SetValue(value); }
            }
            
            private readonly Property<string> _privateMyTimeProperty = new Property<string>();
            public string MyTime // 玩家耗时
            {
                get { return _privateMyTimeProperty.GetValue(); }
                set { _privateMyTimeProperty.SetValue(value); }
            }
            
            private readonly Property<int> _privateMyMedalProperty = new Property<int>();
            public int MyMedal // 玩家勋章数
            {
                get { return _privateMyMedalProperty.GetValue(); }
                set { _privateMyMedalProperty.SetValue(value); }
            }
            
            private readonly Property<bool> _privateIsVipProperty = new Property<bool>();
            public bool IsVip // 是否VIP
            {
                get { return _privateIsVipProperty.GetValue(); }
                set { _privateIsVipProperty.SetValue(value); }
            }
            protected readonly IntProperty _privateAliasTypeProperty = new IntProperty();
            public new int AliasType
            {
                get { return _privateAliasTypeProperty.GetValue(); }
                set { _privateAliasTypeProperty.SetValue(value); }
            }

            private readonly Property<bool> _privateHasDataProperty = new Property<bool>();
            public bool HasData
            {
                get { return _privateHasDataProperty.GetValue(); }
                set { _privateHasDataProperty.SetValue(value); }
            }
            private readonly Collection<RecruitsRankItem> _privateRankList = new Collection<RecruitsRankItem>();
            public Collection<RecruitsRankItem> RankList => _privateRankList;
            /// <summary>
            /// keyStr is the localization key suffix for the current type; OnTapInfo reuses it.
            /// </summary>
            private string keyStr;
            /// <summary>
            /// itemCnt is the raw entry count from the server, including entries skipped as
            /// non-lists, and Move2MyselfPos uses it to limit the scroll.
            /// </summary>
            private int itemCnt;
            
            public ScrollRect scroll;

            private Dictionary<int, List<object>> rankDic = new Dictionary<int, List<object>>();

            /// <summary>
            /// Minimum gap, in seconds of realtimeSinceStartup, between two server requests for the
            /// same leaderboard type.
            /// </summary>
            private float LeaderboardFetchInterval = 20;
            private Dictionary<int, float> LeaderboardTimeRecord = new Dictionary<int, float>();
            
            public override void OnCreate()
            {
            }
        
            public override void OnBringIn()
            {
                // Set before any request is made; InitList then overwrites it with whether the
                // list has entries.
                HasData = true;
                MyTypeIdx = Param.GetInt("id");
                // The type id is 1-based, so id 1 reads recruitsKeys[0]. An id of 0, or one beyond
                // the key array, throws here.
                keyStr = LocalizeUtils.recruitsKeys[MyTypeIdx - 1];
                // Example: id 3 gives RookieRivalry_RankBg_03. The 0 is literal text, so an id of
                // 10 would give RookieRivalry_RankBg_010.
                TitleBg = "RookieRivalry_RankBg_0" + MyTypeIdx;
                Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("RRRank_" + keyStr));
                Tip = LanguageManager.GetValue("RRRankDes_" + keyStr);
                InitRankList();
            }

            private void InitRankList()
            {
                // When throttled, rows are rebuilt only from rankDic. If no response was ever
                // cached for this type, InitList shows no rows and fills the player's own row from
                // fallback data.
                if (!CanFetch(MyTypeIdx))
                {
                    InitList();
                    return;
                }
                // On success the TopPlayers list replaces any cached list for this type, and then
                // InitList rebuilds the rows. A TopPlayers value that is not a List<object> is
                // cached as null and shows as no data.
                Client.Request("OALogic:GetRankList", new object[]
                {
                    MyTypeIdx
                }).OnRequestSuccess((t =>
                {
                    var rankData = t["TopPlayers"] as List<object>;
                    if (rankDic.ContainsKey(MyTypeIdx))
                    {
                        rankDic[MyTypeIdx] = rankData;
                    }
                    else
                    {
                        rankDic.Add(MyTypeIdx, rankData);
                    }
                    InitList();
                }));
            }

            private bool CanFetch(int idx)
            {
                // A missing entry leaves preRequestTime at 0. The time is recorded only when a
                // fetch is allowed, so repeated throttled calls do not push the window forward.
                LeaderboardTimeRecord.TryGetValue(idx, out var preRequestTime);
                // Example: a fetch at 100 s stores 100. Reopening at 115 s gives 15 < 20 and
                // reuses the cache, while reopening at 121 s requests again and stores 121.
                if (Time.realtimeSinceStartup - preRequestTime < LeaderboardFetchInterval)
                {
                    return false;
                }
                LeaderboardTimeRecord[idx] = Time.realtimeSinceStartup;
                return true;
            }

            private void InitList()
            {
                List<object> rankData;
                rankDic.TryGetValue(MyTypeIdx, out rankData);
                int count = 0;
                
                // MyName is cleared first so that, after the loop, an empty name shows the
                // player's own row was not found.
                MyName = string.Empty;
                // For a null list the lifted comparison yields false, so HasData becomes false.
                HasData = rankData?.Count > 0;
                itemCnt = 0;
                if (rankData != null)
                {
                    itemCnt = rankData.Count;
                    for (int idx = 0; idx < itemCnt; idx++)
                    {
                        // Each entry is a positional list: 0 player id, 1 a flag compared with 1,
                        // 2 team id, 3 name, 4 a value compared with server time, and 5 and 6
                        // type-specific values. A non-list entry is skipped without using up a
                        // row, but idx still advances.
                        var player = rankData[idx] as List<object>;
                        if (player == null) continue;
                        // count counts only the rows actually filled, so GetItem receives
                        // consecutive positions starting at 0 even when entries are skipped.
                        var rankPlayer = RankList.GetItem(count++);
                        
                        rankPlayer.TypeIdx = MyTypeIdx;
                    
                        rankPlayer.playerId = Convert.ToInt32(player[0]);
                        rankPlayer.teamId = Convert.ToInt32(player[2]);
                        // IsVip is true when the value at 4 is greater than TimeManager's
                        // ServerTimestamp. That flag, together with whether the value at 1 equals
                        // 1, selects the alias type.
                        rankPlayer.IsVip = Convert.ToDouble(player[4]) > MonoSingleton<TimeManager>.Inst.ServerTimestamp;
                        rankPlayer.AliasType = PageHepler.GetAliasType(rankPlayer.IsVip, Convert.ToInt32(player[1]) == 1);

                        rankPlayer.Name = player[3].ToString();

                        // Only the fields used by the current type are set. Type 1 converts the
                        // value at 5 to a level through the exp config, type 4 formats the value
                        // at 6 as a time, and type 5 or any unknown type keeps the raw string at 6
                        // as the plane string for the bubble.
                        switch (MyTypeIdx)
                        {
                            case 1:
                                // Unlike the Convert calls elsewhere, this uses int.Parse on the
                                // value's text, so the text must be an integer.
                                rankPlayer.Level = CfgDataCollection.GetExpCfgData().GetLevel(int.Parse(player[5].ToString()));
                                break;
                            case 2:
                                rankPlayer.Score = Convert.ToInt32(player[5]);
                                rankPlayer.PlaneName = LocalizeUtils.GetPlaneFullName(player[6].ToString());
                                break;
                            case 3:
                                rankPlayer.Medal = Convert.ToInt32(player[5]);
                                break;
                            case 4:
                                rankPlayer.Wave = Convert.ToInt32(player[5]);
                                rankPlayer.Time = TimeFormatter.FormatTime(Convert.ToInt32(player[6]));
                                break;
                            case 5:
                            default:
                                rankPlayer.Score = Convert.ToInt32(player[5]);
                                rankPlayer.topPlaneStr = player[6].ToString();
                                break;
                        }
                        
                        // Index and the rank icon follow the server position idx, not the count of
                        // filled rows. Example: idx 0 gives Index 1 with a rank icon, and idx 3
                        // gives Index 4 with no icon set here.
                        var index = idx + 1;
                        if (index <= 3)
                        {
                            rankPlayer.RankIcon = UIDataUtils.GetRankIcon(index);
                        }
                        rankPlayer.Index = index;
                        rankPlayer.BKGSprite = UIDataUtils.GetRankItemBKGIcon(idx, false);
                    
                        // The player's own row copies its values into the My* properties, and that
                        // copy also scrolls the list to the row.
                        if (rankPlayer.playerId == Singleton<UserProfile>.Inst.id)
                        {
                            InitMyInfo(rankPlayer);
                        }
                    }
                    PageHepler.RemoveMoreoutItem(count, RankList);
                }
                
                // Runs when the player was not found in the list or when there was no data, and
                // fills the player's own row from profile and activity data instead.
                if (string.IsNullOrEmpty(MyName))
                {
                    InitMyInfo(null);
                }
            }

            /// <summary>
            /// With an item, the own-row values are copied from that row. With null, the index
            /// shows the NotListed text, name and VIP come from the profile, and the type-specific
            /// values come from PopPage_RecruitsAct.myInfoDic through DataUtil lookups. MyRankIcon
            /// is set only in the item case.
            /// </summary>
            private void InitMyInfo(RecruitsRankItem item)
            {
                bool hasItem = item != null;
                if(hasItem)
                {
                    MyRankIcon = item.RankIcon;
                    // Ranks 1 to 3 leave the index text empty; for example, Index 5 shows "5".
                    MyIndex = item.Index > 3 ? item.Index.ToString() : string.Empty;
                    MyName = item.Name;
                    IsVip = item.IsVip;
                    AliasType = item.AliasType;
                }
                else
                {
                    MyIndex = LanguageManager.GetValue("NotListed");
                    MyName = Singleton<UserProfile>.Inst.UserAlias;
                    IsVip = ProfileMgr.VipProfile.IsVip();
                    AliasType = PageHepler.GetAliasType(IsVip, ProfileMgr.SeasonManualProfile.HasPrivilege());
                }
                
                // The fallback keeps the same per-type split as InitList, reading Exp, PlaneScore
                // and PlaneCode, Medal, Wave and CostTime, or TopScore and TopPlanes from the
                // shared static dictionary.
                var myPlayer = VelviVo.PopPage_RecruitsAct.myInfoDic;
                switch (MyTypeIdx)
                {
                    case 1:
                        MyLevel = hasItem ? item.Level : CfgDataCollection.GetExpCfgData().GetLevel(DataUtil.TryGetInt(myPlayer, "Exp"));
                        break;
                    case 2:
                        MyScore = hasItem ? item.Score : DataUtil.TryGetInt(myPlayer, "PlaneScore");
                        MyPlaneName = hasItem ? item.PlaneName : LocalizeUtils.GetPlaneFullName( DataUtil.TryGetString(myPlayer, "PlaneCode"));
                        break;
                    case 3:
                        MyMedal = hasItem ? item.Medal : DataUtil.TryGetInt(myPlayer, "Medal");
                        break;
                    case 4:
                        MyWave = hasItem ? item.Wave : DataUtil.TryGetInt(myPlayer, "Wave");
                        MyTime = hasItem ? item.Time : TimeFormatter.FormatTime(DataUtil.TryGetInt(myPlayer, "CostTime"));
                        break;
                    case 5:
                    default:
                        MyScore = hasItem ? item.Score : DataUtil.TryGetInt(myPlayer, "TopScore");
                        MyPlaneStr = hasItem ? item.topPlaneStr : DataUtil.TryGetString(myPlayer, "TopPlanes");
                        break;
                }

                // A null item gives -1, so no scroll happens. The scroll is also skipped while the
                // page object is not active and enabled.
                var idx = item?.PositionIndex ?? -1;
                if (idx >= 0 && isActiveAndEnabled)
                {
                    Move2MyselfPos(idx);
                }
            }

            private void Move2MyselfPos(int idx)
            {
                var viewPortHeight = scroll.viewport.rect.size.y;
                // Rows take 112 units each, 100 of height plus 12 of spacing, after an 18-unit top
                // offset, and the target centres the row in the viewport. Example: with a viewport
                // of 600, idx 10 and 50 items, the target is 18 + 1120 − 300 = 838, inside the
                // limit 18 + 5000 + 588 − 600 = 5006. idx 1 gives −170, which is clamped to 0.
                var targetPosY = 18f + 112 * idx - viewPortHeight * 0.5f;
                var maxHeight = 18f + 100 * itemCnt + 12 * (itemCnt - 1) - viewPortHeight;
                targetPosY = Mathf.Clamp(targetPosY, 0, maxHeight);
                // DOTween animates the content's anchored Y position to the target over 0.5
                // seconds.
                scroll.content.DOAnchorPosY(targetPosY, 0.5f);
            }

            /// <summary>
            /// The title and tip keys are both built from keyStr, so this relies on OnBringIn
            /// having set it.
            /// </summary>
            public void OnTapInfo()
            {
                PageMgr.ShowTipPage("PopPage_Info", PageParam.Hash("title", LanguageManager.GetValue(keyStr + "IntroTitle"), 
                    "tipsKey", "RRRankIntro_" + keyStr));
            }
            
            /// <summary>
            /// Passes the player's own plane string, which InitMyInfo assigns only for type 5 or
            /// unknown types.
            /// </summary>
            public void OnTapLook()
            {
                MonoSingletonAC<BubbleManager>.Inst.Show("RecruitsRankBubble", BubbleDirection.Natural,
                    PageParam.Hash("planeStr", MyPlaneStr));
            }

            /// <summary>
            /// Hides this page and reopens PopPage_RecruitsAct, whose myInfoDic supplies this
            /// page's fallback values.
            /// </summary>
            protected override void OnTapClose()
            {
                Hide(true);
                PageMgr.ShowPopPage("PopPage_RecruitsAct");
            }
        }
}

/*
 * Shows a post-battle table of per-player statistics, with each row coloured by its camp relative
 * to the viewing player. OnBringIn reads the player, team, game mode and the data list from the
 * page parameters, but only on the first opening. It then calls OnRefresh, which fills ItemList
 * and picks each row's colour according to the mode. OnTapIcon is a separate entry point that pops
 * a help bubble explaining one statistic column.
 */
namespace VelviVo
{
    using System.Collections.Generic;
    using System.Linq;
    using Dravinix;
    using Dravinix.Base.EF5;
    using UIBinding;
    using UnityEngine;

    /// <summary>
    /// 战斗详细数据详情Page
    /// </summary>
    public class BattleDetailDataPage : AbstractPage
    {
        /// <summary>
        /// Rows in display order: by kills, then assists, then total damage, all descending. It is
        /// never null after OnBringIn, because a missing parameter yields an empty list.
        /// </summary>
        private List<BattleDetailData> _dataList;
        public Collection<BattleDetailDataItem> ItemList { get; } = new Collection<BattleDetailDataItem>();
        private int _playerId;

        // 组队补位
        private int _teamId;

        /// <summary>
        /// 游戏模式
        /// </summary>
        private GameMode _gameMode;
        /// <summary>
        /// 介绍评分图标被点击
        /// </summary>
        public void OnTapIcon(params object[] args)
        {
            // args[0] must be a boxed int, or the cast throws. Values 1 to 9 pick the localisation
            // key for one statistic, and any other value leaves the key empty; the bubble title is
            // always passed as an empty string.
            var index = (int)args[0];
            string title = string.Empty;
            var msg = index switch
                {
                    1             => "BRP_Kills",
                    2             => "BRP_Assis",
                    3             => "BRP_Deaths",
                    4             => "BRP_CannonDamage",
                    5             => "BRP_CannonHitRate",
                    6             => "BRP_MissileDamage",
                    7             => "BRP_MissileHitRate",
                    8             => "BRP_CannonTakDamage",
                    9             => "BRP_MissileTakDamage",
                    _             => ""
                };
            MonoSingletonAC<BubbleManager>.Inst.Show<GeneralBubble>(BubbleDirection.Down, PageParam.Hash("title", title, "msg", LanguageManager.GetValue(msg)));
        }

        /// <summary>
        /// 每个页面初始化时的调用
        /// </summary>
        public override void OnCreate()
        {
        }

        /// <summary>
        /// 当页面打开时的调用
        /// </summary>
        public override void OnBringIn()
        {
            // When the page is returned to, the fields keep the values read on its first opening,
            // and only the refresh runs.
            if (!IsReturning)
            {
                _playerId = Param.TryPopGet("playerId", 0);
                // Falls back to the local player's current team when no team id is passed.
                _teamId = Param.TryPopGet("teamId", ProfileMgr.TeamProfile.TeamId);
                _dataList = Param.TryPopGet<List<BattleDetailData>>("battleDetails", null)?.OrderByDescending(data => data.KillCount).ThenByDescending(data => data.Assist).ThenByDescending(data => data.TotalDamage).ToList() ?? new List<BattleDetailData>();
                _gameMode = Param.TryPopGet("gameMode", GameMode.Invalid);
            }

            OnRefresh();
        }

        /// <summary>
        /// 刷新战斗数据列表,并按阵营设置背景颜色
        /// </summary>
        public override void OnRefresh()
        {
            if (_dataList.Count > 0)
            {
                // Defaults to camp 2 when no row matches the player or, in FleetStrike, the
                // player's team. The first match in sorted order wins.
                int customPlayerCamp = 2;
                foreach (var data in _dataList)
                {
                    if (data.PlayerId == _playerId)
                    {
                        customPlayerCamp = data.Camp;
                        break;
                    }
                    else if (_gameMode == GameMode.FleetStrike && data.TeamId == _teamId)
                    {
                        customPlayerCamp = data.Camp;
                        break;
                    }
                }
                
                for (int i = 0; i < _dataList.Count; ++i)
                {
                    // Every branch below assigns BgColor, so a reused row never keeps a colour
                    // from an earlier refresh.
                    BattleDetailDataItem item = ItemList.GetOrAddItem(i);
                    var data = _dataList[i];
                    item.Init(_dataList[i], _playerId);
                    // InfiniteSpace has three camps, and the colours are remapped so the viewer's
                    // camp always gets Camp01Color. Example: with the viewer in camp 3, camp-3
                    // rows get Camp01Color, camp 1 gets Camp03Color and camp 2 gets Camp02Color.
                    if (_gameMode == GameMode.InfiniteSpace)
                    {
                        // Viewer in camp 1: colours follow the camp numbers directly.
                        if (customPlayerCamp == 1)
                        {
                            item.BgColor = data.Camp == 1 ? BattleDetailInfiniteItem.KillInfoCamp01Color : data.Camp == 2 ? BattleDetailInfiniteItem.KillInfoCamp02Color : BattleDetailInfiniteItem.KillInfoCamp03Color;
                        }
                        else if (customPlayerCamp == 2)
                        {
                            // Viewer in camp 2: own camp gets colour 01, camp 1 gets 02, and any
                            // other camp gets 03.
                            item.BgColor = data.Camp == customPlayerCamp ? BattleDetailInfiniteItem.KillInfoCamp01Color : data.Camp == 1 ? BattleDetailInfiniteItem.KillInfoCamp02Color : BattleDetailInfiniteItem.KillInfoCamp03Color;
                        }
                        else
                        {
                            item.BgColor = data.Camp == customPlayerCamp ? BattleDetailInfiniteItem.KillInfoCamp01Color : data.Camp == 1 ? BattleDetailInfiniteItem.KillInfoCamp03Color : BattleDetailInfiniteItem.KillInfoCamp02Color;
                        }
                    }
                    else if (GameModeHelper.IsFleetStrikeMode(_gameMode))
                    {
                        //与玩家同阵营采用己方颜色;否则采用其他颜色
                        item.BgColor = data.Camp == customPlayerCamp ? BattleDetailInfiniteItem.MyPageColor : BattleDetailInfiniteItem.OtherPageColor;
                    }
                    else
                    {
                        // Other modes use a two-colour split: the viewer's camp against everyone
                        // else.
                        item.BgColor = data.Camp == customPlayerCamp ? BattleDetailInfiniteItem.MyPageColor : BattleDetailInfiniteItem.OtherPageColor;
                    }
                }
            }
            // Sits outside the count check, so it is also reached with a count of zero when the
            // list is empty.
            PageHepler.RemoveMoreoutItem(_dataList.Count, ItemList);
        }
    }
}

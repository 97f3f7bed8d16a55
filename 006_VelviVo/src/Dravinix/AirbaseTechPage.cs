/*
 * Shows the current season's research tree as horizontally scrolling columns of node cells, with
 * resource bars for diamonds, tech points and airbase tech. Refresh rebuilds the grid from the
 * season tech config. It runs on bring-in and on each airbase or user profile update, and the
 * listeners are removed on dismiss. MoveToNode scrolls to a node's column and then clicks that
 * node to open its popup.
 */
using System.Linq;
using DG.Tweening;
using GA;
using UIBinding;
using UnityEngine.UI;
using Dravinix.Aot;
using EconomyModel = VelviVo.EconomyModel;

namespace Dravinix
{
    public class AirbaseTechPage : VelviVo.AbstractPage
    {
        public ScrollRect scroll;
        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string> _privateTitleProperty = new();

        public UIBinding.Collection<AirbaseTechItem> ItemList { get; } = new();

        public UIBinding.Collection<EconomyModel> EconomyList { get; } = new();
        public UIBinding.Collection<EconomyModel> CenterEconomyList { get; } = new();

        /// <summary>
        /// Column count from the last Refresh; MoveToNode divides by it to get the scroll position.
        /// </summary>
        private int _maxColumn;

        public override void OnCreate()
        {
            VelviVo.PageHepler.Init(EconomyList, new[] { "diamond", "AirBaseTechPoint" });
            VelviVo.PageHepler.Init(CenterEconomyList, new[] { "AirbaseTech" });
        }

        public override void OnBringIn()
        {
            this.Title = global::LanguageManager.GetValue("SeasonResearchTitle", ProfileMgr.AirbaseSeasonProfile.ServerSeasonId).ToTitleUpper();
            global::Messenger.AddListener("AirbaseProfileUpdate", Refresh);
            global::Messenger.AddListener("UserProfileUpdate", Refresh);
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            global::Messenger.RemoveListener("AirbaseProfileUpdate", Refresh);
            global::Messenger.RemoveListener("UserProfileUpdate", Refresh);
            base.CancelInvoke(); // 关闭窗口时，将还未调用的Invoke取消，避免触发异常
        }

        void Refresh()
        {
            VelviVo.PageHepler.RefreshVal(EconomyList);
            VelviVo.PageHepler.RefreshVal(CenterEconomyList);
            var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            var seasonTechConfigs = CfgDataCollection.GetAirbaseSeasonTechCfgData().GetConfig(seasonId);
            var nodes = seasonTechConfigs.Nodes;
            var maxNodeId = nodes.Keys.Max();
            // Node ids encode position as column * 10 + row, both starting at 1, so the largest id
            // fixes the column count. For example, max id 53 gives 5 columns, and id 23 is column
            // 2, row 3, which is x = 1, y = 2.
            var maxColumn = maxNodeId / 10;
            _maxColumn = maxColumn;
            // The same array is refilled for each column; Init reads it at once, so reuse does not
            // mix columns.
            var itemList = new AirbaseTechNodeConfig[AirbaseTechItem.TotalRow];
            for (var x = 0; x < maxColumn; x++)
            {
                for (var y = 0; y < AirbaseTechItem.TotalRow; y++)
                {
                    var nodeId = (x + 1) * 10 + y + 1;
                    // A missing id leaves a null config for that cell.
                    nodes.TryGetValue(nodeId, out var config);
                    itemList[y] = config;
                }

                UIBindingHelper.GetItem<AirbaseTechItem>(x, ItemList).Init(itemList);
            }
        }

        protected override void OnTapClose()
        {
            // Closing returns to the airbase base page before hiding this one.
            VelviVo.PageMgr.ShowBasePage<VelviVo.AirbasePage>(null);
            this.Hide(true);
        }

        public void MoveToNode(AirbaseTechNodeConfig nodeConfig)
        {
            if (nodeConfig == null)
            {
                return;
            }
            // Integer division gives the node's column. For example, id 23 with 5 columns scrolls
            // to 2 / 5 = 0.4 over 0.5 s.
            float targetColumn = nodeConfig.Id / 10;
            scroll?.DOHorizontalNormalizedPos(targetColumn / _maxColumn, 0.5f).OnComplete(() =>
            {
                // After the scroll finishes, the first cell whose Id matches is clicked and the
                // search stops.
                for (int i = 0; i < ItemList.Count; i++)
                {
                    AirbaseTechItem itemContext = ItemList.GetItem(i);
                    var isTarget = false;
                    for (int index = 0; index < itemContext.NodeList.Count; index++)
                    {
                        AirbaseTechNodeItem itemNode = itemContext.NodeList.GetItem(index);
                        if (nodeConfig.Id == itemNode.Id)
                        {
                            isTarget = true;
                            itemNode.Click();
                            break;
                        }
                    }

                    if (isTarget)
                    {
                        break;
                    }
                }
            });
        }
    }
}

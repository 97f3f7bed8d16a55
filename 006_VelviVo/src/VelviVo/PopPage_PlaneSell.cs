/*
 * A popup that asks the player to confirm selling a plane for gold, then carries out the sale.
 * OnCreate sets the title and maps three game modes to lookups of the player's chosen plane per
 * category. OnBringIn reads the plane code, loads its config entry and fills the confirmation
 * text. OnTapSell checks the price and ownership, then sends the sale request. On success it
 * refreshes the UI and calls DealUsing, which moves any selection that still points at the sold
 * plane. OnTapSell and DealUsing both read the fields that OnBringIn sets, so OnBringIn must have
 * loaded a plane before either runs.
 */
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.CfgData;
using GA;
using UnityEngine;

namespace VelviVo
{
    /// <summary>
    /// 出售飞机页面
    /// </summary>
    public class PopPage_PlaneSell : AbstractPage
    {
        private readonly UIBinding.Property<string>
            _privateTitleProperty = new UIBinding.Property<string>();

        public string Title
        {
            get => _privateTitleProperty.GetValue();
            set => _privateTitleProperty.SetValue(value);
        }

        private readonly UIBinding.Property<string>
            _privateContentProperty = new UIBinding.Property<string>();

        public string Content
        {
            get => _privateContentProperty.GetValue();
            set => _privateContentProperty.SetValue(value);
        }

        private PlaneEtcInfo _planeEtc;
        private string _name;
        private int _cost;
        /// <summary>
        /// Maps each game mode to a getter that returns the plane ID chosen for a category in that
        /// mode. The method groups are bound to the LocalUserProfile instance that exists when
        /// OnCreate runs. DealUsing walks this map to find the modes whose choice is the sold
        /// plane.
        /// </summary>
        private Dictionary<GameMode, System.Func<PlaneCategory, string>> _getChoosePlanes;
        
        public override void OnCreate()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("SellPlaneTitle"));
            _getChoosePlanes = new Dictionary<GameMode, System.Func<PlaneCategory, string>>
            {
                { GameMode.ColSato, ProfileMgr.LocalUserProfile.GetChoosePlane_ColSato },
                { GameMode.Territory, ProfileMgr.LocalUserProfile.GetChoosePlane_Territory },
                { GameMode.LTGenVictor, ProfileMgr.LocalUserProfile.GetChoosePlane_LtGenVictor },
            };
        }

        public override void OnBringIn()
        {
            // If no planeCode is passed, the method returns early and the plane, name, cost and
            // Content from the previous opening stay as they were.
            string planeCode = Param.TryPopGet<string>("planeCode", string.Empty);
            if (string.IsNullOrEmpty(planeCode))
            {
                return;
            }
            _planeEtc = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            _name = LocalizeUtils.GetPlaneName(planeCode);
            // _cost is only used to build the message; OnTapSell reads SellGold from _planeEtc
            // again.
            _cost = _planeEtc.SellGold;

            Content = LanguageManager.GetValue("SellPlaneConfirmMsg", _cost, _name);
        }

        public void OnTapSell()
        {
            // The popup hides before any check, so a failure tip appears after the confirmation
            // has closed.
            Hide(true);

            if (_planeEtc.SellGold == 0)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("SellPlaneFailed");
                return;
            }

            if (!ProfileMgr.PlaneProfile.IsPlaneOwned(_planeEtc.ID))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("PlaneNotOwn");
                return;
            }
            
            // The index is read before the request, so the broadcast reports the plane shown when
            // the player tapped, not the state after the profile changes.
            int currentShowPlaneIdx = Han.Inst.GetCurrentPlaneIndex();
            ProfileMgr.PlaneProfile.SellPlane(_planeEtc.ID).OnRequestCompleted(task =>
            {
                if (task.Success)
                {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneSoldTip", LocalizeUtils.GetPlaneName(_planeEtc.ID)));
                    // MSG_SellPlane is broadcast only when IsPushPlane(true) holds or the plane
                    // has the PeakLimit availability limit; other sales skip it.
                    if (_planeEtc.IsPushPlane(true) || _planeEtc.AvailableLimt == PlaneAvailableLimit.PeakLimit)
                    {
                        Messenger<int>.Broadcast("MSG_SellPlane", currentShowPlaneIdx);
                    }
                    PageMgr.GetExistedPage<MainPage>().SelectActivePlane();
                    GameAnalysis.GA_SellPlane(_planeEtc.ID);
                    // Runs only after a successful sale and after the main page has reselected its
                    // active plane.
                    DealUsing();
                    return;
                }
                MonoSingletonAC<TipsMgr>.Inst.Create("SellPlaneFailed");
            });
        }

        /// <summary>
        /// For each mode in _getChoosePlanes whose choice in the sold plane's category equals the
        /// sold ID, it stores the last plane from GetOwnedPlanes for that category, using the mode
        /// name as the key. That value can be null if the list is empty. The CommonPayActivity
        /// choice is handled separately under the key "CPA_&lt;category&gt;" and falls back to the
        /// category's basic plane when nothing is owned. Example: if plane X was chosen in both
        /// ColSato and Territory, both choices are replaced by the same last owned plane.
        /// </summary>
        private void DealUsing()
        {
            var local = ProfileMgr.LocalUserProfile;
            foreach (var item in _getChoosePlanes)
            {
                // 出售正在使用的飞机的判断
                if (_planeEtc.ID == item.Value(_planeEtc.Category))
                {
                    string newPlane = ProfileMgr.PlaneProfile.GetOwnedPlanes(_planeEtc.Category).LastOrDefault();
                    local.SetChoosePlane(item.Key.ToString(), _planeEtc.Category, newPlane);
                }
            }

            if (_planeEtc.ID == local.GetChoosePlane_CommonPayActivity(_planeEtc.Category))
            {
                string newPlane = ProfileMgr.PlaneProfile.GetOwnedPlanes(_planeEtc.Category).LastOrDefault();
                if (newPlane == null)
                {
                    newPlane = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(_planeEtc.Category);
                }
                local.SetChoosePlane($"CPA_{_planeEtc.Category}", _planeEtc.Category, newPlane);
            }
        }
    }
}

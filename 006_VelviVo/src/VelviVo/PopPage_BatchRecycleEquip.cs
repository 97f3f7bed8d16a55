/*
 * Pop-up that previews what recycling a set of equipment will return and sends the batch recycle
 * request. OnBringIn takes the id list from the "equipIdx" parameter. If that list is non-empty,
 * DisplayGetRes totals the reclaim yield per resource type into priceDic and shows one row per
 * type. OnTapRecycle closes the page and sends the ids as JSON. On success it builds the tip from
 * priceDic and refreshes the storage page if that page is open.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UIBinding;
using Dravinix;

namespace VelviVo
{
    public class PopPage_BatchRecycleEquip: AbstractPage
    {
        #region binding
        public string Title
        {
            get { return _privateTitleProperty.GetValue(); }
            set { _privateTitleProperty.SetValue(value); }
        }

        public UIBinding.Collection<PartsItem> ResList
        {
            get { return _privateResList; }
        }

        private readonly UIBinding.Property<string>        _privateTitleProperty = 
            new UIBinding.Property<string>();
        private readonly UIBinding.Collection<PartsItem>    _privateResList = 
            new UIBinding.Collection<PartsItem>();
        #endregion
        private List<string> targetIdxList = new List<string>();
        /// <summary>
        /// Maps each resource type to its summed reclaim amount; it is rebuilt on each
        /// DisplayGetRes call and read again after the server confirms.
        /// </summary>
        private Dictionary<string, int> priceDic = new Dictionary<string, int>();
        public override void OnCreate()
        {
        }
        
        public override void OnBringIn()
        {
            Title = LocalizeUtils.ToTitleUpper(LanguageManager.GetValue("BatchRecycle"));
            targetIdxList = Param.Get<List<string>>("equipIdx");
            if(targetIdxList != null && targetIdxList.Count > 0) {
                DisplayGetRes();
            }
        }
        
        private void DisplayGetRes() {
            priceDic.Clear();
            // Example: two pieces yielding 10 of one type and one yielding 5 of another give two
            // entries, 20 and 5.
            for(int j = 0;j < targetIdxList.Count;j ++) {
                var detail = EquipmentRecordIndexDetail.DissectToDetail(targetIdxList[j]);
                var type = EquipmentUtils.GetEquipmentType(detail.code);
                var getRes = CfgDataCollection.GetEquipmentSynthesizeCfgData()
                    .GetReclaim(type, detail.level);
                if(priceDic.ContainsKey(getRes.CostType)) {
                    priceDic[getRes.CostType] += getRes.CostValue;
                } else {
                    priceDic[getRes.CostType] = getRes.CostValue;
                }
            }
            
            int index = 0;
            if(priceDic.Count > 0) {
                foreach(var item in priceDic) {
                    var partsItem = ResList.GetItem(index++);
                    partsItem.CostIcon = UIDataUtils.GetCostSprite(item.Key);
                    partsItem.CostValue = item.Value;
                }
            }
            // Drops rows past the last type filled; with an empty dictionary, index is 0 and every
            // row goes.
            PageHepler.RemoveMoreoutItem(index, ResList);            
        }

        public void OnTapRecycle()
        {
            // The page is closed before the request is sent; the success callback still reads
            // priceDic.
            OnTapClose();
            ProfileMgr.EquipProfile.BatchReclaimEquipment(Json.Serialize(targetIdxList))
                .OnRequestSuccess(t =>
                {
                    Messenger.Broadcast("ReclaimEquipmentSuccess");                    
                    var resStr = string.Empty;
                    // Type names are joined with slashes and the trailing slash is trimmed, so two
                    // types give "X/Y".
                    foreach(var item in priceDic)
                        resStr += LocalizeUtils.GetCostTypeName(item.Key) + "/";
                    var tip = LanguageManager.GetValue("YouGotThe", resStr.TrimEnd('/')); 
                    MonoSingletonAC<TipsMgr>.Inst.Create(tip, UIDataUtils.GREEN_TXT_COLOR);
                    // If the storage page exists, its recycling-box state is turned off and it is
                    // refreshed.
                    var p2 = PageMgr.GetExistedPage("Equipment_Storage");
                    if(p2 != null) {
                        (p2 as Equipment_Storage).recyclingBoxStatus = false;
                        (p2 as Equipment_Storage).Refresh();
                    }
                });                
        }
    }
}

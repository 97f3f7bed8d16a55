/*
 * Shows the first-purchase reward popup: the page writes language and eligibility flags into its
 * model, and the model handles the buttons. Eligibility is recomputed in Refresh on bring-in and
 * on every "UserProfileUpdate" message. It is true only when IsBuyIAPAfterVersion160 is set and no
 * first-purchase plane is owned yet. While the popup is open over the map, map finger input is
 * ignored, and OnDismiss restores it under the same check. The receive and details taps take an
 * index from args[0] into PlaneProfile.FirstPurchasePlaneCode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DarkTonic.MasterAudio;
using UIBinding;
namespace VelviVo
{
    public class PopPage_FristPurchasePage : AbstractPage<PopPage_FristPurchasePageModel>
    {

        public override void OnCreate()
        {
            
        }
        public override void OnBringIn()
        {
            StandardModel.IsChinese = LanguageManager.CurrentLanguage == SystemLanguage.ChineseSimplified;
            Messenger.AddListener("UserProfileUpdate",Refresh);
            this.Refresh();
            // IgnoreFinger is toggled only when a map controller exists and is in map mode.
            if (MonoSingleton<UGUIMapController>.Exist()&&MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(true);
            }
        }
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                UGUIMapController.IgnoreFinger(false);
            }
        }
        
        public void Refresh()
        {
            StandardModel.CanReceive = ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160 && !ProfileMgr.PlaneProfile.HaveFirstPurchasePlane;
        }
    }

    public class PopPage_FristPurchasePageModel : AbstractModel
    {
        private readonly  Property<bool> _privateIsChineseProperty = new BoolProperty();
        private readonly Property<bool> _privateCanReceiveProperty = new BoolProperty();
        public PopPage_FristPurchasePageModel(AbstractPage basePage) : base(basePage)
        {
            
        }

        public bool IsChinese {
            get { return ((Property<bool>) _privateIsChineseProperty).GetValue(); }
            set { ((Property<bool>) _privateIsChineseProperty).SetValue(value, false); }
        }

        public bool CanReceive {
            get { return ((Property<bool>) _privateCanReceiveProperty).GetValue(); }
            set { ((Property<bool>) _privateCanReceiveProperty).SetValue(value, false); }
        }

        /// <summary>
        /// Without the version flag a tip is shown. Because CanReceive also needs that flag, the
        /// method then returns at the next check.
        /// </summary>
        public void OnTapReceive(object[] args)
        {
            
            if (!ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("1stPaymentRewardTip", Color.white);
            }
            if (!CanReceive)
            {
                return;
            }

            // args[0] is converted to an int and must be a valid index into
            // FirstPurchasePlaneCode.
            int index = Convert.ToInt32(args[0]);

            
            string code = PlaneProfile.FirstPurchasePlaneCode[index];
            DialogPage.Show("Tip", LanguageManager.GetValue("Receive1stPaymentRewardConfirmMsg", LanguageManager.GetValue("planeNameShort_" + code)), null, "Cancel", null, "Ok", (() =>
            {
                // The claim request is sent only after Ok in the dialog, and the analytics event
                // fires when it succeeds. The popup closes right after sending, without waiting
                // for the reply.
                Client.BlockedRequest("StoreLogic:ReceiveFirstPurchaseIAPReward", code).OnRequestSuccess(t =>
                {
                    GA.GameAnalysis.GA_ReceiveFirstPurchaseIAPReward(code);
                });
                OnTapClose();
            }),true);
        }
        public void OnTapDetails(object[] args)
        {
            
            int index = Convert.ToInt32(args[0]);

            
            // Opens plane info in view mode for the indexed first-purchase plane.
            PageMgr.ShowPopPage("PopPage_PlaneInfo", PageParam.Hash("planeCode", PlaneProfile.FirstPurchasePlaneCode[index], "IsViewMode", true));
        }
        

        public  void OnTapCharge()
        {
            // Goes to the diamond store, then closes this popup.
            PageHepler.ToStore(PageHepler.StoreType.Diamond);
            OnTapClose();
        }
    }
    
}

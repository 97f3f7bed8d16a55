/*
 * Shows the current newbie task popup. Refresh looks up the task config for the current task id
 * and fills ItemList with its rewards. It also builds the description with a progress count.
 * OnBringIn subscribes the item tap handler and OnDismiss unsubscribes it. Tapping a reward shows
 * its bubble, and Go hides the page only when redirection succeeds.
 */
using System;
using System.Collections.Generic;

namespace VelviVo
{
    public class PopPage_NewbieTask : AbstractPage
    {
        [DatabindingProperty]
        public UIBinding.Collection<NewbieTaskItem> ItemList { get; } = new UIBinding.Collection<NewbieTaskItem>();

        [DatabindingProperty]
        public string Title { get; set; }

        [DatabindingProperty]
        public string TaskContent { get; set; }

        [DatabindingProperty]
        public string Add { get; set; }

        [DatabindingProperty]
        public string Time { get; set; }

        [DatabindingProperty]
        public string Target { get; set; }
    
        [DatabindingProperty]
        public float TimeProgress { get; set; }

        [DatabindingProperty]
        public bool HasRwd { get; set; }

        public override void OnCreate()
        {
            
        }

        public override async void OnBringIn()
        {
            // This pairs with the removal in OnDismiss, so repeated shows do not stack handlers.
            ItemList.OnItemSelect += ItemClick;
            Refresh();
        }

        public override void OnDismiss(bool destroyed)
        {
            ItemList.OnItemSelect -= ItemClick;
        }

        public void Refresh()
        {
            Dravinix.NewbieTaskCfgItem cfg = Dravinix.CfgDataCollection.GetNewbieTaskCfgData().GetNewbieTaskCfgItem(Dravinix.ProfileMgr.NewbieTaskProfile.GetCurTaskId());
            List<Dravinix.RewardContentItem> rwds = Dravinix.CfgDataUtils.ParseRewardList(cfg.Reward);
            for (int i = 0; i < rwds.Count; i++)
            {
                // Items are reused by index, so rows from an earlier task are overwritten in
                // place.
                var rwd = UIBinding.UIBindingHelper.GetItem<NewbieTaskItem>(i, ItemList);
                rwd.SetUp(rwds[i].resId, rwds[i].amount);
            }

            // Called with the new reward count after filling, so the collection can be cut to that
            // size.
            PageHepler.RemoveMoreoutItem<UIBinding.Collection<NewbieTaskItem>>(rwds.Count, ItemList);

            HasRwd = rwds.Count > 0;
            // Example: a task of 10 with progress 3 reads as the description followed by "(3/10)".
            TaskContent = $"{Dravinix.LocalizeUtils.GetTaskDesc(cfg.TargetId, cfg.TargetCnt)}({Dravinix.ProfileMgr.NewbieTaskProfile.GetTaskProgress(cfg.Id)}/{cfg.TargetCnt})";
        }

        public void OnTapGo()
        {
            Dravinix.NewbieTaskCfgItem cfg = Dravinix.CfgDataCollection.GetNewbieTaskCfgData().GetNewbieTaskCfgItem(Dravinix.ProfileMgr.NewbieTaskProfile.GetCurTaskId());
            // The page hides only when RedirectAndGuide returns true; otherwise it stays open.
            if(NewbieTaskUtils.RedirectAndGuide(Dravinix.CfgDataCollection.GetTaskJumpCfgData().GetJumpId(cfg.TargetId),cfg))
            {
                Hide(true);
            }
        }

        void ItemClick(UIBinding.ItemContext context)
        {
            NewbieTaskItem item = context as NewbieTaskItem;
            if (item != null)
            {
                // The reward is rebuilt as a "resId:amount" string from the item, for example
                // "gold:100".
                Dravinix.MonoSingletonAC<Dravinix.ActivityManager>.Inst.ShowOARewardBubble(new Dravinix.RewardContentItem(item.Rwd + ":" + item.Amount));
            }

            // The selection is reset after every tap, whatever kind of item was tapped.
            ItemList.SelectedItem = null;
        }
    }
}

/*
 * Lists level rewards, one row per level in the experience reward config, with each row's state
 * worked out from the player's received-reward bitmask and level. Tapping a claimable row sends a
 * ReceiveLevelReward request, and receiveId records that claim so only one is pending at a time.
 * When the ChestBalancePageDismissed message arrives, the claimed row is marked received and
 * animated in. The list is then rebuilt and scrolled to the next useful row. The message listener
 * is registered in OnBringIn and removed in OnDismiss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UIBinding;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    /// <summary>
    /// One bound row. RewardStatus holds a RewardTaskState value as an int, and PositionIndex
    /// serves both as the bit checked in the received mask and as the index sent with the claim.
    /// </summary>
    public class LevelRewardItem : ItemContext
    {
        private readonly Property<string> _privateBoxLevelProperty = new Property<string>();

        public string BoxLevel
        {
            get { return _privateBoxLevelProperty.GetValue(); }
            set { _privateBoxLevelProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateBoxIconProperty = new Property<string>();

        public string BoxIcon
        {
            get { return _privateBoxIconProperty.GetValue(); }
            set { _privateBoxIconProperty.SetValue(value, false); }
        }

        private readonly Property<int> _privateLevelProperty = new Property<int>();

        public int Level
        {
            get { return _privateLevelProperty.GetValue(); }
            set { _privateLevelProperty.SetValue(value, false); }
        }

        private readonly Property<int> _privateRewardStatusProperty = new Property<int>();

        public int RewardStatus
        {
            get { return _privateRewardStatusProperty.GetValue(); }
            set { _privateRewardStatusProperty.SetValue(value, false); }
        }
        
        private readonly Property<float> _privateAlphaValProperty = new Property<float>();

        public float AlphaVal
        {
            get { return _privateAlphaValProperty.GetValue(); }
            set { _privateAlphaValProperty.SetValue(value, false); }
        }
        
        private readonly Property<Vector3> _privateScaleValProperty = new Property<Vector3>();

        public Vector3 ScaleVal
        {
            get { return _privateScaleValProperty.GetValue(); }
            set { _privateScaleValProperty.SetValue(value, false); }
        }

        public int BoxId;

        /// <summary>
        /// Set by InitItems to SingleReceiveAct, which returns true only when no other claim is
        /// pending.
        /// </summary>
        public Func<int, bool> SingleReceiveCallback;

        public void OnTapReward()
        {
            // The && keeps the callback from running unless the row is claimable, because calling
            // it records the row as the pending claim.
            if (RewardStatus == (int) RewardTaskState.CanReceive && SingleReceiveCallback(PositionIndex))
            {
                var req = Client.BlockedRequest("ReceiveLevelReward", PositionIndex);
                // Analytics for the claimed level is logged only when the request succeeds.
                req.OnRequestSuccess(_ => { GA.GameAnalysis.GA_LevelReward(Level); });
            }
        }
        
        public void OnTapBox()
        {
            // Shows the chest bubble for this row's BoxId, which InitItems sets from the config.
            PageHepler.CallChestBubble(BoxId, -1, BubbleDirection.DOWN);
        }
    }

    /// <summary>
    /// 面板-等级奖励
    /// </summary>
    public class Profile_LevelReward : AbstractPage
    {
        private readonly Collection<LevelRewardItem> _privateItemList = new Collection<LevelRewardItem>();

        public Collection<LevelRewardItem> ItemList
        {
            get { return _privateItemList; }
        }
        
        public ScrollRect scroll;
        
        public override void OnCreate()
        {
            
        }
        
        public override void OnBringIn()
        {
            InitItems();
            // Added on each bring-in and removed in OnDismiss, so a claim only completes while the
            // page is shown.
            Messenger.AddListener("ChestBalancePageDismissed", OnChestBalancePageFinishDismissEvt);
        }
        
        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("ChestBalancePageDismissed", OnChestBalancePageFinishDismissEvt);
        }

        private void OnChestBalancePageFinishDismissEvt()
        {
            // receiveId is -1 when no claim is pending, so the message is ignored unless a row was
            // tapped for claiming.
            if (receiveId >= 0)
            {
                var item = ItemList.GetItem(receiveId); 
                item.RewardStatus = (int) RewardTaskState.HaveReceived;
                Sequence seq = DOTween.Sequence();
                // Alpha 0 to 1 and scale 3 to 1 run together over 0.3 s, followed by a 0.5 s
                // interval; the rest of the method does not wait for the sequence.
                seq.Join(DOTween.To((() => 0), x => { item.AlphaVal = x; }, 1, 0.3f));
                seq.Join(DOTween.To(() => 3 * Vector3.one, x => { item.ScaleVal = x; }, Vector3.one, 0.3f));
                seq.AppendInterval(0.5f);
                // Resets receiveId to -1 so the next tap can claim again.
                SingleReceiveAct(-1);
                // Passing the claimed index makes InitItems scroll toward the next claimable row
                // after it.
                InitItems(item.PositionIndex);
            }
        }

        private int receiveId = -1;

        /// <summary>
        /// Rebuilds every row from the config in its enumeration order and picks a row to scroll
        /// to. With rcvIdx below 0, as on opening, it picks the first claimable row; failing that,
        /// the last row when all are received; otherwise the first row above the player's level.
        /// After a claim it picks the first claimable row after rcvIdx, else the first claimable
        /// row, else rcvIdx itself. Example: on opening, rows received, received, claimable, locked
        /// scroll to row 2. Max(0, …) turns a -1 result into row 0.
        /// </summary>
        private void InitItems(int rcvIdx = -1)
        {
            Dictionary<int, List<RewardContentItem>> levelRewardCfg = CfgDataCollection.GetExpCfgData().GetExpReward();
            int index = 0;
            int canRdvIdx = -1;
            int havedRcvCnt = 0;
            int touchIdx = -1;
            int clickIdx = 0;
            foreach (var item in levelRewardCfg)
            {
                LevelRewardItem node = UIBindingHelper.GetItem<LevelRewardItem>(index, ItemList);
                node.Level = item.Key;
                // The chest id is int.Parse of k2 from the level's first reward content.
                int boxId = int.Parse(item.Value[0].k2);
                node.BoxIcon = UIDataUtils.GetChestIcon(boxId);
                node.BoxLevel = LocalizeUtils.GetChestName(boxId);
                node.RewardStatus = (int) GetRewardStatus(node.Level, node.PositionIndex);
                node.BoxId = boxId;
                node.SingleReceiveCallback = SingleReceiveAct;
                if (node.RewardStatus == (int)RewardTaskState.HaveReceived)
                {
                    node.AlphaVal = 1;
                    node.ScaleVal = Vector3.one;
                    havedRcvCnt++;
                }

                if (node.RewardStatus == (int) RewardTaskState.CanReceive)
                {
                    if (canRdvIdx == -1)
                    {
                        canRdvIdx = index;
                    }

                    // clickIdx 0 stands for "not found", so only the first claimable row after
                    // rcvIdx is kept.
                    if (clickIdx == 0 && node.PositionIndex > rcvIdx)
                    {
                        clickIdx = index;
                    }
                }

                if (touchIdx == -1 && node.RewardStatus == (int) RewardTaskState.CannotReceive)
                {
                    touchIdx = index;
                }

                index++;
            }
            
            StartCoroutine(MoveToCanRcv(Mathf.Max(0, rcvIdx<0 ? ( canRdvIdx != -1 ? canRdvIdx : (havedRcvCnt==levelRewardCfg.Count? havedRcvCnt-1: touchIdx)):(clickIdx>0?clickIdx:(canRdvIdx!=-1? canRdvIdx: rcvIdx)))));
        }

        private IEnumerator MoveToCanRcv(int posId)
        {
            // Waits 0.2 s before scrolling; posId is used as the child index in the scroll
            // content.
            yield return new WaitForSeconds(0.2f);
            if (scroll != null)
            {
                scroll.Move2TargetPosition((scroll.content.GetChild(posId) as RectTransform), 0.3f);
            }
        }
        
        /// <summary>
        /// Bit posIdx of UserProfile.LevelRwd marks a received reward. Otherwise, a level above the
        /// player's is locked and any other level is claimable. Example: LevelRwd 5 (binary 101)
        /// marks positions 0 and 2 as received; position 1 with level 10 is claimable for a level
        /// 12 player.
        /// </summary>
        public static RewardTaskState GetRewardStatus(int level, int posIdx)
        {
            int rcvStatus = Singleton<UserProfile>.Inst.LevelRwd;
            if ((rcvStatus & (1 << posIdx)) > 0)
                return RewardTaskState.HaveReceived;
            if (level > Singleton<UserProfile>.Inst.Level)
                return RewardTaskState.CannotReceive;
            return RewardTaskState.CanReceive;
        }

        /// <summary>
        /// Sets receiveId to posIdx and returns whether no claim was pending before; passing -1
        /// clears the pending claim.
        /// </summary>
        private bool SingleReceiveAct(int posIdx)
        {
            var wasIdle = receiveId < 0;
            receiveId = posIdx;
            return wasIdle;
        }
    }
}

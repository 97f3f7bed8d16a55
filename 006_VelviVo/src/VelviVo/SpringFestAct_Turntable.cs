/*
 * Page for a board on which a plane steps around 18 reward cells laid out as a rectangular ring.
 * OnCreate builds the cells once from config, putting rewards on the cells their Index names and
 * arrows on the rest. OnBringIn places the plane at the profile's TurntablePos and refreshes the
 * button states. OnTapForward asks the server to advance, then tweens the plane to the new cell,
 * grants the forward reward and marks passed rewards as received. _curPos and _inTween tie the
 * server result to the animation and block a second step while one is playing.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Cysharp.Threading.Tasks;
using Dravinix;
namespace VelviVo
{
    public class SpringFestAct_Turntable : AbstractPage
    {
        /// <summary>
        /// Moved directly by the forward tween, so it must be assigned before a forward step
        /// completes.
        /// </summary>
        public RectTransform PlaneRect;
        private int _curPos = 0;
        private bool _inTween = false;
        
        /// <summary>
        /// Cell spacing and corner coordinates in local units: x runs from -435 to 609 (-435 + 6 *
        /// 174) and y from -361 to 161 (-361 + 3 * 174).
        /// </summary>
        private static float _offset = 174;
        private static float _startPosX = -435;
        private static float _endPosX = _startPosX + 6 * _offset; //最后一排是 7 个
        private static float _startPosY = -361;
        private static float _endPosY = _startPosY + 3 * _offset;

        private readonly UIBinding.Collection<SpringFestActTurntableRewardItem> _privateRewardList = new UIBinding.Collection<SpringFestActTurntableRewardItem>();
        private readonly UIBinding.Property<string> _privateIconTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<Vector2> _privatePlanePositionProperty = new UIBinding.Property<Vector2>();
        private readonly UIBinding.Property<Vector3> _privatePlaneRotationProperty = new UIBinding.Property<Vector3>();
        private readonly UIBinding.Property<bool> _privateShowPlaneEffectProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<bool> _privateForwardEnabledProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<bool> _privateTaskEnabledProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateTimeProperty = new UIBinding.Property<string>();

        public UIBinding.Collection<SpringFestActTurntableRewardItem> RewardList
        {
            get { return _privateRewardList; }
        }

        public string IconTitle
        {
            get { return _privateIconTitleProperty.GetValue(); }
            set { _privateIconTitleProperty.SetValue(value, false); }
        }

        public Vector2 PlanePosition
        {
            get { return _privatePlanePositionProperty.GetValue(); }
            set { _privatePlanePositionProperty.SetValue(value, false); }
        }

        public Vector3 PlaneRotation
        {
            get { return _privatePlaneRotationProperty.GetValue(); }
            set { _privatePlaneRotationProperty.SetValue(value, false); }
        }

        public bool ShowPlaneEffect
        {
            get { return _privateShowPlaneEffectProperty.GetValue(); }
            set { _privateShowPlaneEffectProperty.SetValue(value, false); }
        }

        public bool ForwardEnabled
        {
            get { return _privateForwardEnabledProperty.GetValue(); }
            set { _privateForwardEnabledProperty.SetValue(value, false); }
        }

        public bool TaskEnabled
        {
            get { return _privateTaskEnabledProperty.GetValue(); }
            set { _privateTaskEnabledProperty.SetValue(value, false); }
        }

        public string Time
        {
            get { return _privateTimeProperty.GetValue(); }
            set { _privateTimeProperty.SetValue(value, false); }
        }

        public override void OnCreate()
        {
            var cfg = CfgDataCollection.GetSpringFestActCfgData();
            int beginIdx = 0;
            // Walks the 18 cells while beginIdx walks the turntable rewards in config order, so
            // rewards must be sorted by ascending Index. With rewards at cells 3 and 8, cells 0 to
            // 2 get arrows, cell 3 gets the first reward, cells 4 to 7 get arrows and cell 8 gets
            // the second reward. After GetTurntableRewardItem returns null, every later cell is an
            // arrow.
            for (int i = 0; i < 18; i++)
            {
                var item = RewardList.GetOrAddItem<SpringFestActTurntableRewardItem>(i);
                var rewardData = cfg.GetTurntableRewardItem(beginIdx);
                item.Position = GetRewardPos(i);
                if(rewardData == null || i < rewardData.Index)
                {
                    // An empty cell's arrow faces the way to the next cell; for example, cell 6
                    // uses position 7 and turns 90 degrees at the corner.
                    item.ArrowRotation = GetPlaneRotation(i + 1);
                }
                else
                {
                    beginIdx += 1;
                    item.Icon = rewardData.Reward.resId.GetRewardIcon();
                    item.Amount = rewardData.Reward.amount;
                    item.rewardItem = rewardData.Reward;
                    // A reward counts as received once the saved TurntablePos reaches its cell.
                    item.IsReceived = ProfileMgr.SpringFestActProfile.TurntablePos >= rewardData.Index;
                }
            }
            // The remaining time is formatted once here, and this page does not update it later.
            Time = LanguageManager.GetValue("LeftIn") + TimeFormatter.FormatTimeByColor(cfg.GetLeftTime(),
                TimeFormatter.TimeUnitType.D_H_MIN_S_2, "#FFFFFF");
        }
        public override void OnBringIn()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            _curPos = ProfileMgr.SpringFestActProfile.TurntablePos;
            PlanePosition = GetRewardPos(_curPos);
            PlaneRotation = GetPlaneRotation(_curPos);
            Refresh();
            RefreshItemReceived();
        }

        public override void OnDismiss(bool destroyed)
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        private void Refresh()
        {
            ForwardEnabled = ProfileMgr.SpringFestActProfile.GetTurntableLeftStep() > 0;
            // TaskEnabled false means every turntable task is done, and the tap handlers then show
            // the rewards-received tip.
            TaskEnabled = !ProfileMgr.SpringFestActProfile.IsAllTurntableTaskCompleted();
        }

        private void OnTapForward()
        {
            if (_inTween) return;

            // The finished-tasks check comes before the step check, so once all tasks are done a
            // step is refused even if steps remain.
            if (!TaskEnabled)
            {
                var tips = MonoSingletonAC<TipsMgr>.Inst;
                tips.Create("RewardsReceived");
                return;
            }

            if (!ForwardEnabled)
            {
                var tips = MonoSingletonAC<TipsMgr>.Inst;
                tips.Create("InsufficientForwardTip");
                return;
            }

            var cfg = CfgDataCollection.GetSpringFestActCfgData();
            // Looked up from the position before the step and used only for analytics.
            var rewardItem = cfg.GetTurntableRewardByPos(_curPos + 1);
            Client.BlockedRequest("SpringFestActLogic:TurntableForward").OnRequestSuccess(result =>
            {
                // If the server reply left TurntablePos unchanged, nothing moves and _inTween
                // stays false.
                if (_curPos != ProfileMgr.SpringFestActProfile.TurntablePos)
                {
                    UnitsAudioHelper.PlayUIClip("BPout", false);
                    _inTween = true;
                    _curPos = ProfileMgr.SpringFestActProfile.TurntablePos;
                    var pos = GetRewardPos(_curPos);
                    // The rotation switches at once while the move takes 0.5 seconds. DOLocalMove
                    // goes in a straight line, so a jump over several cells or around a corner
                    // cuts across the board. PlanePosition stays at the value OnBringIn set.
                    PlaneRotation = GetPlaneRotation(_curPos);
           
                    PlaneRect.DOLocalMove(pos, 0.5f).OnComplete(async () =>
                    {
                        UnitsAudioHelper.PlayUIClip("LuckyTurntable", false);
                        ShowPlaneEffect = true;
                        // After the plane arrives, the effect shows for one second before the
                        // "_ForwardRwd" reward is loaded. _inTween is cleared only after that, so
                        // taps stay blocked for the whole sequence.
                        await UniTask.WaitForSeconds(1.0f);            
                        if (result.ContainsKey("_ForwardRwd"))
                        {
                            RewardResponseHandler.LoadEtcRwd((string)result["_ForwardRwd"]);
                        }
                        ShowPlaneEffect = false;
                        _inTween = false;
                        RefreshItemReceived();
                    });
                    if (rewardItem != null)
                    {
                        // Analytics are sent as soon as the move starts, not after it ends.
                        GA.GameAnalysis.GA_SpringFest_Turntable(rewardItem);
                    }
                }
            });
        }

        /// <summary>
        /// Repeats OnCreate's walk over the config rewards but only updates IsReceived on reward
        /// cells. It relies on RewardList still holding the items OnCreate made.
        /// </summary>
        private void RefreshItemReceived()
        {
            var cfg = CfgDataCollection.GetSpringFestActCfgData();
            var newIdx = 0;
            for(int i = 0; i < RewardList.Count; i++)
            {
                var rewardData = cfg.GetTurntableRewardItem(newIdx);
                if (rewardData != null && i >= rewardData.Index)
                {
                    RewardList.GetItem(i).IsReceived = ProfileMgr.SpringFestActProfile.TurntablePos >= rewardData.Index;
                    newIdx += 1;
                }
            }
        }

        private void OnTapTask()
        {
            if (!TaskEnabled)
            {
                var tips = MonoSingletonAC<TipsMgr>.Inst;
                tips.Create("RewardsReceived");
                return;
            }
            PageMgr.ShowPopPage<PopPage_SpringFestActTurntableTask>();
        }

        /// <summary>
        /// Maps a cell index to its board spot: 0 to 6 run along the bottom row left to right, 7 to
        /// 9 go up the right side, 10 to 15 run along the top right to left, and 16 and 17 go down
        /// the left side. For example, 9 gives the top-right corner (609, 161) and 16 gives (-435,
        /// -13).
        /// </summary>
        private Vector2 GetRewardPos(int idx)
        {
            if (idx < 7)
            {
                return new Vector2(_startPosX + idx * _offset, _startPosY);
            }
            else if (idx < 10)
            {
                return new Vector2(_endPosX, _startPosY + (idx - 6) * _offset);
            }
            else if (idx < 16)
            {
                return new Vector2(_endPosX - (idx - 9) * _offset, _endPosY);
            }
            else
            {
                return new Vector2(_startPosX, _endPosY - (idx - 15) * _offset);
            }
        }

        /// <summary>
        /// Uses the same index bands as GetRewardPos and turns 90 degrees about z for each side of
        /// the ring.
        /// </summary>
        private Vector3 GetPlaneRotation(int pos)
        {
            if (pos < 7)
            {
                return new Vector3(0, 0, 0);
            }
            else if (pos < 10)
            {
                return new Vector3(0, 0, 90);
            }
            else if (pos < 16)
            {
                return new Vector3(0, 0, 180);
            }
            else
            {
                return new Vector3(0, 0, 270);
            }
        }
    }
}

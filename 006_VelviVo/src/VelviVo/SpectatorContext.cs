/*
 * Binds the spectator list panel. It fills SpectatorList with one SpectatorItem per spectator from
 * BattlefieldMgr and sets HasSpectator and SpectatorAmt. The list is rebuilt in Start and on
 * battle start, and also once per second when a fingerprint of the active spectators differs from
 * the last one. Tapping outside listObj hides the panel through the same two-frame tap delay used
 * by OnTapSpectator. Each SpectatorItem carries the avatar, nickname and name colour for one row.
 */
using UnityEngine;
using System.Collections.Generic;
using Dravinix;
using Photon;
using UIBinding;

namespace VelviVo
{
    public class SpectatorContext : UGUIMonoContext
    {
        public RectTransform listObj;
        /// <summary>
        /// Starts as null, so the first IsSpectatorChanged call always reports a change, even when
        /// the string it builds is empty.
        /// </summary>
        private string _lastSpectatorHashCode;

        private readonly BoolProperty _privateHasSpectatorProperty = new BoolProperty();
        public bool HasSpectator
        {
            get { return _privateHasSpectatorProperty.GetValue(); }
            set { _privateHasSpectatorProperty.SetValue(value); }
        }

        private readonly BoolProperty _privateSpectatorVisibleProperty = new BoolProperty();
        public bool SpectatorVisible
        {
            get { return _privateSpectatorVisibleProperty.GetValue(); }
            set { _privateSpectatorVisibleProperty.SetValue(value); }
        }

        private readonly Collection<SpectatorItem> _privateSpectatorList = new Collection<SpectatorItem>();
        public Collection<SpectatorItem> SpectatorList
        {
            get { return _privateSpectatorList; }
        }

        private readonly IntProperty _privateSpectatorAmtProperty = new IntProperty();
        public int SpectatorAmt
        {
            get { return _privateSpectatorAmtProperty.GetValue(); }
            set { _privateSpectatorAmtProperty.SetValue(value); }
        }

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener("BattleStarted", OnBattleStart);
        }

        // 计算观战数量和列表
        void OnEnable()
        {
            InvokeRepeating("RefreshPerSec", 0, 1.0f);
        }

        void OnDisable()
        {
            CancelInvoke("RefreshPerSec");
        }

        void Start()
        {
            InitSpectatorList();
            gameObject.AddComponent<SimpleTapRecognizer>().Setup(OnGestureTapEvent);
        }

        // 检查观战人数是否改变
        private bool IsSpectatorChanged()
        {
            // The fingerprint joins the hash codes of active spectators in AllPlayers order. Any
            // spectator joining, leaving, going inactive or changing order gives a different
            // string. Without a BattlefieldMgr the string stays empty.
            var hashCodeStr = string.Empty;
            if (MonoSingleton<BattlefieldMgr>.Exist())
            {
                foreach (var other in MonoSingleton<BattlefieldMgr>.Inst.AllPlayers)
                {
                    if (other.IsSpectator && !MonoSingleton<BattlefieldMgr>.Inst.IsInactive(other.HashCode))
                    {
                        hashCodeStr += other.GetHashCode().ToString();
                    }
                }
            }
            if (hashCodeStr == _lastSpectatorHashCode)
            {
                return false;
            }
            _lastSpectatorHashCode = hashCodeStr;
            return true;
        }

        void RefreshPerSec()
        {
            if (IsSpectatorChanged())
            {
                InitSpectatorList();
            }
            CheckPendingTap();
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("BattleStarted", OnBattleStart);
        }

        // 初始化观战列表
        void InitSpectatorList()
        {
            // Existing rows are reused by index through UIBindingHelper.GetItem, so only their
            // fields are overwritten.
            List<PlayerAgent> otherAgency = MonoSingleton<BattlefieldMgr>.Inst.GetAllSpectatorMembers();

            HasSpectator = otherAgency.Count > 0;
            SpectatorAmt = otherAgency.Count;
            if (HasSpectator)
            {
                var teamCamp = MonoSingleton<BattlefieldMgr>.Inst.Player.Camp;
                int index = 0;
                foreach (var viewItem in otherAgency)
                {
                    var item = UIBindingHelper.GetItem<SpectatorItem>(index++, SpectatorList);
                    item.hashCode = viewItem.HashCode;
                    item.Avatar = UIDataUtils.GetAvatarSprite(viewItem.Avatar);
                    item.Alias = viewItem.NickName;
                    // The local player gets its own colour. Everyone else is coloured by whether
                    // their camp is a teammate of the local player's camp.
                    if (viewItem.IsMyself) // 自己
                    {
                        item.AliasColor = BattleColorUtility.MySelfAliveColor;
                    }
                    else // 其他人
                    {
                        item.AliasColor = CampHelper.IsTeammate(teamCamp, viewItem.Camp) ? BattleColorUtility.MateAliveColor : BattleColorUtility.EnemyAliveColor;
                    }
                }
                // Surplus rows are removed from the end downward so each removal leaves the lower
                // indices in place. For example, 5 rows and 3 spectators remove rows 4 and then 3.
                for (int i = SpectatorList.Count - 1; i >= index; -- i)
                {
                    SpectatorList.Remove(i);
                }
            }
        }

        private int handleDelayingFrame = 0;
        private Vector2 lastTapPosition;
        private bool hasPendingTap = false;

        /// <summary>
        /// Toggling also drops any pending tap and restarts the two-frame window, so a tap recorded
        /// with the toggle does not hide the list at once.
        /// </summary>
        private void OnTapSpectator()
        {
            SpectatorVisible = !SpectatorVisible;
            hasPendingTap = false;
            handleDelayingFrame = Time.frameCount + 2;
        }

        private void OnBattleStart()
        {
            InitSpectatorList();
        }

        /// <summary>
        /// Taps within two frames of the last accepted tap or toggle are ignored. A tap at frame
        /// 100 blocks taps at frames 101 and 102.
        /// </summary>
        private void OnGestureTapEvent(Vector2 position)
        {
            int frameCount = Time.frameCount;
            if (frameCount <= handleDelayingFrame)
            {
                return;
            }

            lastTapPosition = position;
            hasPendingTap = true;
            handleDelayingFrame = frameCount + 2;
        }

        private void CheckPendingTap()
        {
            int frameCount = Time.frameCount;
            // The tap is consumed only once the window has passed. A tap inside listObj is
            // discarded without changing visibility.
            if (hasPendingTap == true && frameCount > handleDelayingFrame)
            {
                hasPendingTap = false;
                if (!RectTransformUtility.RectangleContainsScreenPoint(listObj, lastTapPosition, PageMgr.UICam))
                {
                    // Hide the view
                    SpectatorVisible = false;
                }
            }
        }
    }

    public class SpectatorItem : ItemContext
    {
        /// <summary>
        /// Copied from the spectator's PlayerAgent.HashCode when the list is built.
        /// </summary>
        public byte hashCode;

        private readonly Property<string> _privateAvatarProperty = new Property<string>();
        public string Avatar
        {
            get { return _privateAvatarProperty.GetValue(); }
            set { _privateAvatarProperty.SetValue(value); }
        }

        private readonly Property<string> _privateAliasProperty = new Property<string>();
        public string Alias
        {
            get { return _privateAliasProperty.GetValue(); }
            set { _privateAliasProperty.SetValue(value); }
        }

        private readonly ColorProperty _privateAliasColorProperty = new ColorProperty();
        public Color AliasColor
        {
            get { return _privateAliasColorProperty.GetValue(); }
            set { _privateAliasColorProperty.SetValue(value); }
        }
    }
}

/*
 * Attaches a badge to a UI object and keeps it current. OnEnable refreshes and subscribes to the
 * messages chosen by refreshType, plus the refresh-all and refresh-by-id messages; by default,
 * Refresh hands the decision to MarkMgr.MarkVisible. ActiveTip maps a bool, number or string to a
 * badge type, builds or reuses the entity object through Create, and shows it by enabling its
 * graphics. A button click calls Click, which throttles and then calls Record. Subclasses override
 * Refresh and Record to apply their own rules.
 */
using System;
using System.Collections.Generic;
using ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace UIMark
{
    public class UGUIMark : MonoBehaviour, IMark
    {
        public int id;
        
        [InspectorReadOnly]
        public ConstMark mainKey;

        public string subKey;

        [InspectorReadOnly]
        public string activeFunc;

        [InspectorReadOnly]
        public string recordFunc;

        [InspectorReadOnly]
        public GameObject entity;

        /// <summary>
        /// markTyp and markStatus are the configured values. realMarkType and realMarkStatus record
        /// what the current entity was built for, so ActiveTip rebuilds only when the two differ.
        /// </summary>
        public MarkType markTyp = MarkType.Default;
        protected MarkType realMarkType;
        public MarkStatus markStatus = MarkStatus.Default;
        protected MarkStatus realMarkStatus;

        /// <summary>
        /// Flags that pick which messages trigger Refresh, through eventDic and AddEventListener.
        /// </summary>
        [EnumFlags, SerializeField, Header("刷新规则 默认勾选UserProfile刷新")]
        MarkRefreshTyp refreshType = MarkRefreshTyp.UserProfileUpdate;

        public bool IsActive { get; private set; }
        public ConstMark Id => (ConstMark)id;
        public string MainKey => Id.ToString();

        public string SubKey => subKey;

        public TextAnchor anchorType = TextAnchor.UpperRight;
        public Vector2 rectSize;
        public Vector2 anchorOffset;

        public Button button;

        public GameObject loadGo;

        Text _markText;

        /// <summary>
        /// Graphics found under entity, cached so that Active can toggle them without searching
        /// each time.
        /// </summary>
        readonly List<Graphic> _graphic = new List<Graphic>();

        /// <summary>
        /// Maps each refresh flag to the message that triggers Refresh when that flag is set.
        /// </summary>
        readonly Dictionary<MarkRefreshTyp, string> eventDic = new Dictionary<MarkRefreshTyp, string>
        {
            {MarkRefreshTyp.GameDataUpdate, nameof(MSG.MSG_GameDataUpdate)},
            {MarkRefreshTyp.UserProfileUpdate, nameof(MSG.UserProfileUpdate)},
            {MarkRefreshTyp.SysMailUpdate, nameof(MSG.MSG_SysMailUpdate)},
            {MarkRefreshTyp.TeamMailUpdate, nameof(MSG.MSG_TeamMailUpdate)},
            {MarkRefreshTyp.BattleReportUpdate, nameof(MSG.MSG_BattleReportUpdate)},
            {MarkRefreshTyp.AirbaseProfileUpdate, nameof(MSG.AirbaseProfileUpdate)},
        };

        /// <summary>
        /// A bool shows a dot when true. An int shows a numbered dot when above zero, with the text
        /// capped at "9+": 12 gives "9+" and 0 hides the badge. A non-empty string shows the custom
        /// object. Any other type hides the badge. The return value tells whether the badge ended
        /// up visible.
        /// </summary>
        public bool ActiveTip<T>(T val, MarkStatus status = MarkStatus.Default)
        {
            bool itemVisible = false;
            string txt = string.Empty;
            MarkType typ = markTyp;
            MarkStatus markStatus = this.markStatus;
            // When the value type differs from the last call, the old entity is dropped so that a
            // matching one is built.
            if (_lastValType != null && _lastValType != typeof(T) && entity != null)
            {
                if (entity == gameObject)
                {
                    // The component's own object is only hidden and released, never destroyed.
                    Active(false);
                    _graphic.Clear();
                    _markText = null;
                    entity = null;
                }
                else
                {
                    DestroyImmediate(entity);
                }
            }
            // The badge stays hidden while the tutorial asks for it, and the type is not
            // remembered in that case.
            if (TutorialUtils.NeedHideFunc())
            {
                return Active(false);
            }

            _lastValType = typeof(T);
            switch (val)
            {
                case bool b:
                    itemVisible = (bool) Convert.ChangeType(val, typeof(bool));
                    typ = typ == MarkType.Default ? MarkType.Point : typ;
                    break;

                case int num:
                    int v_Num = (int) Convert.ChangeType(val, typeof(int));
                    itemVisible = v_Num > 0;
                    txt = (v_Num > 9 ? "9+" : v_Num.ToString());
                    // The status argument applies only to numbers, and only when the component's
                    // own status is Default.
                    markStatus = markStatus == MarkStatus.Default ? status : markStatus;
                    typ = typ == MarkType.Default ? MarkType.PointNum : typ;
                    break;

                case string str:
                    typ = typ == MarkType.Default ? MarkType.Custom : typ;
                    txt = val.ToString();
                    itemVisible = !string.IsNullOrEmpty(txt);
                    break;
            }

            if (!itemVisible)
            {
                return Active(false);
            }

            // Rebuilds when the wanted look differs from what entity was built for, or when entity
            // is gone; Unity's implicit bool also catches destroyed objects.
            if (typ != realMarkType || markStatus != realMarkStatus || !entity)
            {
                Create(typ, markStatus);
                realMarkType = typ;
                realMarkStatus = markStatus;
            }

            if (val is int or string)
            {
                FillText(txt);
            }
            return Active(true);
        }

        public void DeActiveTip()
        {
            Active(false);
        }

        /// <summary>
        /// Custom, whether asked for or configured, reuses an existing entity, or else uses an
        /// instance of loadGo or this object itself. Other types always replace entity with a fresh
        /// prefab instance, and Green swaps in sprite 1. The result is left hidden for the caller
        /// to show.
        /// </summary>
        protected bool Create(MarkType typ,MarkStatus status)
        {
            if (typ == MarkType.Custom || markTyp == MarkType.Custom)
            {
                if (entity)
                {
                    return true;
                }
                entity = loadGo ? CreatePoint(loadGo) : gameObject;
            }
            else
            {
                if (entity != null)
                {
                    DestroyImmediate(entity);
                }

                entity = CreatePoint(GetMarkGo(typ,status));
                if (status == MarkStatus.Green)
                {
                    entity.GetComponent<Image>().overrideSprite = Application.isPlaying
                        ? MarkMgr.Inst.defaultSprite[1]
                        : Loader.SpriteLoader(MarkMgr.MarkSprite[1]);
                }
            }
            Active(false);
            return true;
        }

        /// <summary>
        /// Toggles Graphic.enabled rather than SetActive, so an entity that is this object stays
        /// active and keeps its OnDisable-bound listeners. With no entity, nothing changes and
        /// IsActive keeps its value, but the requested state is still returned.
        /// </summary>
        public bool Active(bool active)
        {
            if (entity != null)
            {
                if (active)
                {
                    // As the last sibling, the badge draws above its siblings.
                    entity.transform.SetAsLastSibling();
                }
                
                if (_graphic != null)
                {
                    // Destroyed graphics compare equal to null in Unity. Removing them and
                    // refilling the list when it is empty picks up the children of a newly created
                    // entity.
                    _graphic.RemoveAll(item => item == null);
                }
                if (_graphic == null || _graphic.Count == 0)
                {
                    entity.GetComponentsInChildren(_graphic);
                }

                if (_graphic != null)
                {
                    foreach (var gra in _graphic)
                    {
                        gra.enabled = active;
                    }
                }
                
                
                IsActive = active;
            }
            return active;
        }

        public void ChangeSize(Vector2 size)
        {
            if (entity)
            {
                entity.GetComponent<RectTransform>().sizeDelta = size;
            }
        }
        
        /// <summary>
        /// Fetches the Text under entity once, and fetches it again if the cached one was
        /// destroyed. Templates without a Text get no label.
        /// </summary>
        protected void FillText(string txt)
        {
            if (_markText == null)
            {
                _markText = entity.GetComponentInChildren<Text>();
            }
            if (_markText == null)
            {
                return;
            }
            if (!_markText.text.Equals(txt))
            {
                _markText.text = txt;
            }
        }

        /// <summary>
        /// Instantiates under this object with neutral scale and rotation. A zero rectSize keeps
        /// the template size, and both anchors go to the pivot of anchorType; UpperRight gives
        /// (1,1), so anchorOffset is measured from that corner.
        /// </summary>
        GameObject CreatePoint(GameObject template)
        {
            GameObject go = Instantiate(template, transform);
            go.transform.SetAsLastSibling();
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rectSize != Vector2.zero)
            {
                rt.sizeDelta = rectSize;
            }
            rt.anchoredPosition = anchorOffset;
            rt.anchorMin = rt.anchorMax = Text.GetTextAnchorPivot(anchorType);
            return go;
        }

        /// <summary>
        /// Point uses prefab slot 0, PointNum slot 2, and Tiny PointNum slot 1. These come from
        /// MarkMgr's loaded list while playing and are loaded directly in edit mode; other types
        /// get null.
        /// </summary>
        public static GameObject GetMarkGo(MarkType typ,MarkStatus status)
        {
            switch (typ)
            {
                case MarkType.Point:
                    return Application.isPlaying
                        ? MarkMgr.Inst.defaultMark[0]
                        : Loader.UIPrefabLoader(MarkMgr.MarkPrefab[0]);
                
                case MarkType.PointNum when status != MarkStatus.Tiny:
                    return Application.isPlaying
                        ? MarkMgr.Inst.defaultMark[2]
                        : Loader.UIPrefabLoader(MarkMgr.MarkPrefab[2]);
                
                case MarkType.PointNum:
                    return Application.isPlaying
                        ? MarkMgr.Inst.defaultMark[1]
                        : Loader.UIPrefabLoader(MarkMgr.MarkPrefab[1]);
                
                default:
                    return null;
            }
        }

        /// <summary>
        /// Awake also calls this, so the realized look starts equal to the configured one and the
        /// button is found.
        /// </summary>
        private void OnValidate()
        {
            realMarkType = markTyp;
            realMarkStatus = markStatus;
            if (button == null)
            {
                button = transform.GetComponent<Button>();
            }
        }

        private void Awake()
        {
            // AwakeMark runs first so that subclasses can set id or other fields before the sync.
            AwakeMark();
            OnValidate();
            if (button != null)
            {
                button.onClick.AddListener(Click);
            }
        }

        private void OnEnable()
        {
            // Refreshes before subscribing, so the badge is correct when shown even with no
            // message pending.
            Refresh();
            EnableMark();
            AddEventListener();
        }

        private void OnDisable()
        {
            DisableMark();
            RemoveEventListener();
        }

        protected virtual void AwakeMark()
        {
            
        }

        protected virtual void EnableMark()
        {
            
        }

        protected virtual void DisableMark()
        {
            
        }
        
        /// <summary>
        /// This must match RemoveEventListener; overrides that skip base lose these shared
        /// subscriptions.
        /// </summary>
        protected virtual void AddEventListener()
        {
            foreach (var kv in eventDic)
            {
                if ((refreshType & kv.Key) != 0)
                {
                    Messenger.AddListener(kv.Value, Refresh);
                }
            }

            if ((refreshType & MarkRefreshTyp.ConvMsgUpdate) != 0)
            {
                Messenger<int, bool>.AddListener("UpdateConvMsg", OnConvMsgUpdate);
                Messenger<int>.AddListener("ReadConvMsg", OnConvMsgRead);
            }

            // These two are subscribed whatever refreshType says.
            Messenger.AddListener(nameof(MSG.MSG_RefreshAllMark), Refresh);
            Messenger<List<int>>.AddListener(nameof(MSG.MSG_RefrehMarkItem), DesignateRefresh);
        }
        
        protected virtual void RemoveEventListener()
        {
            foreach (var kv in eventDic)
            {
                if ((refreshType & kv.Key) != 0)
                {
                    Messenger.RemoveListener(kv.Value, Refresh);
                }
            }
            
            if ((refreshType & MarkRefreshTyp.ConvMsgUpdate) != 0)
            {
                Messenger<int, bool>.RemoveListener("UpdateConvMsg", OnConvMsgUpdate);
                Messenger<int>.RemoveListener("ReadConvMsg", OnConvMsgRead);
            }
            
            Messenger.RemoveListener(nameof(MSG.MSG_RefreshAllMark), Refresh);
            Messenger<List<int>>.RemoveListener(nameof(MSG.MSG_RefrehMarkItem), DesignateRefresh);
        }

        void OnConvMsgUpdate(int convId, bool isNewMsg)
        {
            if (isNewMsg)
            {
                Refresh();
            }
        }

        void OnConvMsgRead(int convId)
        {
            Refresh();
        }

        /// <summary>
        /// Refreshes only when the broadcast list holds this id; id 0 means unbound and never
        /// matches.
        /// </summary>
        public void DesignateRefresh(List<int> Ids)
        {
            if (Ids.Contains(id) && id != 0)
            {
                Refresh();
            }
        }

        private void Update()
        {
            // With UpdatePerSec set, refreshes once a second has passed since _lastUpdateTime was
            // last stamped.
            if (Time.time - _lastUpdateTime >= 1 && (refreshType & MarkRefreshTyp.UpdatePerSec) != 0)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Stamps the time used by the per-second check in Update.
        /// </summary>
        public virtual void Refresh()
        {
            _lastUpdateTime = Time.time;
            MarkMgr.Inst.MarkVisible(this);
        }

        /// <summary>
        /// Records through MarkMgr and redraws this badge, then broadcasts the configured parent
        /// ids so parent marks recompute through DesignateRefresh.
        /// </summary>
        public virtual void Record()
        {
            MarkMgr.Inst.RecordMark(this);
            Refresh();
            var parentIds = CfgDataCollection.GetMarkMiscCfg().GetAllMarkParent(id);
            if (parentIds != null)
            {
                Messenger<List<int>>.Broadcast(nameof(MSG.MSG_RefrehMarkItem), parentIds);
            }
        }

        float _lastClickTime;
        private float _lastUpdateTime;
        private Type _lastValType;
        const float ClickInterval = 0.5f;
        /// <summary>
        /// Ignored when MarkMgr is absent or within 0.5 s of the last accepted click, measured in
        /// real time so time scale has no effect. Clicks at 10.0 and 10.3 record once, and a third
        /// at 10.6 records again.
        /// </summary>
        protected void Click()
        {
            if (!MarkMgr.Exist()) return;
            if (Time.realtimeSinceStartup - _lastClickTime < ClickInterval)
            {
                return;
            }
            _lastClickTime = Time.realtimeSinceStartup;
            Record();
        }
    }
}

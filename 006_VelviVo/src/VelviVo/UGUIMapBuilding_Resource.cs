/*
 * Drives a resource base on the map. It produces resource over time from the last collect time and
 * caps the amount at a capacity that is raised while an acceleration for that resource type is
 * active. It shows a collect prompt once the amount reaches a per-type threshold, and a one-second
 * timer, starting two seconds after enable, refreshes the amount and the prompt. Tapping while the
 * prompt is shown collects from every base of the same type in one blocked server request. Each
 * base moves its clock and rerolls its type, and per-base callbacks run with the amounts the
 * server returns. When the saved defeat marker names this base, SetBuildingData starts an appear
 * animation: the base is hidden, a destruction effect is shown, the extra box is collected, and
 * the base fades back in, while a static list of instance ids tracks which bases are
 * mid-animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using DG.Tweening;
using UIBinding;
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VelviVo
{
    public class UGUIMapBuilding_Resource : UGUIMapBuilding
    {
        /// <summary>
        /// Instance ids of bases currently in the appear animation. The list is static so that
        /// DoingAppearTween can tell whether any base on the map is animating. Ids are added in
        /// PlayTween and removed when the lift tween completes, on disable, or in StopAppearTween.
        /// </summary>
        private static List<int> TweeningObjects = new List<int>();
        #region
        /// <summary>
        /// Payload sent for each base in CollectAll, keyed by PosId. The callback is kept out of
        /// the JSON and runs when the server reports that base's collected amount.
        /// </summary>
        public class CollectResourceRequestData
        {
            public string PosId { get; set; }
            public int ResId { get; set; }
            /// <summary>
            /// Server timestamp taken at the moment of collection.
            /// </summary>
            public double CollectTime { get; set; }
            /// <summary>
            /// The type this base rolled for its next production cycle.
            /// </summary>
            public string NextResType { get; set; }

            [JsonIgnore]
            public Action<int> OnCollectSuccess { get; set; }
        }

        #endregion

        #region
        public Image buildingSprite;
        public CanvasGroup buildingRoot;
        
        public string Name
        {
            get
            {
                return _privateNameProperty.GetValue();
            }
            set
            {
                _privateNameProperty.SetValue(value);
            }
        }
        public string Icon
        {
            get
            {
                return _privateIconProperty.GetValue();
            }
            set
            {
                _privateIconProperty.SetValue(value);
            }
        }

        public bool IsNameVisible
        {
            get
            {
                return _privateIsNameVisibleProperty.GetValue();
            }
            set
            {
                _privateIsNameVisibleProperty.SetValue(value);
            }
        }

        public bool IsShowPrompt
        {
            get
            {
                return _privateIsShowPromptProperty.GetValue();
            }
            set
            {
                _privateIsShowPromptProperty.SetValue(value);
            }
        }

        public bool IsAccelerating
        {
            get
            {
                return _privateIsAcceleratingProperty.GetValue();
            }

            set
            {
                _privateIsAcceleratingProperty.SetValue(value);
            }
        }

        public int ResourceAmount
        {
            get
            {
                return _privateResourceAmountProperty.GetValue();
            }

            set
            {
                _privateResourceAmountProperty.SetValue(value);
            }
        }

        /// <summary>
        /// Reads the live building data, so after a collect it returns the newly rolled type.
        /// </summary>
        public string ResourceType
        {
            get
            {
                return buildingData.ResourceType;
            }
        }

        public MapBuilding_Boss BuildingData
        {
            get
            {
                return buildingData;
            }
        }

        private readonly UIBinding.Property<string> _privateNameProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateIsNameVisibleProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsShowPromptProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.BoolProperty _privateIsAcceleratingProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.IntProperty _privateResourceAmountProperty = new UIBinding.IntProperty();

        /// <summary>
        /// Seconds for the fade and the scale of the appear animation; the bounce runs up and back
        /// in half this time each way.
        /// </summary>
        public float appearTweenDuration = 1f;
        #endregion

        #region 生命周期回调
        private void OnDisable()
        {
            // Cleared so that NeedPlay can report true again once the base is re-enabled.
            _alreadyPlay = false;
            CancelInvoke();
            TweeningObjects.Remove(this.gameObject.GetInstanceID());
            // Cancels the appear coroutine, destroys any destruction effect and shows the base
            // fully, so a disabled base is not left half-animated.
            StopAppearTween();
        }
        private void OnEnable()
        {
             // While an appear animation is pending, the accelerating icon is left alone;
             // PlayTween refreshes it after the effect.
             if (!NeedPlay)
             {
                RefreshAccelerating();
             }
            // The first production tick comes after two seconds, then one follows every second;
            // the string must match the method name ProduceResource.
            InvokeRepeating("ProduceResource", 2f, 1);
        }
        #endregion

        #region and UI
        public override void SetBuildingData(MapBuilding building)
        {
            // The direct cast throws if the base is given anything other than a MapBuilding_Boss.
            var bossData = (MapBuilding_Boss)building;
            buildingData = bossData;
            // Production settings (interval, amount, capacities and the pool of next types) are
            // looked up by the building's MatchLevel.
            resProduceData = CfgDataCollection.GetMapResourceProduceMgr().GetResourcesProduceData(this.buildingData.MatchLevel);
            Icon = UIDataUtils.GetCostSprite(buildingData.ResourceType, false);
            Name = LocalizeUtils.GetResourceBaseName(bossData.PosId);
            // Called after the data is set because NeedPlay compares the defeat marker with this
            // base's PosId.
            TryPlayAppearTween();
        }

        private void RefreshAccelerating()
        {
            // Without production data the accelerating icon stays off.
            if (resProduceData != null)
            {
                int accId = ProgressAccProfile.GetAccelerateId(this.buildingData.ResourceType);
                IsAccelerating = ProfileMgr.ProgressAccProfile.IsAccelerating(accId, MonoSingleton<TimeManager>.Inst.ServerTimestamp);
                return;
            }
            IsAccelerating = false;
        }
        /// <summary>
        /// Hidden mode keeps the object active but makes it fully transparent and hides the name.
        /// </summary>
        private void InitDisplay(bool visiable)
        {
            IsNameVisible = visiable;
            if (buildingRoot)
            {
                buildingRoot.alpha = visiable ? 1 : 0;
            }
        }
        #endregion

        #region 内部逻辑

        /// <summary>
        /// Returns vcapacity while an acceleration for resType is active at the current server
        /// timestamp, otherwise capacity; both values come from this.resProduceData.
        /// </summary>
        private int GetRealtimeCapacity(Map_ResourcesProduceData produceData, string resType)
        {
            int accId = ProgressAccProfile.GetAccelerateId(resType);
            var isCapacityAccelerate = ProfileMgr.ProgressAccProfile.IsAccelerating(accId, MonoSingleton<TimeManager>.Inst.ServerTimestamp);
            int curMaxRes;
            if (!isCapacityAccelerate)
            {
                curMaxRes = this.resProduceData.capacity;
            }
            else
            {
                
                curMaxRes = this.resProduceData.vcapacity;
            }

            return curMaxRes;
        }

        //每个物体单独计时器
        private void ProduceResource()
        {
            //产生资源
            resourceAmount = GetCurrentResourceAmount();
            // The amount is clamped to the current cap on every tick, so when an acceleration
            // lapses, the shown amount drops to the normal capacity.
            int curMaxRes = GetRealtimeCapacity(resProduceData, buildingData.ResourceType);
            
            if (resourceAmount > curMaxRes)
            {
                resourceAmount = curMaxRes;
            }
            ResourceAmount = resourceAmount;

            int minPromptVal = 0;
            // Gold and T1 have their own prompt thresholds in app config; every other type shares
            // one threshold.
            if (buildingData.ResourceType == "gold")
            {
                minPromptVal = CfgDataCollection.GetAppCfgData().PromptCollectGoldVal;
            }
            else if (buildingData.ResourceType == "T1")
            {
                minPromptVal = CfgDataCollection.GetAppCfgData().PromptCollectChipVal;
            }
            else
            {
                minPromptVal = CfgDataCollection.GetAppCfgData().PromptCollectOtherVal;
            }
            
            // While the name is hidden, as during the appear animation, the prompt stays off
            // whatever the amount.
            if (!IsNameVisible)
            {
                IsShowPrompt = false;
                return;
            }

            // For example, with a threshold of 100, a stored 120 shows the prompt and a stored 99
            // does not.
            IsShowPrompt = resourceAmount >= minPromptVal;
        }
        public int GetCurrentResourceAmount()
        {
            int perSecResAmount;
            return GetCurrentResourceAmountDetail(out perSecResAmount);
        }
        /// <summary>
        /// CalcProduceAmount fills the out value, and CollectResource uses it as seconds per unit
        /// when it moves the collect time.
        /// </summary>
        private int GetCurrentResourceAmountDetail(out int produceOneNeedSeconds)
        {
            return CalcBuildingProduceAmount(buildingData, resProduceData, out produceOneNeedSeconds);            
        }

        /// <summary>
        /// Static, so it can be called without an instance. The acceleration profile turns the time
        /// since LastCollectTime into units using the configured interval and amount.
        /// </summary>
        public static int CalcBuildingProduceAmount(MapBuilding_Boss buildingData, Map_ResourcesProduceData cfgProduceData, out int produceOneNeedSeconds)
        {
            double nowSecond = MonoSingleton<TimeManager>.Inst.ServerTime;
            int accId = ProgressAccProfile.GetAccelerateId(buildingData.ResourceType);
            return ProfileMgr.ProgressAccProfile.CalcProduceAmount(
                accId,
                buildingData.LastCollectTime,
                MonoSingleton<TimeManager>.Inst.ServerTime,
                cfgProduceData.interval,
                cfgProduceData.amount, out produceOneNeedSeconds
                );
        }
        private bool IsResourceDialogActive()
        {
            var dlg = PageMgr.GetExistedPage("MapDialog_Resource");
            return dlg != null && dlg.Shown;
        }

        public void OnTapBuilding()
        {
            if (MonoSingleton<UGUIMapController>.Inst.IsBlockBuildingTap())
            {
                return;
            }
            // With the prompt shown a tap collects; without it, the tap opens the resource bubble
            // for this base.
            if (IsShowPrompt)
            {
                // TryCollectRes recomputes the amount and shows a tip when nothing is ready, so a
                // stale positive amount cannot start an empty collect.
                if (resourceAmount > 0 && TryCollectRes())
                {
                    CollectAll();
                }
            }
            else
            {
                UnitsAudioHelper.PlayUIClip("ClickBuilding");
                MonoSingletonAC<BubbleManager>.Inst.Show("MapDialog_Resource", BubbleDirection.Down, PageParam.Hash("building", this));
            }
        }

        #region CollectResource
        /// <summary>
        /// Only bases whose type before the reroll matches this base's type go through
        /// CollectResource, which moves their clock and rerolls their type, and are sent.
        /// That includes this base itself.
        /// </summary>
        public void CollectAll()
        {
            // Each matching base adds one entry keyed by its PosId; bases with nothing to collect
            // return null and are left out.
            var buildings = MonoSingleton<UGUIMapBuildingMgr>.Inst.Buildings;
            var requestIds = new Dictionary<string, CollectResourceRequestData>();
            var collectType = buildingData.ResourceType;
            foreach (var building in buildings)
            {
                var resBuilding = building as UGUIMapBuilding_Resource;
                // The type is checked before CollectResource rerolls it, so only bases of the
                // collected type are reset and sent.
                if (resBuilding != null && resBuilding.buildingData.ResourceType == collectType)
                {
                    var requestData = resBuilding.CollectResource();
                    if (requestData != null)
                    {
                        requestIds.Add(requestData.PosId, requestData);
                    }
                }
            }

            PlayCollectResourceAudioClip(buildingData.ResourceType);

            // All bases go out in one request. The PosId-to-payload map is serialized as JSON, and
            // the callbacks are left out of it.
            var t = Client.BlockedRequest("MapLogic:CollectResource", JsonConvert.SerializeObject(requestIds));
            t.OnRequestSuccess(r =>
            {
                // The reply's "#CRA" dictionary maps each PosId to the amount the server granted.
                // Each entry runs that base's callback with its amount, and keys not in the
                // request are skipped.
                foreach (var item in (Dictionary<string, object>)r.TryGetDictionary("#CRA"))
                {
                    CollectResourceRequestData crrData;
                    if (requestIds.TryGetValue(item.Key, out crrData))
                    {
                        crrData.OnCollectSuccess?.Invoke(int.Parse(item.Value.ToString()));
                    }
                }
            });
        }

        public bool TryCollectRes()
        {
            int perSecs;
            resourceAmount = GetCurrentResourceAmountDetail(out perSecs);
            // Below one unit the collect is refused with a red tip; gold uses its own message, and
            // other types name the resource in the text.
            if (resourceAmount < 1)
            {
                var costTypeName = LocalizeUtils.GetCostTypeName(this.buildingData.ResourceType);
                string txt;
                if(this.buildingData.ResourceType == "gold")
                {
                    txt = LanguageManager.GetValue("GoldInProducing");
                }
                else
                {
                    txt = LanguageManager.GetValue("InProcessing", costTypeName);
                }
                MonoSingletonAC<TipsMgr>.Inst.Create(txt, UIDataUtils.RED_TXT_COLOR);
                return false;
            }
            return true;
        }
        private CollectResourceRequestData CollectResource()
        {
            int perSecResAmount;
            resourceAmount = GetCurrentResourceAmountDetail(out perSecResAmount);
            if (resourceAmount < 1)
            {
                return null;
            }
            double now = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            int curMaxRes = GetRealtimeCapacity(resProduceData, buildingData.ResourceType);
            // At or above the cap the clock restarts at now, so time spent beyond the cap is
            // dropped.
            if (resourceAmount >= curMaxRes)
            {
                resourceAmount = curMaxRes;
                buildingData.LastCollectTime = now;
            }
            else
            {
                // Below the cap, only the time spent producing the collected units is consumed, so
                // partial progress toward the next unit carries over. For example, LastCollectTime
                // 1000 with 5 units at 10 seconds each gives 1050, limited to no later than now.
                double virtualLastTime = buildingData.LastCollectTime + resourceAmount * perSecResAmount;
                virtualLastTime = virtualLastTime < now ? virtualLastTime : now;
                buildingData.LastCollectTime = virtualLastTime;
            }
            //重置资源产能

            var oldResourceType = this.buildingData.ResourceType;
            // The next type is rolled from the config before the payload is built. The payload
            // carries the new type, while the callback keeps the old one for analytics and the
            // fly-in icons.
            buildingData.ResourceType = resProduceData.GetRandomResources();
            //请求 
            var data = new CollectResourceRequestData()
            {
                PosId = buildingData.PosId,
                ResId = buildingData.MatchLevel,
                CollectTime = now,
                NextResType = buildingData.ResourceType,
                OnCollectSuccess = (realCollectResourceAmount) =>
                {
                    GA.GameAnalysis.Reward_CollectResource(new ResCost(oldResourceType, realCollectResourceAmount));
                    // The prompt is cleared only once the server confirms the amount.
                    IsShowPrompt = false;
                    if (MonoSingleton<UGUICollectionResAnimMgr>.Exist())
                        MonoSingleton<UGUICollectionResAnimMgr>.Inst.CollectAt(oldResourceType, realCollectResourceAmount, transform.position);//收集飞图标
                }
            };
            // The local amount drops to zero at once; the next tick recomputes it from the moved
            // clock.
            resourceAmount = 0;
            return data;
        }

        private void PlayCollectResourceAudioClip(string resourceType)
        {
            CostCategory category = ResHelper.GetCostCategory(resourceType);
            string audioClip = string.Empty;
            switch (category)
            {
                case CostCategory.Gold:
                    audioClip = "CollectResGold";
                    break;
                case CostCategory.Parts:
                    audioClip = "CollectResPart";
                    break;
                case CostCategory.EliteChip:
                    audioClip = "CollectResChip";
                    break;
                case CostCategory.DrivingPart:
                    audioClip = "CollectResPrototypeModule";
                    break;
                // Categories with no mapped sound log an error and play nothing.
                default:
                    {
                        Debug.LogError(category.ToString() + " not config audioclip");
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(audioClip))
            {
                UnitsAudioHelper.PlayUIClip(audioClip);
            }
        }

        #endregion

        #region 动画播放
        private MapBuilding_Boss buildingData;
        private Map_ResourcesProduceData resProduceData;
        private int resourceAmount;
        /// <summary>
        /// True only when the animation has not yet played and the saved defeat marker equals this
        /// base's PosId.
        /// </summary>
        private bool NeedPlay
        {
            get
            {
                if(_alreadyPlay == true)
                {
                    return false;
                }
                // Reads the position of the last defeated boss from game-scoped saved data; an
                // empty value means no boss.
                string PosId = SGData.GetString("DefeateBoss", string.Empty, SGData.DataScope.Game);
                return !string.IsNullOrEmpty(PosId) && this.buildingData != null && PosId == this.buildingData.PosId;
            }
        }

        private bool _needPlay;
        private bool _alreadyPlay = false;
        /// <summary>
        /// Destruction effect instance, created in PlayTween and destroyed when the tween ends or
        /// is stopped.
        /// </summary>
        private GameObject destroyBuilding = null;


        private void StopAppearTween()
        {
            // Stopping by name matches the way TryPlayAppearTween starts this coroutine by name.
            this.StopCoroutine("PlayAppearTween");
            TweeningObjects.Remove(this.gameObject.GetInstanceID());
            if (destroyBuilding != null)
            {
                UnityEngine.GameObject.DestroyObject(destroyBuilding);
                destroyBuilding = null;
            }
            InitDisplay(true);
        }

        private void TryPlayAppearTween()
        {
            // Coroutines cannot start on an inactive object, so an inactive base skips the
            // animation here.
            if (gameObject.activeInHierarchy)
                this.StartCoroutine("PlayAppearTween");
        }

        private IEnumerator PlayAppearTween()
        {
            if (NeedPlay)
            {
                // Waits half a second, then waits until the mission-complete animation has
                // finished before taking over.
                yield return Yielders.GetWaitForSeconds(0.5f);
                while (UGUICollectionResAnimMgr.IsMissionCompleteAnimFinished == false)
                {
                    yield return null;
                }
                // Skips the tween if this object is already listed as animating, so it does not
                // run twice.
                if (TweeningObjects.Contains(this.gameObject.GetInstanceID()) == false)
                {
                    _alreadyPlay = true;
                    this.StartCoroutine(PlayTween());
                }
            }
            else
            {
                // No animation is needed, so the base is shown at once and the accelerating icon
                // is set.
                InitDisplay(true);
                RefreshAccelerating();
            }
            yield return null;
        }
        public static bool DoingAppearTween
        {
            get
            {
                return TweeningObjects.Count > 0;
            }
            
        }

        private IEnumerator PlayTween()
        {
            // Waits one frame before hiding the base.
            yield return null;
            if (this.buildingRoot)
            {
                TweeningObjects.Add(this.gameObject.GetInstanceID());
                IsNameVisible = false;
                IsShowPrompt = false;
                //播放完显示基地名
                buildingRoot.alpha = 0f;
                if (this.buildingData != null)
                {
                    if (destroyBuilding == null)
                    {
                        // The effect is parented next to this base, so fading buildingRoot does
                        // not hide it.
                        destroyBuilding = UnityEngine.GameObject.Instantiate(Loader.UIPrefabLoader("UIMapBuilding_BossDestroy"));
                        destroyBuilding.transform.SetParent(this.transform.parent, true);
                        destroyBuilding.transform.position = this.transform.position;
                        destroyBuilding.transform.localScale = Vector3.one;
                    }
                    
                    
                    
                    yield return new WaitForSeconds(1f);
                    //播放完成再刷新加速图标，不然动画中途也会显示加速
                    RefreshAccelerating();

                    //尝试收取动画过后的多余资源
                    var profile = ProfileMgr.MapBuildingProfile;
                    // Starts collecting the extra box and waits frame by frame until the profile
                    // reports that collection is done.
                    profile.TryReceiveExtraBox();
                    while (profile.IsReceivingExtraBox)
                    {
                        yield return Yielders.EndOfFrame;
                    }

                    //收取动画之后等会
                    yield return new WaitForSeconds(1f);
                    UnityEngine.GameObject.Destroy(this.destroyBuilding);
                    destroyBuilding = null;
                }
                
                // The fade, the scale from 0 to 1 and the lift run together. The name returns and
                // the id is removed only when the lift completes.
                buildingRoot.DOFade(1f, appearTweenDuration);
                var tmpScale = 0f;
                DOTween.To(
                    () => tmpScale,
                    x =>
                    {
                        tmpScale = x;
                        buildingSprite.transform.localScale = Vector3.one * tmpScale;
                    },
                    1f,
                    appearTweenDuration);
                // Two yoyo loops of half the duration each move the sprite up to local y 60 and
                // back, matching the fade length.
                buildingSprite.rectTransform.DOLocalMoveY(60f, appearTweenDuration * 0.5f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
                {
                    IsNameVisible = true;
                    TweeningObjects.Remove(this.gameObject.GetInstanceID());
                });

                if (this.buildingData != null)
                {
                    // PosId is copied now so the delayed tip uses the position captured at this
                    // moment.
                    string posId = this.buildingData.PosId;
                    // After a delay of 1, shows the captured-base tip and clears the tutorial's
                    // new-resource-base flag.
                    MonoSingletonAC<Dravinix.Invoker>.Inst.InvokeDelay(() =>
                    {
                        var resName = LocalizeUtils.GetResourceBaseName(posId);
                        var str = LanguageManager.GetValue("CaptureResourceBase", resName);
                        MonoSingletonAC<TipsMgr>.Inst.Create(str, UIDataUtils.GREEN_TXT_COLOR);
                        if (ProfileMgr.TutorialProfile.NewTriggerResourceBase)
                            ProfileMgr.TutorialProfile.NewTriggerResourceBase = false;
                    }, 1);
                }
            }
        }
        #endregion
        #endregion
    }
}

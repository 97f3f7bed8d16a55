/*
 * Owns the map's cloud layer. On Start it instantiates the cloud prefab under itself, groups every
 * Image whose name ends in a configured cloud key into Clouds, and gives each one a CustomButton
 * with no visual transition. Refresh runs on Start and on every UserProfileUpdate message. It
 * walks the cloud configs by UnlockOrder, fills one MapCloudItem per still-locked position, and
 * lets only the first N of them show info, N being what the player's level allows. It then hides
 * the clouds of unlocked positions, fading them out when a profile update triggered the refresh.
 * The static Inst is what the items use to find their UI objects.
 */
using System.Linq;

namespace Dravinix
{
    using System.Collections.Generic;
    using CustomUI;
    using DG.Tweening;
    using UIBinding;
    using UnityEngine;
    using UnityEngine.UI;
    using VelviVo;

    public class MapCloudMgr : MonoBehaviourContext
    {
        public GameObject cloudPrefab;

        public Transform itemParent;

        public Collection<MapCloudItem> ItemList { get; } = new Collection<MapCloudItem>();

        public GameObject CloudParent { get; private set; }
        public readonly Dictionary<string, List<Image>> Clouds = new Dictionary<string, List<Image>>();
        
        public bool CanRefreshCloud { get; set; } = true;

        public static MapCloudMgr Inst { get; private set; }

        private void Awake()
        {
            // Inst is set in Awake so the items can reach the manager before Start runs.
            Inst = this;
            Messenger.AddListener("UserProfileUpdate", Refresh);
        }

        private void Start()
        {
            InitClouds();
            // The first refresh passes false, so clouds of positions that are already unlocked are
            // hidden at once without a fade.
            Refresh(false);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
        }

        public void InitClouds()
        {
            CloudParent = Instantiate(cloudPrefab, transform);
            // As the first sibling it is drawn behind the manager's other UI children.
            CloudParent.transform.SetAsFirstSibling();
            CloudParent.transform.localPosition = Vector3.zero;
            Clouds.Clear();
            // One list per configured key, so HasCloud and SetActive can index Clouds for every
            // configured key even when the prefab has no matching images.
            foreach (var cfg in CfgDataCollection.GetMapCloudCfgData().CloudConfigs)
            {
                Clouds[cfg.Key] = new List<Image>();
            }

            var images = CloudParent.GetComponentsInChildren<Image>(true);
            foreach (var image in images)
            {
                // The key is the part after the last underscore, lower-cased; e.g. an image named
                // Cloud_01_A3 goes into the list for "a3". Images whose suffix is not a configured
                // key get no button.
                var nameParts = image.gameObject.name.Split('_');
                var name = nameParts[nameParts.Length - 1].ToLower();
                if (Clouds.TryGetValue(name, out var list))
                {
                    list.Add(image);
                    
                    var button = image.gameObject.GetOrAddComponent<CustomButton>();
                    button.targetGraphic = image;
                    button.hasTween = false;
                    // With tweening off and no Selectable transition, the button changes no
                    // visuals; cloud colors come only from the tweens in MapCloudItem and
                    // SetActive.
                    button.transition = Selectable.Transition.None;
                }
            }
        }

        /// <summary>
        /// Parameterless overload for the message listener, so refreshes from profile updates
        /// always fade.
        /// </summary>
        private void Refresh()
        {
            Refresh(true);
        }
        
        private void Refresh(bool doAnim)
        {
            int i = 0;
            var sortedCfg = CfgDataCollection.GetMapCloudCfgData().GetAllCloudConfigs().OrderBy(o => o.UnlockOrder);
            // count is how many locked positions, in unlock order, may show info at this level;
            // idx counts only locked positions, so e.g. count 2 with locked p3, p4, p5 gives
            // showInfo true, true, false.
            var count = CfgDataCollection.GetMapCloudCfgData().GetCanSeeUnLockCloudCnt(Dravinix.Singleton<UserProfile>.Inst.Level);
            var idx = 0;
            foreach (var cfg in sortedCfg)
            {
                if (!ProfileMgr.MapBuildingProfile.IsCloudUnlock(cfg.PosId))
                {
                    // A missing key leaves cloud null, which makes Init log an error and return.
                    Clouds.TryGetValue(cfg.PosId, out var cloud);
                    var item = UIBindingHelper.GetItem<MapCloudItem>(i++, ItemList);
                    item.Init(cfg, cloud, idx < count);
                    idx++;
                }
            }

            PageHepler.RemoveMoreoutItem(i, ItemList);

            // With CanRefreshCloud false the items are still rebuilt, but cloud visibility is left
            // as it is.
            if (CanRefreshCloud)
            {
                foreach (var cfg in Clouds)
                {
                    var active = !ProfileMgr.MapBuildingProfile.IsCloudUnlock(cfg.Key);
                    SetActive(cfg.Key, active, doAnim);
                }
            }
        }

        /// <summary>
        /// Walks locked positions in the same order as Refresh, so index i reaches the item Refresh
        /// filled. Returns the PositionIndex of the first item allowed to show info and sets posId,
        /// or returns -1 with posId empty when no item qualifies.
        /// </summary>
        public int GetFirstLockedCloudIndex(out string posId)
        {
            posId = string.Empty;
            
            int i = 0;
            var sortedCfg = CfgDataCollection.GetMapCloudCfgData().GetAllCloudConfigs().OrderBy(o => o.UnlockOrder);
            foreach (var cfg in sortedCfg)
            {
                if (!ProfileMgr.MapBuildingProfile.IsCloudUnlock(cfg.PosId))
                {
                    var item = UIBindingHelper.GetItem<MapCloudItem>(i++, this.ItemList);
                    if (item.ShowCloudInfo)
                    {
                        posId = item.PosId;
                        return item.PositionIndex;
                    }
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Position of "b1" among the locked positions in unlock order, counting only locked ones;
        /// e.g. locked a, c, b1 gives 2. Returns -1 when b1 is unlocked or not configured.
        /// </summary>
        public int GetBossCloudIndex()
        {
            int i = 0;
            var sortedCfg = CfgDataCollection.GetMapCloudCfgData().GetAllCloudConfigs().OrderBy(o => o.UnlockOrder);
            foreach (var cfg in sortedCfg)
            {
                if (!ProfileMgr.MapBuildingProfile.IsCloudUnlock(cfg.PosId))
                {
                    if (cfg.PosId == "b1")
                    {
                        return i;
                    }

                    i++;
                }
            }

            return -1;
        }
        
        public bool HasCloud(string posId)
        {
            // The indexer throws KeyNotFoundException for a key that has no configured list.
            return Clouds[posId].Count > 0;
        }
        
        public bool IsActive(string posId)
        {
            // Visibility is read from the first image of the group only.
            return HasCloud(posId) && Clouds[posId][0].gameObject.activeSelf;
        }
        
        public void SetActive(string posId, bool active, bool doAnim = false)
        {
            // Fades only when hiding a visible cloud with doAnim; showing a cloud, or hiding one
            // that is already hidden, applies at once in the else branch.
            if (!active && IsActive(posId) && doAnim)
            {
                var clouds = Clouds[posId];
                // Fades all images together from the first image's color to transparent over 0.5
                // s, then deactivates them. They stay transparent until a later SetActive(true)
                // resets them to white.
                DOTween.To(() => clouds[0].color, color =>
                {
                    foreach (var cloud in clouds)
                    {
                        cloud.color = color;
                    }
                }, Color.clear, 0.5f).onComplete = () =>
                {
                    // The completion re-reads Clouds[posId], so it acts on whatever list holds
                    // that key when the tween ends.
                    foreach (var cloud in Clouds[posId])
                    {
                        cloud.gameObject.SetActive(active);
                        if (active)
                        {
                            cloud.color = Color.white;
                        }
                    }
                };
            }
            else
            {
                foreach (var cloud in Clouds[posId])
                {
                    cloud.gameObject.SetActive(active);
                    if (active)
                    {
                        cloud.color = Color.white;
                    }
                }
            }
        }

        public GameObject GetCloudClickGameObject(int index)
        {
            // The index is a child position under itemParent, so item views must be laid out in
            // item order; the search also includes inactive objects.
            return itemParent.GetChild(index).GetComponentInChildren<Button>(true).gameObject;
        }
        
        public GameObject GetCloudSpecialIconGameObject(int index)
        {
            // Find looks only at direct children of the item view for SpecialIcon.
            return itemParent.GetChild(index).transform.Find("SpecialIcon").gameObject;
        }
    }
}

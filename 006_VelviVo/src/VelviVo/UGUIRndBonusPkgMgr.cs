/*
 * Keeps one map package object per position id in the player's random bonus dictionary, created
 * from the "UIRndBonusPkg" prefab and placed at that id's map position. Refresh runs on Start and
 * again whenever the profile-update or package-received message fires. It creates or updates items
 * for positions whose random cloud is unlocked, then destroys items whose id is no longer in the
 * dictionary. Listeners are added in Construct and removed in Release.
 */
using System.Collections.Generic;
using UnityEngine;
using Dravinix;

namespace VelviVo
{
    public class UGUIRndBonusPkgMgr : MonoSingleton<UGUIRndBonusPkgMgr>
    {
        private GameObject _rndBonusPkgPrefab;
        private Transform trans;

        protected override void Release()
        {
            RemoveListener();
        }

        protected override void Construct()
        {
            trans = transform;

            AddListener();
        }

        private void Start()
        {
            Refresh();
        }

        private void Refresh()
        {
            Dictionary<string, int> bonusDic = ProfileMgr.RndBonusPkgProfile.BonusDic;

            // Items already present get fresh data through SetData on every refresh; positions
            // that are still locked get no item.
            foreach (var kv in bonusDic)
            {
                if (ProfileMgr.MapBuildingProfile.IsRndCloudUnlock(kv.Key))
                {
                    GameObject item = FindOrCreateItem(kv.Key);

                    if (item != null)
                    {
                        item.GetComponent<UGUIRndBonusPkg>().SetData(kv.Key, kv.Value);
                    }
                }
            }

            // Stale ids are gathered first because bonusItemDic cannot be changed while it is
            // being enumerated.
            List<string> tmp = new List<string>();
            foreach (var kv in bonusItemDic)
            {
                if (!bonusDic.ContainsKey(kv.Key))
                {
                    tmp.Add(kv.Key);
                }
            }

            foreach (var curPosId in tmp)
            {
                Destroy(bonusItemDic[curPosId]);
                bonusItemDic.Remove(curPosId);
            }
        }

        private GameObject FindOrCreateItem(string posId)
        {
            GameObject item = null;
            // Only a missing entry creates an object. A failed position lookup or prefab load
            // returns null and caches nothing, so the next Refresh tries again.
            if (!bonusItemDic.TryGetValue(posId, out item))
            {
                Vector3 pos = Vector3.zero;
                if (!MapBuildingPosMgr.Inst.TryGetPos(posId, out pos))
                {
                    Debug.LogError(posId + " 位置不存在");
                    return item;
                }

                item = CreateItemObj();
                if (item != null)
                {
                    item.name = posId;
                    // Parented without keeping world position, then placed at the map position,
                    // shifted by the id's offset in anchored space and given unit scale.
                    item.transform.SetParent(trans, false);
                    item.transform.position = pos;
                    (item.transform as RectTransform).anchoredPosition += GetPosOffset(posId);
                    item.transform.localScale = Vector3.one;

                    bonusItemDic[posId] = item;
                }
            }

            return item;
        }

        private GameObject CreateItemObj()
        {
            GameObject ret = null;

            // The prefab loads once and is reused; if loading fails, it is retried on the next
            // creation.
            if (_rndBonusPkgPrefab == null)
            {
                _rndBonusPkgPrefab = Loader.UIPrefabLoader("UIRndBonusPkg");
            }

            if (_rndBonusPkgPrefab != null)
            {
                ret = Instantiate(_rndBonusPkgPrefab);
            }

            return ret;
        }

        private void AddListener()
        {
            Messenger.AddListener("UserProfileUpdate", Refresh);
            Messenger.AddListener("RndBonusPackageReceived", OnRndBonusPackageReceived);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("UserProfileUpdate", Refresh);
            Messenger.RemoveListener("RndBonusPackageReceived", OnRndBonusPackageReceived);
        }

        private void OnRndBonusPackageReceived()
        {
            Refresh();
        }

        /// <summary>
        /// Ids starting with 'k' are shifted by (100, 160). posId must be non-empty, since its
        /// first character is read.
        /// </summary>
        private Vector2 GetPosOffset(string posId)
        {
            if (posId[0] != 'k')
            {
                return Vector2.zero;
            }
            else
            {
                return new Vector2(100, 160);
            }
        }

        /// <summary>
        /// Maps each position id to its spawned package; its keys decide which items Refresh
        /// destroys.
        /// </summary>
        private Dictionary<string, GameObject> bonusItemDic = new Dictionary<string, GameObject>();
    }
}

/*
 * A tappable random bonus package on the map. The manager calls SetData with the map position id
 * and the bonus id. On tap, the reward is looked up and a receive request is sent for that
 * position. On success, the package plays a collect sound and, when UGUICollectionResAnimMgr
 * exists, a collect animation. It then logs the reward and broadcasts "RndBonusPackageReceived",
 * which makes the manager refresh its packages.
 */
using GA;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;

namespace VelviVo
{
    public class UGUIRndBonusPkg : UGUIMonoContext
    {
        private string _posId;
        private int _bonusId;

        public void OnTapReceive()
        {
            ResCost reward = CfgDataCollection.GetRndBonusPkgCfgData().GetBonus(_bonusId);
            // With no configured reward for the bonus id, nothing is requested.
            if (reward != null)
            {
                ProfileMgr.RndBonusPkgProfile.RecieveBonus(_posId).OnRequestSuccess((t) =>
                {
                    PlayCollectAudioClip(reward.CostType);
                    if (MonoSingleton<UGUICollectionResAnimMgr>.Exist())
                    {
                        MonoSingleton<UGUICollectionResAnimMgr>.Inst.CollectAt(reward.CostType, reward.CostValue, transform.position);
                    }

                    GameAnalysis.Reward_RecieveRndBonusOnMap(reward);

                    Messenger.Broadcast("RndBonusPackageReceived", MessengerMode.DONT_REQUIRE_LISTENER);
                });
            }
        }

        public void SetData(string posId, int bonusId)
        {
            this._posId = posId;
            this._bonusId = bonusId;
        }

        /// <summary>
        /// GOLD and CRYSTAL map to clips; any other category logs an error and plays nothing.
        /// </summary>
        private void PlayCollectAudioClip(string resourceType)
        {
            CostCategory category = ResHelper.GetCostCategory(resourceType);
            string clipName = string.Empty;
            switch (category)
            {
                case CostCategory.GOLD:
                    clipName = "CollectPkgGold";
                    break;
                case CostCategory.CRYSTAL:
                    clipName = "CollectPkgDiamond";
                    break;
                default:
                    Debug.LogError(category + " not config bonus package audioclip");
                    break;
            }

            if (!string.IsNullOrEmpty(clipName))
            {
                UnitsAudioHelper.PlayUIClip(clipName);
            }
        }
    }
}

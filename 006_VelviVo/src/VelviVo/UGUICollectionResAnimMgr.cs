/*
 * Plays map animations for mission victory and resource collection. DisplayMissionCompleteAnim
 * finds a world position by id, clears a static flag and spawns the "MapWinAnim" prefab under this
 * object. The flag is set back when the prefab's MultiTweenManager completes. CollectAt instead
 * shows a reward tip through TipsMgr with an "x" amount label. Create plays the gold sound on
 * every call.
 */
using UnityEngine;
using Dravinix;
using static Loader;

namespace VelviVo
{
    public class UGUICollectionResAnimMgr : MonoSingleton<UGUICollectionResAnimMgr>
    {
        /// <summary>
        /// This is false from the start of a victory animation until its completion callback runs.
        /// If the prefab or its MultiTweenManager is missing, the callback never runs and the flag
        /// stays false.
        /// </summary>
        private static bool isMissionCompleteAnimFinished = true;
        public static bool IsMissionCompleteAnimFinished => isMissionCompleteAnimFinished;

        protected override void Construct()
        {
        }

        protected override void Release()
        {
        }

        public void DisplayMissionCompleteAnim(string posId)
        {
            Vector3 worldPos = Vector3.zero;

            // When the position manager does not exist, the animation spawns at Vector3.zero.
            if (MonoSingleton<MapBuildingPosMgr>.Exist())
                MapBuildingPosMgr.Inst.TryGetPos(posId, out worldPos);
            isMissionCompleteAnimFinished = false;
            var txt = LanguageManager.GetValue("Victory");
            Create(txt,null, worldPos,() =>
            {
                isMissionCompleteAnimFinished = true;
            });
            UnitsAudioHelper.PlayUIClip("WinSound");
        }
        
        private void Create(string txt, string icon, Vector3 startPos,System.Action onFinish = null)
        {
            // A non-null icon chooses the reward-tip path; a null icon chooses the victory prefab.
            if (icon != null)
            {
                MonoSingletonAC<TipsMgr>.Inst.CreateRewardTip(icon, txt, startPos, 0,onFinish);
            }
            else
            {
                GameObject go = (GameObject)Object.Instantiate(UIPrefabLoader("MapWinAnim"));
                if (go != null)
                {
                    Transform transform = go.transform;
                    transform.name = "MapWinAnim";
                    transform.SetParent(base.transform);
                    transform.localScale = Vector3.one;
                    transform.rotation = Quaternion.identity;
                    transform.position = startPos;
                    MultiTweenManager src = transform.GetComponent<MultiTweenManager>();
                    if (src != null)
                    {
                        src.OnComplete = onFinish;
                        src.Play();
                    }
                }
            }

            UnitsAudioHelper.PlayUIClip("CollectResGold");
        }

        public void CollectAt(string resType, int amount, Vector3 position)
        {
            // For example, an amount of 50 gives "x50".
            var txt = "x" + amount;
            string icon = UIDataUtils.GetCostSprite(resType, true);
            Create(txt,icon, position);
        }
    }
}

/*
 * Runs the arrival of a helicopter at an airbase slot. The facility's collider and HUD stay off
 * until the helicopter's landing animation finishes. When the feature is open, the helicopter
 * model is spawned and its propeller sound plays. OnPlaneStop is then run after the landing clip's
 * length, or at once if the arrival was already seen this session. OnPlaneStop enables
 * interaction, freezes the model on the clip's last frame and parents it to the mount point.
 */
using UnityEngine;

namespace Dravinix
{
    // 低保 - 小直升飞机
    public class AirbaseGHostFacility : AirbaseFacility
    {
        public Transform ModelMountPoint;
        public BoxCollider BoxCollider;

        /// <summary>
        /// Left empty, so none of the base facility binding runs for this object.
        /// </summary>
        public override void BindFacility(int facilityId, bool isEnemy, AirbaseFacilityData facilityData)
        {
        }

        private void Start()
        {
            BoxCollider.enabled = false;
            if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
            {
                MonoSingleton<AirbaseFacilityHudMgr>.Inst.ShowGHostHud(false);
            }

            LoadPlane();
        }

        private Animator planeAnimator;
        private void LoadPlane()
        {
            // When the check fails, no model is spawned, and the collider and HUD stay disabled.
            if (!ProfileMgr.AirBaseGHostHouseProfile.CheckGHostOpen(out int cdRemain))
            {
                return;
            }

            var prefab = Loader.EtcUnitPrefabLoader("UH60");
            if (prefab)
            {
                GameObject go = Instantiate(prefab);
                planeAnimator = go.GetComponent<Animator>();

                // A repeat visit in the same session skips the sound and animation and goes
                // straight to the landed state.
                if (ProfileMgr.LocalUserProfile.IsGHostEnteredThisTime())
                {
                    OnPlaneStop();
                    return;
                }

                soundId = UnitsAudioHelper.PlayClip("Propeller", planeAnimator.transform);

                // The landing is assumed to be the first clip on layer 0; OnPlaneStop is scheduled
                // for that clip's length. With no clip, it is called at once.
                planeAnimator.Update(0f);
                var clipInfos = planeAnimator.GetCurrentAnimatorClipInfo(0);
                if (clipInfos.Length > 0)
                {
                    var clip = clipInfos[0].clip;
                    var length = clip.length;
                    // Invoke finds the method by its string name, so renaming OnPlaneStop silently
                    // stops the landing from finishing.
                    Invoke("OnPlaneStop", length);
                }
                else
                {
                    OnPlaneStop();
                }

                ProfileMgr.LocalUserProfile.RecordGHostEntered();
            }
        }

        private void OnPlaneStop()
        {
            BoxCollider.enabled = true;
            if (MonoSingleton<AirbaseFacilityHudMgr>.Exist())
            {
                MonoSingleton<AirbaseFacilityHudMgr>.Inst.ShowGHostHud(true);
            }

            planeAnimator.enabled = false;
            UnitsAudioHelper.StopClip(soundId);
            soundId = 0;

            var clipInfos = planeAnimator.GetCurrentAnimatorClipInfo(0);
            if (clipInfos.Length > 0)
            {
                var clip = clipInfos[0].clip;
                if (clip)
                {
                    // The animator is disabled first, then the clip's final frame is sampled, so
                    // the model holds its landed pose.
                    clip.SampleAnimation(planeAnimator.gameObject, clip.length);
                }
            }

            // worldPositionStays keeps the landed world pose while moving the model under the
            // mount point.
            planeAnimator.transform.SetParent(ModelMountPoint, true);
        }

        /// <summary>
        /// Holds the handle of the propeller sound; it is set to 0 once the sound is stopped.
        /// </summary>
        private int soundId;
    }
}

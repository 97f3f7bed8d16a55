/*
 * Bubble that offers a rebuild of the Commander facility. Its Hide is blocked during one tutorial
 * step, and a tap awaits the rebuild, plays effects at the facility and then tries to close the
 * bubble.
 */
using System;
using UnityEngine;
using Dravinix;
using VelviVo;

namespace VelviVo
{
    public class AirBaseRebuildBubble : AbstractBubble
    {
        public override void Hide(bool eraseOnPathPoint = false)
        {
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Tutorial31) && (int)HangarGuider.Inst.Step == 3109)
            {
                return;
            }
            base.Hide(eraseOnPathPoint);
        }

        /// <summary>
        /// Uses the facility's current slot, or 0 when GetFacility finds nothing. Effects play only
        /// if the site manager exists and the facility is found. The closing Hide(true) is still
        /// skipped at guider step 3109 while Tutorial31 is incomplete.
        /// </summary>
        public async void OnTapRebuild()
        {
            int fDataId = AirbaseFacilityTypeUtils.GetFacilityId(AirbaseFacilityType.Commander);
            await ProfileMgr.AirbaseProfile.ReBuildFacility(fDataId, ProfileMgr.AirbaseProfile.GetFacility(fDataId)?.Slot ?? 0, false);
            if (MonoSingleton<AirbaseFacilitySiteMgr>.Exist())
            {
                AirbaseFacility facility = MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindFacility(fDataId);
                if (facility != null)
                {
                    Vector3 pos = facility.transform.position;
                    WorldParticleUnitMgr.Play("建筑升级完成", pos);
                    UnitsAudioHelper.PlayClip("BuildAirbaseComplete",pos);
                }
            }
            Hide(true);
        }
    }
}

/*
 * Shows or hides a trophy model, with a matching particle effect, based on the facility data's cup
 * flag.
 */
using UnityEngine;

namespace Dravinix
{
	public class AirbaseCupFacility : AirbaseFacility
	{
		WorldParticleUnit particles;

		public override void BindFacility(int facilityId, bool isEnemy, AirbaseFacilityData facilityData)
		{
			// ForceUpdateModel runs before the base bind, and only when the facility id changes.
			if (FacilityId != facilityId)
			{
				//重置一次
				ForceUpdateModel();
			}
			base.BindFacility(facilityId, isEnemy, facilityData);
			// The last decimal digit of the config id selects the particle name; for example, 3042
			// gives 2.
			ModelNumber = facilityData.CfgId % 10;
			ShowCup(facilityData.IsCupShow);
		}

		void ShowCup(bool show)
		{
			if (Model)
			{
				Model.gameObject.SetActive(show);
				if (show)
				{
					// The particle is created once and kept while the cup is shown; nothing
					// happens when Model is missing.
					if (particles == null)
					{
						particles = WorldParticleUnitMgr.Play($"EfxABTtrophy_{ModelNumber}", Model.transform.position);
					}
				}
				else if (particles != null)
				{
					particles.StopAndRecycle();
					particles = null;
				}
			}
		}
	}
}

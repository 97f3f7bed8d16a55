/*
 * Tints a facility's meshes by animating the _Color of their materials with DOTween. Init must run
 * first to collect the materials. SetColor pulses them between white and grey while selected, and
 * PlayEffectOfAttackSupporter swaps in a pulse toward a second color plus a particle effect
 * attached to the facility. Only one tween runs at a time: each new pulse kills the previous one,
 * and OnKill clears the field.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Dravinix
{
	public class AirbaseColorSetter : MonoBehaviour
	{
		readonly List<Material> materials = new();
		static readonly int BaseColorId = Shader.PropertyToID("_Color");
		static readonly Color SelectedEndColor = new Color32(150, 150, 150, 255);
		static readonly Color SpecialColor = new Color32(233, 151, 151, 255);
		private MeshRenderer[] allRds;

		public void Init()
		{
			allRds = GetComponentsInChildren<MeshRenderer>();
			materials.Clear();
			foreach (var r in allRds)
			{
				// Renderers whose name contains this substring keep their color.
				if (r.name.Contains("底板")) continue;
				// Renderer.materials returns per-renderer instances, so tinting does not change
				// shared materials.
				foreach (var m in r.materials)
				{
					if (m)
					{
						materials.Add(m);
					}
				}
			}
		}

		protected void UpdateColor(Color color)
		{
			foreach (var m in materials)
			{
				if (m.HasProperty(BaseColorId))
				{
					m.SetColor(BaseColorId, color);
				}
			}
		}

		public void SetColor(bool selected)
		{
			if (selected)
			{
				tweener?.Kill(false);
				// Loops forever from white to SelectedEndColor and back, 0.75 s each way.
				tweener = DOTween.To(() => Color.white, UpdateColor, SelectedEndColor, .75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
				{
					tweener = null;
				});
			}
			else
			{
				StopTween();
			}
		}

		void StopTween()
		{
			tweener?.Kill(false);
			// Resets to white after the kill, because a killed tween leaves the last color it set.
			UpdateColor(Color.white);
		}

		public void Clean()
		{
			tweener?.Kill(false);
			if (attackSupporterParticle)
			{
				attackSupporterParticle.StopAndRecycle();
				attackSupporterParticle = null;
			}
		}


		Tweener tweener;
		int tweenStep;
		bool tweenFlag;
		WorldParticleUnit attackSupporterParticle;

		public void PlayEffectOfAttackSupporter(bool active, bool selected)
		{
			if (active)
			{
				if (selected)
				{
					tweener?.Kill(false);
					// Each yoyo half counts as a step, so after every full there-and-back the end
					// color alternates between SelectedEndColor and SpecialColor.
					tweener = DOTween.To(() => Color.white, UpdateColor, SpecialColor, .75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).OnStepComplete(() =>
					{
						tweenStep++;
						if (tweenStep == 2)
						{
							tweenStep = 0;
							tweenFlag = !tweenFlag;
							tweener?.ChangeEndValue(tweenFlag ? SelectedEndColor : SpecialColor);
						}
					}).OnKill(() =>
					{
						tweener = null;
					});
				}
				else
				{
					tweener?.Kill(false);
					tweener = DOTween.To(() => Color.white, UpdateColor, SpecialColor, .75f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
					{
						tweener = null;
					});
				}

				// The particle is started once and reused for as long as active stays true.
				if (!attackSupporterParticle)
				{
					attackSupporterParticle = WorldParticleUnitMgr.Play("武器建筑狂暴", transform.position);
					attackSupporterParticle.transform.SetParent(transform);
				}
			}
			else
			{
				// Deactivating falls back to the normal selected pulse or to plain white.
				SetColor(selected);
				if (attackSupporterParticle)
				{
					attackSupporterParticle.StopAndRecycle();
					attackSupporterParticle = null;
				}
			}
		}
	}
}

/*
 * Gathers a plane model's child mesh renderers and puts one loaded material on all of them.
 * SetRenderers runs from Awake when the list is empty, or from the editor button. It leaves out
 * objects named JL or ending in _Cabin, _Glass, _HUD or _Pilot, keeps the pilot and glass
 * renderers in their own fields, and adds renderers of DB objects found under the parent. Load
 * fetches a material by name, sets pilot visibility and assigns the material to each listed
 * renderer.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PlaneMaterialLoader : MonoBehaviour
{
	public List<MeshRenderer> renderers;
	public Renderer PilotRenderer;
	public Renderer GlassRenderer;

	/// <summary>
	/// Also runs from Reset. In the editor it clears the material of every listed renderer and logs
	/// the root object's name for null entries.
	/// </summary>
	private void OnValidate()
	{
		foreach (MeshRenderer item in renderers)
		{
			if (item == null)
			{
				Debug.LogError(gameObject.transform.root.name, gameObject.transform.root.gameObject);
			}
			else
			{
				item.material = null;
			}
		}
	}

	private void Reset()
	{
		OnValidate();
	}

	[InspectorButton(InspectorDiplayMode.InEditMode, "")]
	public void SetRenderers()
	{
		renderers = new List<MeshRenderer>();
		MeshRenderer[] componentsInChildren = gameObject.GetComponentsInChildren<MeshRenderer>();
		MeshRenderer[] array = componentsInChildren;

		foreach (MeshRenderer meshRenderer in array)
		{
			if (meshRenderer.gameObject.name.EndsWith("_Cabin") ||
			    meshRenderer.gameObject.name.EndsWith("_Glass") ||
			    meshRenderer.gameObject.name.EndsWith("_HUD") ||
			    meshRenderer.gameObject.name.EndsWith("_Pilot") ||
			    meshRenderer.gameObject.name == "JL")
			{
				if (meshRenderer.gameObject.name.EndsWith("_Pilot"))
				{
					PilotRenderer = meshRenderer;
				}

				// Only names ending in _Glass reach this check, because the enclosing condition
				// admits no other name ending in Glass.
				if (meshRenderer.gameObject.name.EndsWith("Glass"))
				{
					GlassRenderer = meshRenderer;
				}

				continue;
			}

			renderers.Add(meshRenderer);
		}

		// Needs a parent. Searching from it also finds DB objects that are siblings of this one,
		// and a DB object with no MeshRenderer adds a null entry, which later loops skip.
		Transform[] componentsInChildren2 = transform.parent.GetComponentsInChildren<Transform>();
		foreach (var item in componentsInChildren2)
		{
			if (item.gameObject.name == "DB")
			{
				renderers.Add(item.gameObject.GetComponent<MeshRenderer>());
			}
		}
	}

	private void Awake()
	{
		if (renderers == null || renderers.Count == 0)
		{
			SetRenderers();
		}
	}

	public void DisableAllRenderers()
	{
		foreach (MeshRenderer item in renderers)
		{
			if (!(item == null))
			{
				item.enabled = false;
			}
		}
	}

	public void Load(string matName, bool showPilot = false)
	{
		// With an empty or null list nothing happens, not even the pilot toggle.
		if (renderers != null && renderers.Count > 0)
		{
			Material material = Loader.PlaneMaterialLoader(matName);
			// Pilot visibility is set before the material check, so it still changes when the
			// material fails to load.
			if (PilotRenderer != null)
			{
				PilotRenderer.enabled = showPilot;
			}

			if (material == null)
			{
				Debug.LogError(matName + " not exit");
				return;
			}

			foreach (MeshRenderer renderer in renderers)
			{
				if (renderer != null)
				{
					renderer.material = material;
				}
			}
		}
	}
}

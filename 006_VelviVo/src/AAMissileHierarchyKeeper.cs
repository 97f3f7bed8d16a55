/*
 * Caches the barrel and AAMissileControl components in Awake and plays the "AAMissile_exp" clip at
 * the model's position after the base Die logic runs.
 */
using UnityEngine;
using Dravinix;

public class AAMissileHierarchyKeeper : DelayDestroyUnitHierarchyKeeper, IAAMissileHierarchyKeeper
{
	public VirtualBarrel VirtualBarrel { get; private set; }
	public AAMissileControl Control { get; private set; }

	protected override void OnValidate()
	{
		base.OnValidate();
		// Same editor-time lookup: Collider takes the first BoxCollider on this object or its
		// children.
		Collider = GetComponentInChildren<BoxCollider>();
	}

	private void Awake()
	{
		Control = GetComponent<AAMissileControl>();
		VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
	}

	public override void Die()
	{
		base.Die();
		UnitsAudioHelper.PlayClip("AAMissile_exp", Model.position);
	}
}

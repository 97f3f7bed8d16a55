/*
 * Fetches the barrel and AAGunControl components once in Awake and, after the base Die logic runs,
 * plays the "AAGun_exp" clip at the model's position.
 */
using UnityEngine;
using Dravinix;

public class AAGunHierarchyKeeper : DelayDestroyUnitHierarchyKeeper, IAAGunHierarchyKeeper, IVirtualBarrelKeeper
{
	public VirtualBarrel VirtualBarrel { get; private set; }
	public AAGunControl Control { get; private set; }

	protected override void OnValidate()
	{
		base.OnValidate();
		// Editor-time hook: fills Collider from the first BoxCollider found on this object or its
		// children, so the reference is set before play.
		Collider = GetComponentInChildren<BoxCollider>();
	}

	private void Awake()
	{
		VirtualBarrel = GetComponentInChildren<VirtualBarrel>();
		Control = GetComponent<AAGunControl>();
	}

	public override void Die()
	{
		base.Die();
		UnitsAudioHelper.PlayClip("AAGun_exp", Model.position);
	}
}

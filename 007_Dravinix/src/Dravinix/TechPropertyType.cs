namespace Dravinix
{
	/// <summary>
	/// NULL = 0 means no property; the numbers here differ from PlaneAttrType (e.g. Armor is 1
	/// here, 2 there), so the two cannot be cast into each other.
	/// </summary>
	public enum TechPropertyType
	{
		NULL = 0,
		Armor = 1,
		eMLockRng = 2,
		eMLockSpd = 3,
		CDmgRdc = 4,
		MDmgRdc = 5,
		Energy = 6,
		EnergyRec = 7,
		DodgeMotionSpd = 8,
		eMTraceAbilityRdc = 9,
		Speed = 10,
		Acc = 11,
		Agility = 12,
		CritProb = 13,
		LowEnergy_EnergyRec = 14,
		HighEnergy_DmgRdc = 15,
		Aero_DmgRdc = 16,
		LowArmor_DmgRdc = 17,
		HightEnergy_Atk = 18,
		HighArmor_EnergyRec = 19,
		MLockSpd = 20,
		MDmg = 21,
		MTraceAbility = 22,
		MReloadSpd = 23,
		CDmg = 24,
		CHotThreshold = 25,
		CColdSpd = 26,
		CannonPrecision = 27,
		LockRange = 28,
	}
}

/// <summary>
/// Carries one damage event: target and attacker hash codes, source, crit multiplier, two damage
/// amounts and a Deadly byte flag.
/// </summary>
public class BroadcastDamageData
{
	public byte HashCode;
	public byte DamageSource;
	public byte AttackHashCode;
	public float CritMultiplier;
	public float Damage;
	public float AgileDamage;
    public byte Deadly;
}

/*
 * An electro gun weapon facility type with no members of its own.
 */
namespace Dravinix
{
	public class AirbaseElectroGunFacility : AirbaseWeaponFacility
	{
	}
}

/*
 * Member names become key suffixes, such as "id_fire", in audio lookups.
 */
namespace Dravinix
{
    public enum SoundType
    {
        fire = 0,
        die = 1,
        expl = 2,
        bomb = 3,
        come = 4,
        build = 5,
    }
}

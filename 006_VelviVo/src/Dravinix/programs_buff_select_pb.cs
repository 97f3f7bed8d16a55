// The game's own infinite-battle buff choice message: its plane-skill types, in the order of their icons (2200-2203).
namespace Dravinix
{
    public sealed class programs_buff_select_pb
    {
        public enum PlaneSkillType
        {
            PlaneSkillAttack,
            PlaneSkillArmor,
            PlaneSkillEnery,
            PlaneSkillReload,
        }
    }
}

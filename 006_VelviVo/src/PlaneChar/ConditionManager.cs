/*
 * Translates a condition id string into a new condition object bound to the given plane, with the
 * numeric band or weapon number each id needs passed to its constructor. The ids are split across
 * separate if chains, but each id string appears once, so only one branch can assign result. An id
 * that matches nothing gives null, as "T_00" does, so callers must treat null as having no
 * condition. charArea is passed only to the T_53 and T_54 conditions.
 */
using Dravinix;

namespace PlaneChar
{
    /// <summary>
    /// 角色产生数值影响的条件
    /// </summary>
    public class ConditionManager
    {
        /// <summary>
        /// 获取条件处理器
        /// </summary>
        /// <param name="conId"></param>
        /// <returns></returns>
        public static BasePlaneCharCondition GetPlaneCharCondition(string conId, PlayerPlaneAction playerPlane, float charArea) {
            BasePlaneCharCondition result = null;
            //不需要条件的处理器
            if (conId == "T_00") {
                // T_00 returns before any chain is tested, and its result is the same null an
                // unrecognized id produces.
                return null;
            }

            //按飞行速度
            if (conId == "T_21") {
                // PlaneFlightSpeedCon treats its bounds as inclusive, so a speed of exactly 100
                // meets both T_21 and T_22, and 240 meets both T_22 and T_23.
                result = new PlaneFlightSpeedCon(playerPlane, 0.1f, 100f);
            } else if (conId == "T_22") {
                result = new PlaneFlightSpeedCon(playerPlane, 100f, 240f);
            }
            else if (conId == "T_23") {
                result = new PlaneFlightSpeedCon(playerPlane, 240f, 2400f);
            }
            else if (conId == "T_24") {
                result = new PlaneEnergyCon(playerPlane, 0.1f, 5f);
            }
            else if (conId == "T_25") {
                result = new PlaneStateInClimbCon(playerPlane);
            }

            //按飞机高度
            if (conId == "T_31") {
                // The height bands overlap: T_31 lies inside T_32, and T_35 (1200 to 12000)
                // straddles T_33 and T_34, so one height can satisfy several ids.
                result = new PlaneFlightHeightCon(playerPlane, -600, 400);
            }
            else if (conId == "T_32") {
                result = new PlaneFlightHeightCon(playerPlane, -600, 800);
            }
            else if (conId == "T_33") {
                result = new PlaneFlightHeightCon(playerPlane, 800, 3000);
            }
            else if (conId == "T_34") {
                result = new PlaneFlightHeightCon(playerPlane, 3000, 30000);
            }
            else if (conId == "T_35") {
                result = new PlaneFlightHeightCon(playerPlane, 1200, 12000);
            }

            //攻击范围
            if (conId == "T_41") {
                // PlaneEnemyInAreaCon picks a precomputed enemy counter by matching these exact
                // bounds, so changing a number here can leave it matching no counter and always
                // unmet.
                result = new PlaneEnemyInAreaCon(playerPlane, 0.1f, 600f);
            }else if (conId == "T_42") {
                result = new PlaneEnemyInAreaCon(playerPlane, 600f, 1600f);
            }else if (conId == "T_43") {
                result = new PlaneEnemyInAreaCon(playerPlane, 1000f, 1600f);
            }else if (conId == "T_44") {
                // NotPlaneEnemyInAreaCon reads its 1600 counter only when max is 1600 and min is
                // at most 1, which 0.1 satisfies.
                result = new NotPlaneEnemyInAreaCon(playerPlane,0.1f,1600f);
            }else if (conId == "T_45") {
                result = new PlaneEnemyInAreaCon(playerPlane, 1f, 2000f);
            }
            
            //是否击中
            if (conId == "T_51") {
                result = new Damage2GroundOrSeaCon(playerPlane);
            }else if(conId == "T_52") {
                result = new AttackedByGroundOrSeaCon(playerPlane);
            }else if(conId == "T_53") {
                result = new FriendPlaneInCharAreaCon(playerPlane,charArea);
            }else if(conId == "T_54") {
                result = new LockedByOtherMissileCon(playerPlane, charArea);
            }

            //使用导弹
            if (conId == "T_61") {
                // The number becomes the weapon code "M" followed by that number, e.g. 3 gives
                // "M3".
                result = new UseMissileIdCon(playerPlane, 1);
            }else if (conId == "T_62") {
                result = new UseMissileIdCon(playerPlane, 2);
            }else if (conId == "T_63") {
                result = new UseMissileIdCon(playerPlane, 3);
            }else if (conId == "T_64") {
                result = new UseMissileIdCon(playerPlane, 4);
            }else if (conId == "T_65") {
                result = new UseMissileIdCon(playerPlane, 5);
            }

            if (conId == "T_75") {
                result = new AttackAirBaseCondition(playerPlane);
            }
            if (conId == "T_81") {
                result = new OtherPlaneIDEqualMeCon(playerPlane, 4);
            }

            return result;
        }
    }
}

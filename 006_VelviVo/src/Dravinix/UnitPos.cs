/*
 * Holds the placement data for one spawned unit: its code, type, position, rotation, camp and
 * difficulty values.
 */
using UnityEngine;
namespace Dravinix
{
    public class UnitPos
    {
        public string unitCode;

        public SpecificType specificType;
        public Vector3 position;
        public Vector3 angle;

        public int unitFlag;
        public string alias = string.Empty;
        public int grade = 1;

        public Camp camp = Camp.Enemy;

        /// <summary>
        /// 可下落次数, 初始为1次可下落,不可由服务器改变
        /// </summary>
        public byte lifeCount = 1;

        public int infiniteBattleCamp = 0;

        /// <summary>
        /// 配置Hp值，用于难度设置
        /// </summary>
        public int hp = 0;

        /// <summary>
        /// Fills unitCode from the AI plane attribute config entry for the given grade; the other
        /// fields keep their defaults, such as the Enemy camp and a hp of 0.
        /// </summary>
        public UnitPos(SpecificType specificType, int grade)
        {
            this.specificType = specificType;
            this.grade = grade;
            var cfg = CfgDataCollection.GetAIPlaneAttrCfgData().GetAttr(grade);
            this.unitCode = cfg.GetPlaneCode();
        }

        public UnitPos()
        {
        }
    }
}

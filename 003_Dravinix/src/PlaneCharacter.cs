/*
 * Holds one plane character's settings and its per-level value tables. Its helpers read the first
 * and last table values as a range, map a level to a value (shifting levels for qualities above
 * C), map a value back to a level, and flag the "T_45" configuration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    /// <summary>
    /// 飞机性格
    /// </summary>
    public class PlaneCharacter
    {
        //性格类别
        public PlaneCharType CharType;

        //适配机种
        public int RequirePlaneNature;

        //性格配置名称
        public string CharTypeId;

        //性格配置全称
        public string CharFullTypeId;

        //性格显示类型
        public PlaneCharDispType PlaneCharDispType;

        //属性类型
        public PlaneAttrType PlaneAttrType;

        //属性类型2
        public PlaneAttrType PlaneAttrType_2;

        //品质
        public PlaneCharQuality CharQuality;

        public PlaneCharUseMode UseMode;

        //性格对应的万国Id
        public string ConId;

        //黄金性格有效期  单位：秒
        public int Time;

        //属性变化幅度_1
        public List<float> CharValue01List;

        //属性变化幅度_2
        public List<float> CharValue02List;

        /// <summary>
        /// The ranges are the absolute values of the first and last table entries, so the tables
        /// are expected in level order; the second pair stays 0 unless both a second table and a
        /// second attribute exist.
        /// </summary>
        public void GetPlaneCharMinMaxAttr(out float minValue_01, out float maxValue_01, out float minValue_02,
            out float maxValue_02)
        {
            minValue_02 = 0f;
            maxValue_02 = 0f;

            minValue_01 = Mathf.Abs(CharValue01List[0]);
            maxValue_01 = Mathf.Abs(CharValue01List[CharValue01List.Count - 1]);

            //负数的飞机属性 没有第二属性的数据进来  都是零进来 故判断一下
            if (CharValue02List.Count > 0 && PlaneAttrType_2 != PlaneAttrType.Empty)
            {
                minValue_02 = Mathf.Abs(CharValue02List[0]);
                maxValue_02 = Mathf.Abs(CharValue02List[CharValue02List.Count - 1]);
            }
        }

        /// <summary>
        /// 是否需要显示第二属性的值在UI上
        /// </summary>
        /// <returns></returns>
        public bool NeedDispTwoAttr2UI()
        {
            //53: 狙击  ,56:近战
            return PlaneAttrType_2 != PlaneAttrType.Empty && PlaneAttrType_2 != PlaneAttrType.Shoot &&
                   PlaneAttrType_2 != PlaneAttrType.Melee;
        }

        /// <summary>
        /// Level is 1-based. For qualities above C, levels past the previous quality's max level
        /// are shifted down by that amount, e.g. with a max of 10, level 12 reads index 1.
        /// </summary>
        public float GetValue01(int level, PlaneCharacterMiscCfgData miscCfgData)
        {
            if (CharQuality != PlaneCharQuality.C)
            {
                // CharQuality - 1 relies on the enum order placing the previous quality one step
                // below.
                int maxLevel = miscCfgData.GetQualityMaxLevel(CharQuality - 1);
                if (level > maxLevel)
                {
                    level -= maxLevel;
                }
            }

            // Level 1 reads index 0; the level must fall within the table after the shift.
            return CharValue01List[level - 1];
        }

        public float GetValue02(int level, PlaneCharacterMiscCfgData miscCfgData)
        {
            if (CharQuality != PlaneCharQuality.C)
            {
                // Same level shift as GetValue01.
                int maxLevel = miscCfgData.GetQualityMaxLevel(CharQuality - 1);
                if (level > maxLevel)
                {
                    level -= maxLevel;
                }
            }

            // Past the end of the second table the value is 0; e.g. with 5 entries, level 6
            // returns 0.
            if (level - 1 >= CharValue02List.Count)
            {
                return 0;
            }

            return CharValue02List[level - 1];
        }

        public int GetLevel(float value)
        {
            // Needs an exact float match in the first table; a value that is not found counts as
            // level 1, and no quality shift is undone.
            int level = CharValue01List.IndexOf(value) + 1;
            if (level == 0)
            {
                return 1;
            }

            return level;
        }

        public bool NeedCalcMeetCnt()
        {
            // True only for ConId "T_45".
            return ConId == "T_45";
        }
    }
}

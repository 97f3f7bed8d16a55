using System.Collections.Generic;

namespace Dravinix
{
    /// <summary>
    /// One stat bonus. AddType 1 adds a flat amount; any other value is treated as a ratio.
    /// </summary>
    public class EggPlaneAttrAdd
    {
        ///<summary>   
        ///属性类型 
        ///<para></para>
        ///</summary>   
        public PlaneAttrType PlaneAttrType;
        ///<summary>   
        ///具体的加成数值或加成比例   
        ///<para></para>
        ///</summary>   
        public float AttrVal;
        ///<summary>   
        ///加成类型  1 基础加成  2 比例加成
        ///</summary>   
        public int AddType;

        public float GetAttrVal(float baseVal)
        {
            //加成类型  1 基础加成  2 比例加成
            if (AddType == 1)
            {
                return baseVal + AttrVal;
            }

            // For example, a base of 100 with AttrVal 0.2 gives 120. With type 1 and AttrVal 20,
            // it also gives 120.
            return baseVal * (1f + AttrVal);
        }
    }

    public class EggPlaneAttrAddCfgItem
    {
        ///<summary>   
        ///彩蛋飞机code：GD11、GD12  
        ///</summary>   
        public string EggPlaneCode;
        ///<summary>   
        ///彩蛋飞机对应的套装飞机code
        ///<para></para>
        ///</summary>   
        public string SuitPlaneCode;
        ///<summary>   
        ///彩蛋飞机icon  没有相应的icon，则显示成对应普通飞机icon
        ///<para></para>
        ///</summary>   
        public string Icon;
        ///<summary>   
        ///图纸
        ///<para></para>
        ///</summary>   
        public string BluePrint;
        ///<summary>   
        ///图纸碎片
        ///<para></para>
        ///</summary>   
        public int BluePrintPrice;
        ///<summary>   
        ///属性加成
        ///<para></para>
        ///</summary>   
        public Dictionary<PlaneAttrType, EggPlaneAttrAdd> AttrAdds = new Dictionary<PlaneAttrType, EggPlaneAttrAdd>();

        private string _actName;

        /// <summary>
        /// Computed once and cached. The "Icon_Themed_" prefix is removed and "Gift" is appended,
        /// so "Icon_Themed_X" becomes "XGift".
        /// </summary>
        public string ActName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_actName))
                {
                    _actName = Icon.Replace("Icon_Themed_", "") + "Gift";
                }

                return _actName;
            }
        }
    }
}

/*
 * Parses the techProperty JSON into TechProperty records grouped by plane nature, each record
 * holding a position, a property type and a list of float values. Each nature object must have
 * "propValue" and "propType" sections, and parsing fills the matching record from each section.
 * GetTechProperty uses the same find-or-create path as the loader, so it never returns null. Load
 * clears the table first, so a reload replaces everything.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class TechPropertyCfgData : TextCfgData
    {
        protected override void Load(string txt) {
            LoadTechProperty(txt);
        }
        public override string ConfigFileName
        {
            get {
                return "techProperty";
            }
        }
        private Dictionary<PlaneNature, List<TechProperty>> propertyDataDic = new Dictionary<PlaneNature, List<TechProperty>>();

        private void LoadTechProperty(string txt) {
            propertyDataDic.Clear();
            var propsByNature = Json.Deserialize(txt) as Dictionary<string, object>;
            foreach(KeyValuePair<string, object> entry in propsByNature) {
                PlaneNature planeNature = (PlaneNature)Enum.Parse(typeof(PlaneNature), entry.Key);
                List<TechProperty> techPropertyList = GetTechOrNewPropertyList(planeNature);
                propertyDataDic[planeNature] = techPropertyList;
                Dictionary<string, object> natureProps = entry.Value as Dictionary<string, object>;
                Dictionary<string, object> propValueDict = natureProps["propValue"] as Dictionary<string, object>;
                foreach(KeyValuePair<string, object> pair in propValueDict) {
                    // Only the part before the first underscore is used, so "4_2" adds to position
                    // 4. Values are appended in the order the parsed dictionary yields them, not
                    // sorted by the suffix.
                    int pos = int.Parse(pair.Key.Split('_')[0]);
                    // Convert.ToSingle accepts whichever numeric type the parser produced, or a
                    // numeric string.
                    float val = Convert.ToSingle(pair.Value);
                    var techProperty = FindOrNewTechProperty(techPropertyList, pos);
                    techProperty.Properties.Add(val);
                }
                Dictionary<string, object> propTypeDict = natureProps["propType"] as Dictionary<string, object>;
                foreach(KeyValuePair<string, object> pair in propTypeDict) {
                    int pos = int.Parse(pair.Key);
                    // Enum.Parse throws if the text is not a TechPropertyType name.
                    var propType = (TechPropertyType)(Enum.Parse(typeof(TechPropertyType), pair.Value.ToString()));
                    var techProperty = FindOrNewTechProperty(techPropertyList, pos);
                    techProperty.TpType = propType;
                }
            }
        }

        /// <summary>
        /// Linear search from the end of the list; on a miss it appends a record with only TechPos
        /// set, and the two sections then fill it.
        /// </summary>
        private TechProperty FindOrNewTechProperty(List<TechProperty> propertyList, int techPos) {
            TechProperty result = null;
            for(int i = propertyList.Count - 1; i >= 0; i--) {
                var techProperty =propertyList[i];
                if (techProperty.TechPos == techPos) {
                    result = techProperty;
                    break;
                }
            }
            if (result == null) {
                result = new TechProperty {
                    TechPos = techPos
                };
                propertyList.Add(result);
            }
            return result;
        }

        private List<TechProperty> GetTechOrNewPropertyList(PlaneNature planeNature) {
            List<TechProperty> techPropertyList = null;
            if (propertyDataDic.ContainsKey(planeNature)) {
                techPropertyList = propertyDataDic[planeNature];
            }
            else {
                techPropertyList = new List<TechProperty>();
                propertyDataDic[planeNature] = techPropertyList;
            }
            return techPropertyList;
        }

        /// <summary>
        /// An unknown nature or position creates and stores an empty record with no values and a
        /// default type.
        /// </summary>
        public TechProperty GetTechProperty(PlaneNature planeNature, int techPos) {
            List<TechProperty> techPropertyList = GetTechOrNewPropertyList(planeNature);
            return FindOrNewTechProperty(techPropertyList, techPos);
        }
    }
}

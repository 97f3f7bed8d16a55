/*
 * Loads a facility's model prefab under ModelMountPoint, replacing the model loaded before it. The
 * model name comes from the facility config id, type and level.
 */
using UnityEngine;

namespace Dravinix
{
    public class AirbaseFacilityModelLoader : MonoBehaviour
    {
        public Transform ModelMountPoint;
        Transform model;
        public Transform NormalModel => model;

        public void LoadModel(AirbaseFacilityData facilityData)
        {
            LoadModel(facilityData.CfgId, facilityData.FacilityType, facilityData.Level);
        }
        
        public void LoadModel(int facilityCfgId, AirbaseFacilityType facilityType, int level)
        {
            var modelName = AirbaseFacilityUtils.GetFacilityModelName(facilityCfgId, facilityType, level);
            // An empty name leaves the current model in place.
            if(string.IsNullOrEmpty(modelName)) return;
            if (model)
            {
                // The old model is destroyed before the new asset is loaded, so a missing asset
                // leaves no model shown.
                DestroyImmediate(model.gameObject);
            }
            var modelAsset = Loader.EtcUnitPrefabLoader(modelName);
            if (modelAsset)
            {
                var go = Instantiate(modelAsset, ModelMountPoint);
                go.name = modelName;
                model = go.transform;
                model.localPosition = Vector3.zero;
                go.SetActive(true);
            }
        }
    }
}

/*
 * Abstract base for map building UI that receives its building data through SetBuildingData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelviVo
{
    public abstract class UGUIMapBuilding : UGUIMonoContext
    {
        public abstract void SetBuildingData(Dravinix.MapBuilding building);
    }
}

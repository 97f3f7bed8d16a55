/*
 * Places each child cloud from the per-terrain config and publishes the colour that
 * CloudController reads in Start.
 */
using UnityEngine;
using Photon;
using Dravinix;

public class CloudManager : MonoBehaviour
{
    private CloudData _cloudData;
    public Color CloudColor;

    void Awake()
    {
        _cloudData = CfgDataCollection.GetTerrainCloudDataMgr().GetCloudData(MonoSingletonAC<GameRoomMgr>.Inst.TerrainName);
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform tChild = transform.GetChild(i);
            // Child i takes entry i of Positions and Scales, so both arrays need at least
            // childCount entries.
            tChild.localPosition = _cloudData.Positions[i];
            tChild.localScale = _cloudData.Scales[i];
        }
        CloudColor = _cloudData.Color;
    }
}

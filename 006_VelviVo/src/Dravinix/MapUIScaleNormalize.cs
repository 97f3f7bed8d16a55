/*
 * Cancels the map manager's world scale on X and Y by setting an inverse local scale, keeping Z at
 * 1; Reset reapplies it in the editor.
 */
using UnityEngine;

namespace Dravinix
{
public class MapUIScaleNormalize : MonoBehaviour
{
    [HideInInspector]
    public float curRate;
    public float tgtScale;
    private void Reset()
    {
        NormalizeScale();
    }

    private void OnValidade()
    {
        NormalizeScale();
    }

    void NormalizeScale() {
        var scale = MonoSingleton<MapMgr>.Inst.transform.lossyScale;
        transform.localScale = new Vector3(1 / scale.x, 1 / scale.y, 1);
    }

}
}

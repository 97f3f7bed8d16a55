/*
 * When it starts, this limits the assigned light to four named layers and zeroes its shadow normal
 * bias. Without an assigned light it does nothing.
 */
using UnityEngine;
using Dravinix;
public class MainLightControl : MonoBehaviour
{

    public Light MainLight;
    private void Start()
    {
        if (MainLight != null)
        {
            MainLight.cullingMask = LayerMask.GetMask(new string[] { "FightUnit", "Water", "Glass", "Ship" });
            MainLight.shadowNormalBias = 0;
        }
    }
}

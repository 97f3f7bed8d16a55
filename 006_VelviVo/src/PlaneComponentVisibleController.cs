/*
 * Exposes a write-only Visible property that switches the whole GameObject on or off.
 */
using UnityEngine;

public class PlaneComponentVisibleController : MonoBehaviour
{
    public bool Visible
    {
        set { gameObject.SetActive(value); }
    }
}

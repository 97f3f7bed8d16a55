/*
 * End deactivates this GameObject; Start and Update are empty.
 */
using UnityEngine;

public class EmitAutoDisable : MonoBehaviour
{
    #region Unity
    void Start()
    {

    }
    #endregion

    void Update()
    {

    }

    void End()
    {
        gameObject.SetActive(false);
    }
}

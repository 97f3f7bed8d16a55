/*
 * Component exposing one public float, defaulting to 120, with no logic of its own.
 */
#region Directives

using UnityEngine;

#endregion

public class DrawPos : MonoBehaviour
{
    #region Fields and Properties

    public float nameLabelDis = 120.0f;

    #endregion
}

/*
 * ScriptableObject asset that maps string keys to Vector3 camera positions, alongside a separate
 * DefaultPosition field.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "PlaneCameraPosData.asset", menuName = "PlaneCameraPosData", order = 2100)]
public class PlaneCameraPosData : ScriptableObject
{
    public StringVector3Dictionary Data = new StringVector3Dictionary();
    public Vector3 DefaultPosition = new Vector3(0f, 2.5f, -16.5f);
}

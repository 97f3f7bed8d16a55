/*
 * A MonoBehaviour with no members and no behavior of its own.
 */
using UnityEngine;
using Dravinix;

public class PlaneComponentInHan : MonoBehaviour
{

}

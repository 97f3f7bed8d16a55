/*
 * Declares a MonoBehaviour with no members, so it carries no state or logic.
 */
using Photon;
using UnityEngine;

public class RadarUnitControl : MonoBehaviour
{
}

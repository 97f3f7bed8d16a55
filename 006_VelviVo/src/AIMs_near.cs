/*
 * An empty near-range state, used directly for NEAR_STRAIGHT and NEAR_VERTICAL and as a base
 * class.
 */
using UnityEngine;

public class AIMs_near : AIMoveStateGen
{
}

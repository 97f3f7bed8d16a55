/*
 * An AIControl subclass that adds no members and inherits all of its behavior.
 */
using UnityEngine;

public class PilotlessControl : AIControl 
{
}

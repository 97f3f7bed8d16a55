/*
 * Abstract base for plane units that keeps a PlaneBridge reference for subclasses to set.
 */
using Photon;
using UnityEngine;

public abstract class Plane : Unit
{
    protected PlaneBridge PlaneBridge;
}

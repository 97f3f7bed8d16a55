/*
 * Base class for unit keepers. It holds Root, Model and the unit's UnitManager and MissileTarget,
 * fills any of them left empty from this object in OnValidate, and leaves Born and Die to
 * subclasses.
 */
using UnityEngine;
using Dravinix;

public abstract class UnitHierarchyKeeper : MonoBehaviour
{
    public Transform Root;

    public Transform Model;

    public UnitManager UnitManager;
    
    public MissileTarget MissileTarget;

    public GameObject RootObj => Root.gameObject;

    public abstract void Born(bool revive);

    public abstract void Die();

    public Vector3 GetPosition()
    {
        // Falls back to this object's position when Model is unset.
        if (Model != null) return Model.position;
        return transform.position;
    }

    protected virtual void OnValidate()
    {
        if (Root == null)
        {
            Root = transform;
        }

        if (Model == null)
        {
            Model = transform;
        }

        if (UnitManager == null)
        {
            UnitManager = GetComponent<UnitManager>();
        }
        

        if (MissileTarget == null)
        {
            MissileTarget = GetComponent<MissileTarget>();
        }
    }

    protected void DestroyOrHideGameObject()
    {
        // In online games, a unit with lives left is only deactivated; otherwise Root is
        // destroyed.
        if ((byte)UnitManager.Action.LifeCount > 0 && BattleContext.IsOnlineGame())
        {
            RootObj.SetActive(false);
        }
        else
        {
            Destroy(RootObj);
        }
    }
}

/*
 * Applies damage to the FighterOnTrigger found on any collider, or on its parents, that enters
 * this trigger.
 */
using Dravinix;

public class PlaneCrashTrigger : UnityEngine.MonoBehaviour
{
    private void OnTriggerEnter(UnityEngine.Collider col)
    {
        var fc = col.transform.GetComponentInParent<FighterOnTrigger>();
        if (fc != null) fc.ApplyDamage();
    }
}

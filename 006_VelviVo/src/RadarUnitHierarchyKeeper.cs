/*
 * Runs the base death handling, then plays the RadarUnit_exp clip at the Model position.
 */
using Dravinix;

public class RadarUnitHierarchyKeeper : DelayDestroyUnitHierarchyKeeper
{
    public override void Die()
    {
        base.Die();
        
        UnitsAudioHelper.PlayClip("RadarUnit_exp", Model.position);
    }
}

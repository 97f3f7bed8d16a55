/// <summary>
/// Runs the left flee with nearDirectionLeft cleared after base entry, which mirrors step one's
/// offset.
/// </summary>
public class AIMs_near_rightFlee : AIMs_near_leftFlee
{
    public override void AIEnter(AIEntity entity)
    {
        base.AIEnter(entity);
        entity.nearDirectionLeft = false;
    }
}

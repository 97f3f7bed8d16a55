/// <summary>
/// Reuses the left circle loop with nearDirectionLeft false, so the ring steps +60 degrees.
/// </summary>
public class AIMs_near_rightCircle : AIMs_near_leftCircle
{
    protected override void ResetDirection(AIEntity entity)
    {
        entity.nearDirectionLeft = false;
    }
}

/// <summary>
/// Mirrors the left crossing manoeuvre by clearing leftSide after the base AIEnter sets it.
/// </summary>
public class AIMs_etc_rightCross : AIMs_etc_leftCross
{
    public override void AIEnter(AIEntity entity)
    {
        base.AIEnter(entity);
        leftSide = false;
    }
}

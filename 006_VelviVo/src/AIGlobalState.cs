/// <summary>
/// Base for global AI states. It defines enter, a per-frame execute that returns a bool, exit, and
/// an optional no-op interrupt.
/// </summary>
public abstract class AIGlobalState : State
{
	public abstract void AIEnter (AIEntity aiEntity);

	public abstract bool AIExcute (ref AIEntity aiEntity);

	public abstract void AIExit (AIEntity aiEntity);

	/// <summary>
	/// 打断当前全局状态
	/// </summary>
	public virtual void Interrupt (AIEntity aiEntity)
	{
	}
}

/// <summary>
/// Inherits every member of the left spiral; only the move type it is initialised with differs.
/// </summary>
public class AIMs_near_rightSpiral : AIMs_near_leftSpiral
{
}

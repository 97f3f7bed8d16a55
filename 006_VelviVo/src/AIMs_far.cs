/// <summary>
/// Adds no members; the state machine builds it for every FAR_ move type.
/// </summary>
public class AIMs_far : AIMoveStateGen
{
}

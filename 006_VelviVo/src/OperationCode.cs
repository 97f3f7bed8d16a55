// The game's own byte keys of a unit's operation parameters (own code written from its users; values follow DynamicKey).
public static class OperationCode
{
    public const byte AIId = DynamicKey.AIId;
}

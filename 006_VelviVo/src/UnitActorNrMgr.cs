/// <summary>
/// Hands out actor numbers for virtual units by counting up from MinActorNr, so the first is 101.
/// IsVirtual treats any number above 100 as virtual, and Reset restarts the count.
/// </summary>
public static class UnitActorNrMgr
{
    public const int OfflineLocalPlayerActorNr = 1;
    public const int NullActorNr = -1;
    public const int MinActorNr = 100;
    
    static int _lastUsedActorNr;

    static UnitActorNrMgr()
    {
        _lastUsedActorNr = MinActorNr;
    }

    public static int GetActorNr()
    {
        return ++_lastUsedActorNr;
    }

    public static bool IsVirtual(int actorNr)
    {
        return actorNr > MinActorNr;
    }

    public static void Reset()
    {
        _lastUsedActorNr = MinActorNr;
    }
}

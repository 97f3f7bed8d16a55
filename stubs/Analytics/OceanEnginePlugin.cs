// Stand-in for the OceanEngine ad-attribution plug-in: accepts every call and sends nothing.
public static class OceanEnginePlugin
{
    public static void Init(string appId, string channel) { }
    public static void Login(string userId, string channel) { }
    public static void Register(string userId, string channel) { }
    public static void Purchase(string name, string productId, string channel, int price) { }
}

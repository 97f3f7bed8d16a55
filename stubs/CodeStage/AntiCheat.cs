// Stand-in for CodeStage Anti-Cheat's ObscuredTypes namespace: the parts only import it (the game's own Dravinix.ObscuredTypes holds the types).
namespace CodeStage.AntiCheat.ObscuredTypes { internal static class NamespaceMarker { } }

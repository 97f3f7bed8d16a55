/*
 * Returns a random terrain name picked by TerrainNameHelper.
 */
using Dravinix;

public static class BattleSetting
{

    public static TerrainName GetRandomTerrain()
    {
        return TerrainNameHelper.GenerateRandomTerrain();
    }
}

/*
 * Stores plane look-and-feel defaults in a Unity asset: engine tint, engine alpha ranges and
 * per-type colour animation arrays keyed by four engine type strings, plus airflow placement and
 * collider sizes. The constructor fills every field, and values saved in the asset replace these
 * defaults when Unity loads it. All colour numbers pass through ConvertColor, so they are written
 * on the scale it expects rather than as ready Color values.
 */
using UnityEngine;
using Dravinix;

[CreateAssetMenu(fileName = "AppearanceData.asset", menuName = "AppearanceData", order = 2100)]
public class AppearanceData : ScriptableObject
{
    public StringColorDictionary EngineColor;
    public StringVector2Dictionary EngineAlpha;
    public StringColorArrayDictionary ColorAnim;
    public Vector3 ClimboutAirflowPosition;
    public Vector3 ClimboutAirflowAngle;

    public Vector3 PlayerPlaneColliderSize;
    public Vector3 PlayerEggPlaneColliderSize;
    public Vector3 AIPlaneColliderSize;

    public float AIPlaneColliderSizeModulus;

    /// <summary>
    /// Multiplies each of the four channels by the same MiscData.CX factor; leaving out the alpha
    /// sends 255 through that factor, so ConvertColor(195, 108, 193) scales 195, 108, 193 and 255
    /// alike.
    /// </summary>
    public static Color ConvertColor(float r, float g, float b, float a = 255f)
    {
        return new Color(r * MiscData.CX, g * MiscData.CX, b * MiscData.CX, a * MiscData.CX);
    }

    public AppearanceData()
    {
        // Keys must match the strings the readers look up, including the spelling Blance; the same
        // four keys recur in EngineAlpha and ColorAnim.
        this.EngineColor = new StringColorDictionary
        {
            { "Agility", ConvertColor(38.6f, 85.2f, 131.3f, 90f) },
            { "Defense", ConvertColor(183.8f, 124f, 68.9f, 70f) },
            { "Attack", ConvertColor(211.9f, 74.6f, 51.4f, 80f) },
            { "Blance", ConvertColor(195, 108, 193, 80) },
        };
        // Every type shares the same pair, 40 and 140, scaled by the same factor as the colours.
        this.EngineAlpha = new StringVector2Dictionary
        {
            { "Agility", new Vector2(40f * MiscData.CX, 140f * MiscData.CX) },
            { "Defense", new Vector2(40f * MiscData.CX, 140f * MiscData.CX) },
            { "Attack", new Vector2(40f * MiscData.CX, 140f * MiscData.CX) },
            { "Blance", new Vector2(40f * MiscData.CX, 140f * MiscData.CX) },
        };
        // Each array holds five steps; Agility, Defense and Attack are identical, and Blance
        // differs only in its first two colours.
        this.ColorAnim = new StringColorArrayDictionary
        {
            {
                "Agility",
                new[]
                {
                    ConvertColor(180, 180, 180, 86),
                    ConvertColor(188, 188, 188, 115.14f),
                    ConvertColor(188, 188, 188, 42.84f),
                    ConvertColor(188, 188, 188, 36.72f),
                    ConvertColor(188, 188, 188, 40.8f),
                }
            },
            {
                "Defense",
                new[]
                {
                    ConvertColor(180, 180, 180, 86),
                    ConvertColor(188, 188, 188, 115.14f),
                    ConvertColor(188, 188, 188, 42.84f),
                    ConvertColor(188, 188, 188, 36.72f),
                    ConvertColor(188, 188, 188, 40.8f),
                }
            },
            {
                "Attack",
                new[]
                {
                    ConvertColor(180, 180, 180, 86),
                    ConvertColor(188, 188, 188, 115.14f),
                    ConvertColor(188, 188, 188, 42.84f),
                    ConvertColor(188, 188, 188, 36.72f),
                    ConvertColor(188, 188, 188, 40.8f),
                }
            },
            {
                "Blance",
                new[]
                {
                    ConvertColor(62, 163, 234, 86),
                    ConvertColor(105, 167, 219, 115.14f),
                    ConvertColor(188, 188, 188, 42.84f),
                    ConvertColor(188, 188, 188, 36.72f),
                    ConvertColor(188, 188, 188, 40.8f),
                }
            },
        };
        ClimboutAirflowPosition = new Vector3(0f, -1.35f, 0);
        ClimboutAirflowAngle = new Vector3(90, 0, 0);

        PlayerPlaneColliderSize = new Vector3(10f, 3f, 18f);
        // The egg variant is shorter in depth, 15 against 18, with the same width and height.
        PlayerEggPlaneColliderSize = new Vector3(10f, 3, 15f);
        AIPlaneColliderSize = new Vector3(10f, 3f, 18f);

        AIPlaneColliderSizeModulus = 1.5f;
    }
}

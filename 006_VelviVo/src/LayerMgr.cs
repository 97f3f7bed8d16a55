/*
 * Resolves named Unity layers to indices in a static constructor that runs before any property is
 * first read. Single-bit masks are derived by shifting 1 left by each index. For example, an index
 * of 8 gives the mask 256. LayerMask_AllUI ORs the UI and GUI bits. Weapon, Flag and MiniMap get
 * only an index, with no mask.
 */
using UnityEngine;

/// <summary>
/// 管理 Layer 和 LayerMask
/// </summary>
public static class LayerMgr
{
    #region Layer

    /// <summary>
    /// Private setters mean these values are fixed once, inside the static constructor.
    /// </summary>
    public static int Layer_GUI { get; private set; }
    public static int Layer_UI { get; private set; }
    public static int Layer_Weapon { get; private set; }
    public static int Layer_FightUnit { get; private set; }
    public static int Layer_Terrain { get; private set; }
    public static int Layer_Ship { get; private set; }
    public static int Layer_Water { get; private set; }
    public static int Layer_Trail { get; private set; }
    public static int Layer_Building { get; private set; }
    public static int Layer_MiniMap { get; private set; }

    #endregion


    #region LayerMask

    public static int LayerMask_GUI { get; private set; }
    public static int LayerMask_UI { get; private set; }
    public static int LayerMask_Terrain { get; private set; }
	public static int LayerMask_Ship { get; private set; }
	public static int LayerMask_Water { get; private set; }
    public static int LayerMask_AllUI{ get; private set; }
    public static int LayerMask_Trail { get; private set; }
    /// <summary>
    /// Listed among the masks, but it holds the raw layer index returned by NameToLayer, not a
    /// shifted bit.
    /// </summary>
    public static int Layer_Flag { get; private set; }
    public static int LayerMask_Building { get; private set; }
    public static int LayerMask_FightUnit { get; private set; }
    #endregion

    static LayerMgr()
    {
        Layer_GUI = LayerMask.NameToLayer("GUI");
        Layer_UI = LayerMask.NameToLayer("UI");
        Layer_Weapon = LayerMask.NameToLayer("Weapon");
        Layer_FightUnit = LayerMask.NameToLayer("FightUnit");
        Layer_Terrain = LayerMask.NameToLayer("Terrain");
        Layer_Water = LayerMask.NameToLayer("Water");
        Layer_Trail = LayerMask.NameToLayer("Trail");
        Layer_Flag = LayerMask.NameToLayer("Flag");
        Layer_Ship = LayerMask.NameToLayer("Ship");
        Layer_Building = LayerMask.NameToLayer("Building");
        Layer_MiniMap = LayerMask.NameToLayer("MiniMap");

        // An undefined layer name makes NameToLayer return -1. C# keeps only the low five bits of
        // an int shift count, so 1 << -1 yields bit 31 (int.MinValue).
        LayerMask_GUI = 1 << Layer_GUI;
        LayerMask_UI = 1 << Layer_UI;
        LayerMask_Terrain = 1 << Layer_Terrain;
        LayerMask_Water = 1 << Layer_Water;
        LayerMask_Trail = 1 << Layer_Trail;
        // The combined mask matches a collider on either the UI or the GUI layer.
        LayerMask_AllUI = LayerMask_UI | LayerMask_GUI;
        LayerMask_Ship = 1<<Layer_Ship;
        LayerMask_Building = 1 << Layer_Building;
        LayerMask_FightUnit = 1 << Layer_FightUnit;
    }

}

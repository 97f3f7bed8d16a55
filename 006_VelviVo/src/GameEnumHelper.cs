/*
 * Answers fixed membership questions. It checks whether a GameMode belongs to a list of three PvP
 * modes or a list of nine map modes. It also checks whether a cost type string equals one of
 * twelve gear codes. The lists are static and read-only, so the answers never change at runtime.
 */
using Dravinix.Base.EF5;
using System.Collections.Generic;

public class GameEnumHelper
{
	private static readonly List<GameMode> pvpModes = new List<GameMode>()
	{
		GameMode.SeekAndDestory,
		GameMode.JavelinCommandos,
		GameMode.BattleRoyale,
	};

	private static readonly List<GameMode> mapModes = new List<GameMode>()
	{
		GameMode.DuraPlus,
		GameMode.Cliffs,
		GameMode.BayCaptain,
		GameMode.Worldguard,
		GameMode.Islands,
		GameMode.SeaOfFog,
		GameMode.Dyke,
		GameMode.NavalBase,
		GameMode.Volvision
	};

	private static readonly string[] gears = {"A1", "A2", "A3", "B1", "B2", "B3", "C1", "C2", "C3", "D1", "D2", "D3"};

	public static bool IsPvpMode(GameMode gameMode)
	{
		return pvpModes.Contains(gameMode);
	}

	public static bool IsMapMode(GameMode gameMode)
	{
		return mapModes.Contains(gameMode);
	}

	/// <summary>
	/// The comparison is exact and case-sensitive: "A1" returns true, while "a1", "" or null
	/// returns false.
	/// </summary>
	public static bool IsGear(string costType)
	{
		for (int i = 0; i < gears.Length; i++)
		{
			if (gears[i] == costType)
			{
				return true;
			}
		}

		return false;
	}
}

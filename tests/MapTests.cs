/*
 * Each test reloads the level with Level.Load, turns the map on, drives it frame by frame through
 * Level.Frame and Level.AtCell, and checks the described GUI calls, where an icon line gives its
 * atlas name and map cell. All tests share the static scene, so they must not overlap, which the
 * assembly attribute below ensures. A world cell (x, z) of tower 0 shows on the map as (x, 2 - z):
 * the party at world (0, 0) is map cell (0, 2).
 */
using UnityEngine;
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The map, opened on the example's level as the game opens it; map cells are (x, row), row 0 at the north.
public class MapTests
{
	/// <summary>
	/// Load leaves Time.time at 0, so the first frame runs one second after the map is turned on.
	/// </summary>
	static List<string> Open()
	{
		Level.Load();
		Level.Map.enabled = true;
		return Level.Frame(1);
	}

	/// <summary>
	/// Counts only cell icons, so markers and dots at the same cell do not match.
	/// </summary>
	static bool Drawn(List<string> drawn, string cell)
	{
		return drawn.Exists(l => l.Contains(cell) && l.StartsWith("mapicon"));
	}

	[Fact]
	public void OpeningShowsTheExploredCellsOfThePartysFloor()
	{
		List<string> drawn = Open();
		Assert.Contains("mapicon_0033 (1, 0)", drawn);
		Assert.Contains("mapicon_0131 (2, 0)", drawn);
		// Level's visit loop skips map cell (3, 1).
		Assert.False(Drawn(drawn, "(3, 1)"), "not visited");
		// The Jammer stands at world (0, 2), which is map cell (0, 0), with Range 1.
		Assert.False(Drawn(drawn, "(0, 0)"), "jammed");

		Level.Map.ShowAll = true;
		drawn = Level.Frame(2);
		Assert.True(Drawn(drawn, "(3, 1)") && Drawn(drawn, "(0, 0)"));
	}

	[Fact]
	public void OpenDoorsMoveFromTheDoorBitsToTheOpenBits()
	{
		Open();
		foreach (GridTransform door in Level.Dungeon.Doors)
			door.GetComponent<MovingDoor>().IsOpen = true;
		List<string> drawn = Level.Frame(2);
		Assert.Contains("mapicon_0513 (1, 0)", drawn);
		Assert.Contains("mapicon_0262 (3, 2)", drawn);
		Assert.DoesNotContain("sdoor_1 (3, 2)", drawn);
	}

	[Fact]
	public void ClosedSecretDoorsShowOnlyToALivingDetector()
	{
		// The secret door is the door bit that Level's Wall call puts on the north side (bit 1) of
		// map cell (3, 2), shared with (3, 1).
		Assert.Contains("sdoor_1 (3, 2)", Open());
		Level.SecretDetector.Health = 0;
		List<string> drawn = Level.Frame(2);
		Assert.DoesNotContain("sdoor_1 (3, 2)", drawn);
		Assert.Contains("mapicon_0007 (3, 2)", drawn);
	}

	[Fact]
	public void OnlyEnabledJammersHideCells()
	{
		Open();
		Level.Jammer.enabled = false;
		Assert.Contains("mapicon_0009 (0, 0)", Level.Frame(2));
	}

	[Fact]
	public void MarkersShowStairsTeleportersItemsSwitchesPartiesAndMonsters()
	{
		List<string> drawn = Open();
		// Level makes map (0, 2) the Entrance cell and (3, 2) the Exit cell; the icons drawn there
		// swap when floorsGoDown is set.
		Assert.Contains("exit (0, 2)", drawn);
		Assert.Contains("entrance (3, 2)", drawn);
		Assert.Contains("teleporter (3, 0)", drawn);
		Assert.Contains("object (2, 2)", drawn);
		// (2, 2) has both a Misc cell and the layer-8 Chest at world (2, 0); (1, 1) has only a
		// Misc cell.
		Assert.DoesNotContain("object (1, 1)", drawn);
		// The switch hangs on the south wall (Dir South); red while State is false, green once it
		// is set.
		Assert.Contains("switch_s (1, 2) [1 0 0 1]", drawn);
		Assert.Contains(drawn, l => l.StartsWith("player_north (0, 2) [0 1 0"));
		// The monster at world (1, 1) is map (1, 1); it is hidden when its detector dies and shown
		// again by ShowMonsters.
		Assert.Contains(drawn, l => l.StartsWith("player (1, 1) [1 0 0"));

		Level.Dungeon.Style.Settings.floorsGoDown = true;
		Level.Switch.State = true;
		Level.MonsterDetector.Health = 0;
		drawn = Level.Frame(2);
		Assert.Contains("entrance (0, 2)", drawn);
		Assert.Contains("exit (3, 2)", drawn);
		Assert.Contains("switch_s (1, 2) [0 1 0 1]", drawn);
		Assert.DoesNotContain(drawn, l => l.StartsWith("player (1, 1)"));

		Level.Map.ShowMonsters = true;
		Assert.Contains(Level.Frame(3), l => l.StartsWith("player (1, 1)"));
	}

	[Fact]
	public void ExitDungeonShowsWhenTheMissionIsCompleteAndLeaves()
	{
		List<string> drawn = Open();
		Assert.Contains("label \"Find the exit of the tower.\" at (60, 20)", drawn);
		Assert.DoesNotContain(drawn, l => l.Contains("Exit Dungeon"));

		Level.Missions.m_missionComplete = true;
		// Clicks at (210, 175) once the mission is complete.
		Level.Frame(2, 210, 175, 0);
		Assert.Equal(GameMode.World, Game.CurrentMode);
	}

	[Fact]
	public void BrowsingWrapsRoundTheTowersAndStopsAtTheTopAndBottomFloors()
	{
		Assert.Contains("button \"Floor Down\" at (204, 119) [0.5 0.5 0.5 1]", Open());
		Level.Frame(3, 50, 105, 0);
		Assert.Contains("player_north (1, 1) [0.25 0.75 0.25 0.75]", Level.Frame(4));
		Level.Frame(5, 210, 105, 0);
		Assert.Contains("mapicon_0033 (1, 0)", Level.Frame(6));

		Level.Frame(7, 210, 85, 0);
		List<string> drawn = Level.Frame(8);
		Assert.Contains("button \"Floor Up\" at (204, 79) [0.5 0.5 0.5 1]", drawn);
		Assert.Contains("button \"Auto Move\" at (44, 170) [0.5 0.5 0.5 1]", drawn);
		Assert.DoesNotContain(drawn, l => l.StartsWith("mapicon"));
	}

	[Fact]
	public void AutoMoveDotsThePathThenWalksThePartyAlongItAndCloses()
	{
		Open();
		Level.Frame(2, 50, 175, 0);
		// Column 1's east walls leave only the door at row 0: from (0, 2) to (2, 2) takes six
		// steps, seven cells counting both ends. AtCell puts the mouse at (128 + 2 * 8 + 1, 92 + 2
		// * 8 + 1) = (145, 109).
		Assert.Equal(7, Level.AtCell(3, 2, 2).FindAll(l => l.StartsWith("dot")).Count);
		Level.AtCell(4, 2, 2, 0);
		Assert.Equal(new Point(2, 0), Level.Party.Position);
		// The last step runs from map (2, 1) down to (2, 2), so the party faces south.
		Assert.Equal(GridDirection.South, Level.Party.Direction);
		Assert.False(Level.Map.enabled);
		Assert.True(Level.Grid.HasVisited(new Point(2, 1)));
	}

	[Fact]
	public void AutoMoveTurnsRoundBeforeStepping()
	{
		Open();
		Level.Party.Direction = GridDirection.South;
		Level.Frame(2, 50, 175, 0);
		// Map (0, 1) lies just north of the party, which faces south, so it must turn before it
		// steps.
		Level.AtCell(3, 0, 1, 0);
		Assert.Equal(new Point(0, 1), Level.Party.Position);
		Assert.Equal(GridDirection.North, Level.Party.Direction);
	}

	[Fact]
	public void NoPathToUnexploredOrWalledOffCellsAndCancelLeavesAutoMove()
	{
		Open();
		Level.Frame(2, 50, 175, 0);
		// Map (3, 0) can be reached only through (3, 1), which was never visited.
		Assert.DoesNotContain(Level.AtCell(3, 3, 1), l => l.StartsWith("dot"));
		Assert.DoesNotContain(Level.AtCell(4, 3, 0, 0), l => l.StartsWith("dot"));
		Assert.Equal(new Point(0, 0), Level.Party.Position);

		// A second click on the same spot leaves auto move, so no path is dotted after the map is
		// reopened.
		Level.Frame(5, 50, 175, 0);
		Level.Map.enabled = true;
		List<string> drawn = Level.AtCell(6, 2, 2);
		Assert.Contains(drawn, l => l.StartsWith("button \"Auto Move\""));
		Assert.DoesNotContain(drawn, l => l.StartsWith("dot"));
	}

	[Fact]
	public void AClickInTheBookAfterAQuarterSecondOrEscapeCloses()
	{
		Level.Load();
		Level.Map.enabled = true;
		// Clicks come 0.1 and then 0.3 seconds after Load set Time.time to 0.
		Level.Frame(0.1f, 20, 20, 0);
		Assert.True(Level.Map.enabled);
		Level.Frame(0.3f, 20, 20, 0);
		Assert.False(Level.Map.enabled);

		Level.Map.enabled = true;
		Level.Frame(2, key: KeyCode.Escape);
		Assert.False(Level.Map.enabled);
	}
}

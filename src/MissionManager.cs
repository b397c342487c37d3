/*
 * Holds the current game mode and the mission's text and completion flag. ExitDungeon switches the
 * mode to World.
 */
using UnityEngine;

public enum GameMode
{
	World,
	Adventure,
}

public static class Game
{
	public static GameMode CurrentMode;
}

public class MissionManager : MonoBehaviour
{
	public string MissionText;
	public bool m_missionComplete;

	public string GetMissionText()
	{
		return MissionText;
	}

	public void ExitDungeon()
	{
		Game.CurrentMode = GameMode.World;
	}
}

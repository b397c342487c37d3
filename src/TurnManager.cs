/*
 * Tracks explore or battle mode. When the user acts, each registered player applies its queued
 * actions, so every player transform must carry a PlayerController.
 */
using UnityEngine;

public class TurnManager : MonoBehaviour
{
	public enum TurnModes
	{
		Explore,
		Battle,
	}

	public static TurnManager Instance;

	public TurnModes Mode;

	void Awake()
	{
		Instance = this;
	}

	public void UserActed()
	{
		foreach (Transform player in Dungeon.Instance.Players)
			player.GetComponent<PlayerController>().TakeActions();
	}
}

using UnityEngine;

public class Switch : MonoBehaviour
{
	// The wall it is on
	public DungeonGenerator.Direction Dir;
	public bool State;
}

/*
 * Marks an object as a door that is open or secret, and adds its GridTransform to Dungeon.Doors in
 * Start.
 */
using UnityEngine;

public class MovingDoor : MonoBehaviour
{
	public bool IsSecret;
	public bool IsOpen;

	void Start()
	{
		Dungeon.Instance.Doors.Add(GetComponent<GridTransform>());
	}
}

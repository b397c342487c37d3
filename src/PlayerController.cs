/*
 * Holds the user's turn and move actions until TakeActions applies them in order. Each move steps
 * one cell in the current facing and marks the new cell as visited in the dungeon's
 * BlockGridManager. Start marks the starting cell the same way.
 */
using UnityEngine;
using System.Collections.Generic;

public enum UserActions
{
	Move,
	Turn,
	Idle,
}

public class UserAction
{
	public UserActions action;
	public int rotation;
}

public class PlayerController : MonoBehaviour
{
	List<UserAction> m_actions = new List<UserAction>();

	void Start()
	{
		Visit();
	}

	void Visit()
	{
		Dungeon.Instance.GetComponent<BlockGridManager>().Visit(GetComponent<GridTransform>().Position);
	}

	public void SetActions(List<UserAction> actions)
	{
		m_actions = actions;
	}

	public void TakeActions()
	{
		GridTransform grid = GetComponent<GridTransform>();

		foreach (UserAction a in m_actions)
		{
			if (a.action == UserActions.Turn)
			{
				// Adding 4 keeps a rotation of -1 in range: North (0) − 1 + 4 = 3, which is East.
				grid.Direction = (GridDirection)(((int)grid.Direction + a.rotation + 4) % 4);
			}
			else if (a.action == UserActions.Move)
			{
				grid.Position += GridTransform.DirectionToPoint(grid.Direction);
				Visit();
			}
		}

		// A new list replaces the old one, so a list passed to SetActions is not cleared.
		m_actions = new List<UserAction>();
	}
}

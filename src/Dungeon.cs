/*
 * Lays all towers and floors out on one world grid and converts between world points, tower and
 * floor numbers, and indexes into Floors. Doors, jammers and players add themselves to its lists
 * in their own Start. It also owns the child groups holding each tower-floor's monsters and
 * dynamic objects, and creates a group on first request. Instance is set in Awake, so other
 * scripts can use it from Start onward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DungeonStyle
{
	public DungeonGenerator.Settings Settings = new DungeonGenerator.Settings();
}

public class MessageHistory
{
	public List<LogMessage> Messages = new List<LogMessage>();
}

// Towers side by side in X, floors stacked in Y, one empty cell between
public class Dungeon : MonoBehaviour
{
	public static Dungeon Instance;

	public int Width;
	public int Height;
	public int NumTowers;
	public int NumFloors;

	public DungeonStyle Style = new DungeonStyle();
	public List<DungeonGenerator.Map> Floors = new List<DungeonGenerator.Map>();
	public List<GridTransform> Doors = new List<GridTransform>();
	public List<MapJammer> Jammers = new List<MapJammer>();
	public List<Transform> Players = new List<Transform>();
	public MessageHistory History = new MessageHistory();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		MessageLog.Instance.OnNewMessage += History.Messages.Add;
	}

	public int GetTowerIndex(Point p)
	{
		// Each tower takes Width + 1 columns, leaving one spare column between towers. With Width
		// 4, x 6 is in tower 1.
		return p.X / (Width + 1);
	}

	public int GetFloorIndex(Point p)
	{
		return p.Y / (Height + 1);
	}

	public int GetTowerFloorIndex(int tower, int floor)
	{
		// Towers vary fastest in the index. With 2 towers, tower 1 on floor 1 gives index 3.
		return floor * NumTowers + tower;
	}

	public int GetTowerFloorIndex(Point p)
	{
		return GetTowerFloorIndex(GetTowerIndex(p), GetFloorIndex(p));
	}

	public int GetTowerFloorIndex(Vector3 v)
	{
		return GetTowerFloorIndex(new Point((int)Math.Round(v.x), (int)Math.Round(v.z)));
	}

	public int WrapTower(int tower, int floor)
	{
		// The double modulo keeps negative towers in range: with 2 towers, -1 gives (-1 + 2) % 2 =
		// 1.
		return (tower % NumTowers + NumTowers) % NumTowers;
	}

	public Point WorldToFloor(Point p)
	{
		// With Width 4 and Height 3, world point (6, 1) is (1, 1) on its floor.
		return new Point(p.X % (Width + 1), p.Y % (Height + 1));
	}

	public Transform GetMonsters(int towerFloor)
	{
		return GetChild("Monsters " + towerFloor);
	}

	public Transform GetDynamicObjects(int towerFloor)
	{
		return GetChild("Dynamic Objects " + towerFloor);
	}

	Transform GetChild(string name)
	{
		Transform child = transform.Find(name);

		// The group is created on the first request for a name, and later calls find that same
		// child.
		if (!child)
		{
			child = new GameObject(name).transform;
			child.parent = transform;
		}

		return child;
	}
}

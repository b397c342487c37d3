/*
 * Finds paths over one floor's map using only discovered map locations. The constructor picks the
 * floor's map through Dungeon.Instance, so Floors must already be filled, and records where each
 * discovered teleporter leads. DirectNeighbours lists discovered neighbours that can be entered,
 * and FindPath runs a breadth-first search over them.
 */
using System.Collections.Generic;

public class WorldPath
{
	public List<Point> Path;
}

// The discovered map locations of one floor
public class ExploredMap
{
	DungeonGenerator.Map m_map;
	HashSet<Point> m_discovered;

	public Dictionary<Point, Point> TeleporterPoints = new Dictionary<Point, Point>();

	public ExploredMap(int floor, int tower, List<Point> discovered)
	{
		m_map = Dungeon.Instance.Floors[Dungeon.Instance.GetTowerFloorIndex(tower, floor)];
		m_discovered = new HashSet<Point>(discovered);

		foreach (DungeonGenerator.SpecialCell sc in m_map.SpecialCells)
		{
			if (sc.Type == DungeonGenerator.SpecialCellType.Teleporter && m_discovered.Contains(sc.Location))
				TeleporterPoints[sc.Location] = sc.Target;
		}
	}

	public List<Point> DirectNeighbours(Point p)
	{
		List<Point> neighbours = new List<Point>();
		DungeonGenerator.Cell cell = m_map[p];

		for (int d = 0; d < 4; d++)
		{
			Point n = m_map.MoveTo(p, (DungeonGenerator.Direction)d);

			// A side can be passed when it has no wall bit or when it has a door bit, since a door
			// side carries both bits.
			if (m_discovered.Contains(n) && ((cell.Walls & (1 << d)) == 0 || (cell.Doors & (1 << d)) != 0))
				neighbours.Add(n);
		}

		return neighbours;
	}

	public WorldPath FindPath(Point from, Point to)
	{
		// An undiscovered target returns null before any search is made.
		if (!m_discovered.Contains(to))
			return null;

		// from is mapped to itself to mark the start. TryAdd keeps each point's first parent,
		// which in breadth-first order lies on a shortest path.
		Dictionary<Point, Point> cameFrom = new Dictionary<Point, Point> { { from, from } };
		Queue<Point> open = new Queue<Point>();
		open.Enqueue(from);

		while (open.Count > 0)
		{
			Point p = open.Dequeue();

			if (p == to)
			{
				List<Point> path = new List<Point> { p };
				// Walks the parents back to from, inserting at the front, so the path runs from
				// from to to inclusive. When from equals to, the path has one point.
				while (p != from)
					path.Insert(0, p = cameFrom[p]);

				return new WorldPath { Path = path };
			}

			foreach (Point n in DirectNeighbours(p))
			{
				if (cameFrom.TryAdd(n, p))
					open.Enqueue(n);
			}
		}

		// Reached when no chain of discovered cells connects the two points.
		return null;
	}
}

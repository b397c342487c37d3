/*
 * Keeps a set of grid points marked as visited. It finds objects on a point by searching the
 * dynamic-objects group of that point's tower and floor, filtered by layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GameManager
{
	public static class Layers
	{
		public const int AnyItemMask = 1 << 8;
	}
}

public class BlockGridManager : MonoBehaviour
{
	HashSet<Point> m_visited = new HashSet<Point>();

	public void Visit(Point p)
	{
		m_visited.Add(p);
	}

	public bool HasVisited(Point p)
	{
		return m_visited.Contains(p);
	}

	public List<GameObject> FindObjects(Point p, int layerMask)
	{
		Dungeon dungeon = GetComponent<Dungeon>();

		// Only objects whose rounded position equals p and whose layer bit is in layerMask are
		// returned. For example, AnyItemMask (256) matches layer 8.
		return dungeon.GetDynamicObjects(dungeon.GetTowerFloorIndex(p)).GetComponentsInChildren<GridTransform>()
			.Where(g => g.Position == p && (layerMask & (1 << g.gameObject.layer)) != 0).Select(g => g.gameObject).ToList();
	}
}

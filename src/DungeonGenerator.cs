using System.Collections.Generic;

public class DungeonGenerator
{
	// Bit 1 << d of a cell's masks
	public enum Direction
	{
		North,
		East,
		South,
		West,
	}

	public enum SpecialCellType
	{
		Entrance,
		Exit,
		Teleporter,
		Misc,
	}

	public class Settings
	{
		public bool floorsGoDown;
	}

	// A door side has its wall bit and its door bit
	public struct Cell
	{
		public int Walls;
		public int Doors;
	}

	public class SpecialCell
	{
		public Point Location;
		public SpecialCellType Type;
		public Point Target;
	}

	// Cells by map location: rows count down from the north
	public class Map
	{
		Dictionary<Point, Cell> m_cells = new Dictionary<Point, Cell>();
		static Point[] s_steps = { new Point(0, -1), new Point(1, 0), new Point(0, 1), new Point(-1, 0) };

		public List<SpecialCell> SpecialCells = new List<SpecialCell>();

		public IEnumerable<Point> CellLocations { get { return m_cells.Keys; } }

		public Cell this[Point p]
		{
			get { return m_cells[p]; }
			set { m_cells[p] = value; }
		}

		public Point MoveTo(Point p, Direction dir)
		{
			return p + s_steps[(int)dir];
		}

		public static Direction GetOppositeDirection(Direction dir)
		{
			return (Direction)(((int)dir + 2) % 4);
		}
	}
}

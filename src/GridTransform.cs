/*
 * Places an object on the grid with a facing. Position rounds world x and z to a Point, and
 * setting it keeps the height. The helpers map each GridDirection to a one-cell step and back.
 */
using UnityEngine;
using System;

public enum GridDirection
{
	North,
	West,
	South,
	East,
}

public class GridTransform : MonoBehaviour
{
	public GridDirection Direction;

	/// <summary>
	/// Indexed by GridDirection, so North is +Y (world +z), and adding 1 to a direction turns
	/// North, West, South, East.
	/// </summary>
	static Point[] s_steps = { new Point(0, 1), new Point(-1, 0), new Point(0, -1), new Point(1, 0) };

	public Point Position
	{
		get { return new Point((int)Math.Round(transform.position.x), (int)Math.Round(transform.position.z)); }
		set { transform.position = new Vector3(value.X, transform.position.y, value.Y); }
	}

	public static Point DirectionToPoint(GridDirection dir)
	{
		return s_steps[(int)dir];
	}

	public static GridDirection PointToDirection(Point step)
	{
		// A step that is not one of the four gives -1 cast to GridDirection.
		return (GridDirection)Array.IndexOf(s_steps, step);
	}
}

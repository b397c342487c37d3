/// <summary>
/// An immutable grid coordinate with value equality, so it works as a dictionary or set key, plus
/// componentwise addition and subtraction.
/// </summary>
public record struct Point(int X, int Y)
{
	public static Point operator +(Point a, Point b) { return new Point(a.X + b.X, a.Y + b.Y); }
	public static Point operator -(Point a, Point b) { return new Point(a.X - b.X, a.Y - b.Y); }
}

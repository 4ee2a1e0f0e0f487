// Stand-in for the library's Pnt.Point2D: a point of two ints (map cells or screen positions).
namespace Pnt
{
	public class Point2D
	{
		public int x, y;

		public Point2D(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}

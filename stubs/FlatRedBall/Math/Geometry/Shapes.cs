// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using Microsoft.Xna.Framework;

namespace FlatRedBall.Math.Geometry
{
	public struct Point
	{
		public double X, Y;

		public Point(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Segment
	{
		public Point Point1, Point2;

		public Segment(Point point1, Point point2)
		{
			Point1 = point1;
			Point2 = point2;
		}

		public Segment(Vector3 point1, Vector3 point2) : this(new Point(point1.X, point1.Y), new Point(point2.X, point2.Y))
		{
		}

		/// <summary>Where the two segments cross; both coordinates are NaN when they do not.</summary>
		public void IntersectionPoint(ref Segment other, out Point intersection)
		{
			Vector2 point;
			intersection = ShapeMath.Cross(ToVector(Point1), ToVector(Point2), ToVector(other.Point1), ToVector(other.Point2), out point)
				? new Point(point.X, point.Y) : new Point(double.NaN, double.NaN);
		}

		static Vector2 ToVector(Point p)
		{
			return new Vector2((float)p.X, (float)p.Y);
		}
	}

	/// <summary>An unrotated rectangle: ScaleX and ScaleY are half its width and height.</summary>
	public class AxisAlignedRectangle : PositionedObject
	{
		public float ScaleX, ScaleY;
		public bool Visible;
		public Color Color = Color.White;
		/// <summary>How far the last CollideAgainst would have to move the other shape out of this one.</summary>
		public Vector3 LastRepositionOfCollideAgainstShape;

		public AxisAlignedRectangle()
		{
		}

		public AxisAlignedRectangle(float scaleX, float scaleY)
		{
			ScaleX = scaleX;
			ScaleY = scaleY;
		}

		public bool IsPointInside(float x, float y)
		{
			UpdateDependencies();
			return x >= X - ScaleX && x <= X + ScaleX && y >= Y - ScaleY && y <= Y + ScaleY;
		}

		public bool IsPointInside(ref Vector3 point)
		{
			return IsPointInside(point.X, point.Y);
		}

		public bool CollideAgainst(AxisAlignedRectangle rectangle)
		{
			return CollideAgainstShape(rectangle);
		}

		public bool CollideAgainst(Polygon polygon)
		{
			return CollideAgainstShape(polygon);
		}

		bool CollideAgainstShape(PositionedObject shape)
		{
			Vector2 push, point;
			bool collided = ShapeMath.Collide(this, shape, out push, out point);
			LastRepositionOfCollideAgainstShape = new Vector3(push, 0);
			return collided;
		}
	}

	/// <summary>A closed outline of points placed relative to its position and turned by its rotation.</summary>
	public class Polygon : PositionedObject
	{
		public Point[] Points = new Point[0];
		public bool Visible;
		public Color Color = Color.White;
		public Point LastCollisionPoint;
		/// <summary>How far the last CollideAgainstMove moved this polygon.</summary>
		public Point LastMoveCollisionReposition;

		/// <summary>A rectangle reaching scaleX and scaleY from the centre.</summary>
		public static Polygon CreateRectangle(float scaleX, float scaleY)
		{
			Polygon polygon = new Polygon();
			polygon.Points = new Point[] { new Point(-scaleX, scaleY), new Point(scaleX, scaleY), new Point(scaleX, -scaleY), new Point(-scaleX, -scaleY), new Point(-scaleX, scaleY) };
			return polygon;
		}

		/// <summary>A regular polygon with its first corner at the given angle.</summary>
		public static Polygon CreateEquilateral(int numberOfSides, float radius, float angle)
		{
			Polygon polygon = new Polygon();
			polygon.Points = new Point[numberOfSides + 1];
			for (int i = 0; i <= numberOfSides; i++)
			{
				double a = angle + MathHelper.TwoPi * i / numberOfSides;
				polygon.Points[i] = new Point(radius * System.Math.Cos(a), radius * System.Math.Sin(a));
			}
			return polygon;
		}

		public bool CollideAgainst(Polygon polygon)
		{
			return CollideAgainstShape(polygon);
		}

		public bool CollideAgainst(AxisAlignedRectangle rectangle)
		{
			return CollideAgainstShape(rectangle);
		}

		/// <summary>Scales the points about the polygon's position.</summary>
		public void ScaleBy(double scale)
		{
			for (int i = 0; i < Points.Length; i++)
				Points[i] = new Point(Points[i].X * scale, Points[i].Y * scale);
		}

		/// <summary>Pushes the two apart, each by the other's share of the two masses.</summary>
		public bool CollideAgainstMove(AxisAlignedRectangle rectangle, float thisMass, float otherMass)
		{
			Vector2 moved, point;
			bool collided = ShapeMath.Move(rectangle, this, otherMass, thisMass, 0, out moved, out point);
			LastMoveCollisionReposition = new Point(moved.X, moved.Y);
			if (collided)
				LastCollisionPoint = new Point(point.X, point.Y);
			return collided;
		}

		bool CollideAgainstShape(PositionedObject shape)
		{
			Vector2 push, point;
			bool collided = ShapeMath.Collide(this, shape, out push, out point);
			if (collided)
			{
				LastCollisionPoint = new Point(point.X, point.Y);
				if (shape is Polygon)
					((Polygon)shape).LastCollisionPoint = LastCollisionPoint;
			}
			return collided;
		}
	}

	public class Circle : PositionedObject
	{
	}
}

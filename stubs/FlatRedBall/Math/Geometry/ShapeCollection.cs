// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall.Math;

namespace FlatRedBall.Math.Geometry
{
	/// <summary>A set of rectangles that a shape is tested, pushed out of or bounced off.</summary>
	public class ShapeCollection
	{
		public PositionedObjectList<AxisAlignedRectangle> AxisAlignedRectangles = new PositionedObjectList<AxisAlignedRectangle>();
		/// <summary>The rectangles the last test touched.</summary>
		public List<AxisAlignedRectangle> LastCollisionAxisAlignedRectangles = new List<AxisAlignedRectangle>();
		float _maxRadius;

		public bool IsEmpty { get { return AxisAlignedRectangles.Count == 0; } }

		/// <summary>Finds the largest rectangle radius, which bounds the axis-partitioned tests.</summary>
		public void CalculateAllMaxRadii()
		{
			_maxRadius = 0;
			foreach (AxisAlignedRectangle rectangle in AxisAlignedRectangles)
				_maxRadius = System.Math.Max(_maxRadius, ShapeMath.Radius(rectangle));
		}

		public void SortAscending(Axis axis)
		{
			AxisAlignedRectangles.Sort((a, b) => Along(a, axis).CompareTo(Along(b, axis)));
		}

		public bool CollideShapeAgainstThis(AxisAlignedRectangle shape, bool considerAxisBasedPartitioning, Axis axis)
		{
			return Collide(shape, 0, 0, null, false, considerAxisBasedPartitioning, axis);
		}

		public bool CollideShapeAgainstThis(Polygon shape, bool considerAxisBasedPartitioning, Axis axis)
		{
			return Collide(shape, 0, 0, null, false, considerAxisBasedPartitioning, axis);
		}

		public bool CollideShapeAgainstThisMove(AxisAlignedRectangle shape, float shapeMass, float thisMass, bool considerAxisBasedPartitioning, Axis axis)
		{
			return Collide(shape, shapeMass, thisMass, null, true, considerAxisBasedPartitioning, axis);
		}

		public bool CollideShapeAgainstThisMove(Polygon shape, float shapeMass, float thisMass, bool considerAxisBasedPartitioning, Axis axis)
		{
			return Collide(shape, shapeMass, thisMass, null, true, considerAxisBasedPartitioning, axis);
		}

		public bool CollideShapeAgainstThisBounce(AxisAlignedRectangle shape, float shapeMass, float thisMass, float elasticity, bool considerAxisBasedPartitioning, Axis axis)
		{
			return Collide(shape, shapeMass, thisMass, elasticity, true, considerAxisBasedPartitioning, axis);
		}

		/// <summary>Takes every rectangle out of the engine, and so out of this collection.</summary>
		public void RemoveFromManagers()
		{
			foreach (AxisAlignedRectangle rectangle in AxisAlignedRectangles.ToArray())
				ShapeManager.Remove(rectangle);
		}

		bool Collide(PositionedObject shape, float shapeMass, float thisMass, float? elasticity, bool move, bool partition, Axis axis)
		{
			LastCollisionAxisAlignedRectangles.Clear();
			shape.UpdateDependencies();
			float reach = _maxRadius + ShapeMath.Radius(shape);
			Vector2 moved, point;
			foreach (AxisAlignedRectangle rectangle in AxisAlignedRectangles.ToArray())
			{
				if (rectangle == shape || partition && System.Math.Abs(Along(rectangle, axis) - Along(shape, axis)) > reach)
					continue;
				if (move ? ShapeMath.Move(rectangle, shape, thisMass, shapeMass, elasticity, out moved, out point) : ShapeMath.Overlap(rectangle, shape))
					LastCollisionAxisAlignedRectangles.Add(rectangle);
			}
			return LastCollisionAxisAlignedRectangles.Count > 0;
		}

		static float Along(PositionedObject shape, Axis axis)
		{
			return axis == Axis.X ? shape.X : axis == Axis.Y ? shape.Y : shape.Z;
		}
	}

	/// <summary>Keeps the shapes that move each frame.</summary>
	public static class ShapeManager
	{
		internal static readonly List<PositionedObject> Shapes = new List<PositionedObject>();

		public static void AddPolygon(Polygon polygon)
		{
			Add(polygon);
		}

		public static void AddAxisAlignedRectangle(AxisAlignedRectangle rectangle)
		{
			Add(rectangle);
		}

		public static void AddAxisAlignedRectangleList(IList<AxisAlignedRectangle> rectangles)
		{
			foreach (AxisAlignedRectangle rectangle in rectangles)
				Add(rectangle);
		}

		/// <summary>Takes the shape out of the manager, off its parent and out of every list.</summary>
		public static void Remove(PositionedObject shape)
		{
			if (shape == null)
				return;
			Shapes.Remove(shape);
			shape.RemoveSelfFromListsBelongingTo();
		}

		/// <summary>Takes the shape out of the manager only.</summary>
		public static void RemoveOneWay(PositionedObject shape)
		{
			Shapes.Remove(shape);
		}

		static void Add(PositionedObject shape)
		{
			if (shape != null && !Shapes.Contains(shape))
				Shapes.Add(shape);
		}
	}
}

// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall.Math;

namespace FlatRedBall
{
	/// <summary>
	/// An object with position, velocity, acceleration and rotation, moved each frame by the
	/// manager that holds it; an attached object follows its parent by relative values.
	/// </summary>
	public class PositionedObject
	{
		const float TwoPi = MathHelper.TwoPi;

		public Vector3 Position, Velocity, Acceleration;
		public Vector3 RelativePosition, RelativeVelocity, RelativeAcceleration;
		public float RotationXVelocity, RotationYVelocity, RotationZVelocity;
		public float RelativeRotationZVelocity;
		public bool ParentRotationChangesPosition = true, ParentRotationChangesRotation = true;
		protected string mName;
		float _rotX, _rotY, _rotZ, _relRotX, _relRotY, _relRotZ;
		PositionedObject _parent;
		AttachableList<PositionedObject> _children;
		internal List<System.Collections.IList> _lists = new List<System.Collections.IList>();
		int _frame = -1;

		public string Name { get { return mName; } set { mName = value; } }

		public float X { get { return Position.X; } set { Position.X = value; } }
		public float Y { get { return Position.Y; } set { Position.Y = value; } }
		public float Z { get { return Position.Z; } set { Position.Z = value; } }
		public float XVelocity { get { return Velocity.X; } set { Velocity.X = value; } }
		public float YVelocity { get { return Velocity.Y; } set { Velocity.Y = value; } }
		public float ZVelocity { get { return Velocity.Z; } set { Velocity.Z = value; } }
		public float XAcceleration { get { return Acceleration.X; } set { Acceleration.X = value; } }
		public float YAcceleration { get { return Acceleration.Y; } set { Acceleration.Y = value; } }
		public float ZAcceleration { get { return Acceleration.Z; } set { Acceleration.Z = value; } }
		public float RelativeX { get { return RelativePosition.X; } set { RelativePosition.X = value; } }
		public float RelativeY { get { return RelativePosition.Y; } set { RelativePosition.Y = value; } }
		public float RelativeZ { get { return RelativePosition.Z; } set { RelativePosition.Z = value; } }
		public float RelativeXVelocity { get { return RelativeVelocity.X; } set { RelativeVelocity.X = value; } }
		public float RelativeYVelocity { get { return RelativeVelocity.Y; } set { RelativeVelocity.Y = value; } }

		/// <summary>Rotations are kept within [0, 2pi).</summary>
		public float RotationX { get { return _rotX; } set { _rotX = Wrap(value); } }
		public float RotationY { get { return _rotY; } set { _rotY = Wrap(value); } }
		public float RotationZ { get { return _rotZ; } set { _rotZ = Wrap(value); } }
		public float RelativeRotationX { get { return _relRotX; } set { _relRotX = Wrap(value); } }
		public float RelativeRotationY { get { return _relRotY; } set { _relRotY = Wrap(value); } }
		public float RelativeRotationZ { get { return _relRotZ; } set { _relRotZ = Wrap(value); } }

		/// <summary>Rotation about X, then Y, then Z.</summary>
		public Matrix RotationMatrix
		{
			get { return Compose(_rotX, _rotY, _rotZ); }
			set
			{
				Vector3 angles = Decompose(value);
				RotationX = angles.X; RotationY = angles.Y; RotationZ = angles.Z;
			}
		}

		public PositionedObject Parent { get { return _parent; } }

		public AttachableList<PositionedObject> Children
		{
			get { return _children ?? (_children = new AttachableList<PositionedObject>()); }
		}

		/// <summary>
		/// With changeRelative the object keeps its place in the world; otherwise its current
		/// relative values place it against the parent.
		/// </summary>
		public void AttachTo(PositionedObject parent, bool changeRelative)
		{
			Detach();
			if (parent == null)
				return;
			_parent = parent;
			parent.Children.Add(this);
			if (changeRelative)
			{
				parent.UpdateDependencies();
				Matrix inverse = Matrix.Invert(parent.RotationMatrix);
				RelativePosition = Vector3.Transform(Position - parent.Position, ParentRotationChangesPosition ? inverse : Matrix.Identity);
				Vector3 angles = Decompose(RotationMatrix * inverse);
				RelativeRotationX = angles.X; RelativeRotationY = angles.Y; RelativeRotationZ = angles.Z;
			}
			UpdateDependencies();
		}

		public void Detach()
		{
			if (_parent == null)
				return;
			_parent.Children.Remove(this);
			_parent = null;
		}

		/// <summary>Places an attached object from its parent's position and rotation.</summary>
		internal void UpdateDependencies()
		{
			if (_parent == null)
				return;
			_parent.UpdateDependencies();
			Matrix parentRotation = _parent.RotationMatrix;
			Position = _parent.Position + (ParentRotationChangesPosition ? Vector3.Transform(RelativePosition, parentRotation) : RelativePosition);
			RotationMatrix = Compose(_relRotX, _relRotY, _relRotZ) * (ParentRotationChangesRotation ? parentRotation : Matrix.Identity);
		}

		/// <summary>One frame of motion, done once a frame however many managers hold the object.</summary>
		internal void Activity(int frame, float seconds)
		{
			if (_frame == frame)
				return;
			_frame = frame;
			TimedActivity(seconds);
		}

		protected virtual void TimedActivity(float seconds)
		{
			float half = seconds * seconds / 2;
			if (_parent == null)
			{
				Position += Velocity * seconds + Acceleration * half;
				Velocity += Acceleration * seconds;
				RotationX += RotationXVelocity * seconds;
				RotationY += RotationYVelocity * seconds;
				RotationZ += RotationZVelocity * seconds;
			}
			else
			{
				RelativePosition += RelativeVelocity * seconds + RelativeAcceleration * half;
				RelativeVelocity += RelativeAcceleration * seconds;
				RelativeRotationZ += RelativeRotationZVelocity * seconds;
			}
		}

		/// <summary>Places this object's attached children, and theirs.</summary>
		internal void UpdateChildren()
		{
			if (_children == null)
				return;
			foreach (PositionedObject child in _children.ToArray())
			{
				child.UpdateDependencies();
				child.UpdateChildren();
			}
		}

		/// <summary>Moves the object, or the top of its parent chain, by the given amount.</summary>
		internal void MoveTop(Vector3 amount)
		{
			for (PositionedObject o = this; o != null; o = o._parent)
				o.Position += amount;
		}

		internal PositionedObject Top
		{
			get { return _parent == null ? this : _parent.Top; }
		}

		/// <summary>Takes the object out of every two-way list that holds it and off its parent.</summary>
		internal void RemoveSelfFromListsBelongingTo()
		{
			Detach();
			foreach (System.Collections.IList list in _lists.ToArray())
				while (list.Contains(this))
					list.Remove(this);
		}

		/// <summary>A copy with no parent, children or lists.</summary>
		protected internal PositionedObject CloneBase()
		{
			PositionedObject copy = (PositionedObject)MemberwiseClone();
			copy._parent = null;
			copy._children = null;
			copy._lists = new List<System.Collections.IList>();
			copy._frame = -1;
			return copy;
		}

		static float Wrap(float angle)
		{
			if (angle >= 0 && angle < TwoPi)
				return angle;
			angle %= TwoPi;
			return angle < 0 ? (angle + TwoPi) % TwoPi : angle;
		}

		static Matrix Compose(float x, float y, float z)
		{
			if (x == 0 && y == 0)
				return Matrix.CreateRotationZ(z);
			return Matrix.CreateRotationX(x) * Matrix.CreateRotationY(y) * Matrix.CreateRotationZ(z);
		}

		static Vector3 Decompose(Matrix m)
		{
			if (m.M13 > 0.99999f || m.M13 < -0.99999f)
				return new Vector3((float)System.Math.Atan2(-m.M32, m.M22), (float)System.Math.Asin(-MathHelper.Clamp(m.M13, -1, 1)), 0);
			return new Vector3((float)System.Math.Atan2(m.M23, m.M33), (float)System.Math.Asin(-m.M13), (float)System.Math.Atan2(m.M12, m.M11));
		}
	}
}

// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using Microsoft.Xna.Framework;

namespace FlatRedBall
{
	public enum CameraCullMode { None, UnrotatedDownZ }

	/// <summary>A perspective camera looking down -Z from its position.</summary>
	public class Camera : PositionedObject
	{
		public float FieldOfView = MathHelper.PiOver4;
		public float AspectRatio = 4f / 3f;
		public Color BackgroundColor;
		public CameraCullMode CameraCullMode = CameraCullMode.UnrotatedDownZ;

		public Camera(string contentManagerName)
		{
			Z = 40;
		}

		public Camera(string contentManagerName, int width, int height) : this(contentManagerName)
		{
			AspectRatio = width / (float)height;
		}

		public Matrix View
		{
			get
			{
				Matrix rotation = RotationMatrix;
				return Matrix.CreateLookAt(Position, Position + Vector3.Transform(Vector3.Forward, rotation), Vector3.Transform(Vector3.Up, rotation));
			}
		}

		public Matrix Projection
		{
			get { return Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, 1, 10000); }
		}

		/// <summary>Takes the other camera's place, rotation and view.</summary>
		public void SetCameraTo(Camera camera)
		{
			Position = camera.Position;
			RotationMatrix = camera.RotationMatrix;
			FieldOfView = camera.FieldOfView;
			AspectRatio = camera.AspectRatio;
			BackgroundColor = camera.BackgroundColor;
			CameraCullMode = camera.CameraCullMode;
		}

		/// <summary>The world point under a screen point (pixels from the top left) at depth z.</summary>
		internal Vector2 WorldAt(Vector2 screen, Vector2 screenSize, float z)
		{
			float halfHeight = (Z - z) * (float)System.Math.Tan(FieldOfView / 2);
			return new Vector2(X + (screen.X / screenSize.X * 2 - 1) * halfHeight * AspectRatio, Y + (1 - screen.Y / screenSize.Y * 2) * halfHeight);
		}
	}
}

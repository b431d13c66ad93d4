using System;
using FlatRedBall;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Collision;
using Xunit;

namespace Trashman.Tests
{
	public class EngineTests
	{
		static void Frame()
		{
			FlatRedBallServices.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
			CollisionData.Update();
		}

		static AxisAlignedRectangle Rectangle(float x, float y, float scaleX, float scaleY)
		{
			AxisAlignedRectangle rectangle = new AxisAlignedRectangle(scaleX, scaleY);
			rectangle.Position = new Vector3(x, y, 0);
			return rectangle;
		}

		[Fact]
		public void FallingSpriteLandsOnTheLevelAndStopsAtAWall()
		{
			PositionedObjectList<AxisAlignedRectangle> level = new PositionedObjectList<AxisAlignedRectangle>();
			AxisAlignedRectangle floor = Rectangle(0, -10, 200, 10);
			level.Add(floor);
			level.Add(Rectangle(60, 90, 10, 100));
			CollisionData.SetStaticRectangle(level, Axis.X);
			Sprite sprite = SpriteManager.AddSprite(new Sprite());
			sprite.SetCollision(new AxisAlignedRectangle(2, 4));
			sprite.Position = new Vector3(0, 20, 0);
			sprite.Velocity = new Vector3(30, 0, 0);
			sprite.YAcceleration = -200;
			bool landed = false;
			for (int i = 0; i < 200; i++)
			{
				Frame();
				if (CollisionData.CollideAgaintMove(sprite.CollisionAxisAlignedRectangle, 0, 1))
				{
					landed |= CollisionData.LastCollisionAxisAlignedRectangles.Contains(floor);
					sprite.YVelocity = Math.Max(0, sprite.YVelocity);
				}
			}
			SpriteManager.RemoveSprite(sprite);
			CollisionData.Clear();
			Assert.True(landed);
			Assert.Equal(4, sprite.Y, 1);
			Assert.Equal(48, sprite.X, 1);
		}

		[Fact]
		public void PlayerBlockersStopOnlyThePlayer()
		{
			AxisAlignedRectangle blocker = Rectangle(0, 0, 5, 5);
			CollisionData.AddPlayerBlocker(blocker);
			AxisAlignedRectangle box = Rectangle(4, 0, 2, 2);
			bool other = CollisionData.CollideAgaint(box);
			bool player = CollisionData.CollideAgaintMove(box, 0, 1, true);
			CollisionData.RemoveRectangle(blocker);
			Assert.False(other);
			Assert.True(player);
			Assert.Equal(7, box.X, 3);
			Assert.Contains(blocker, CollisionData.LastCollisionAxisAlignedRectangles);
		}
	}
}

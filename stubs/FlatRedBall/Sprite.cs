// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;

namespace FlatRedBall
{
	/// <summary>
	/// A textured quad: keeps its look (scale, colour, alpha, texture), fades and scales by its
	/// rates and steps through its animation chain each frame.
	/// </summary>
	public class Sprite : PositionedObject
	{
		public bool Visible = true;
		public Texture2D Texture;
		public float ScaleX = 1, ScaleY = 1, ScaleXVelocity, ScaleYVelocity;
		public float AlphaRate, Red, Green, Blue, RedRate, GreenRate, BlueRate;
		public ColorOperation ColorOperation;
		public BlendOperation BlendOperation;
		public float LeftTextureCoordinate, TopTextureCoordinate, RightTextureCoordinate = 1, BottomTextureCoordinate = 1;
		public bool FlipHorizontal;
		public bool Animate;
		public AnimationChainList AnimationChains = new AnimationChainList();
		public int CurrentFrameIndex;
		float _alpha = 1, _frameTime;
		int _chainIndex;
		AxisAlignedRectangle _collisionRectangle;
		Polygon _collisionPolygon;
		internal Layer _layer;
		/// <summary>Seconds left before a particle sprite is removed; below zero for other sprites.</summary>
		internal float _secondsToLive = -1;

		/// <summary>Kept within 0 to 1.</summary>
		public float Alpha
		{
			get { return _alpha; }
			set { _alpha = MathHelper.Clamp(value, 0, 1); }
		}

		public int CurrentChainIndex
		{
			get { return _chainIndex; }
			set
			{
				_chainIndex = value;
				CurrentFrameIndex = 0;
				_frameTime = 0;
				ShowFrame();
			}
		}

		public AxisAlignedRectangle CollisionAxisAlignedRectangle { get { return _collisionRectangle; } }
		public Polygon CollisionPolygon { get { return _collisionPolygon; } }

		/// <summary>Attaches the shape at the sprite's centre as the sprite's collision.</summary>
		public void SetCollision(AxisAlignedRectangle rectangle)
		{
			_collisionRectangle = rectangle;
			rectangle.AttachTo(this, false);
		}

		public void SetCollision(Polygon polygon)
		{
			_collisionPolygon = polygon;
			polygon.AttachTo(this, false);
		}

		/// <summary>Tests this sprite's collision shape against a shape or another sprite's shape.</summary>
		public bool CollideAgainst(PositionedObject other)
		{
			Sprite sprite = other as Sprite;
			PositionedObject shape = sprite == null ? other : (PositionedObject)sprite._collisionPolygon ?? sprite._collisionRectangle;
			PositionedObject mine = (PositionedObject)_collisionPolygon ?? _collisionRectangle;
			return mine != null && shape != null && ShapeMath.Overlap(mine, shape);
		}

		public void SetAnimationChain(AnimationChain chain)
		{
			if (!AnimationChains.Contains(chain))
				AnimationChains.Add(chain);
			CurrentChainIndex = AnimationChains.IndexOf(chain);
			Animate = true;
		}

		internal Sprite CloneSprite()
		{
			Sprite copy = (Sprite)CloneBase();
			copy._collisionRectangle = null;
			copy._collisionPolygon = null;
			copy._layer = null;
			if (AnimationChains != null)
				copy.AnimationChains = AnimationChains.Clone();
			return copy;
		}

		protected override void TimedActivity(float seconds)
		{
			base.TimedActivity(seconds);
			ScaleX += ScaleXVelocity * seconds;
			ScaleY += ScaleYVelocity * seconds;
			Alpha += AlphaRate * seconds;
			Red = MathHelper.Clamp(Red + RedRate * seconds, 0, 1);
			Green = MathHelper.Clamp(Green + GreenRate * seconds, 0, 1);
			Blue = MathHelper.Clamp(Blue + BlueRate * seconds, 0, 1);
			if (_secondsToLive >= 0)
				_secondsToLive = System.Math.Max(0, _secondsToLive - seconds);
			AnimationChain chain = CurrentChain;
			if (!Animate || chain == null || chain.Count == 0)
				return;
			_frameTime += seconds;
			CurrentFrameIndex %= chain.Count;
			float length;
			while ((length = chain[CurrentFrameIndex].FrameLength) > 0 && _frameTime >= length)
			{
				_frameTime -= length;
				CurrentFrameIndex = (CurrentFrameIndex + 1) % chain.Count;
			}
			ShowFrame();
		}

		AnimationChain CurrentChain
		{
			get { return AnimationChains != null && _chainIndex >= 0 && _chainIndex < AnimationChains.Count ? AnimationChains[_chainIndex] : null; }
		}

		void ShowFrame()
		{
			AnimationChain chain = CurrentChain;
			if (chain != null && chain.Count > 0)
				Texture = chain[CurrentFrameIndex % chain.Count].Texture ?? Texture;
		}
	}

	public class SpriteList : PositionedObjectList<Sprite>
	{
		/// <summary>Makes the blank sprite for a name that is not found; by default it only joins this list.</summary>
		internal System.Func<string, Sprite> _grow;

		public bool Visible { set { foreach (Sprite sprite in this) sprite.Visible = value; } }
		public float Alpha { set { foreach (Sprite sprite in this) sprite.Alpha = value; } }

		/// <summary>The sprite of that name; one that is missing comes into being blank.</summary>
		public Sprite FindByName(string name)
		{
			foreach (Sprite sprite in this)
				if (sprite.Name == name)
					return sprite;
			if (_grow != null)
				return _grow(name);
			Sprite blank = new Sprite();
			blank.Name = name;
			Add(blank);
			return blank;
		}

		public List<Sprite> FindSpritesWithNameContaining(string text)
		{
			List<Sprite> found = new List<Sprite>();
			foreach (Sprite sprite in this)
				if (sprite.Name != null && sprite.Name.Contains(text))
					found.Add(sprite);
			return found;
		}
	}
}

/*
 * Invisible rectangle-shaped game object that takes part in the process loop and bullet collision,
 * and can fall under gravity to land on level rectangles, riding along with moving ones. Create
 * places it, registers it with the bullet collision processor and ProcessManager, and can add it
 * to the current screen. OnRegister then receives its process ID and turns on gravity when
 * CollideWithLevel is set. Each frame Update handles landing; OnPause and OnResume stash and
 * restore its motion; DestroyPolygonObject unregisters it.
 */
using System;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Input;
using FlatRedBall.Graphics;
using X10.FRB;
using Trashman.Collision;
using Trashman.Level;

namespace Trashman.Common
{
	public class PolygonObject : AxisAlignedRectangle, IProcessable
	{
		protected int _processID;
		protected ProcessStatus _status;
		/// <summary>
		/// Read by OnRegister to turn on gravity at registration, and by Update every frame to
		/// decide whether to fall and land.
		/// </summary>
		protected bool _collideWithLevel;
		protected bool _isCollide;
		/// <summary>
		/// Velocity and acceleration captured by OnPause so OnResume can put them back.
		/// </summary>
		protected Vector3 _savedVel;
		protected Vector3 _savedAcc;
		protected bool _destroyed;

		#region public property

		public int ProcessID
		{
			get{ return _processID; }
		}

		public ProcessStatus Status
		{
			get{ return _status; }
		}

		public bool Destroyed
		{
			get{ return _destroyed; }
		}

		public bool CollideWithLevel
		{
			get{ return _collideWithLevel; }
			set{ _collideWithLevel = value; }
		}

		public bool IsCollide
		{
			get{ return _isCollide; }
		}

		#endregion 

		/// <summary>
		/// X and Y go to ScaleX and ScaleY, which are half-extents, so the rectangle is 2X wide and
		/// 2Y tall.
		/// </summary>
		public PolygonObject(float X,float Y,string name)
		{
			ScaleX = X;
			ScaleY = Y;
			Name = name;
		}

		public PolygonObject(ref Vector2 size, string name)
		: this(size.X,size.Y,name)
		{		
		}
		[Obsolete("use ref version instead")]
		public PolygonObject(Vector2 size,string name):
			this(ref size,name){
		}
		
		#region virtual method
		
		public virtual void Create(ref Vector3 position,bool addToScreen)
		{
			Position = position;

			if(addToScreen)
			{
				GameSetting.CurrentScreen.AxisAlignedRectangleList.Add(this);
			}
			BulletCollisionProcesser.GetInstance().AddPolygonObject(this);			
			ProcessManager.AddProcess(this);
		}
		
		public virtual void OnRegister(int processID)
		{
			_processID = processID;
			_status = ProcessStatus.READY;
			ShapeManager.AddAxisAlignedRectangle(this);
			Visible = false;
			if(_collideWithLevel)
			YAcceleration = GameSetting.GlobalGravity;
		}
		
		public virtual void OnPause()
		{
			_status = ProcessStatus.PAUSED;			
			_savedVel = Velocity;
			_savedAcc = Acceleration;
			Velocity = Vector3.Zero;			
			Acceleration = Vector3.Zero;
			
		}
		public virtual void OnResume()
		{
			_status = ProcessStatus.READY;
			Velocity = _savedVel;
			Acceleration = _savedAcc; 
		}
		public virtual void OnRemove()
		{
			_status = ProcessStatus.DEAD;
		}
		
		public virtual void Update()
		{
			_isCollide = false;

			if(_collideWithLevel)
			{				
				// Horizontal speed is cleared every frame, so the object only moves sideways when
				// it takes a platform's X speed below.
				XVelocity = 0f;				
				YAcceleration = GameSetting.GlobalGravity;
				if (CollisionData.CollideAgainstMove(this, 0f, 1f))
				{
					foreach(AxisAlignedRectangle rectangle in CollisionData.LastCollisionAxisAlignedRectangles)
					{
						//collide with the down side of the rectangle
						AxisAlignedRectangle aar = new AxisAlignedRectangle(ScaleX - 0.1f,12);                        
						// The probe has half-width ScaleX-0.1 and half-height 12 and is centred 12
						// units down, so it spans from the object's centre to 24 below it; at
						// Y=100 it covers Y 76 to 100.
						aar.Position = Position;
						aar.Y -= 12;
						if (rectangle.CollideAgainst(aar))
						{
                            // A positive Y push on the probe means the rectangle lies underneath,
                            // so the object stands on it; side and ceiling contacts are skipped.
                            if (rectangle.LastRepositionOfCollideAgainstShape.Y > 0f)
                            {
                                Velocity = Vector3.Zero;
                                _isCollide = true;
                                if (rectangle is IMoveable && !_destroyed)
                                {                                    
                                    // Velocity was just zeroed, so Y ends equal to the platform's
                                    // Y speed; once Destroyed is set, no platform motion is taken.
                                    YVelocity += (rectangle as IMoveable).Velocity.Y;
                                    XVelocity = (rectangle as IMoveable).Velocity.X;
                                                                     
                                }
                                // Only the first supporting rectangle found counts.
                                break;
                            }
							
						}
						
					}
				}
			}
		}
		public virtual void PausedUpdate()
		{
		}
		
		/// <summary>
		/// Removes the object from collision data, bullet collision and the process manager, then
		/// sets Destroyed, which Update checks before taking platform motion.
		/// </summary>
		public virtual void DestroyPolygonObject()
		{
			//remove CollisionData		
			CollisionData.RemoveRectangle(this);
			//remove BulletCollisionProcessor
			BulletCollisionProcesser.GetInstance().RemovePolygonObject(this);
			ProcessManager.RemoveProcess(this);		
			_destroyed = true;
		}
		
		#endregion
	}
}

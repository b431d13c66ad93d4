/*
 * Wraps a FlatRedBall sprite as a game object that the process manager can register, pause, resume
 * and remove. A sprite must first come from one of the load or create methods, because pausing,
 * collision setup and level collision all work on it. Pausing stores the sprite's velocity and
 * acceleration and zeroes them, and resuming writes them back, so the two calls go in pairs. Level
 * collision pushes the sprite's axis-aligned rectangle out of the level. It then leaves the sprite
 * at rest, lets it ride a moving platform, or lets it fall under global gravity.
 */
using System;
using System.Collections.Generic;
using X10.FRB;
using FlatRedBall;
using FlatRedBall.Math;
using FlatRedBall.Content.AnimationChain;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.Collision;

/// <summary>
/// all renderable objects that have physical feature
/// </summary>
namespace Trashman.Common
{
    public class SpriteObject : SimObject, IProcessable
    {  
        //sim process
        protected int _processID;
        /// <summary>
        /// INACTIVE from construction and after OnRemove, RUNNING after OnRegister or OnResume,
        /// PAUSE after OnPause.
        /// </summary>
        protected ProcessStatus _status;
        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        //render

        protected Sprite _sprite;
        public Sprite Sprite{get {return _sprite;}}
        
        //physic
        protected PositionedObjectList<AxisAlignedRectangle> _levelCollisionPolygon;
        protected bool _collideWithLevel;
        /// <summary>
        /// Motion stored by OnPause and written back by OnResume; a resume with no earlier pause
        /// restores zero vectors.
        /// </summary>
        protected Vector3 _savedVelocity;
        protected Vector3 _savedAcc;

        public bool CollideWithLevel
        {
            get { return _collideWithLevel; }
            set { _collideWithLevel = value; }
        }

        [Obsolete("use .Sprite.Position instead")]
        public Vector3 Position
        {
            get { return _sprite.Position; }
            set { _sprite.Position = value; }
        }

        public SpriteObject()
        {
            _status = ProcessStatus.INACTIVE;
        }
        #region sprite load functions
        /// <summary>
        /// Loads into the "PlayScreen" content group, so the texture is tied to that group's
        /// lifetime.
        /// </summary>
        public void LoadSprite(string spriteFileName)
        {
            _sprite = SpriteManager.AddSprite(spriteFileName,"PlayScreen");
        }
        /// <summary>
        /// Creates a sprite with no texture and adds it to the manager, for objects that need a
        /// position and collision but draw nothing themselves.
        /// </summary>
        public void CreateSprite()
        {
            _sprite = new Sprite();
            SpriteManager.AddSprite(_sprite);
        }
        public void LoadAnimationChain(string animationchainFile)
        {
            AnimationChainListSave ac = AnimationChainListSave.FromFile(animationchainFile);
            // The animation chain is loaded into the "Global" content group, unlike LoadSprite.
            _sprite = SpriteManager.AddSprite(ac.ToAnimationChainList("Global"));
        }
        #endregion
        #region process function and interface
        public virtual void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.RUNNING;
        }
        /// <summary>
        /// The motion is saved before it is zeroed; in the other order the saved values would be
        /// zero and OnResume could not restart the movement.
        /// </summary>
        public virtual void OnPause()
        {
            _status = ProcessStatus.PAUSE;
            _savedVelocity = _sprite.Velocity;
            _savedAcc = _sprite.Acceleration;
            _sprite.Velocity = Vector3.Zero;
            _sprite.Acceleration = Vector3.Zero;
        }
        public virtual void OnResume()
        {
            _status = ProcessStatus.RUNNING;
            _sprite.Velocity = _savedVelocity;
            _sprite.Acceleration = _savedAcc;
        }
        public virtual void OnRemove()
        {
            _status = ProcessStatus.INACTIVE;
            if(_sprite != null)SpriteManager.RemoveSprite(_sprite);
        }
        #endregion
        /// <summary>
        /// Returns false and does nothing when no sprite exists yet, so a load or create call must
        /// come first. The rectangle also goes to the shape manager, which RemoveCollisionPolygon
        /// undoes.
        /// </summary>
        public bool SetCollisionPolygon(float width, float height)
        {
            if (_sprite != null)
            {
                _sprite.SetCollision(new AxisAlignedRectangle(width, height));
                ShapeManager.AddAxisAlignedRectangle(_sprite.CollisionAxisAlignedRectangle);
                return true;
            }
            return false;
        }
        public void RemoveCollisionPolygon()
        {
            if (_sprite != null && _sprite.CollisionAxisAlignedRectangle != null)
            {
                ShapeManager.Remove(_sprite.CollisionAxisAlignedRectangle);
            }
        }
        /// <summary>
        /// Needs SetCollisionPolygon to have run, since it collides the sprite's axis-aligned
        /// rectangle. It does nothing while CollideWithLevel is false.
        /// </summary>
        public virtual bool CheckLevelCollision()
        {
            bool collided= false;
            if (_collideWithLevel)
            {
                // With a mass of 0 for the sprite and 1 for the level, the sprite is the one
                // pushed out of the overlap.
                if (CollisionData.CollideAgainstMove(_sprite.CollisionAxisAlignedRectangle, 0f, 1f))
                {
                    // Each hit rectangle resets the velocity first, so the last one listed decides
                    // the result. If that one is a moving platform, the sprite takes on its X and
                    // Y velocity; otherwise the sprite is left at rest.
                    foreach (AxisAlignedRectangle aar in CollisionData.LastCollisionAxisAlignedRectangles)
                    {                       
                        _sprite.Velocity = Vector3.Zero;
                        _sprite.YAcceleration = 0f;
                        if (aar is Level.IMoveable)
                        {
                            _sprite.XVelocity = (aar as Level.IMoveable).Velocity.X;
                            _sprite.YVelocity = (aar as Level.IMoveable).Velocity.Y;
                        }                         
                        collided = true;
                    }
                }
                else
                {
                    // Without contact the sprite falls, because a landing set its vertical
                    // acceleration to zero and only this branch restores it.
                    _sprite.YAcceleration = GameSetting.GlobalGravity;
                }
            }
            return collided;
        }
        public void SetLevelCollisionPolygon(PositionedObjectList<AxisAlignedRectangle> polygonList)
        {
            _levelCollisionPolygon = polygonList;
        }

        #region GameObject interface    
        public virtual void Update()
        {         
        }
        public virtual void PausedUpdate()
        {
        }
        #endregion
        /// <summary>
        /// Removes only the sprite; a collision rectangle added by SetCollisionPolygon stays in the
        /// shape manager unless RemoveCollisionPolygon is called.
        /// </summary>
        public override void Destroy()
        {
            if(_sprite != null)SpriteManager.RemoveSprite(_sprite);
        }
    }
}

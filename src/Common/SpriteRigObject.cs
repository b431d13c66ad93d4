using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using X10.FRB;
using Trashman.Collision;

namespace Trashman.Common
{
    /// <summary>
    /// Base for the objects drawn as a sprite rig (player, enemies, turrets) that run as a process.
    /// The rig and the root's collision rectangle go into the managers on registration and out on
    /// removal.
    /// </summary>
    public class SpriteRigObject : SimObject, IProcessable
    {
        protected int _processID;
        protected ProcessStatus _status;

        protected SpriteRig _spriteRig;
        protected Direction _faceDirection;

        protected bool _collideWithLevel;
        protected bool _isCollide;
        protected bool _isOnGround;
        protected HoverState _hoverState;
        protected float _moveablePlatformXvelocity;
        protected float _moveablePlatformYvelocity;

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        public SpriteRig SpriteRig { get { return _spriteRig; } set { _spriteRig = value; } }
        public Sprite RootSprite { get { return _spriteRig.Root; } }

        public Vector3 Position
        {
            get { return _spriteRig.Root.Position; }
            set { _spriteRig.Root.Position = value; }
        }

        public bool Cycle { set { _spriteRig.Cycle = value; } }

        public bool CollideWithLevel
        {
            get { return _collideWithLevel; }
            set { _collideWithLevel = value; }
        }

        /// <summary>
        /// Set by CheckLevelCollision: true while the collision rectangle rests on level ground.
        /// </summary>
        public bool IsOnGround { get { return _isOnGround; } }

        public HoverState HoverState
        {
            get { return _hoverState; }
            set { _hoverState = value; }
        }

        public void SetCollisionPolygon(float width, float height)
        {
            _spriteRig.Root.SetCollision(new AxisAlignedRectangle(width, height));
        }

        /// <summary>
        /// Pushes the root's collision rectangle out of the level (and, for the player, out of the
        /// player blockers). A rectangle whose top is below the collision centre is ground: the fall
        /// stops on it and a moving platform's velocity is kept for the subclass to ride along. Returns
        /// whether anything was touched; nothing is checked unless CollideWithLevel is set.
        /// </summary>
        public virtual bool CheckLevelCollision()
        {
            bool collided = false;
            _isOnGround = false;
            _moveablePlatformXvelocity = 0f;
            _moveablePlatformYvelocity = 0f;

            AxisAlignedRectangle box = _spriteRig.Root.CollisionAxisAlignedRectangle;
            if (_collideWithLevel && box != null &&
                CollisionData.CollideAgainstMove(box, 0f, 1f, this is Character.Player))
            {
                collided = true;
                foreach (AxisAlignedRectangle rectangle in CollisionData.LastCollisionAxisAlignedRectangles)
                {
                    if (rectangle.Position.Y + rectangle.ScaleY <= box.Position.Y)
                    {
                        _isOnGround = true;
                        if (rectangle is Level.IMoveable)
                        {
                            _moveablePlatformXvelocity = (rectangle as Level.IMoveable).Velocity.X;
                            _moveablePlatformYvelocity = (rectangle as Level.IMoveable).Velocity.Y;
                        }
                    }
                    else if (rectangle.Position.Y - rectangle.ScaleY >= box.Position.Y && _spriteRig.Root.YVelocity > 0f)
                    {
                        // Head against a ceiling.
                        _spriteRig.Root.YVelocity = 0f;
                    }
                }
                // The list gathers hits until a caller clears it.
                CollisionData.LastCollisionAxisAlignedRectangles.Clear();
            }

            if (_isOnGround)
            {
                // Gravity stays on, so the rectangle touches the ground again next frame; only the
                // fall is stopped, and a jump (moving up faster than the ground) is left alone.
                if (_spriteRig.Root.YVelocity < _moveablePlatformYvelocity)
                    _spriteRig.Root.YVelocity = _moveablePlatformYvelocity;
                _hoverState = HoverState.None;
            }
            else if (_hoverState == HoverState.None)
            {
                _hoverState = HoverState.Falling;
            }
            return collided;
        }

        #region process function and interface
        public virtual void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Running;
            SpriteManager.AddSpriteRig(_spriteRig);
            if (_spriteRig.Root.CollisionAxisAlignedRectangle != null)
            {
                ShapeManager.AddAxisAlignedRectangle(_spriteRig.Root.CollisionAxisAlignedRectangle);
                _spriteRig.Root.CollisionAxisAlignedRectangle.Visible = false;
            }
        }

        public virtual void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public virtual void OnResume()
        {
            _status = ProcessStatus.Running;
        }

        public virtual void OnRemove()
        {
            _status = ProcessStatus.Removed;
            if (_spriteRig.Root.CollisionAxisAlignedRectangle != null)
                ShapeManager.Remove(_spriteRig.Root.CollisionAxisAlignedRectangle);
            _spriteRig.Destroy();
        }

        public virtual void Update()
        {
        }

        public virtual void PausedUpdate()
        {
        }
        #endregion

        /// <summary>
        /// Takes the object out of the process loop; OnRemove then takes its rig off the screen.
        /// </summary>
        public override void Destroy()
        {
            ProcessManager.RemoveProcess(this);
        }
    }
}

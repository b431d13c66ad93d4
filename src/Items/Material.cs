/*
 * Pooled collectible material pickups. PreloadMaterial loads nine animation chain lists (three
 * types by three sizes) and fills a queue with 100 reusable instances. Callers take one with
 * GetPooledItem and make it live with Drop, which registers it with the sprite, shape and process
 * managers. Each Update then runs level collision, counts down the lifetime and tests contact with
 * the current player. Contact calls Picked, which updates inventory and profile counters and
 * starts a grow-and-fade, while lifetime expiry calls Disappear, which only fades. When alpha
 * reaches zero, or a special-area material leaves the camera view, the instance unregisters and
 * puts itself back in the queue.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Math.Geometry;

using Trashman.Common;
using Trashman.Collision;
using Trashman.Level;
using Trashman.ParticleEffects;
using Trashman.AssetLoader.Prototype;
using Trashman.Profile;

using X10.FRB;

using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.E1;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.E2;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.E3;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.M1;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.M2;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.M3;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.S1;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.S2;
using X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.S3;
#endregion

namespace Trashman.Items
{
	/// <summary>
	/// Static state (random source, animation sets, pool) is shared by every instance. The
	/// per-instance flags mark the phase a pickup is in: _dropped while it is live and collectable,
	/// and _fading (plus _enlarging after a pick) once its removal has begun.
	/// </summary>
	public class Material : SpriteObject
	{		
        /// <summary>
        /// One Random shared by RandomType, RandomSize and the sideways kick on the first bounce in
        /// CheckLevelCollision.
        /// </summary>
        private static Random _rand = new Random();

        /// <summary>
        /// As mapped in Drop, the letter picks the material type (e Energy, m Mechanical, s Shard)
        /// and the digit picks the size (1 Small, 2 Medium, 3 Large).
        /// </summary>
        private static AnimationChainList _e1;
        private static AnimationChainList _e2;
        private static AnimationChainList _e3;
        private static AnimationChainList _m1;
        private static AnimationChainList _m2;
        private static AnimationChainList _m3;
        private static AnimationChainList _s1;
        private static AnimationChainList _s2;
        private static AnimationChainList _s3;
        /// <summary>
        /// Filled by PreloadMaterial, emptied by GetPooledItem, and refilled by Update when an
        /// instance finishes.
        /// </summary>
        private static Queue<Material> _materialPool;

        protected MaterialType _type;
        protected MaterialSize _size;

        /// <summary>
        /// The surface the material rests on while _onGround is set. It is rechecked each frame so
        /// that a moving or breakable floor that vanishes or slides away lets the material fall
        /// again.
        /// </summary>
        protected AxisAlignedRectangle _ground;

        protected bool _dropped;
        protected bool _onGround;

        /// <summary>
        /// Seconds left before Disappear is called. If Drop is given zero or less, the countdown
        /// never runs, and the player contact test inside it never runs either.
        /// </summary>
        protected float _lifeTime;

        protected bool _fading;
        protected bool _enlarging;
        /// <summary>
        /// Set to the scale at drop time, so an enlarging sprite passes it on its first growing
        /// frame.
        /// </summary>
        protected float _enlargingEdge;
        protected bool _firstHitFloor;
        /// <summary>
        /// Special-area materials get a one-time random sideways kick on their first bounce, and
        /// they are recycled at once when they leave the camera view.
        /// </summary>
        protected bool _isSpecialAreaMaterial;
        /// <summary>
        /// A 2 by 4 probe placed ScaleY below the sprite to test whether the resting floor is still
        /// beneath it.
        /// </summary>
        protected AxisAlignedRectangle _checkFloor;
        /// <summary>
        /// Sprite Y at the end of the previous CheckLevelCollision. An unchanged Y together with
        /// near-zero sideways speed counts as settled.
        /// </summary>
        private float _lastY;

        /// <summary>
        /// Next(3) returns 0, 1 or 2, so each type has an equal chance. The default branch is never
        /// reached.
        /// </summary>
        public static MaterialType RandomType()
        {
            switch (Material._rand.Next(3))
            {
                case 0:
                    return MaterialType.Energy;
                case 1:
                    return MaterialType.Mechanical;
                case 2:
                    return MaterialType.Shard;
                default:
                    return MaterialType.Energy;
            }
        }

        /// <summary>
        /// Same scheme as RandomType: each size has a one in three chance.
        /// </summary>
        public static MaterialSize RandomSize()
        {
            switch (Material._rand.Next(3))
            {
                case 0:
                    return MaterialSize.Small;
                case 1:
                    return MaterialSize.Medium;
                case 2:
                    return MaterialSize.Large;
                default:
                    return MaterialSize.Small;
            }
        }

        /// <summary>
        /// Must run before any instance is created or taken, because the private constructor reads
        /// _e1 for its starting texture and GetPooledItem reads the queue.
        /// </summary>
        public static void PreloadMaterial()
        {
            _e1 = new Animatione1().GetAnimationChainList("Global");
            _e2 = new Animatione2().GetAnimationChainList("Global");
            _e3 = new Animatione3().GetAnimationChainList("Global");
            _m1 = new Animationm1().GetAnimationChainList("Global");
            _m2 = new Animationm2().GetAnimationChainList("Global");
            _m3 = new Animationm3().GetAnimationChainList("Global");
            _s1 = new Animations1().GetAnimationChainList("Global");
            _s2 = new Animations2().GetAnimationChainList("Global");
            _s3 = new Animations3().GetAnimationChainList("Global");

            // 預先產生 100 個 Material object
            Material._materialPool = new Queue<Material>(100);
            // The private constructor is called only here, so at most 100 materials can exist at
            // once.
            for (int i = 0; i < 100; ++i)
            {
                Material mat = new Material();
                Material._materialPool.Enqueue(mat);
            }
        }

        /// <summary>
        /// Returns the Large chains for a type. Unknown values fall back to Energy.
        /// </summary>
        public static AnimationChainList GetLargeMaterialChain(MaterialType type)
        {
            switch (type)
            {
                case MaterialType.Energy:
                    return Material._e3;
                case MaterialType.Mechanical:
                    return Material._m3;
                case MaterialType.Shard:
                    return Material._s3;
                default:
                    return Material._e3;
            }
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException when all pooled instances are in use. The
        /// instance returned is inert until Drop is called on it.
        /// </summary>
        public static Material GetPooledItem()
        {
            return Material._materialPool.Dequeue();
        }

        private Material()
        {
            // The sprite and its 1.5 by 1.5 collision box are created once and reused across every
            // drop of this instance. The first frame of _e1 gives the sprite a texture before any
            // chains are assigned.
            _sprite = new Sprite();
            _sprite.SetCollision(new AxisAlignedRectangle(1.5f, 1.5f));
            _sprite.Texture = _e1[0][0].Texture;

            _checkFloor = new AxisAlignedRectangle(2.0f, 4.0f);
        }

        /// <summary>
        /// Removes the collision shape and clears _dropped, which stops collision, countdown and
        /// pick checks in Update. _fading then fades the sprite out and returns the instance to the
        /// pool. Unlike Picked, the current velocity is kept and only gravity is cleared.
        /// </summary>
        public void Disappear()
        {
            ShapeManager.RemoveOneWay(_sprite.CollisionAxisAlignedRectangle);
            _collideWithLevel = false;
            _fading = true;
            _dropped = false;
            _sprite.YAcceleration = 0f;
        }

        /// <summary>
        /// Resets every per-use field so a recycled instance starts clean. It then attaches the
        /// chains for the type and size, scales the sprite and registers it. An unknown type or
        /// size leaves whatever chains the instance had last time.
        /// </summary>
        public virtual void Drop(MaterialType type, MaterialSize size, ref Vector3 position, ref Vector3 initialVelocity, float lifeTime = 20f, bool isSpecialAreaMaterial = false)
        {
            _type = type;
            _size = size;

            switch (_type)
            {
                case MaterialType.Energy:
                    switch (_size)
                    {
                        case MaterialSize.Small:
                            _sprite.AnimationChains = _e1;
                            break;
                        case MaterialSize.Medium:
                            _sprite.AnimationChains = _e2;
                            break;
                        case MaterialSize.Large:
                            _sprite.AnimationChains = _e3;
                            break;
                        default:
                            break;
                    }
                    break;
                case MaterialType.Mechanical:
                    switch (_size)
                    {
                        case MaterialSize.Small:
                            _sprite.AnimationChains = _m1;
                            break;
                        case MaterialSize.Medium:
                            _sprite.AnimationChains = _m2;
                            break;
                        case MaterialSize.Large:
                            _sprite.AnimationChains = _m3;
                            break;
                        default:
                            break;
                    }
                    break;
                case MaterialType.Shard:
                    switch (_size)
                    {
                        case MaterialSize.Small:
                            _sprite.AnimationChains = _s1;
                            break;
                        case MaterialSize.Medium:
                            _sprite.AnimationChains = _s2;
                            break;
                        case MaterialSize.Large:
                            _sprite.AnimationChains = _s3;
                            break;
                        default:
                            break;
                    }
                    break;
            }

            _sprite.Animate = true;
            _sprite.CurrentChainIndex = 0;
            _sprite.CurrentFrameIndex = 0;
            _sprite.Alpha = 1.0f;
            _sprite.AlphaRate = 0.0f;

            // Integer division adds 1 to the scale for every 5 in the size's integer value. For
            // example, a value of 10 gives level 2 and scale 4.8, while values 0 to 4 give 2.8.
            int level = (int)_size / 5;
            _sprite.ScaleX = 2.8f + level * 1.0f;
            _sprite.ScaleY = 2.8f + level * 1.0f;
            _enlargingEdge = 2.8f + level * 1.0f;

            SpriteManager.AddSprite(_sprite);
            ShapeManager.AddAxisAlignedRectangle(_sprite.CollisionAxisAlignedRectangle);

            _sprite.Position = position;
            _sprite.Velocity = initialVelocity;
            // Gravity is applied from the start, so the material falls from its drop position
            // along initialVelocity.
            _sprite.YAcceleration = GameSetting.GlobalGravity;

            _collideWithLevel = true;
            _sprite.CollisionAxisAlignedRectangle.Visible = false;
            _isSpecialAreaMaterial = isSpecialAreaMaterial;
            _firstHitFloor = false;

            // These flags and _lifeTime must be reset here because a recycled instance still holds
            // the spent values of its last use.
            _dropped = true;
            _fading = false;
            _enlarging = false;
            _onGround = false;
            _lifeTime = lifeTime;

            ProcessManager.AddProcess(this);
        }

        /// <summary>
        /// Called from Update on player contact. Motion stops and the collision shape is removed,
        /// then both enlarging and fading begin. The sprite stays registered until the fade returns
        /// the instance to the pool.
        /// </summary>
        public virtual void Picked()
        {
            ShapeManager.RemoveOneWay(_sprite.CollisionAxisAlignedRectangle);

            _enlarging = true;
            _fading = true;
            _dropped = false;
            _sprite.Velocity = Vector3.Zero;
            _sprite.YAcceleration = 0f;

            // The amount is read before AddItem below, so afterAmount predicts the total after
            // this pick. _type is cast straight to ItemType, so the two enums' values must line
            // up.
            int beforeAmount = Inventory.GetInstance().GetItemAmount((ItemType)_type);

            // Profile maxima are tracked only while achievement entry 14 counts below 3000. For
            // this type, the new total is capped at 1000 and compared with the saved maximum, and
            // only the rise above that maximum is added and reported. Example: MaxEnergy 50,
            // inventory 48, size value 5 gives afterAmount 53, increment 3, and MaxEnergy becomes
            // 53.
            if (Profile.Achievement.Data[14].CurrentCount < 3000)
            {
                int afterAmount = beforeAmount + (int)_size;

                if (afterAmount > 1000)
                {
                    afterAmount = 1000;
                }

                if (_type == MaterialType.Energy)
                {
                    if (afterAmount > Profile.Achievement.Save.MaxEnergy)
                    {
                        int increment = afterAmount - Profile.Achievement.Save.MaxEnergy;
                        Profile.Achievement.Save.MaxEnergy += increment;
                        Profile.Achievement.Notify(14, increment);
                    }
                }

                if (_type == MaterialType.Mechanical)
                {
                    if (afterAmount > Profile.Achievement.Save.MaxMechanical)
                    {
                        int increment = afterAmount - Profile.Achievement.Save.MaxMechanical;
                        Profile.Achievement.Save.MaxMechanical += increment;
                        Profile.Achievement.Notify(14, increment);
                    }
                }

                if (_type == MaterialType.Shard)
                {
                    if (afterAmount > Profile.Achievement.Save.MaxShard)
                    {
                        int increment = afterAmount - Profile.Achievement.Save.MaxShard;
                        Profile.Achievement.Save.MaxShard += increment;
                        Profile.Achievement.Notify(14, increment);
                    }
                }


            }

            // The size's integer value is the quantity added to both the inventory and the
            // collected-material counter.
            Inventory.GetInstance().AddItem((ItemType)_type, (int)_size);
            GameSetting.SCCollectedMaterial += (int)_size;

            UI.ResourceUI.GetInstance().Show();

                        
            // The effect plays at the player's position, not at the material's position.
            OnceEmitParticlePool.Instance.Emit(ref GameSetting.CurrentPlayer.RootSprite.Position, Direction.None, "ares_material_get");

            FlatRedBall.Audio.AudioManager.PlaySound("pick_item");

            GameSetting.CurrentPlayer.GainSP(1);
        }

        /// <summary>
        /// Returns true when the material hit level geometry this frame. Falling speed is capped at
        /// -200 first, so a long fall cannot tunnel through floors as quickly.
        /// </summary>
        public override bool CheckLevelCollision()
        {
            bool hit = false;

            if (_sprite.YVelocity < -200f)
            {
                _sprite.YVelocity = -200f;
            }

            if (_collideWithLevel)
            {
                // While resting, only the floor's presence is checked. Moving and breakable floors
                // are probed with _checkFloor, and any other floor keeps the material in place
                // with no test.
                if (_onGround)
                {
                    // 如果與 material 碰撞的地板是平台，且該平台已經不存在
                    // 則將 material 調整為落下狀態
                    if (_ground is IMoveable)
                    {
                        bool hasDestroy = (_ground as PolygonObject).Destroyed;
                        _checkFloor.Position = _sprite.Position;
                        _checkFloor.Position.Y -= _sprite.ScaleY;

                        if (hasDestroy || !_checkFloor.CollideAgainst(_ground))
                        {
                            _sprite.YAcceleration = GameSetting.GlobalGravity;
                            _onGround = false;
                        }

                        // The material keeps riding the platform's velocity even in the frame it
                        // loses contact, as long as the platform still exists.
                        if (!hasDestroy)
                        {
                            _sprite.XVelocity = (_ground as IMoveable).Velocity.X;
                            _sprite.YVelocity = (_ground as IMoveable).Velocity.Y;
                        }
                    }
                    else if (_ground is IBreakable)
                    {
                        bool hasDestroy = (_ground as PolygonObject).Destroyed;
                        _checkFloor.Position = _sprite.Position;
                        _checkFloor.Position.Y -= _sprite.ScaleY;

                        if (hasDestroy || !_checkFloor.CollideAgainst(_ground))
                        {
                            _sprite.YAcceleration = GameSetting.GlobalGravity;
                            _onGround = false;
                        }
                    }
                }
                else
                {
                    if (CollisionData.CollideAgainstBounce(_sprite.CollisionAxisAlignedRectangle, 0f, 1f, 0.8f))
                    {
                        // Damping is applied once per touched rectangle. For example, an X speed
                        // of 100 hitting two rectangles in one frame drops to 40, then 16.
                        foreach (AxisAlignedRectangle rec in CollisionData.LastCollisionAxisAlignedRectangles)
                        {
                            if (_firstHitFloor == false && _isSpecialAreaMaterial == true)
                            {
                                // Next(2) is 0 or 1, so the multiplier is -1 or 1 and the kick is
                                // 40 to the left or right.
                                _sprite.XVelocity = 40 * (_rand.Next(2) * 2 - 1);
                                _firstHitFloor = true;
                            }
                            else
                            {
                                _sprite.XVelocity *= 0.4f;
                                _sprite.YVelocity *= 0.4f;
                            }

                            // Below 2 units of sideways speed the slide stops. If Y also matches
                            // last frame, the material rests on rec and the method returns at
                            // once, skipping any remaining rectangles.
                            if (Math.Abs(_sprite.XVelocity) <= 2f)
                            {
                                _sprite.XVelocity = 0f;
                                // 若 x 方向碰撞減速到零，且 y 方向間距也不再位移，表示在水平面移動減速中，則停止該物件
                                if (_lastY == _sprite.Y)
                                {
                                    _sprite.YVelocity = 0f;
                                    _sprite.YAcceleration = 0f;
                                    _onGround = true;
                                    _ground = rec;
                                    return true;
                                }
                            }

                            // Zero gravity here means the material is being carried, so it copies
                            // a moving rectangle's velocity.
                            if (_sprite.YAcceleration == 0f)
                            {
                                if (rec is IMoveable)
                                {
                                    _sprite.XVelocity = (rec as IMoveable).Velocity.X;
                                    _sprite.YVelocity = (rec as IMoveable).Velocity.Y;
                                }
                            }

                            hit = true;
                        }
                    }
                    else
                    {
                        // With nothing hit, gravity is restored so the material falls again.
                        _sprite.YAcceleration = GameSetting.GlobalGravity;
                    }
                }
            }
            else
            {
                // With collision switched off, the material holds its position.
                _sprite.Velocity = Vector3.Zero;
            }

            // Stored for the settle test on the next call.
            _lastY = _sprite.Y;

            return hit;
        }
        
        /// <summary>
        /// Marks the process for removal and unregisters the sprite and shape. The instance is not
        /// put back into the pool.
        /// </summary>
        public override void OnRemove()
        {
            _status = ProcessStatus.Remove;

            SpriteManager.RemoveSpriteOneWay(_sprite);
            ShapeManager.RemoveOneWay(_sprite.CollisionAxisAlignedRectangle);
        }

        /// <summary>
        /// Runs in order: live logic, then fade, then enlarge. At 4 alpha per second, a fade from
        /// full alpha takes about a quarter of a second.
        /// </summary>
        public override void Update()
        {
            if (_dropped)
            {
                if (_isSpecialAreaMaterial == true)
                {
                    // Leaving the rectangle of camera centre plus or minus the view volumes skips
                    // the fade entirely, and the instance is recycled at once.
                    if (_sprite.X < GameSetting.ActiveCamera.X - GameSetting.ActiveCamera.XViewVolume
                        || _sprite.X > GameSetting.ActiveCamera.X + GameSetting.ActiveCamera.XViewVolume
                        || _sprite.Y < GameSetting.ActiveCamera.Y - GameSetting.ActiveCamera.YViewVolume
                        || _sprite.Y > GameSetting.ActiveCamera.Y + GameSetting.ActiveCamera.YViewVolume)
                    {
                        ShapeManager.RemoveOneWay(_sprite.CollisionAxisAlignedRectangle);
                        SpriteManager.RemoveSpriteOneWay(_sprite);
                        ProcessManager.RemoveProcess(this);

                        Material._materialPool.Enqueue(this);
                        return;
                    }
                }
                CheckLevelCollision();

                if (_lifeTime > 0f)
                {
                    _lifeTime -= TimeManager.SecondDifference;

                    if (_lifeTime <= 0f)
                    {
                        Disappear();
                    }
                    else
                    {
                        // Contact is tested only while lifetime remains, so an expiring material
                        // can no longer be picked up.
                        if (_sprite.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle))
                        {
                            Picked();
                        }
                    }
                }
            }

            if (_fading)
            {
                _sprite.Alpha -= TimeManager.SecondDifference * 4f;

                // The shape was already removed by Disappear or Picked, so only the sprite and
                // process are released here before the instance rejoins the pool.
                if (_sprite.Alpha <= 0.0f)
                {
                    SpriteManager.RemoveSpriteOneWay(_sprite);
                    ProcessManager.RemoveProcess(this);

                    Material._materialPool.Enqueue(this);
                }
            }

            if (_enlarging)
            {
                // The edge equals the starting scale, so any positive frame time pushes the scale
                // past it. Alpha is then set to 0, and the fade check recycles the instance on the
                // next Update.
                _sprite.ScaleX += TimeManager.SecondDifference * 20f;
                _sprite.ScaleY += TimeManager.SecondDifference * 20f;

                if (_sprite.ScaleX > _enlargingEdge)
                {
                    _sprite.Alpha = 0f;
                }
            }
        }

	}
}

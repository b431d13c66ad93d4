/*
 * Defines the projectiles fired by player weapons and enemies. Each one is a sprite with a
 * collision shape, registered with the process manager and with the bullet collision processor.
 * The processor calls HitObject or HitLevel, and Update keeps the velocity at direction times
 * speed. Player bullets (EnergyBullet, LaserBullet) are built once by their weapon and then
 * reused: Fire adds the sprite and polygon again and clears the destroyed flag. Destroy takes
 * everything out again and hands the bullet back to its weapon's pool. Enemy bullets set
 * themselves up in their constructors and pass a null weapon, so Destroy skips the pool step.
 */
using System;
using X10.FRB;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Trashman.Common;
using Trashman.Collision;
using Trashman.ParticleEffects;
using Trashman.Level;
using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Weapons
{
    public class Bullet : SpriteObject , IProcessable , IHitable
    {
        /// <summary>
        /// Damage dealt on a hit; subclasses set it in CreateBullet or Fire.
        /// </summary>
        protected int _damage;
        /// <summary>
        /// Unit direction of travel; Update multiplies it by _speed on every frame to get the
        /// sprite velocity.
        /// </summary>
        protected Vector3 _bulletVelocity;
        protected Direction _bulletDirection;

        protected float _speed;
        
        public int BulletDamage { get { return _damage; } set { _damage = value; } }
        public float BulletSpeed { get { return _speed; } set { _speed = value; } }

        protected Weapon _ownWeapon;
        protected TimedEmitParticle _bulletParticleEffect;

        /// <summary>
        /// Guards Destroy against running twice; Fire clears it so a pooled bullet can be destroyed
        /// again on its next trip.
        /// </summary>
        protected bool _destroyed;
        protected bool _destroyable; // if attain the limit

        public bool Destroyable { get { return _destroyable; } }

        public static Bullet Instance;

        public Bullet(Weapon ownWeapon)
        {
            _ownWeapon = ownWeapon;
        }

        /// <summary>
        /// Does nothing here; player bullets override it to place, aim and register a pooled
        /// bullet.
        /// </summary>
        public virtual void Fire(ref Vector3 startPosition,float angle,ref Vector3 direction)
        {
            
        }
        protected virtual void CreateBullet()
        {
        }
        protected virtual void CreateBullet(float rotation)
        {
        }
        protected virtual void CreateBullet(float size,ref Vector3 position)
        {
        }
        protected virtual void CreateBullet(float size,ref Vector3 position,string bulletSprite)
        {
        }
        [Obsolete("use ref version instead")]
        protected virtual void CreateBullet(float size, Vector3 position)
        {
            CreateBullet(size,ref position);
        }
        [Obsolete("use ref version instead")]
        protected virtual void CreateBullet(float size, Vector3 position,string bulletSprite)
        {
            CreateBullet(size,ref position,bulletSprite);
        }
        /// <summary>
        /// IsAssignableFrom also accepts subclasses of Enemy. The second argument plays the same
        /// role as _enemyImmortalTime in EnergyBullet.
        /// </summary>
        public virtual bool HitObject(SimObject hitObject,Character.PartType partType, Polygon hitPolygon)
        {
            if (typeof(Character.Enemy).IsAssignableFrom(hitObject.GetType()))
            {
                (hitObject as Character.Enemy).ReceivedDamage(_damage, 0.1f);
            }
            return true;
        }
        public virtual bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            return true;
        }
        /// <summary>
        /// Removes the sprite one way, unlike SpriteObject.OnRemove, so that a pooled bullet's
        /// sprite object can be added again by the next Fire.
        /// </summary>
        public override void OnRemove()
        {            
            _status = ProcessStatus.INACTIVE;
            if(_sprite != null)SpriteManager.RemoveSpriteOneWay(_sprite);
        }
        public void RemoveParticle()
        {
            if (_bulletParticleEffect != null)
            {
                _bulletParticleEffect.Destroy();
            }
        }
        /// <summary>
        /// Runs once per Fire. It returns the bullet to its weapon's pool and stops its particle
        /// effect. It also takes the bullet out of the collision processor, the shape manager, the
        /// sprite manager and the process manager. The flag is set last, so a second call in the
        /// same life changes nothing.
        /// </summary>
        public override void Destroy()
        {
            if (!_destroyed)
            {
                // Enemy bullets pass a null weapon, so this step is skipped for them.
                if(_ownWeapon != null)_ownWeapon.RemoveBullet(this);
                RemoveParticle();
                BulletCollisionProcesser.GetInstance().RemoveBullet(this);
                if (_sprite != null && _sprite.CollisionPolygon != null)
                {
                    ShapeManager.RemoveOneWay(_sprite.CollisionPolygon);
                }
                if (_sprite != null) SpriteManager.RemoveSpriteOneWay(_sprite);
                ProcessManager.RemoveProcess(this);
                _destroyed = true;
            }
        }
    }

    /// <summary>
    /// non- player
    /// </summary>
    public class TurretBullet : Bullet
    {
        public TurretBullet(Vector3 position, float rotation)
            : base(null)
        {
            // Turns the unit X vector by rotation radians about the Z axis. For example, a
            // rotation of PiOver2 gives (0, 1, 0).
            _bulletVelocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, rotation));
            _bulletDirection = Direction.None;
            CreateBullet(rotation);
            _sprite.Position = position;
            _collideWithLevel = true;
        }
        public TurretBullet(Vector3 position, float rotation, string particleFile)
            : base(null)
        {
            _bulletVelocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, rotation));
            _bulletDirection = Direction.None;
            // Uses the particle variant: an invisible sprite carries a particle effect that stands
            // in for the visible shape.
            CreateBullet(rotation,particleFile);
            _sprite.Position = position;
            _collideWithLevel = true;
            // Only this constructor registers the bullet with the collision processor and the
            // process manager.
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this);
            
        }
        protected override void CreateBullet(float rotation)
        {
            // Visible bullet using an axis-aligned rectangle for collision, not the polygon the
            // player bullets use.
            LoadSprite(@"Content/SPR/FRM/WPN/energy_bullet");     
            _sprite.ScaleX = 4.16f;
            _sprite.ScaleY = 2.496f;
            _sprite.BlendOperation = BlendOperation.Add;
            SetCollisionPolygon(3f, 1.5f);
            _sprite.CollisionAxisAlignedRectangle.Visible = false;
            _sprite.RotationZ = rotation;
            _speed = 60f;
            _damage = 10;
        }
        protected void CreateBullet(float rotation,string particleFile)
        {
            CreateSprite();
            _sprite.Visible = false;
            SetCollisionPolygon(2f, 2f);
            _sprite.CollisionAxisAlignedRectangle.Visible = false;
            _sprite.RotationZ = rotation;
            // The particle effect follows this sprite. Destroy ends the effect through
            // RemoveParticle.
            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon(particleFile, _sprite, -1f);
            _speed = 30f;
            _damage = 20;
            // Sets the velocity right away, so the bullet moves before its first Update.
            _sprite.Velocity = _bulletVelocity * _speed;
        }
        /// <summary>
        /// Only the player takes damage; the true return is the same as for most bullet types.
        /// </summary>
        public override bool HitObject(SimObject hitObject,Character.PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Character.Player)
            {
                (hitObject as Character.Player).ReceivedDamage(_damage);
            }
            return true;
        }
        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            return true;
        }
        /// <summary>
        /// Velocity is rebuilt on every frame, which also undoes the zeroing done by PausedUpdate.
        /// </summary>
        public override void Update()
        {
            _sprite.Velocity = _bulletVelocity * _speed;
        }
        public override void PausedUpdate()
        {
            _sprite.Velocity = Vector3.Zero;
        }
        public override void OnRemove()
        {
            base.OnRemove();
            // After the one-way removal done in base.OnRemove, a full removal follows here,
            // because turret bullets are not reused.
            SpriteManager.RemoveSprite(_sprite);
        }
    }

    public class EnergyBullet : Bullet
    {
        protected string _enemyImpactParticleFile;
        protected string _levelImpactParticleFile;
        protected float _enemyImmortalTime;

        /// <summary>
        /// One texture per weapon level, indexed by level minus one in Fire. PreloadAsset must run
        /// before the first Fire.
        /// </summary>
        static Texture2D[] _texture = new Texture2D[3];

        public static void PreloadAsset()
        {
            _texture[0] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/WPN/energy_bullet", "PlayScreen");
            _texture[1] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/WPN/energy_bullet2", "PlayScreen");
            _texture[2] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/WPN/energy_bullet3", "PlayScreen");
        }

        /// <summary>
        /// Builds the sprite and polygon once. They are added to the managers only when Fire runs,
        /// so the same object can be reused from the weapon's pool.
        /// </summary>
        public EnergyBullet(Weapon ownWeapon) : base(ownWeapon)
        {         
            CreateBullet();
        }

        protected override void CreateBullet()
        {
            _sprite = new Sprite();
            _sprite.ScaleX = 4f;
            _sprite.ScaleY = 2f;
            _sprite.BlendOperation = BlendOperation.Add;
            // Collision uses a polygon, so Fire adds it with ShapeManager.AddPolygon and Destroy
            // removes it.
            _sprite.SetCollision(Polygon.CreateRectangle(3f, 1.5f));
            _enemyImpactParticleFile = "energy_bullet_impact_enemy";
            _levelImpactParticleFile = "energy_bullet_impact";
            _enemyImmortalTime = 0.1f;
            _speed = 150f;
        }

        /// <summary>
        /// Reactivates a pooled bullet: it clears the destroyed flag and adds the sprite and
        /// polygon again. It then aims, sets the speed and registers with the collision and process
        /// managers.
        /// </summary>
        public override void Fire(ref Vector3 startPosition, float angle, ref Vector3 direction)
        {
            _destroyed = false;

            // AcquiredWeapon[0] is expected to be 1 to 3, which selects textures 0 to 2.
            _sprite.Texture = _texture[GameSetting.CurrentProfile.AcquiredWeapon[0]-1];
            SpriteManager.AddSprite(_sprite);
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _sprite.RotationZ = angle;
            _sprite.Position = startPosition;
            _bulletVelocity = direction;
            _sprite.Velocity = _bulletVelocity * _speed;
            _collideWithLevel = true;
            // Damage grows with weapon level: level 1 gives 20 and level 3 gives 40.
            _damage = 10 + 10*GameSetting.CurrentProfile.AcquiredWeapon[0];
            BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
            ProcessManager.AddProcess(this);
        }
        /// <summary>
        /// Damage and the impact effect only happen on a WeakPoint part, placed at the polygon's
        /// last collision point. A bullet that hits another bullet destroys it. The impact sound
        /// plays in every case.
        /// </summary>
        public override bool HitObject(SimObject hitObject,Character.PartType partType, Polygon hitPolygon)
        {
            if(hitObject is Character.Enemy && partType == Character.PartType.WeakPoint)
            {
                Character.Enemy en = hitObject as Character.Enemy;
                en.ReceivedDamage(_damage,_enemyImmortalTime);
                Vector3 effectPosition = Vector3.Zero;
                effectPosition.X = (float)hitPolygon.LastCollisionPoint.X;
                effectPosition.Y = (float)hitPolygon.LastCollisionPoint.Y;
                OnceEmitParticlePool.Instance.Emit(ref effectPosition,
                    _bulletDirection, _enemyImpactParticleFile);

                //achievement
                if(this is LaserBullet && (hitObject is Character.Boss || hitObject is Character.CoreTurret))
                {
                    GameSetting.AchNotBlasterBossOnly = true;
                }
            }
            else if (hitObject is Bullet)
            {
                hitObject.Destroy();
            }
            
            FlatRedBall.Audio.AudioManager.PlaySound("bullet_impact");
            return true;
        }
        /// <summary>
        /// Pushes the bullet polygon out of the wall and uses the push to find where the impact
        /// effect goes. Breakable blocks take damage and return early, with no heat mark and no
        /// sound. A surface that is neither breakable nor moveable also gets a heat mark near the
        /// impact.
        /// </summary>
        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            // Masses 0 and 1 move only the bullet polygon; the push it records decides which face
            // was hit.
            _sprite.CollisionPolygon.CollideAgainstMove(hitPolygon, 0, 1);
            Vector3 effectPosition = Vector3.Zero;
            // A push along X means a side face was hit. If the bullet flies level, the effect's Y
            // comes from the sprite, so it sits at the bullet's height. Otherwise Y is the
            // collision point.
            if (_sprite.CollisionPolygon.LastMoveCollisionReposition.X != 0f)
            {
                effectPosition.X = (float)(_sprite.CollisionPolygon.LastCollisionPoint.X + _sprite.CollisionPolygon.LastMoveCollisionReposition.X);
                effectPosition.Y = (_bulletVelocity.Y==0f)?_sprite.Y:
                                        (float)_sprite.CollisionPolygon.LastCollisionPoint.Y;
            }
            else
            {
                // A push along Y means a top or bottom face. The Y is the collision point plus the
                // push, and X falls back to the sprite when the bullet moves straight up or down.
                effectPosition.Y = (float)(_sprite.CollisionPolygon.LastCollisionPoint.Y + _sprite.CollisionPolygon.LastMoveCollisionReposition.Y);
                effectPosition.X = (_bulletVelocity.X==0f)?_sprite.X:
                                        (float)_sprite.CollisionPolygon.LastCollisionPoint.X;
            }
            OnceEmitParticlePool.Instance.Emit(ref effectPosition,
                    _sprite.RotationZ, _levelImpactParticleFile);

            if (hitPolygon is IBreakable)
            {
                (hitPolygon as IBreakable).ReceivedDamage(_damage);
                return true;
            }
            //if hit both break and plane
            //else will be emit both effect
            if (!(hitPolygon is IMoveable))
            {
                float rotatedAngle;
                RandomHeatImpactPosition(ref effectPosition, hitPolygon, out rotatedAngle);
                OnceEmitParticlePool.Instance.Emit(ref effectPosition,
                    rotatedAngle, "bullet_impact_heat");
            }
            FlatRedBall.Audio.AudioManager.PlaySound("bullet_impact");
            return true;
        }

        /// <summary>
        /// Scatters the heat mark by up to 2 units in Z and along the face that was hit, then
        /// clamps it to stay 2 units inside the rectangle. For example, a rectangle at X = 10 with
        /// ScaleX = 5 keeps a top-face mark between 7 and 13. A vertical push marks a top or bottom
        /// face and turns the effect by PiOver2.
        /// </summary>
        private void RandomHeatImpactPosition(ref Vector3 impactPosition,AxisAlignedRectangle hitPolygon, out float effectRotatedAngle)
        {
            bool HorizontalHit = false;
            effectRotatedAngle = 0f;
            if (_sprite.CollisionPolygon.LastMoveCollisionReposition.Y != 0f)
            {
                effectRotatedAngle = MathHelper.PiOver2;
                HorizontalHit = true;
            }

            impactPosition.Z += (float)(FlatRedBallServices.Random.NextDouble() * 4) - 2f;
            if (HorizontalHit)
            {                
                impactPosition.X += (float)(FlatRedBallServices.Random.NextDouble() * 4) - 2f;
                if (impactPosition.X > hitPolygon.Position.X + hitPolygon.ScaleX - 2f)
                {
                    impactPosition.X = hitPolygon.Position.X + hitPolygon.ScaleX - 2f;
                }
                else if(impactPosition.X < hitPolygon.Position.X - hitPolygon.ScaleX + 2f)
                {
                    impactPosition.X = hitPolygon.Position.X - hitPolygon.ScaleX + 2f;
                }
            }
            else
            {                
                impactPosition.Y += (float)(FlatRedBallServices.Random.NextDouble() * 4) - 2f;
                if (impactPosition.Y > hitPolygon.Position.Y + hitPolygon.ScaleY - 2f)
                {
                    impactPosition.Y = hitPolygon.Position.Y + hitPolygon.ScaleY - 2f;
                }
                else if (impactPosition.Y < hitPolygon.Position.Y - hitPolygon.ScaleY + 2f)
                {
                    impactPosition.Y = hitPolygon.Position.Y - hitPolygon.ScaleY + 2f;
                }
            }
        }

        /// <summary>
        /// Same velocity refresh as TurretBullet, undoing the pause zeroing.
        /// </summary>
        public override void Update()
        {
            _sprite.Velocity = _bulletVelocity * _speed;
        }
        public override void PausedUpdate()
        {
            _sprite.Velocity = Vector3.Zero;
        }
    }

    /// <summary>
    /// player
    /// </summary>
    public class LaserBullet : EnergyBullet
    {
        /// <summary>
        /// Hides EnergyBullet's texture array. The inherited Fire would still read EnergyBullet's
        /// array, which is why Fire is overridden here.
        /// </summary>
        protected static Texture2D[] _texture = new Texture2D[3];

        public static void PreloadAsset()
        {
            // These textures load without a content group name, unlike EnergyBullet's, which go to
            // "PlayScreen".
            _texture[0] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/WPN/laser_bullet");
            _texture[1] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/WPN/laser_bullet2");
            _texture[2] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/FRM/WPN/laser_bullet3");
        }

        public LaserBullet(Weapon ownWeapon) : base(ownWeapon)
        {            
        }
        protected override void CreateBullet()
        {
            _sprite = new Sprite();
            _sprite.ScaleX = 3.5f;
            _sprite.ScaleY = 1.5f;
            _sprite.BlendOperation = BlendOperation.Add;
            _sprite.SetCollision(Polygon.CreateRectangle(3f, 1.5f));
            _enemyImpactParticleFile = "laser_bullet_impact_enemy";
            _levelImpactParticleFile = "laser_bullet_impact";
            _enemyImmortalTime = 0.05f;
            _speed = 200f;
        }
        /// <summary>
        /// Same steps as EnergyBullet.Fire, but it reads weapon slot 1 and the laser texture array.
        /// </summary>
        public override void Fire(ref Vector3 startPosition, float angle, ref Vector3 direction)
        {
            _destroyed = false;

            _sprite.Texture = _texture[GameSetting.CurrentProfile.AcquiredWeapon[1]-1];
            SpriteManager.AddSprite(_sprite);
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _sprite.RotationZ = angle;
            _sprite.Position = startPosition;
            _bulletVelocity = direction;
            _sprite.Velocity = _bulletVelocity * _speed;
            _collideWithLevel = true;
            // Damage grows more slowly than the energy bullet's: level 1 gives 13 and level 3
            // gives 19.
            _damage = 10 + 3*GameSetting.CurrentProfile.AcquiredWeapon[1];
            BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
            ProcessManager.AddProcess(this);
        }
    }
    /// <summary>
    /// non- player
    /// </summary>
    public class ZytronGunnerBullet : LaserBullet
    {
        /// <summary>
        /// Fires at once from the constructor, using an angle of the direction's enum value times
        /// PiOver4. For example, a value of 2 gives PiOver2 and the direction (0, 1, 0).
        /// </summary>
        public ZytronGunnerBullet(Vector3 position
            , Direction direction,Weapon ownWeapon = null)
            : base(ownWeapon)
        {
            float angle = (int)direction * MathHelper.PiOver4;
            Vector3 bulletDirection = Vector3.Transform(Vector3.Right
                    , Quaternion.CreateFromAxisAngle(Vector3.Backward, angle));
            Fire(ref position, angle, ref bulletDirection);
        }
        /// <summary>
        /// Does not clear the destroyed flag or read a weapon level. It always uses the first laser
        /// texture and 20 damage, and it registers as an enemy bullet.
        /// </summary>
        public override void Fire(ref Vector3 startPosition, float angle, ref Vector3 direction)
        {
            FlatRedBall.Audio.AudioManager.PlaySound("laser_smg");

            _sprite.Texture = _texture[0];
            SpriteManager.AddSprite(_sprite);
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _sprite.RotationZ = angle;
            _sprite.Position = startPosition;
            _bulletVelocity = direction;
            _sprite.Velocity = _bulletVelocity * _speed;
            _collideWithLevel = true;
            _damage = 20;
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this);
        }
        public override bool HitObject(SimObject hitObject,Character.PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Character.Player)
            {
                (hitObject as Character.Player).ReceivedDamage(_damage);
            }
            return true;
        }
        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            return true;
        }
    }

    /// <summary>
    /// non- player
    /// </summary>
    public class GoliathLaser : Bullet
    {
        protected float _lifeTime;
        /// <summary>
        /// A beam attached to a sprite, so it follows that sprite without its own velocity; it
        /// destroys itself after one second.
        /// </summary>
        public GoliathLaser(Vector3 position,Sprite head)
            : base(null)
        {
            _bulletVelocity = Vector3.Zero;
            _bulletDirection = Direction.None;
            CreateBullet(0f);
            _sprite.Position = position;
            _collideWithLevel = true;
            // The position is set before AttachTo with the relative values unchanged. Any later
            // placement then comes from the head sprite.
            _sprite.AttachTo(head, false);

            _lifeTime = 1f;
        }
        protected override void CreateBullet(float rotation)
        {
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(1f,1f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);

            // Replaces the 1 by 1 rectangle with a strip 4 units wide that reaches 100 units down
            // from the origin. The fifth point repeats the first to close the shape.
            _sprite.CollisionPolygon.Points = new Point[] { new Point(-2, 0), new Point(2, 0),
                                                            new Point(2, -100), new Point(-2, -100),
                                                            new Point(-2,0)};
            _sprite.CollisionPolygon.Visible = false;
            _damage = 20;
        }
        /// <summary>
        /// Returns false where the other bullet types return true, and HitLevel does the same.
        /// </summary>
        public override bool HitObject(SimObject hitObject,Character.PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Character.Player)
            {
                (hitObject as Character.Player).ReceivedDamage(_damage);
            }
            return false;
        }
        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            return false;
        }
        public override void Update()
        {
            // Counts the one-second life down by frame time. Destroy runs once the value reaches
            // zero or less.
            _lifeTime -= TimeManager.SecondDifference;
            if (_lifeTime <= 0)
            {
                Destroy();
            }
        }
    }

    public class CarrionBullet : TurretBullet
    {
        public CarrionBullet(Vector3 position, float rotation)
            : base(position, rotation)
        {
        }

        /// <summary>
        /// Same setup as TurretBullet, but with double speed and damage.
        /// </summary>
        protected override void CreateBullet(float rotation)
        {
            LoadSprite(@"Content/SPR/FRM/WPN/energy_bullet");
            _sprite.ScaleX = 4.16f;
            _sprite.ScaleY = 2.496f;
            _sprite.BlendOperation = BlendOperation.Add;
            SetCollisionPolygon(3f, 1.5f);
            _sprite.CollisionAxisAlignedRectangle.Visible = false;
            _sprite.RotationZ = rotation;
            _speed = 120f;
            _damage = 20;
        }
    }
}

using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using X10.FRB;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Level;
using Trashman.ParticleEffects;

namespace Trashman.Weapons
{
    /// <summary>
    /// A round blast that lasts a moment and hurts each thing it reaches once. An enemy's blast
    /// hurts the player, and also foes when a bomber's death sets it off; the player's hurts foes
    /// and breakable scenery, and brings down the walls only grenades can break.
    /// </summary>
    public class Explosive : Bullet
    {
        private float _lifeTime;
        private bool _fromPlayer;
        private bool _bomberExplosion;
        private List<SimObject> _hitObjects = new List<SimObject>();
        private List<IBreakable> _hitBoxes = new List<IBreakable>();

        /// <summary>
        /// Set for a bomber's death blast, which foes take as a hit from a bomber.
        /// </summary>
        public bool BomberExplosion
        {
            get { return _bomberExplosion; }
            set { _bomberExplosion = value; }
        }

        protected bool FromPlayer { get { return _fromPlayer; } }

        public Explosive(ref Vector3 position, float radius, int damage)
            : this(ref position, radius, damage, 0.1f)
        {
        }

        public Explosive(ref Vector3 position, float radius, int damage, float lifeTime)
            : this(ref position, radius, damage, lifeTime, false, "explosion")
        {
        }

        public Explosive(ref Vector3 position, float radius, int damage, float lifeTime, bool fromPlayer, string particleFile)
            : base(null)
        {
            _damage = damage;
            _lifeTime = lifeTime;
            _fromPlayer = fromPlayer;
            _bulletDirection = Direction.None;

            CreateSprite();
            _sprite.Visible = false;
            _sprite.Position = position;
            _sprite.SetCollision(Polygon.CreateEquilateral(16, radius, 0));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _collideWithLevel = true;

            OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, particleFile);

            BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
            if (!fromPlayer)
                BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
            ProcessManager.AddProcess(this);
        }

        /// <summary>
        /// True the first time an object is reached, false after.
        /// </summary>
        protected bool FirstHit(SimObject hitObject)
        {
            if (_hitObjects.Contains(hitObject))
                return false;
            _hitObjects.Add(hitObject);
            return true;
        }

        /// <summary>
        /// The blast is never spent on a hit; it ends when its time is up.
        /// </summary>
        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Player && !_fromPlayer && FirstHit(hitObject))
            {
                (hitObject as Player).ReceivedDamage(_damage);
            }
            else if (hitObject is Enemy && (_fromPlayer || _bomberExplosion) && FirstHit(hitObject))
            {
                (hitObject as Enemy).ReceivedDamage(_damage, 0.1f, false, _bomberExplosion);
            }
            return false;
        }

        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            if (!_fromPlayer)
                return false;
            if (hitPolygon is IBreakable && !_hitBoxes.Contains(hitPolygon as IBreakable))
            {
                _hitBoxes.Add(hitPolygon as IBreakable);
                (hitPolygon as IBreakable).ReceivedDamage(_damage);
            }
            else if (hitPolygon is GrenadeDestroyableObject)
            {
                (hitPolygon as GrenadeDestroyableObject).DestroyPolygonObject();
            }
            return false;
        }

        public override void Update()
        {
            _lifeTime -= TimeManager.SecondDifference;
            if (_lifeTime <= 0)
                Destroy();
        }
    }

    /// <summary>
    /// An electric blast. An enemy's only hurts the player; the player's stuns the foes it
    /// reaches for the shock time, during which they lose HP.
    /// </summary>
    public class EMPExplosive : Explosive
    {
        private float _shockTime;

        public EMPExplosive(Vector3 position, int radius, int damage, string particleFile)
            : this(position, radius, damage, particleFile, 0f)
        {
        }

        /// <param name="shockTime">Above zero for the player's blast: how long a foe stays stunned.</param>
        public EMPExplosive(Vector3 position, int radius, int damage, string particleFile, float shockTime)
            : base(ref position, radius, damage, 0.1f, shockTime > 0f, particleFile)
        {
            _shockTime = shockTime;
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Enemy)
            {
                if (FromPlayer && FirstHit(hitObject))
                    (hitObject as Enemy).Shock(_shockTime);
                return false;
            }
            return base.HitObject(hitObject, partType, hitPolygon);
        }

        /// <summary>
        /// A shock breaks nothing.
        /// </summary>
        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            return false;
        }
    }
}

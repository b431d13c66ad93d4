/*
 * Spawns an invisible enemy wave projectile with a "core_wave" particle effect. It flies straight
 * along its rotation at 100 units per second for three seconds, covering about 300 units, and
 * deals 25 damage to the player it touches. OnRegister sets the velocity, using the position and
 * rotation the constructor already gave the sprite.
 */
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Weapons
{
    public class CoreWave : Bullet
    {
        float _lifeTime;

        public CoreWave(Vector3 position, float rotation) : base(null)
        {
            CreateBullet();

            _sprite.Position = position;
            _sprite.RotationZ = rotation;
            _collideWithLevel = false;
            _lifeTime = 3.0f;
            _damage = 25;

            ProcessManager.AddProcess(this);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected void CreateBullet()
        {
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(4, 12));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon("core_wave", _sprite);
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ)) * 100;
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
            }
            return false;
        }

        public override void Update()
        {
            // The positive-time guard makes Destroy run only once. After the time reaches zero or
            // below, later frames skip the branch.
            if (_lifeTime > 0.0f)
            {
                _lifeTime -= TimeManager.SecondDifference;
                if (_lifeTime <= 0)
                {
                    Destroy();
                }
            }
        }

        /// <summary>
        /// Empty, so nothing advances while paused.
        /// </summary>
        public override void PausedUpdate()
        {
        }
    }
}

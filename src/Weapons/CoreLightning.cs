/*
 * Spawns an invisible enemy projectile that starts 56 units from a center point and spins at 60
 * degrees per second for two seconds, emitting lightning-spark particles that travel with it.
 * Every frame, Update points the velocity perpendicular to the current angle at a fixed 56 units
 * per second, which curves the path as the angle turns. The spark sprites are collected in a list
 * and given the sprite's rotation and velocity again each frame. Touching the player deals 25
 * damage. Pausing stops the spin until resume restores the same 60-degree rate.
 */
using FlatRedBall;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using X10.FRB;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Weapons
{
    public class CoreLightning : Bullet
    {
        float _lifeTime;

        EmitterList _emitter;
        SpriteList _lightning;

        public CoreLightning(Vector3 center, float offset) : base(null)
        {
            CreateBullet(offset);
            _sprite.RotationZ = offset;
            // 60 degrees per second is about 1.047 rad/s. OnResume must use the same value,
            // because it is not stored in a field.
            _sprite.RotationZVelocity = MathHelper.ToRadians(60);
            _sprite.Position = center + Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ)) * 56;
            // The speed is a flat 56 units per second and is not scaled by the spin rate.
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ + (float)MathHelper.PiOver2)) * 56;
            _collideWithLevel = false;
            _lifeTime = 2.0f;

            ProcessManager.AddProcess(this);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected override void CreateBullet(float rotation)
        {
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(56, 8));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _emitter = new Emitterlightning_spark().GetEmitterList("PlayScreen");
            _emitter[0].AttachTo(_sprite, false);
            _lightning = new SpriteList();
            _damage = 25;
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            if (hitObject is Player)
            {
                (hitObject as Player).ReceivedDamage(_damage);
            }
            return false;
        }

        public override void OnPause()
        {
            _sprite.RotationZVelocity = 0;
            base.OnPause();
        }

        public override void OnResume()
        {
            _sprite.RotationZVelocity = MathHelper.ToRadians(60);
            base.OnResume();
        }

        public override void Update()
        {
            _emitter[0].TimedEmit(_lightning);
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ + (float)MathHelper.PiOver2)) * 56;

            foreach (Sprite sprite in _lightning)
            {
                // Spark sprites are turned a quarter turn from the sprite's angle and share its
                // velocity, so they move with it.
                sprite.RotationZ = _sprite.RotationZ + (float)MathHelper.PiOver2;
                sprite.Velocity = _sprite.Velocity;
            }

            _lifeTime -= TimeManager.SecondDifference;
            // Destroy is reached on the first frame the remaining time drops to zero or below.
            if (_lifeTime <= 0)
            {
                Destroy();
            }
        }

        public override void PausedUpdate()
        {
            // Keeps sparks emitting while the game is paused.
            _emitter[0].TimedEmit(_lightning);
        }
    }
}

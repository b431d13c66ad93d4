/*
 * Spawns an invisible enemy projectile that sweeps around a center point for one second, trailed
 * by a green laser-beam particle emitter. The constructor places the sprite 140 units out along
 * its starting angle. It then gives the sprite a sideways velocity of 140 times its angular speed,
 * so the sprite circles the center at that radius. Update re-aims that velocity every frame as the
 * angle changes, and keeps the emitted particles aligned with the sprite and moving with it.
 * Touching the player deals 25 damage.
 */
using System;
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
    public class CoreLaser : Bullet
    {
        float _lifeTime;

        EmitterList _emitter;
        SpriteList _laser;
        float _rotZVelo;

        public CoreLaser(Vector3 center, float offset, float rotZVelo) : base(null)
        {
            CreateBullet(offset);
            _rotZVelo = rotZVelo;
            _sprite.RotationZ = offset;
            _sprite.RotationZVelocity = _rotZVelo;
            // Example: offset 0 puts the sprite at center plus (140, 0, 0). A rotZVelo of 1 rad/s
            // then gives a velocity of (0, 140, 0).
            _sprite.Position = center + Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ)) * 140;
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ + (float)MathHelper.PiOver2)) * 140 * _sprite.RotationZVelocity;
            _collideWithLevel = false;
            _lifeTime = 1;

            ProcessManager.AddProcess(this);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected override void CreateBullet(float rotation)
        {
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(140, 8));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _emitter = new Emitterlaser_beam_green().GetEmitterList("PlayScreen");
            _emitter[0].AttachTo(_sprite, false);
            _laser = new SpriteList();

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
            // Zeroing the spin while paused keeps the angle fixed. OnResume restores the spin from
            // _rotZVelo.
            _sprite.RotationZVelocity = 0;
            base.OnPause();
        }

        public override void OnResume()
        {
            _sprite.RotationZVelocity = _rotZVelo;
            base.OnResume();
        }

        public override void Update()
        {
            _emitter[0].TimedEmit(_laser);
            // Recomputing from the current RotationZ is what keeps the sprite orbiting. With a
            // fixed velocity it would drift off in a straight line.
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ + (float)MathHelper.PiOver2)) * 140 * _sprite.RotationZVelocity;

            foreach (Sprite sprite in _laser)
            {
                // Particles are turned by pi relative to the sprite and copy its velocity, so the
                // beam moves rigidly with it.
                sprite.RotationZ = _sprite.RotationZ + (float)Math.PI;
                sprite.Velocity = _sprite.Velocity;
            }

            _lifeTime -= TimeManager.SecondDifference;
            if (_lifeTime <= 0)
            {
                Destroy();
                // Stopping the leftover particles keeps them from drifting away once the sprite is
                // destroyed.
                foreach (Sprite sprite in _laser)
                {
                    sprite.Velocity = Vector3.Zero;
                }
            }
        }

        public override void PausedUpdate()
        {
            // Emission continues while paused, so the beam stays visible.
            _emitter[0].TimedEmit(_laser);
        }
    }
}

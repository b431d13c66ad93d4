/*
 * Spawns a stationary enemy ray that lives 4.5 seconds, with a "ray" particle effect and a
 * triangular collision area that grows outward from its origin. Update runs a timeline on the
 * remaining time. For the first 1.5 seconds the triangle gets longer and wider. Over the next
 * second its length stays at 182 while it fans out faster. For the final 2 seconds it holds its
 * shape until Destroy. Between 3.5 and 2.5 seconds remaining, Update also widens and enlarges the
 * emitted particles. Touching the player deals 25 damage.
 */
using FlatRedBall;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using X10.FRB;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Weapons
{
    public class CoreRay : Bullet
    {
        float _lifeTime;

        public CoreRay(Vector3 center, float rotation) : base(null)
        {
            CreateBullet(rotation);
            _sprite.RotationZ = rotation;
            _sprite.Position = center;
            _collideWithLevel = false;
            _lifeTime = 4.5f;

            ProcessManager.AddProcess(this);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected override void CreateBullet(float rotation)
        {
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(8, 8));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            // The polygon is a closed triangle with its apex at the sprite origin and a far edge
            // at x = 2, spanning y from -10 to 10; repeating the origin point closes the shape.
            // Update reads Points[2], the top far corner, so each frame grows from the current
            // size.
            _sprite.CollisionPolygon.Points = new Point[] { 
                                                                new Point(0.0f, 0.0f),
                                                                new Point(2.0f, -10.0f),
                                                                new Point(2.0f, 10.0f),
                                                                new Point(0.0f, 0.0f)
                                                            };
            _sprite.CollisionPolygon.Visible = false;
            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon("ray", _sprite);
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

        public override void Update()
        {
            _lifeTime -= TimeManager.SecondDifference;
            if (_lifeTime <= 0)
            {
                Destroy();
                return;
            }

            // With 2 s or less remaining nothing changes, so the final shape stays until
            // destruction.
            if (_lifeTime <= 2.0f)
            {
                return;
            }
            else if (_lifeTime > (3f - 0.5f) && _lifeTime <= (4f - 0.5f))
            {
                // This window overlaps both growth phases. It adds to the emitter's spread and
                // scale velocities every frame, so those values keep accumulating for that whole
                // second.
                _bulletParticleEffect.Emitters[0].EmissionSettings.WedgeSpread += TimeManager.SecondDifference * 0.3f;
                _bulletParticleEffect.Emitters[0].EmissionSettings.ScaleXVelocity += TimeManager.SecondDifference * 5;
                _bulletParticleEffect.Emitters[0].EmissionSettings.ScaleYVelocity += TimeManager.SecondDifference * 5;
            }

            if (_lifeTime <= 3.0f)
            {
                // The length is fixed at 182 while the half-height grows 24 per second. Over the
                // second down to 2.0 s remaining, that adds about 24, taking the half-height from
                // roughly 20.5 to 44.5.
                float height = (float)_sprite.CollisionPolygon.Points[2].Y;
                _sprite.CollisionPolygon.Points = new Point[] { 
                                                                new Point(0.0f, 0.0f),
                                                                new Point(182.0f, -height - TimeManager.SecondDifference * 24),
                                                                new Point(182.0f, height + TimeManager.SecondDifference * 24),
                                                                new Point(0.0f, 0.0f)
                                                            };
            }
            else
            {
                // While more than 3.0 s remain, the length grows 120 and the half-height 7 per
                // second. Over those 1.5 s, the far edge goes from x 2, half-height 10 to about x
                // 182, half-height 20.5, which matches the 182 that the later phase fixes.
                float width = (float)_sprite.CollisionPolygon.Points[2].X;
                float height = (float)_sprite.CollisionPolygon.Points[2].Y;
                _sprite.CollisionPolygon.Points = new Point[] { 
                                                                new Point(0.0f, 0.0f),
                                                                new Point(width + TimeManager.SecondDifference * 120, -height -TimeManager.SecondDifference * 7),
                                                                new Point(width + TimeManager.SecondDifference * 120, height + TimeManager.SecondDifference * 7),
                                                                new Point(0.0f, 0.0f)
                                                            };
            }
        }
    }
}

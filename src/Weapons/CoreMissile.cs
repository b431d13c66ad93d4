/*
 * Spawns a homing enemy missile that slows down over time. It is drawn by a bomber drone sprite
 * rig attached to an invisible collision sprite with a 4 by 4 rectangle. The missile travels
 * opposite to its RotationZ, so OnRegister's launch velocity and Update's steering both negate the
 * speed. Update turns the missile toward the current player at 4 radians per second and cuts its
 * speed from 90 to about 40. OnRemove destroys the drone rig, and Destroy spawns an explosion at
 * the missile's position before calling the base Destroy.
 */
using System;
using FlatRedBall;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math.Geometry;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
using X10.FRB;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.ParticleEffects;

namespace Trashman.Weapons
{
    public class CoreMissile : Bullet
    {
        SpriteRig _drone;

        public CoreMissile(Vector3 position, float rotation) : base(null)
        {
            CreateBullet(rotation);
            _sprite.Position = position;
            _sprite.RotationZ = rotation;
            _collideWithLevel = true;
            _destroyable = true;
            _speed = 90.0f;

            ProcessManager.AddProcess(this);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected override void CreateBullet(float rotation)
        {
            CreateSprite();
            _sprite.Visible = false;
            _sprite.SetCollision(Polygon.CreateRectangle(4, 4));
            _sprite.CollisionPolygon.Visible = false;

            _drone = new SpriteENM_bomber().ParseSpriteRig("PlayScreen");
            _drone.SetPose("charging_idle", 0);
            SpriteManager.AddSpriteRig(_drone);
            _drone.Root.AttachTo(_sprite, false);
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            // The launch velocity is 90 units per second, pointing directly against the facing
            // angle.
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ)) * -_speed;
        }

        public override void OnRemove()
        {
            _drone.Destroy();
            base.OnRemove();
        }

        public override void Update()
        {
            Vector3 vector = Vector3.Subtract(GameSetting.CurrentPlayer.RootSprite.Position, _sprite.Position);
            vector.Normalize();
            // Acos gives an unsigned angle in [0, pi], and the dot product with Up supplies its
            // sign, giving an angle in [-pi, pi].
            float cosTheta = (float)Math.Acos((double)Vector3.Dot(vector, Vector3.Right));
            float rotationZ = Vector3.Dot(vector, Vector3.Up) > 0 ? cosTheta : -cosTheta;
            // Adding pi turns the direction to the player into a facing angle, because motion runs
            // against RotationZ. Example: a player straight to the right gives 0, which becomes
            // pi, and Right rotated by pi and multiplied by -speed points right.
            rotationZ += (float)Math.PI;
            if (rotationZ < 0)
            {
                rotationZ += (float)MathHelper.TwoPi;
            }
            float MinMax = Math.Abs(rotationZ - _sprite.RotationZ);
            // Within 0.1 rad of the target, including near the 2*pi wraparound, the missile keeps
            // last frame's heading and speed. The return also skips the slowdown and the velocity
            // update.
            if (MinMax < 0.1f || MinMax > 6.1832f)
            {
                return;
            }

            // Turns whichever way is shorter: a raw difference above pi means going the other way
            // around.
            if (rotationZ > _sprite.RotationZ)
            {
                _sprite.RotationZ += TimeManager.SecondDifference * (rotationZ - _sprite.RotationZ > (float)Math.PI?-1:1) * 4;
            }
            else
            {
                _sprite.RotationZ += TimeManager.SecondDifference * (_sprite.RotationZ - rotationZ > (float)Math.PI ? 1 : -1) * 4;
            }
            // Speed drops by 200 per second and stops falling once it is at or below 40. From 90
            // that takes about 0.25 s, and it can end slightly below 40.
            if (_speed > 40.0f)
            {
                _speed -= TimeManager.SecondDifference * 200;
            }
            _sprite.Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, _sprite.RotationZ)) * -_speed;
        }

        public override void Destroy()
        {
            new Explosive(ref _sprite.Position, 16, 20);

            base.Destroy();
        }
    }
}

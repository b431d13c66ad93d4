/*
 * Creates an enemy electric field at a given position for a given lifetime, with a "prime_efield"
 * particle effect and a twelve-sided collision shape. When a moving ball touches the player in
 * side-scrolling mode, HitObject freezes the player in a damage pose and turns side-scrolling off.
 * The ball's remaining life then becomes a two-second stun. Destroy undoes those changes, so the
 * stun ends exactly when the ball's timer does. Both methods act on GameSetting's current player
 * and active camera rather than on the hit object passed in.
 */
using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math.Geometry;
using X10.FRB;

using Microsoft.Xna.Framework;

using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.ParticleEffects;
using Trashman.Weapons;

namespace Trashman.Weapons
{
    public class ShockerBall : Bullet
    {
        float _lifeTime;
        bool _hasStunned;

        public ShockerBall(Vector3 position, float lifeTime) : base(null)
        {
            _bulletDirection = Direction.None;
            CreateBullet("prime_efield");

            _sprite.Position = position;
            _collideWithLevel = false;
            _lifeTime = lifeTime;

            ProcessManager.AddProcess(this);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(this);
        }

        protected virtual void CreateBullet(string particle)
        {
            CreateSprite();
            _sprite.Visible = false;
            // Twelve sides at radius 12 approximate a circle.
            _sprite.SetCollision(Polygon.CreateEquilateral(12, 12.0f, 0.0f));
            _sprite.CollisionPolygon.Visible = false;
            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon(particle, _sprite);
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // All three conditions must hold. Zeroing the velocity and turning side-scrolling off
            // below make later hits fail this test, so one ball stuns at most once.
            if (hitObject is Player && GameSetting.ActiveCamera.SideScrollingMode && _sprite.Velocity != Vector3.Zero)
            {
                GameSetting.CurrentPlayer.EnableFSM = false;
                GameSetting.CurrentPlayer.CollideWithLevel = false;
                // Clearing acceleration stops gravity from acting on the frozen player. Destroy
                // restores it from GameSetting.GlobalGravity.
                GameSetting.CurrentPlayer.RootSprite.Acceleration = Vector3.Zero;
                GameSetting.CurrentPlayer.RootSprite.Velocity = Vector3.Zero;
                GameSetting.CurrentPlayer.SpriteRig.SetPose("damage", 0);
                GameSetting.CurrentPlayer.SpriteRig.Cycle = true;
                GameSetting.CurrentPlayer.ResetFire();
                GameSetting.ActiveCamera.SideScrollingMode = false;
                _sprite.Velocity = Vector3.Zero;
                // Replaces the remaining life, so the stun lasts about two seconds whatever
                // lifeTime was passed in.
                _lifeTime = 2.0f;
                _hasStunned = true;
            }
            return false;
        }

        public override void Update()
        {
            // The guard makes Destroy run once; after the time reaches zero, later frames skip it.
            if (_lifeTime > 0.0f)
            {
                _lifeTime -= TimeManager.SecondDifference;
                if (_lifeTime <= 0.0f)
                {
                    Destroy();
                }
            }
        }

        /// <summary>
        /// Restores player control only when this ball stunned the player; otherwise the ball is
        /// simply removed.
        /// </summary>
        public override void Destroy()
        {
            if (!_hasStunned)
            {
                base.Destroy();
                return;
            }
            GameSetting.CurrentPlayer.EnableFSM = true;
            GameSetting.CurrentPlayer.CollideWithLevel = true;
            GameSetting.ActiveCamera.SideScrollingMode = true;
            // The state the player returns to depends on whether they are on the ground when
            // released.
            if (GameSetting.CurrentPlayer.IsOnGround)
            {
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
            }
            else
            {
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
            }
            GameSetting.CurrentPlayer.RootSprite.YAcceleration = GameSetting.GlobalGravity;
            base.Destroy();
        }
    }
}

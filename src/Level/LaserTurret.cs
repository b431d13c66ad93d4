using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Audio;
using Trashman.Common;
using Trashman.ParticleEffects;
using Trashman.Weapons;

namespace Trashman.Level
{
    /// <summary>
    /// A fixed turret that, while the player is within Range of it, charges for ChargeTime and
    /// then fires a laser beam along its facing, once every FireGap seconds.
    /// </summary>
    public class LaserTurret : ModelObject
    {
        const float Range = 160f;
        const float ChargeTime = 1f;
        const float FireGap = 3f;
        const float BeamLength = 168f;

        protected Direction _direction;
        protected float _fireTime;

        public LaserTurret(Direction direction, string name)
            : this(new Vector2(8f, 8f), direction, name)
        {
        }

        private LaserTurret(Vector2 size, Direction direction, string name)
            : base(ref size, name)
        {
            _direction = direction;
            _fireTime = FireGap;
        }

        public override void Update()
        {
            base.Update();

            Vector3 player = GameSetting.CurrentPlayer.RootSprite.Position;
            if (Vector3.Distance(player, Position) > Range)
                return;

            float before = _fireTime;
            _fireTime -= TimeManager.SecondDifference;
            if (before > ChargeTime && _fireTime <= ChargeTime)
            {
                TimedEmitParticlePool.Instance.Summon("laser_charge", this, ChargeTime);
            }
            else if (_fireTime <= 0f)
            {
                _fireTime = FireGap;
                // The beam's box lies along X, so it is turned to the facing and centred half its
                // length out from the turret.
                float angle = (int)_direction * MathHelper.PiOver4;
                Vector3 position = Position;
                position.X += (float)System.Math.Cos(angle) * BeamLength;
                position.Y += (float)System.Math.Sin(angle) * BeamLength;
                TurretLaser laser = new TurretLaser(ref position, "laser_shot", 1f, 20);
                laser.Sprite.RotationZ = angle;
                AudioManager.PlaySound("laser_turret");
            }
        }
    }
}

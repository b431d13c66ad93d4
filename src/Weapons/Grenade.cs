/*
 * Runs one thrown grenade as a player bullet and a process. The constructor makes its sprite,
 * collision box and ballistic motion, then registers it for collision checks and updates. A hit on
 * an enemy or on the level, or the fuse running out in Update, leads to Explode. Explode spawns
 * the HE or EMP effect at the grenade's position, scaled by the profile's upgrade level and
 * doubled when the throw was charged.
 */
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using X10.FRB;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Common;
using Trashman.ParticleEffects;
using X10.Trashman.AssetLoader.Content.EMX.ONC;

namespace Trashman.Weapons
{
    /// <summary>
    /// A grenade thrown by the player. It flies in an arc and goes off on the first foe or wall
    /// it touches, or when its fuse burns out: an HE grenade as a blast, an EMP grenade as a
    /// stunning shock. A charged throw makes a wider, stronger one.
    /// </summary>
    public class Grenade : Bullet
    {
        private const float _fuseTime = 1.5f;

        private GrenadeType _type;
        private bool _charged;
        private float _fuse;

        public Grenade(GrenadeType type, ref Vector3 position, ref Vector3 velocity, bool charged)
            : base(null)
        {
            _type = type;
            _charged = charged;
            _fuse = _fuseTime;
            // The grenade itself carries no damage; the effect that Explode spawns does.
            _damage = 0;
            _bulletDirection = Direction.None;

            CreateSprite();
            _sprite.Texture = FlatRedBallServices.Load<Texture2D>(
                (type == GrenadeType.HE) ? @"Content/SPR/FRM/WPN/grenade_he" : @"Content/SPR/FRM/WPN/grenade_emp", "Global");
            _sprite.ScaleX = 1f;
            _sprite.ScaleY = 1f;
            // A 1 by 1 box, added to the ShapeManager and kept hidden.
            _sprite.SetCollision(Polygon.CreateRectangle(1f, 1f));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;
            _sprite.Position = position;
            _sprite.Velocity = velocity;
            // Global gravity bends the throw into an arc.
            _sprite.YAcceleration = GameSetting.GlobalGravity;
            // Spins against the direction of travel: moving left turns it with positive rotation.
            _sprite.RotationZVelocity = (velocity.X < 0) ? 10f : -10f;
            _collideWithLevel = true;

            BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
            ProcessManager.AddProcess(this);
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Anything that is not an Enemy is reported as not hit.
            if (!(hitObject is Enemy))
                return false;
            Explode();
            return true;
        }

        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            Explode();
            return true;
        }

        public override void Update()
        {
            _fuse -= TimeManager.SecondDifference;
            if (_fuse <= 0)
            {
                Explode();
                // Of the three paths to Explode, only the fuse path calls Destroy here.
                Destroy();
            }
        }

        private void Explode()
        {
            Vector3 position = _sprite.Position;
            // A charge doubles both values passed to the effect.
            float power = _charged ? 2f : 1f;
            if (_type == GrenadeType.HE)
            {
                int level = GameSetting.CurrentProfile.HELevel;
                // Worked example: HELevel 1 with a charge passes 2 * (12 + 2) = 28 and 2 * (40 +
                // 20) = 120.
                new Explosive(ref position, power * (12f + 2f * level), (int)(power * (40 + 20 * level)), 0.2f, true, "explosion");
                SoundLibrary.PlaySound(SoundFile.Boom);
            }
            else
            {
                int level = GameSetting.CurrentProfile.EMPLevel;
                // Loading is skipped when the effect is already there.
                OnceEmitParticlePool.Instance.LoadParticle("emp_blast", new Emitteremp_blast());
                // Worked example: EMPLevel 2 without a charge passes 16 + 4 = 20 and 2 + 2 = 4.
                new EMPExplosive(position, (int)(power * (16 + 2 * level)), 0, "emp_blast", power * (2f + level));
                SoundLibrary.PlaySound(SoundFile.EMPBlast);
            }
        }
    }
}

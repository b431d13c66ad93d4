/*
 * Runs a flying bomber enemy as a state machine that ProceedAI drives once per frame. A bomber
 * registered below Z 0 starts packed and is hidden. Activate detaches it from its parent and gives
 * it a velocity, and once its Z reaches 0 it plays the deploy animation and drops into Idle. A
 * bomber registered at or above Z 0 starts in Idle directly. Idle traces a figure-eight with short
 * Guard pauses until the player is in range. Targeting then turns it toward the player, and Charge
 * flies it forward until it touches the player or _isCollide is set. Destroy explodes only when hp
 * is exactly 0, and Charge and UnShock set that before calling it.
 */
namespace Trashman.Character
{
    using System;
    using System.Collections.Generic;
    using FlatRedBall;
    using FlatRedBall.Graphics.Particle;
    using FlatRedBall.ManagedSpriteGroups;
    using FlatRedBall.Math;
    using FlatRedBall.Math.Geometry;
    using Microsoft.Xna.Framework;
    using X10.FRB;
    using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
    using Trashman.AssetLoader.Prototype;
    using Trashman.Collision;
    using Trashman.Common;
    using Trashman.ParticleEffects;

    /// <summary>
    /// Bomber
    /// </summary>
    /// <remarks>
    /// </remarks>
    public class Bomber : Enemy
    {
        #region _ enum
        // State flow
        //                                Move      Touch Player     Collide level
        //          Pack -> Deploy -> Idle --> Charge -------> BOOM --------> gone
        //                        -> Targeting -> ^

        protected enum BomberState
        {
            Pack,
            Deploy,
            
            Idle,
            Targeting,

            Charge,
            Guard
        }

        /// <summary>
        /// Shared by every bomber: it picks the random 0-or-1 interval offset in
        /// GetPhaseTimeFromDirection and the idle phase shift.
        /// </summary>
        protected static Random _random = new Random();
        #endregion

        #region _ Members
        protected BomberState _state;

        /// <summary>
        /// Set only by Activate and read through Activated.
        /// </summary>
        protected bool _activated;

        // Idle
        protected double _idleRootTime;
        /// <summary>
        /// Length in seconds of one full figure-eight loop, derived as max(4, _idleRadius / 2) when
        /// Idle initialises.
        /// </summary>
        protected double _idleInterval;
        /// <summary>
        /// Horizontal half-width of the figure-eight; the vertical half-height is 0.3 times this.
        /// </summary>
        protected double _idleRadius;
        protected double _idlePhaseShift;  // unused

        /// <summary>
        /// Seconds a Guard pause lasts. Init sets 2, but Deploy sets 0, so a bomber that deployed
        /// from a pack leaves Guard on its first Guard update.
        /// </summary>
        protected double _guardTime;
        /// <summary>
        /// Seconds spent in the current Guard pause. It also acts as a latch, because Idle enters
        /// Guard only while it is 0.
        /// </summary>
        protected double _guardRootTime;

        protected BomberHive _hive;
        #endregion

        #region _ Prototype
        /// <summary>
        /// Shared rig template. LoadPrototype must run before the first Init, which clones this
        /// when no rig was supplied.
        /// </summary>
        private static SpriteRig _prototype;

        /// <summary>
        /// Load
        /// </summary>
        /// <returns></returns>
        public override SpriteRig LoadPrototype()
        {
            _prototype = new SpriteENM_bomber().ParseSpriteRig("PlayScreen");
            _prototype.Name = "Bomber";

            return _prototype;
        }
        #endregion

        #region _ Property
        public bool Activated
        {
            get
            {
                return _activated;
            }
        }

        /// <summary>
        /// Write-only; a value left at 0 is replaced with 64 in OnRegister.
        /// </summary>
        public float Sight
        {
            set
            {
                _sight = value;
            }
        }

        public BomberHive Hive
        {
            get
            {
                return _hive;
            }
            set
            {
                _hive = value;
            }
        }
        #endregion

        #region _ Virtual Methods
	    /// <summary>
	    /// Returns a new, uninitialised Bomber; no state is copied from this instance.
	    /// </summary>
	    public override object Clone ()
	    {
            return new Bomber();
	    }
        /// <summary>
        /// Sets combat and movement defaults and builds the rig, reusing _spriteRig if one was
        /// already assigned. The single Body part is a 4 by 4 weak point attached to the root.
        /// Level collision starts off; OnRegister (for on-field bombers) or Activate turns it on.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // parameter
            _hp = 20;
            _hpMax = (int)_hp;

            // Make sprite
            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }
            _partList.Add(new PartDefinition("Body", 4, 4, 10, PartType.WeakPoint));

            // body
            var bodyCollision = new AxisAlignedRectangle(4, 4);
            _spriteRig.Root.SetCollision(bodyCollision);

            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            _moveSpeed = 150;
            _hasDeadAnimation = true;
            _collideWithLevel = false;
            _playerTouchDamage = false;
            _canFly = true;

            // val
            _idleRootTime = 0;
            _guardTime = 2;
        }

        /// <summary>
        /// Chooses the starting state from the root's depth. A negative Z means the bomber is still
        /// packed, and ProceedAI keeps it hidden. Otherwise it is already on the field, so it idles
        /// and collides with the level.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            if (_sight == 0)
            {
                _sight = 64;
            }

            // Base state (On Pack or On Field)
            if (_spriteRig.Root.Z < 0)
            {
                // idle
                _state = BomberState.Pack;
                _spriteRig.SetPose("packed", 0);
            }
            else
            {
                _collideWithLevel = true;

                // idle
                _state = BomberState.Idle;
                _spriteRig.SetPose("idle", 0);
            }
        }

        /// <summary>
        /// Unregisters from the hive's Bomber list, skipped when there is no hive or it is already
        /// destroyed.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();

            if (_hive != null && !_hive.Destroyed)
            {
                _hive.Bomber.Remove(this);
            }
        }

        /// <summary>
        /// Launches a packed bomber. Detaching makes its position independent of the parent, and
        /// the velocity moves it until ProceedAI sees Z reach 0 and zeroes it. Registering with
        /// BulletCollisionProcesser lets bullets hit it from then on.
        /// </summary>
        public void Activate(Vector3 velocity)
        {
            // Detach to hive.
            _spriteRig.Root.Detach();

            // Fly
            _spriteRig.Root.Velocity = velocity;

            _activated = true;

            // Low alititude
            _collideWithLevel = true;

            BulletCollisionProcesser.GetInstance().AddEnemy(this);
        }

        /// <summary>
        /// Maps the eight facings to fractions of a loop: Up is 0 and each clockwise step adds
        /// 0.125. It then adds 0 or 1 at random and scales by the current _idleInterval. Idle calls
        /// this before recomputing _idleInterval, so the scale used is the one from the previous
        /// Idle entry (0 the first time). Example with interval 6: Right gives 1.5 or 7.5, and
        /// Idle's wrap turns 7.5 into 1.5.
        /// </summary>
        protected double GetPhaseTimeFromDirection(Direction faceDirection)
        {
            double phaseTime = 0;
            switch (faceDirection)
            {
                case Direction.Up:
                    phaseTime = 0;
                    break;

                case Direction.UpRight:
                    phaseTime = 0.125;
                    break;

                case Direction.Right:
                    phaseTime = 0.250;
                    break;

                case Direction.DownRight:
                    phaseTime = 0.375;
                    break;

                case Direction.Down:
                    phaseTime = 0.500;
                    break;

                case Direction.DownLeft:
                    phaseTime = 0.625;
                    break;

                case Direction.Left:
                    phaseTime = 0.750;
                    break;

                case Direction.UpLeft:
                    phaseTime = 0.875;
                    break;
            }

            // add 0 or 1 interval
            phaseTime += _random.Next(2);

            // now "interval" = phaseTime * _idleInterval
            return phaseTime * _idleInterval;
        }

        /// <summary>
        /// Advances the state machine one frame. Idle and Guard return right after switching to
        /// Targeting, so no movement runs that frame, and Targeting returns once it is aimed.
        /// </summary>
        public override void ProceedAI()
        {
            // Any depth other than zero hides the rig; the Pack case snaps Z to 0 on landing and
            // sets it visible again.
            if (_spriteRig.Root.Z != 0)
            {
                _spriteRig.Root.Visible = false;
            }

            _spriteRig.Root.RotationY = 0;

            // Leaving Idle or Guard clears both timers, so the next Idle entry re-derives phase,
            // radius and interval. Guard itself keeps _idleRootTime, so the loop resumes where it
            // paused.
            if (_state != BomberState.Idle &&
                _state != BomberState.Guard)
            {
                _idleRootTime = 0;
                _guardRootTime = 0;
            }

            switch (_state)
            {
                case BomberState.Pack:
                    // Waits for the launch to carry the root to Z 0, then snaps it there, stops
                    // it, and plays deploy once at triple speed.
                    if (_spriteRig.Root.Z >= 0)
                    {
                        _spriteRig.Root.Z = 0;
                        _spriteRig.Root.Visible = true;
                        _spriteRig.Root.Velocity = Vector3.Zero;

                        _spriteRig.SetPose("deploy", 0);
                        _spriteRig.AnimationSpeed = 3;
                        _spriteRig.Cycle = false;

                        _state = BomberState.Deploy;
                    }
                    break;

                case BomberState.Deploy:
                    // After deploy finishes one cycle, the bomber loops idle with a patrol range
                    // of 12. That gives a radius of 12 and an interval of max(4, 6) = 6 seconds.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.SetPose("idle", 0);
                        _spriteRig.AnimationSpeed = 1;
                        _patrolRange = 12;
                        _spriteRig.Cycle = true;

                        _state = BomberState.Idle;
                        _guardTime = 0;
                    }
                    break;

                case BomberState.Idle:
                    if (CheckPlayerInRange())
                    {
                        _state = BomberState.Targeting;
                        return;
                    }

                    #region _ compute current angle
                    // not initialize
                    if (_idleRootTime == 0)
                    {
                        // An _idleRootTime of 0 marks an uninitialised loop. The frame time is
                        // added right after this block, so the value does not stay 0.
                        _idleRootTime = GetPhaseTimeFromDirection(this.FaceDirection);
                        _idleRadius = Math.Max(1, _patrolRange);
                        _idleInterval = Math.Max(4, _idleRadius / 2);

                        _idlePhaseShift = _random.NextDouble() * Helper.dDoublePi;
                    }


                    _idleRootTime += TimeManager.SecondDifference;

                    // Wraps elapsed time into (0, _idleInterval]; with interval 6, 7.5 becomes
                    // 1.5.
                    while (_idleRootTime > _idleInterval)
                    {
                        _idleRootTime -= _idleInterval;
                    }

                    // Converts elapsed time to a loop angle in 0..2π; for example, 1.5 of 6
                    // seconds gives π/2.
                    double currentAngle = Helper.dDoublePi * _idleRootTime / _idleInterval;
                    while (currentAngle > Helper.dDoublePi)
                    {
                        currentAngle -= Helper.dDoublePi;
                    }

                    // Must 8-shape movement.
                    double distX = _idleRadius * Math.Sin(currentAngle);
                    // The doubled angle gives the vertical swing two periods per horizontal one,
                    // tracing a figure-eight 2R wide and 0.6R tall.
                    double distY = (0.3 * _idleRadius) * Math.Sin(currentAngle * 2);

                    // always facing cursor direction
                    double lastAngle = currentAngle - Math.PI * TimeManager.SecondDifference / _idleInterval * 2;

                    double distLX = _idleRadius * Math.Sin(lastAngle);
                    double distLY = (0.3 * _idleRadius) * Math.Sin(lastAngle * 2);

                    _spriteRig.Root.X += Convert.ToSingle(distX - distLX);
                    _spriteRig.Root.Y += Convert.ToSingle(distY - distLY);

                    if ((distX != distLX))
                    {
                        //Since something between our current waypoint and our next waypoint is not 0 we know
                        //that our delta x and delta y is not the same, and thus we can atan2 our out facing direction.
                        //Atan2 returns radians.
                        double angleOfRotation = Math.Atan2(distLY - distY, distLX - distX);

                        // The angle points from the current point back toward the previous one.
                        // Move flies along Vector3.Left rotated by RotationZ, so this keeps the
                        // bomber's forward along its path.
                        _spriteRig.Root.RotationZ = Convert.ToSingle(angleOfRotation);
                    }

                    #endregion

                    // Guard windows span 0.25π to 0.35π and 1.25π to 1.35π, about 0.3 seconds each
                    // at interval 6. After a Guard ends, _guardRootTime is non-zero, so the bomber
                    // stays in Idle until the angle leaves the window and the else branch clears
                    // it.
                    if ((Math.PI * 0.25 < currentAngle
                             && currentAngle < Math.PI * 0.35)
                        || (Math.PI * 1.25 < currentAngle
                             && currentAngle < Math.PI * 1.35))
                    {
                        if (_guardRootTime == 0)
                        {
                            _state = BomberState.Guard;
                        }
                    }
                    else
                    {
                        _guardRootTime = 0;
                    }

                    break;

                case BomberState.Guard:
                    if (CheckPlayerInRange())
                    {
                        _state = BomberState.Targeting;
                        return;
                    }

                    // While guarding, Idle's timer does not advance, so the bomber hovers in place
                    // for _guardTime seconds.
                    _guardRootTime += TimeManager.SecondDifference;

                    if (_guardRootTime >= _guardTime)
                    {
                        _state = BomberState.Idle;
                    }
                    break;

                case BomberState.Targeting:
                    // The target rotation is the signed angle from +X to the player plus π, so it
                    // points away from the player within 0..2π. Move's rotated Vector3.Left then
                    // flies toward the player.
                    Vector3 toPlayer = Vector3.Subtract(GameSetting.CurrentPlayer.RootSprite.Position, _spriteRig.Root.Position);
                    toPlayer.Normalize();

                    float angle = Convert.ToSingle(Math.Acos(Vector3.Dot(toPlayer, Vector3.Right))) * (Vector3.Dot(toPlayer, Vector3.Up) > 0 ? 1 : -1);
                    angle += MathHelper.Pi;
                    if (angle < 0)
                    {
                        angle += Helper.fDoublePi;
                    }

                    // A difference under 0.1 or above 2π − 0.1 counts as aimed, which covers the
                    // wrap between 0 and 2π.
                    float angleDiff = Convert.ToSingle(Math.Abs(angle - _spriteRig.Root.RotationZ));
                    // pi -- 0 -- pi -- 0  <--> theta -- 0 -- -theta
                    if (angleDiff < 0.1f || angleDiff > 6.1832f)
                    {
                        _spriteRig.SetPose("charge", 0);
                        _spriteRig.Cycle = false;
                        _spriteRig.AnimationSpeed = 3;

                        _state = BomberState.Charge;
                        return;
                    }
                    else if (angle > _spriteRig.Root.RotationZ)
                    {
                        // Turns at 4 radians per second toward the target. It reverses direction
                        // when the raw gap exceeds π, so it takes the shorter way round.
                        _spriteRig.Root.RotationZ += 
                            TimeManager.SecondDifference * ((angle - _spriteRig.Root.RotationZ) > MathHelper.Pi ? -1 : 1) * 4;
                    }
                    else
                    {
                        _spriteRig.Root.RotationZ +=
                            TimeManager.SecondDifference * ((_spriteRig.Root.RotationZ - angle) > MathHelper.Pi ? 1 : -1) * 4;
                    }
                    break;

                case BomberState.Charge:
                    // Charge first plays the charge animation once, then switches to the looping
                    // charging_idle; only then does the bomber move.
                    if (_spriteRig.CurrentChain.Name != "charging_idle")
                    {
                        if (_spriteRig.JustCycled)
                        {
                            _spriteRig.SetPose("charging_idle", 0);
                            _spriteRig.Cycle = true;
                            _spriteRig.AnimationSpeed = 1;
                        }
                    }
                    else
                    {
                        // Each frame re-aims velocity along the facing. Touching the player or
                        // having _isCollide set detonates the bomber, with hp set to 0 so Destroy
                        // spawns the explosive.
                        this.Move();

                        // Touch
                        if (_isCollide || GameSetting.CurrentPlayer.RootSprite.CollideAgainst(_spriteRig.Root.CollisionAxisAlignedRectangle))
                        {
                            this._hp = 0;
                            this.Destroy();
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Rotates −X by RotationZ about +Z (Vector3.Backward) and scales it by _moveSpeed, which
        /// Init sets to 150. For example, RotationZ π gives a velocity of (150, 0, 0).
        /// </summary>
        public override void Move()
        {
            _spriteRig.Root.Velocity =
                Vector3.Transform(
                    Vector3.Left,
                    Quaternion.CreateFromAxisAngle(Vector3.Backward, _spriteRig.Root.RotationZ)) * _moveSpeed;
        }
        #endregion

        #region _ 强电磁波相关
        /// <summary>
        /// Does nothing once destroyed, and starts a stun only when not already shocked (_shockTime
        /// at or below 0). Achievement 17 is notified while its count is below 10. Motion then
        /// stops and emp_stun loops.
        /// </summary>
        public override void Shock(float lastingTime)
        {
            if (_destroyed)
            {
                return;
            }

            if (_shockTime <= 0)
            {
                if (Profile.Achievement.Data[17].CurrentCount < 10)
                {
                    Profile.Achievement.Notify(17, 1);
                }

                _shockTime = 1;
                _spriteRig.Root.Acceleration = Vector3.Zero;
                _spriteRig.Root.Velocity = Vector3.Zero;

                _spriteRig.SetPose("emp_stun", 0);
                // force loop again.
                _spriteRig.Animate = true;
                _spriteRig.Cycle = true;

                // Each body sprite whose name starts with socket gets an emp_shock effect. Its
                // emitter scales and scale ranges are multiplied by that sprite's scale, so the
                // particles match the sprite's size.
                foreach (var spr in _spriteRig.BodySprites)
                {
                    if (spr.Name.StartsWith("socket"))
                    {
                        var emitParticle = TimedEmitParticlePool.Instance.Summon("emp_shock", spr, 1);
                        foreach (var emitter in emitParticle.Emitters)
                        {
                            emitter.EmissionSettings.ScaleX *= spr.ScaleX;
                            emitter.EmissionSettings.ScaleY *= spr.ScaleY;
                            emitter.EmissionSettings.ScaleXRange *= spr.ScaleX;
                            emitter.EmissionSettings.ScaleYRange *= spr.ScaleY;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ending a stun always detonates the bomber: hp 0 makes Destroy spawn the explosive.
        /// </summary>
        public override void UnShock()
        {
            this._hp = 0;
            this.Destroy();
        }
        #endregion

        #region _ 死亡以及爆炸
        /// <summary>
        /// The explosive and boom sound happen only when hp is exactly 0; any other removal goes
        /// straight to base.Destroy.
        /// </summary>
        public override void Destroy()
        {
            // make explosive
            if (_hp == 0)
            {
                new Trashman.Weapons.Explosive(ref _spriteRig.Root.Position, 32, 15, 0.05f) { BomberExplosion = true };
                SoundLibrary.PlaySound(SoundFile.Boom);
            }

            base.Destroy();
        }
        #endregion
    }
}

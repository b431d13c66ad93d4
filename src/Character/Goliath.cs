/*
 * Runs a boss fight in fixed phases: ten turret enemies fight first, then the boss drops into
 * place, then it alternates idle and attack animations until killed, and finally it plays a timed
 * death sequence. ProceedAI drives the live fight through GoliathState, and Attack picks each
 * attack chain from the player's X position and the remaining hp. _fireDelay is shared: it is the
 * turret volley timer, then the head-slam hold timer, then the laser sweep timer. LoadPrototype
 * must run before Init, which clones the static prototype, and Destroy must run before DeadUpdate,
 * which reads the _deadState and _bombPos that Destroy sets.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Trashman.Weapons;
using Trashman.ParticleEffects;
using Trashman.Common;
using FlatRedBall.Math.Geometry;
using Trashman.Collision;
using Trashman.AssetLoader.Prototype;
using Trashman.UI;
using Trashman.Level;
using Trashman.Profile;
using X10.FRB;
using Trashman.Cinematic;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math;

using Trashman;
using Trashman.Screens;
using SpriteRig = FlatRedBall.ManagedSpriteGroups.SpriteRig;
using ActionFunction = System.Action<float>;
namespace Trashman.Character
{
    using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
    using X10.Trashman.AssetLoader.Content.EMX.ONC;
    using X10.Trashman.AssetLoader.Content.EMX.TMD;

    public class Goliath : Boss
    {
        /// <summary>
        /// ProceedAI moves the states forward from Turret to Falling to Idle, and Idle and Attack
        /// then alternate each time an animation cycle ends.
        /// </summary>
        protected enum GoliathState
        {
            Turret,
            Falling,
            Idle,
            Attack
        }

        /// <summary>
        /// Shared by every instance; LoadPrototype overwrites it, and Init clones it only when an
        /// instance has no rig of its own yet.
        /// </summary>
        private static SpriteRig _prototype;

        protected GoliathState _state;

        /// <summary>
        /// Ten turrets: the even indices fire together in one volley and the odd indices in the
        /// other. The array is set to null at the fall, and ProceedAI stops reading it once the
        /// state leaves Turret.
        /// </summary>
        protected Enemy[] _turret;
        /// <summary>
        /// In Turret, a positive value counts down to the even volley, a negative value counts up
        /// to the odd volley, and 0 leaves the turrets idle until ActivateTurret. For example, 2.0
        /// runs down to 0, the even turrets fire and the value becomes -2.0; that climbs to 0, the
        /// odd turrets fire and it becomes 2.0 again, so each group fires every 4 s, 2 s after the
        /// other.
        /// </summary>
        protected float _fireDelay;
        /// <summary>
        /// Counts down only after every turret is destroyed, because ProceedAI returns early while
        /// any turret stands. It is set to 1.5 s in OnRegister.
        /// </summary>
        protected float _waiting;
        /// <summary>
        /// Destroy never sets this, so it is 0 on the first dead frame and the first explosion
        /// fires at once. After that it reloads to 0.2 s.
        /// </summary>
        protected float _bombTime;

        /// <summary>
        /// The particle handles are kept so Destroy can end any effect still running. _laser is
        /// overwritten first by the targeting effect and then by the beam.
        /// </summary>
        protected TimedEmitParticle _laser;
        protected TimedEmitParticle _fistL;
        protected TimedEmitParticle _fistR;
        protected TimedEmitParticle _laserImpact;

        /// <summary>
        /// While true, a player in the middle zone gets a punch or laser instead of the head slam,
        /// so the slam cannot be chosen twice in a row.
        /// </summary>
        protected bool _justHeadAttack;

        /// <summary>
        /// Stages of DeadUpdate: 1 and 2 scatter explosions, 3 plays die3, and 4 waits for the
        /// dropped pickup to land.
        /// </summary>
        protected int _deadState;
        /// <summary>
        /// Index into _bombPos that grows by one per explosion. At one explosion per 0.2 s over the
        /// roughly four seconds of stages 1 and 2, this gives about 21 explosions, the size of
        /// _bombPos.
        /// </summary>
        protected int _bombNum;

        /// <summary>
        /// Counts punches since the last head slam. After a slam the count is 0; the next punch
        /// makes it 1 and keeps _justHeadAttack true, the second makes it 2 and clears it, so at
        /// least two punches come between slams in the first phase.
        /// </summary>
        protected int _punchCount;

        /// <summary>
        /// Joint positions copied in Destroy. Vector3 is a struct, so the explosions stay where the
        /// joints were at the moment of death.
        /// </summary>
        protected Vector3[] _bombPos;

        /// <summary>
        /// A 4 by 4 anchor for the laser impact particle. Init fixes its Y at 16, and the laser
        /// chains sweep its X.
        /// </summary>
        protected AxisAlignedRectangle _impactPos;

        /// <summary>
        /// Pickup sprite and its wink effect, created only when the profile's EMPLevel is not above
        /// 0. Both are handed to Director once the sprite lands.
        /// </summary>
        private Sprite emp;
        private TimedEmitParticle wink;

        public override SpriteRig LoadPrototype()
        {
            // Parses the rig and registers every pooled effect the fight summons, so the pools
            // already hold them when ProceedAI and Attack ask by name.
            _prototype = SpriteENM_boss_lv1_goliath.Instance.ParseSpriteRig("PlayScreen");

            OnceEmitParticlePool.Instance.LoadParticle("Boss_goliath_rubbish", new EmitterBoss_goliath_rubbish());
            OnceEmitParticlePool.Instance.LoadParticle("boss_explode", new Emitterboss_explode());

            // charge_red gets a count of 2 where the other timed effects get 1, because both fists
            // summon it at the same moment.
            TimedEmitParticlePool.Instance.LoadParticle("charge_red", new Emittercharge_red(), 2);
            TimedEmitParticlePool.Instance.LoadParticle("laser_beam", new Emitterlaser_beam(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("laser_targeting", new Emitterlaser_targeting(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("laser_beam_impact", new Emitterlaser_beam_impact(), 1);

            _prototype.Name = "Goliath";

            return _prototype;
        }

        /// <summary>
        /// Returns a new Goliath with no fields copied, so the caller relies on Init to build the
        /// rig from the static prototype.
        /// </summary>
        public override object Clone()
        {
            return new Goliath();
        }

        public override void Init()
        {
            // base.Init runs first so the hp values below override whatever it sets.
            base.Init();

            _hp = 700.0f;
            _hpMax = 700;

            // An existing rig is kept, so calling Init again does not clone the prototype a second
            // time.
            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }

            // Create part list
            _partList.Add(new PartDefinition("Head", 12.0f, 25.0f, 20, PartType.WeakPoint));

            // Indices into _partList follow the add order: 0 is the head weak point, 1 is the left
            // hand and 2 is the right hand. The attach code below relies on that order.
            _partList.Add(new PartDefinition("LeftHand", 20.0f, 20.0f, 20, PartType.Guard));
            // The outline is closed, with the first and last points equal. The right hand reuses
            // exactly the same points, not a mirror of them.
            _partList[1].Part.Points = new FlatRedBall.Math.Geometry.Point[]
            {
                new FlatRedBall.Math.Geometry.Point(-9.227293968200684, 19.437314987182617),
                new FlatRedBall.Math.Geometry.Point(-5.646483898162842, 14.850584983825684),
                new FlatRedBall.Math.Geometry.Point(-4.358886241912842, 1.019729495048523),
                new FlatRedBall.Math.Geometry.Point(6.745849132537842, 1.019729495048523),
                new FlatRedBall.Math.Geometry.Point(7.067626476287842, 13.975234031677246),
                new FlatRedBall.Math.Geometry.Point(9.964598655700684, 19.205717086791992),
                new FlatRedBall.Math.Geometry.Point(17.045896530151367, 18.038923263549805),
                new FlatRedBall.Math.Geometry.Point(18.413816452026367, 12.727965354919434),
                new FlatRedBall.Math.Geometry.Point(14.189208030700684, -1.5552672147750854),
                new FlatRedBall.Math.Geometry.Point(6.786132335662842, -0.6298827528953552),
                new FlatRedBall.Math.Geometry.Point(4.090331554412842, -2.6818387508392334),
                new FlatRedBall.Math.Geometry.Point(6.159179210662842, -16.96656608581543),
                new FlatRedBall.Math.Geometry.Point(4.319579601287842, -22.669675827026367),
                new FlatRedBall.Math.Geometry.Point(-2.548827886581421, -22.731000900268555),
                new FlatRedBall.Math.Geometry.Point(-5.062987804412842, -17.702451705932617),
                new FlatRedBall.Math.Geometry.Point(-3.515868902206421, -3.029937505722046),
                new FlatRedBall.Math.Geometry.Point(-4.521728038787842, 0.0681152269244194),
                new FlatRedBall.Math.Geometry.Point(-11.641356468200684, -1.6857908964157104),
                new FlatRedBall.Math.Geometry.Point(-16.710935592651367, 11.993926048278809),
                new FlatRedBall.Math.Geometry.Point(-15.986571311950684, 17.948637008666992),
                new FlatRedBall.Math.Geometry.Point(-9.227293968200684, 19.437314987182617)
            };

            _partList.Add(new PartDefinition("RightHand", 20.0f, 20.0f, 20, PartType.Guard));
            _partList[2].Part.Points = new FlatRedBall.Math.Geometry.Point[]
            {
                new FlatRedBall.Math.Geometry.Point(-9.227293968200684, 19.437314987182617),
                new FlatRedBall.Math.Geometry.Point(-5.646483898162842, 14.850584983825684),
                new FlatRedBall.Math.Geometry.Point(-4.358886241912842, 1.019729495048523),
                new FlatRedBall.Math.Geometry.Point(6.745849132537842, 1.019729495048523),
                new FlatRedBall.Math.Geometry.Point(7.067626476287842, 13.975234031677246),
                new FlatRedBall.Math.Geometry.Point(9.964598655700684, 19.205717086791992),
                new FlatRedBall.Math.Geometry.Point(17.045896530151367, 18.038923263549805),
                new FlatRedBall.Math.Geometry.Point(18.413816452026367, 12.727965354919434),
                new FlatRedBall.Math.Geometry.Point(14.189208030700684, -1.5552672147750854),
                new FlatRedBall.Math.Geometry.Point(6.786132335662842, -0.6298827528953552),
                new FlatRedBall.Math.Geometry.Point(4.090331554412842, -2.6818387508392334),
                new FlatRedBall.Math.Geometry.Point(6.159179210662842, -16.96656608581543),
                new FlatRedBall.Math.Geometry.Point(4.319579601287842, -22.669675827026367),
                new FlatRedBall.Math.Geometry.Point(-2.548827886581421, -22.731000900268555),
                new FlatRedBall.Math.Geometry.Point(-5.062987804412842, -17.702451705932617),
                new FlatRedBall.Math.Geometry.Point(-3.515868902206421, -3.029937505722046),
                new FlatRedBall.Math.Geometry.Point(-4.521728038787842, 0.0681152269244194),
                new FlatRedBall.Math.Geometry.Point(-11.641356468200684, -1.6857908964157104),
                new FlatRedBall.Math.Geometry.Point(-16.710935592651367, 11.993926048278809),
                new FlatRedBall.Math.Geometry.Point(-15.986571311950684, 17.948637008666992),
                new FlatRedBall.Math.Geometry.Point(-9.227293968200684, 19.437314987182617)
            };

            // Part Attaching
            _partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("head_b"), false);

            // The left-hand guard follows handgun2_b and the right-hand guard follows handgun1_b,
            // the same sprites the fist effects are summoned on at the fall.
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("handgun2_b"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("handgun1_b"), false);

            // The weak point is the same head_b sprite the head part is attached to.
            _weakPoint = _spriteRig.BodySprites.FindByName("head_b");

            // Create enemies
            _turret = new Enemy[10];
            // The eight fixed turrets mirror each other around X 2616, the boss's landing X. The
            // pairs 2544/2688, 2552/2680, 2568/2664 and 2584/2648 sit 72, 64, 48 and 32 units to
            // either side.
            _turret[0] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2544.0f, 64.0f, 0.0f), Direction.DownRight);
            _turret[1] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2552.0f, 80.0f, 0.0f), Direction.DownRight);
            _turret[2] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2568.0f, 96.0f, 0.0f), Direction.Down);
            _turret[3] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2584.0f, 96.0f, 0.0f), Direction.Down);
            _turret[4] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2648.0f, 96.0f, 0.0f), Direction.Down);
            _turret[5] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2664.0f, 96.0f, 0.0f), Direction.Down);
            _turret[6] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2680.0f, 80.0f, 0.0f), Direction.DownLeft);
            _turret[7] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", new Vector3(2688.0f, 64.0f, 0.0f), Direction.DownLeft);
            // These two start at the origin and are then attached to joints on the boss, so they
            // move with its body. Turrets 8 and 9 each fall in a different volley group.
            _turret[8] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", Vector3.Zero, Direction.Right);
            _turret[9] = EnemyFactory.GetInstance().CreateEnemy("GoliathTurret", Vector3.Zero, Direction.Right);

            _turret[8].SpriteRig.Root.AttachTo(_spriteRig.Joints.FindByName("socket4_j"), false);
            _turret[9].SpriteRig.Root.AttachTo(_spriteRig.Joints.FindByName("socket2_j"), false);

            // Both get the same relative Z of 1 and the same -π/2 turn relative to their sockets.
            _turret[8].SpriteRig.Root.RelativeZ = 1.0f;
            _turret[9].SpriteRig.Root.RelativeZ = 1.0f;
            _turret[8].SpriteRig.Root.RelativeRotationZ = -MathHelper.PiOver2;
            _turret[9].SpriteRig.Root.RelativeRotationZ = -MathHelper.PiOver2;

            // Other setting
            _impactPos = new AxisAlignedRectangle(4, 4);
            // Y 16 is the same height as the rubbish burst of the head slam, and X is filled in
            // during the laser sweep.
            _impactPos.Position.Y = 16.0f;
            _impactPos.Position.Z = 1.0f;

            // Movement is driven directly by the positions, velocities and accelerations set in
            // ProceedAI, with level collision turned off.
            _collideWithLevel = false;
            _hasDeadAnimation = false;

            _canFly = true;
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            // _fireDelay of 0 keeps the turrets silent until ActivateTurret is called. _waiting
            // gives the 1.5 s pause after the last turret falls.
            _spriteRig.SetPose("turret");
            _state = GoliathState.Turret;
            _fireDelay = 0.0f;
            _waiting = 1.5f;
        }

        /// <summary>
        /// Must be called while the state is still Turret, because _turret is null after the fall.
        /// Each turret is registered for bullet collision here so it can be hit, and the 2 s delay
        /// starts the volley cycle with the even group.
        /// </summary>
        public void ActivateTurret()
        {
            GoliathTurret gt;
            foreach (Enemy e in _turret)
            {
                gt = (GoliathTurret)e;
                gt.Activate();
                BulletCollisionProcesser.GetInstance().AddEnemy(gt);
            }

            _fireDelay = 2.0f;
        }

        /// <summary>
        /// Called every frame. Each state watches the rig's animation flags, and a state changes
        /// when its animation cycle or pose changes.
        /// </summary>
        public override void ProceedAI()
        {
            int i;

            switch (_state)
            {
                case GoliathState.Turret:
                    if (_fireDelay > 0.0f)
                    {
                        _fireDelay -= TimeManager.SecondDifference;
                        if (_fireDelay <= 0.0f)
                        {
                            _fireDelay = -2.0f;
                            // Fires turrets 0, 2, 4, 6 and 8. Destroyed turrets are skipped, so
                            // the cycle keeps running as they fall.
                            for (i = 0; i < 10; i += 2)
                            {
                                if (!_turret[i].Destroyed)
                                {
                                    ((GoliathTurret)_turret[i]).Fire();
                                }
                            }
                        }
                    }
                    else if (_fireDelay < 0.0f)
                    {
                        _fireDelay += TimeManager.SecondDifference;
                        if (_fireDelay >= 0.0f)
                        {
                            _fireDelay = 2.0f;
                            // Fires turrets 1, 3, 5, 7 and 9.
                            for (i = 1; i < 10; i += 2)
                            {
                                if (!_turret[i].Destroyed)
                                {
                                    ((GoliathTurret)_turret[i]).Fire();
                                }
                            }
                        }
                    }
                    // While any turret remains, the frame ends here, so the wait and the fall
                    // below happen only once all ten are destroyed.
                    foreach (Enemy e in _turret)
                    {
                        if (!e.Destroyed)
                        {
                            return;
                        }
                    }

                    // The root drifts upward at 20 units/s during the wait; the fall below
                    // overwrites this velocity.
                    _spriteRig.Root.YVelocity = 20.0f;

                    _waiting -= TimeManager.SecondDifference;
                    if (_waiting <= 0.0f)
                    {
                        // Each axis gets velocity equal to its distance d and acceleration 10d, so
                        // its offset is d(t + 5t²). Every axis therefore covers its distance at
                        // the same moment, when t + 5t² = 1, about 0.36 s, whatever the starting
                        // point.
                        _spriteRig.Root.Velocity.X = 2616.0f - _spriteRig.Root.Position.X;
                        _spriteRig.Root.Velocity.Y = 36.0f - _spriteRig.Root.Position.Y;
                        _spriteRig.Root.Velocity.Z = -_spriteRig.Root.Position.Z;

                        _spriteRig.Root.Acceleration.X = _spriteRig.Root.Velocity.X * 10.0f;
                        _spriteRig.Root.Acceleration.Y = _spriteRig.Root.Velocity.Y * 10.0f;
                        _spriteRig.Root.Acceleration.Z = _spriteRig.Root.Velocity.Z * 10.0f;

                        _spriteRig.SetPose("fall");
                        _state = GoliathState.Falling;

                        // The fist effects last until Destroy ends them.
                        _fistL = TimedEmitParticlePool.Instance.Summon("charge_red", _spriteRig.BodySprites.FindByName("handgun2_b"));
                        _fistR = TimedEmitParticlePool.Instance.Summon("charge_red", _spriteRig.BodySprites.FindByName("handgun1_b"));

                        _turret = null;
                    }

                    break;

                case GoliathState.Falling:
                    // Passing Z 0 means the fall target has been reached. The root is snapped
                    // exactly to the landing point (2616, 36) and stopped there, and the boss
                    // stays invulnerable until the fall pose finishes.
                    if (_spriteRig.Root.Z > 0.0f)
                    {
                        Helper.AssignVector3(ref _spriteRig.Root.Position, 2616.0f, 36.0f, 0.0f);
                        _spriteRig.Root.Velocity = Vector3.Zero;
                        _spriteRig.Root.Acceleration = Vector3.Zero;

                        GameSetting.ActiveCamera.Shake(3, 0.8f);

                        BossStatusUI.GetInstance().ShowBossStatus(this);

                        _invulnerable = true;
                    }

                    // When the fall animation ends, the idle loop starts at speed 5 and the boss
                    // can take damage again.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.SetPose("idle");
                        _state = GoliathState.Idle;
                        _spriteRig.AnimationSpeed = 5.0f;
                        _invulnerable = false;
                    }

                    break;

                case GoliathState.Idle:
                    // Invulnerability is cleared on every idle frame.
                    _invulnerable = false;

                    // The end of an idle cycle starts an attack. The speed is reset to 1 first,
                    // and Attack then sets the speed of the chain it picks.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.AnimationSpeed = 1.0f;

                        _state = GoliathState.Attack;

                        Attack();
                    }

                    break;

                case GoliathState.Attack:
                    // When an attack chain ends, the boss returns to the fast idle. The break
                    // skips the per-chain handling below for that frame.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.AnimationSpeed = 5.0f;

                        _spriteRig.SetPose("idle");
                        _state = GoliathState.Idle;

                        break;
                    }

                    if (_spriteRig.CurrentChain.Name == "attack_03")
                    {
                        // Hold phase of the head slam, used in the first phase where Attack sets
                        // 1.5 s. From 1.5 s down to 1.0 s the root keeps the -300 Y and -40 Z
                        // motion set by Attack; from 1.0 s it rises at 350 with Z stopped; at 0 it
                        // drops again and the animation restarts. The second phase sets 0, so this
                        // part is skipped.
                        if (_fireDelay > 0.0f)
                        {
                            _spriteRig.Animate = false;
                            _fireDelay -= TimeManager.SecondDifference;
                            if (_fireDelay <= 0.0f)
                            {
                                _spriteRig.Root.YVelocity = -350.0f;

                                _spriteRig.Animate = true;
                                _spriteRig.SetPose("attack_03");
                                _spriteRig.Root.Z = 0.0f;
                            }
                            else if (_fireDelay <= 1.0f)
                            {
                                _spriteRig.Root.YVelocity = 350.0f;
                                _spriteRig.Root.ZVelocity = 0.0f;
                            }
                        }
                        else
                        {
                            // Pose 8 drives the head down and holds it at Y 20. Pose 15 brings it
                            // back and holds it at Y 36, the landing height, and both poses pin Z
                            // to 0.
                            if (_spriteRig.CurrentPose == 8)
                            {
                                if (_spriteRig.Root.Y > 20.0f)
                                {
                                    _spriteRig.Root.YVelocity = -350.0f;
                                }
                                else
                                {
                                    _spriteRig.Root.Y = 20.0f;
                                    _spriteRig.Root.Z = 0.0f;
                                    _spriteRig.Root.YVelocity = 0.0f;
                                }
                            }
                            else if (_spriteRig.CurrentPose == 15)
                            {
                                if (_spriteRig.Root.Y < 36.0f)
                                {
                                    _spriteRig.Root.YVelocity = 350.0f;
                                }
                                else
                                {
                                    _spriteRig.Root.Y = 36.0f;
                                    _spriteRig.Root.Z = 0.0f;
                                    _spriteRig.Root.YVelocity = 0.0f;
                                }
                            }
                            else if (_spriteRig.CurrentPose == 9 && _spriteRig.JustChangedPose)
                            {
                                Vector3 position = new Vector3(2616.0f, 16.0f, 0.0f);

                                OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "Boss_goliath_rubbish");
                                GameSetting.ActiveCamera.Shake(2, 0.5f);
                                AudioManager.PlaySound("boom");
                            }
                        }
                    }
                    else if (_spriteRig.CurrentChain.Name == "attack_04" || _spriteRig.CurrentChain.Name == "attack_05")
                    {
                        // Sweeps the impact point. With _fireDelay going from 1.0 to 0, posShift =
                        // sin(π/6 · (1 − _fireDelay)) · 100 goes from sin 0 = 0 to sin(π/6) · 100
                        // = 50. The impact therefore moves from X 2616 to 2666 on attack_04, or to
                        // 2566 on attack_05.
                        if (_fireDelay > 0.0f)
                        {
                            _fireDelay -= TimeManager.SecondDifference;
                            float posShift = (float)Math.Sin(Math.PI / 6.0 * (1.0f - _fireDelay)) * 100.0f *
                                             ((_spriteRig.CurrentChain.Name == "attack_04") ? 1 : -1);
                            _impactPos.Position.X = 2616.0f + posShift;
                        }

                        // On entering pose 2, the damaging GoliathLaser is created at the head
                        // joint and registered with both the collision system and the process
                        // list. Setting _fireDelay to 1 starts the one-second sweep above.
                        if (_spriteRig.CurrentPose == 2 && _spriteRig.JustChangedPose)
                        {
                            // Restores normal speed after the slow 0.75 targeting phase that
                            // Attack set.
                            _spriteRig.AnimationSpeed = 1.0f;

                            Sprite spriteJoint = _spriteRig.Joints.FindByName("head_j");
                            GoliathLaser laser = new GoliathLaser(spriteJoint.Position, spriteJoint);
                            BulletCollisionProcesser.GetInstance().AddEnemyBullet(laser);
                            ProcessManager.AddProcess(laser);

                            Vector3 effectOfset = Vector3.Zero;
                            effectOfset.Y = -24.0f;
                            _laser = TimedEmitParticlePool.Instance.Summon("laser_beam", _spriteRig.Joints.FindByName("head_j"), ref effectOfset,
                                                                           1.0f);
                            _laserImpact = TimedEmitParticlePool.Instance.Summon("laser_beam_impact", _impactPos, 1.0f);

                            _fireDelay = 1.0f;

                            AudioManager.PlaySound("boss_1_laser");
                        }
                        
                    }
                    else if (_spriteRig.CurrentPose == 4 && _spriteRig.JustChangedPose)
                    {
                        AudioManager.PlaySound("boss_1_punch");
                    }

                    break;
            }
        }

        /// <summary>
        /// The empty override means a shock call has no effect on this boss.
        /// </summary>
        public override void Shock(float lastingTime)
        {
        }

        /// <summary>
        /// The player's X splits the floor into three zones: left at 2608 or less, middle between
        /// 2608 and 2624, and right at 2624 or more. The hp value picks the phase: above 300 the
        /// boss uses punches and a held head slam, and at 300 or below it uses lasers and an unheld
        /// slam. For example, in the second phase a player at X 2620 right after a slam falls to
        /// the last branch and gets attack_04, because 2620 &gt; 2616.
        /// </summary>
        protected void Attack()
        {
            // The same -24 Y offset from the head joint is used by the beam in ProceedAI, so the
            // targeting effect and the beam line up.
            Vector3 eo = Vector3.Zero;
            eo.Y = -24.0f;

            if (_hp > 300.0f)
            {
                if (GameSetting.CurrentPlayer.RootSprite.Position.X <= 2608.0f)
                {
                    ++_punchCount;
                    _justHeadAttack = (_punchCount < 2);

                    _spriteRig.SetPose("attack_02");
                    _spriteRig.AnimationSpeed = 2.0f;
                }
                else if (GameSetting.CurrentPlayer.RootSprite.Position.X < 2624.0f && !_justHeadAttack)
                {
                    _justHeadAttack = true;

                    _spriteRig.SetPose("attack_03");
                    // The animation is frozen for the hold timed by _fireDelay, and ProceedAI
                    // restarts it when the hold ends.
                    _spriteRig.Animate = false;

                    _spriteRig.AnimationSpeed = 2.0f;
                    _fireDelay = 1.5f;
                    _spriteRig.Root.YVelocity = -300.0f;
                    _spriteRig.Root.ZVelocity = -40.0f;

                    _punchCount = 0;
                }
                else
                {
                    ++_punchCount;
                    _justHeadAttack = (_punchCount < 2);

                    _spriteRig.SetPose((GameSetting.CurrentPlayer.RootSprite.Position.X > 2616.0f) ? "attack_01" : "attack_02");
                    _spriteRig.AnimationSpeed = 2.0f;
                }
            }
            else
            {
                if (GameSetting.CurrentPlayer.RootSprite.Position.X <= 2608.0f)
                {
                    // In the second phase every laser clears _justHeadAttack, so a slam can follow
                    // any laser.
                    _justHeadAttack = false;
                    _spriteRig.SetPose("attack_05");

                    _laser = TimedEmitParticlePool.Instance.Summon("laser_targeting", _spriteRig.Joints.FindByName("head_j"),
                                                                      ref eo, 1.5f);
                    _spriteRig.AnimationSpeed = 0.75f;
                }
                else if (GameSetting.CurrentPlayer.RootSprite.Position.X < 2624.0f && !_justHeadAttack)
                {
                    _justHeadAttack = true;

                    _spriteRig.SetPose("attack_03");
                    _spriteRig.AnimationSpeed = 2.0f;
                    // A _fireDelay of 0 skips the hold phase, so the second-phase slam starts at
                    // once.
                    _fireDelay = 0.0f;
                }
                else
                {
                    _justHeadAttack = false;
                    _spriteRig.SetPose((GameSetting.CurrentPlayer.RootSprite.Position.X > 2616.0f) ? "attack_04" : "attack_05");

                    Vector3 effectOfset2 = Vector3.Zero;
                    effectOfset2.Y = -24.0f;
                    _laser = TimedEmitParticlePool.Instance.Summon("laser_targeting", _spriteRig.Joints.FindByName("head_j"),
                                                                      ref effectOfset2, 1.5f);
                    _spriteRig.AnimationSpeed = 0.75f;
                }
            }
        }

        /// <summary>
        /// _dieTime starts at 6 in Destroy. Stage 1 runs until 4 s remain and stage 2 until 2 s
        /// remain, both firing explosions; then die3 plays out, and in stage 4 the rig is hidden
        /// while the pickup falls.
        /// </summary>
        public override void DeadUpdate()
        {
            _dieTime -= TimeManager.SecondDifference;
            if (_deadState == 1)
            {
                _bombTime -= TimeManager.SecondDifference;
                if (_bombTime <= 0.0f)
                {
                    // Uses the current _bombNum as the index and then advances it, so each
                    // explosion appears at the next snapshotted joint position.
                    OnceEmitParticlePool.Instance.Emit(ref _bombPos[_bombNum], Direction.None, "explosion");
                    AudioManager.PlaySound("boom");
                    ++_bombNum;
                    _bombTime = 0.2f;
                }

                if (_dieTime <= 4.0f)
                {
                    _spriteRig.Transition("die2", 0.1f);
                    _deadState = 2;
                }
            }
            else if (_deadState == 2)  // die2
            {
                _bombTime -= TimeManager.SecondDifference;
                if (_bombTime <= 0.0f)
                {
                    OnceEmitParticlePool.Instance.Emit(ref _bombPos[_bombNum], Direction.None, "explosion");
                    AudioManager.PlaySound("boom");
                    ++_bombNum;
                    _bombTime = 0.2f;
                }

                if (_dieTime <= 2.0f)
                {
                    _spriteRig.SetPose("die3");
                    _deadState = 3;
                }
            }
            else if (_deadState == 3) // die3
            {
                // With EMPLevel above 0 there is no pickup, so the boss removes its parts, process
                // and collision entry as soon as die3 finishes its cycle.
                if (_spriteRig.JustCycled && GameSetting.CurrentProfile.EMPLevel > 0)
                {
                    foreach (PartDefinition p in Parts)
                    {
                        ShapeManager.Remove(p.Part);
                    }
                    ProcessManager.RemoveProcess(this);
                    BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
                }
                else if (_spriteRig.CurrentPose == 2 && _spriteRig.JustChangedPose)
                {
                    // Runs once, on the first frame of die3 pose 2. The big explosion is emitted
                    // on the top layer.
                    Vector3 position = new Vector3(2616.0f, 64.0f, 0.0f);

                    OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "boss_explode", SpriteManager.TopLayer);
                    AudioManager.PlaySound("boss_1_die");

                    if (GameSetting.CurrentProfile.EMPLevel > 0)
                    {
                        Director.GetInstance().WaitingBossGoliathExplode();
                    }
                    else
                    {
                        // The pickup starts at Y 64 and sinks at 7 units/s to Y 24, which takes 40
                        // / 7, about 5.7 s, before stage 4 hands it over.
                        emp = FlatRedBall.SpriteManager.AddSprite("Content/GUI/HUD/icn_emp_small");
                        emp.ScaleX = 4.0f;
                        emp.ScaleY = 4.0f;
                        emp.Position = new Vector3(2616.0f, 64.0f, 2.0f);
                        emp.YVelocity = -7.0f;
                        wink = TimedEmitParticlePool.Instance.Summon("yellow_wink", emp);

                        _deadState = 4;
                    }

                    // Both outcomes end the boss status display and activate door9.
                    BossStatusUI.GetInstance().BossDie();
                    ((BlastDoor)BulletCollisionProcesser.GetInstance().LevelObjectList["door9"]).Activate = true;
                }
            }
            else
            {
                // Stage 4: once the die3 animation finishes, the rig is hidden and frozen while
                // the pickup keeps falling.
                if (_spriteRig.JustCycled)
                {
                    _spriteRig.Visible = false;
                    _spriteRig.Animate = false;
                }

                // The landing check clamps the pickup at Y 24 so any overshoot from the last frame
                // is removed before removal and handover.
                if (emp.Y <= 24.0f)
                {
                    emp.Y = 24.0f;
                    emp.YVelocity = 0.0f;

                    foreach (PartDefinition p in Parts)
                    {
                        ShapeManager.Remove(p.Part);
                    }
                    ProcessManager.RemoveProcess(this);
                    BulletCollisionProcesser.GetInstance().RemoveEnemy(this);

                    Director.GetInstance().AcquireEMPGrenade(emp, wink);
                }
            }

            // The rig is managed here on every dead frame.
            _spriteRig.Manage();
        }
        
        /// <summary>
        /// Runs at death and prepares the state DeadUpdate reads. It expects the fall to have
        /// happened, because the fist effects are created there.
        /// </summary>
        public override void Destroy()
        {
            GameSetting.CurrentScreen.FadeOffMusic();
            // The rig is reset to the landing height and stopped, so a kill during a slam does not
            // leave the head lowered or moving.
            _spriteRig.Root.Y = 36.0f;
            _spriteRig.Root.YVelocity = 0.0f;
            _spriteRig.AnimationSpeed = 1.0f;

            _fistL.Destroy();
            _fistR.Destroy();
            if (_laser != null)
                _laser.Destroy();
            if (_laserImpact != null)
                _laserImpact.Destroy();

            // The 6 s timeline: stage 1 covers 6 s to 4 s, stage 2 covers 4 s to 2 s, and then
            // die3 starts.
            _dieTime = 6.0f;
            _deadState = 1;

            _bombNum = 0;
            _bombPos = new Vector3[21];
            _bombPos[0] = _spriteRig.Joints.FindByName("L_wheel_j").Position;
            _bombPos[1] = _spriteRig.Joints.FindByName("R_wheel_j").Position;
            _bombPos[2] = _spriteRig.Joints.FindByName("sensorbase1_j").Position;
            _bombPos[3] = _spriteRig.Joints.FindByName("socket3_j").Position;
            _bombPos[4] = _spriteRig.Joints.FindByName("R_elbow_j").Position;
            _bombPos[5] = _spriteRig.Joints.FindByName("handgun2_j").Position;
            _bombPos[6] = _spriteRig.Joints.FindByName("handgun2_j").Position;
            _bombPos[7] = _spriteRig.Joints.FindByName("socket2_j").Position;
            _bombPos[8] = _spriteRig.Joints.FindByName("L_elbow_j").Position;
            _bombPos[9] = _spriteRig.Joints.FindByName("handgun1_j").Position;
            _bombPos[10] = _spriteRig.Joints.FindByName("sensorbase5_j").Position;
            _bombPos[11] = _spriteRig.Joints.FindByName("socket2_j").Position;
            _bombPos[12] = _spriteRig.Joints.FindByName("R_upperarm_j").Position;
            _bombPos[13] = _spriteRig.Joints.FindByName("L_wheel_j").Position;
            _bombPos[14] = _spriteRig.Joints.FindByName("sensorbase2_j").Position;
            _bombPos[15] = _spriteRig.Joints.FindByName("finger5_j").Position;
            _bombPos[16] = _spriteRig.Joints.FindByName("R_upperarm_j").Position;
            _bombPos[17] = _spriteRig.Joints.FindByName("sensorbase7_j").Position;
            _bombPos[18] = _spriteRig.Joints.FindByName("body_j").Position;
            _bombPos[19] = _spriteRig.Joints.FindByName("finger1_j").Position;
            _bombPos[20] = _spriteRig.Joints.FindByName("sensorbase3_j").Position;

            // Input and side-scrolling are switched off and the player is made invincible for the
            // rest of the death sequence.
            GameSetting.ActiveCamera.Shake(2, 5.0f);
            GameSetting.ActiveCamera.SideScrollingMode = false;
            InputControlBinder.Enabled = false;
            GameSetting.CurrentPlayer.Invincible = true;

            ProcessManager.DoNotPause();

            // The first block records the kill and notifies only while the count is below 5, the
            // save flag is unset and neither game setting flag is on, and it sets the save flag so
            // the notice is given once.
            if (Achievement.Data[(int)Achievement.AchievementIndex.Goliath].CurrentCount < 5
                && !Achievement.Save.BlasterKillGoliath
                && !GameSetting.SCEasyBoss
                && !GameSetting.AchNotBlasterBossOnly)
            {
                Achievement.Save.BlasterKillGoliath = true;
                Achievement.Notify((int)Achievement.AchievementIndex.Goliath);
            }

            // Notifies only if the player took no damage from the boss and the count is still 0.
            if (Achievement.Data[(int)Achievement.AchievementIndex.GoliathWithoutDamage].CurrentCount == 0 && GameSetting.SCDamageFromBoss == 0.0f)
            {
                Achievement.Notify((int)Achievement.AchievementIndex.GoliathWithoutDamage);
            }

            if (Achievement.Data[(int)Achievement.AchievementIndex.Level4_1].CurrentCount < 1000)
            {
                Achievement.Notify((int)Achievement.AchievementIndex.Level4_1);
            }

            // base.Destroy runs last, after the death state has been set up.
            base.Destroy();
        }
    }
}

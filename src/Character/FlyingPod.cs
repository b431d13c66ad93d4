/*
 * Drives a flying enemy through a per-frame state machine. ProceedAI reads and rewrites _state on
 * each call, and most flying states end by calling Move, which turns the current RotationZ, facing
 * and _moveSpeed into the root sprite's velocity. The pod loops around a home point captured on
 * its first IdleFly frame, rests in Idle, chases the player in TargetedFly, and returns home in
 * FlyBack when it strays more than 48 units. It attacks through Locked and Attack: a hop, a
 * straight dive, then a second hop. Init builds the sprite rig from the static prototype that
 * LoadPrototype fills, so LoadPrototype must run first.
 */
using System;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using FlatRedBall.ManagedSpriteGroups;
using Microsoft.Xna.Framework;
using Trashman.Common;
using Trashman.Items;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Character
{
    public class FlyingPod : Enemy
    {
        /// <summary>
        /// Shared template rig set by LoadPrototype; Init clones it for each instance that has no
        /// rig yet.
        /// </summary>
        static SpriteRig _prototype;

        protected enum FlyingPodState { Idle, IdleFly, TargetedFly, FlyBack, Locked, Attack };

        /// <summary>
        /// Current AI state; OnRegister starts it at IdleFly, and only ProceedAI and UnShock change
        /// it.
        /// </summary>
        protected FlyingPodState _state;
        /// <summary>
        /// Reused per state. In Idle it counts down the rest time from 3 seconds. In IdleFly, zero
        /// or less means cruising, and a positive value is the elapsed time of the turn-around
        /// manoeuvre, which ends after 2.5 seconds.
        /// </summary>
        protected float _idleTime;
        /// <summary>
        /// Home position; a zero vector means not yet captured, and IdleFly copies the root
        /// position into it on its first frame.
        /// </summary>
        protected Vector3 _spawnPoint;
        /// <summary>
        /// Dive point fixed when the attack starts, 4 units above the player's root position at
        /// that moment.
        /// </summary>
        protected Vector3 _target;

        protected System.Random _moveRand;
        /// <summary>
        /// Either -1 or +1; gives the sense of the slow cruise turn in IdleFly, while the
        /// turn-around loop rotates the opposite way.
        /// </summary>
        protected int _directionFactor;
        /// <summary>
        /// Heading the steering states turn toward, in radians between 0 and two pi.
        /// </summary>
        protected float _targetRot;

        /// <summary>
        /// False while the dive of Attack is under way; true once the pod has stopped and hopped
        /// back up.
        /// </summary>
        protected bool _attacked;

        #region Methods

        /// <summary>
        /// Parses the rig asset, stores it as the shared prototype and returns it.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = new SpriteENM_pod_flying().ParseSpriteRig("PlayScreen");
            _prototype.Name = "FlyingPod";
            return _prototype;
        }

        /// <summary>
        /// Returns a fresh, uninitialised pod rather than a copy of this one's state, so Init still
        /// has to be called on it.
        /// </summary>
        public override object Clone()
        {
            return new FlyingPod();
        }

        /// <summary>
        /// Sets 40 hit points and attaches three weak-point parts: the body to the root, and one
        /// part to each of two named tentacle sprites. The 20 given to _moveSpeed here is replaced
        /// by 5 in OnRegister.
        /// </summary>
        public override void Init()
        {
            base.Init();

            _hp = 40;
            _hpMax = 40;

            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }

            _partList.Add(new PartDefinition("Body", 3, 4.3f, 10, PartType.WeakPoint));
            // Closed rectangle spanning x -2 to 4.5 and y -4.3 to 4.3; the fifth point repeats the
            // first to close the outline.
            _partList[0].Part.Points = new Point[] { new Point(-2, 4.3f), new Point(4.5, 4.3f), new Point(4.5, -4.3f), new Point(-2, -4.3f), new Point(-2, 4.3f) };

            _partList.Add(new PartDefinition("tentacle1", 4, 2, 10, PartType.WeakPoint));
            _partList.Add(new PartDefinition("tentacle2", 4, 2, 10, PartType.WeakPoint));

            _spriteRig.Root.SetCollision(new AxisAlignedRectangle(3.5f, 3.5f));
            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("tantacle2_b"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("tantacle8_b"), false);

            _moveSpeed = 20f;
            _hasDeadAnimation = true;
            _canFly = true;

            _moveRand = new Random();
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            _spriteRig.Transition("move", 1.0f);
            _state = FlyingPodState.IdleFly;
            // Next(2) yields 0 or 1, which maps to -1 or +1.
            _directionFactor = _moveRand.Next(2) * 2 - 1;
            _moveSpeed = 5;
            // A zero value marks home as unset, so IdleFly captures the current position on its
            // first frame.
            _spawnPoint = new Vector3(0, 0 ,0);
        }

        /// <summary>
        /// Runs one frame of AI for the current state. A case that switches state breaks at once,
        /// so the new state's logic starts on the next call.
        /// </summary>
        public override void ProceedAI()
        {
            switch (_state)
            {
                case FlyingPodState.Idle:
                    // Idle holds the pod still on every frame and never calls Move.
                    _spriteRig.Root.Velocity = Vector3.Zero;
                    _spriteRig.Root.Acceleration = Vector3.Zero;

                    Vector3 displacement = Vector3.Subtract(_spriteRig.Root.Position, _spawnPoint);
                    // This distance check comes before the player test, so a pod more than 48
                    // units from home heads back even with the player in range.
                    if (displacement.Length() > 48.0f)
                    {
                        _spriteRig.Transition("move", 1.5f);
                        _state = FlyingPodState.FlyBack;
                        _moveSpeed = 20;
                        break;
                    }

                    if (CheckPlayerInRange())
                    {
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _spriteRig.Transition("move", 1.0f);
                        _state = FlyingPodState.TargetedFly;
                        _moveSpeed = 20f;
                        break;
                    }

                    _idleTime -= TimeManager.SecondDifference;
                    // The switch back to flight also waits for the idle animation to finish a
                    // cycle, so it happens only at a cycle boundary.
                    if (_idleTime <= 0 && _spriteRig.JustCycled)
                    {
                        _spriteRig.Transition("move", 1.0f);
                        _state = FlyingPodState.IdleFly;
                        // _idleTime is left at zero or below, which IdleFly reads as cruising.
                        _directionFactor = _moveRand.Next(2) * 2 - 1;
                        _moveSpeed = 5;
                    }
                    break;

                case FlyingPodState.IdleFly:
                    if (_spawnPoint == Vector3.Zero)
                    {
                        _spawnPoint.X = _spriteRig.Root.X;
                        _spawnPoint.Y = _spriteRig.Root.Y;
                        _spawnPoint.Z = _spriteRig.Root.Z;
                    }
                    // Gives the pod a default sight value of 32 when none has been set.
                    if (_sight == 0)
                    {
                        _sight = 32;
                    }

                    if (_idleTime <= 0)
                    {
                        displacement = Vector3.Subtract(_spriteRig.Root.Position, _spawnPoint);
                        // Past 24 units from home the cruise ends. The small positive _idleTime
                        // starts the turn-around timer in the else branch on the next frame.
                        if (displacement.Length() > 24.0f)
                        {
                            _idleTime = 0.01f;  // Turn around flying
                            _moveSpeed = 20;
                        }
                        else
                        {
                            // Turns at half a radian per second in the _directionFactor sense
                            // while gaining 20 units/s of speed each second. The path curves and
                            // speeds up until it leaves the 24-unit radius.
                            _spriteRig.Root.RotationZ += _directionFactor * TimeManager.SecondDifference / 2;
                            _moveSpeed += TimeManager.SecondDifference * 20;
                        }
                    }
                    else
                    {
                        _idleTime += TimeManager.SecondDifference;
                        // Turn-around phases by elapsed time. Up to 1 s the opposite turn rate
                        // falls from 7 toward 0 rad/s while speeding up. From 1 to 1.5 s it holds
                        // 2 rad/s. From 1.5 to 2.5 s it falls from 7 to 0 again while slowing.
                        // That totals roughly 3.5 + 1 + 3.5 = 8 radians.
                        if (_idleTime >= 2.5f)
                        {
                            // After 2.5 s the pod keeps turning in the _directionFactor sense and
                            // slows by 50 units/s each second, floored at 1. Once RotationZ is
                            // 0.05 or less, it stops and rests in Idle for 3 seconds.
                            if (_spriteRig.Root.RotationZ > 0.05)
                            {
                                _spriteRig.Root.RotationZ += TimeManager.SecondDifference * _directionFactor;
                                _moveSpeed -= TimeManager.SecondDifference * 50;
                                if (_moveSpeed < 1)
                                {
                                    _moveSpeed = 1;
                                }
                            }
                            else
                            {
                                _spriteRig.Root.Velocity = Vector3.Zero;
                                _spriteRig.Transition("idle", 1.0f);
                                _state = FlyingPodState.Idle;
                                _idleTime = 3f;
                                break;
                            }

                        }
                        else if (_idleTime <= 1.0f)
                        {
                            _spriteRig.Root.RotationZ -= _directionFactor * TimeManager.SecondDifference * 7 * (1 - _idleTime);
                            _moveSpeed += TimeManager.SecondDifference * 30;
                            
                        }
                        else if (_idleTime <= 1.5f)
                        {
                            _spriteRig.Root.RotationZ -= _directionFactor * TimeManager.SecondDifference * 2;
                        }
                        else
                        {
                            _spriteRig.Root.RotationZ -= _directionFactor * TimeManager.SecondDifference * 7 * (2.5f - _idleTime);
                            _moveSpeed -= TimeManager.SecondDifference * 30;
                        }
                    }

                    // Reached on every IdleFly path except the switch to Idle.
                    Move();
                    break;

                case FlyingPodState.FlyBack:
                    Vector3 flyDirection = Vector3.Subtract(_spawnPoint, _spriteRig.Root.Position);
                    // Within 8 units of home the pod stops and rests for 3 seconds.
                    if (flyDirection.Length() < 8)
                    {
                        _spriteRig.Root.Velocity = Vector3.Zero;
                        _spriteRig.Transition("idle", 1.0f);
                        _state = FlyingPodState.Idle;
                        _idleTime = 3f;
                        break;
                    }

                    // The 0.5-unit dead zone stops the pod from flipping sides every frame when it
                    // is almost straight above or below home.
                    if (Math.Abs(_spawnPoint.X - _spriteRig.Root.X) > 0.5f)
                        Face(_spawnPoint.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);

                    flyDirection.Normalize();
                    // Takes the angle between the flight direction and the facing axis, in 0 to pi
                    // from acos. The angle is made positive for downward directions, negated when
                    // facing right, then wrapped into 0 to two pi. Example: facing left with home
                    // straight below gives acos(0) = pi/2, positive because the direction points
                    // down. Move then rotates the left vector by pi/2 about z, giving (0, -1, 0).
                    _targetRot = (float)Math.Acos(Vector3.Dot(flyDirection, _faceDirection == Direction.Left ? Vector3.Left : Vector3.Right));
                    _targetRot *= (Vector3.Dot(flyDirection, Vector3.Up) < 0 ? +1 : -1);
                    if (_faceDirection == Direction.Right) { _targetRot = -_targetRot; }
                    if (_targetRot < 0)
                    {
                        _targetRot += MathHelper.TwoPi;
                    }

                    // Turns toward _targetRot at 1 rad/s the shorter way: when the gap exceeds pi
                    // it turns the other way. Example: a target of 6.0 and RotationZ of 0.2 give a
                    // gap of 5.8, so the rotation decreases instead.
                    if (_targetRot > _spriteRig.Root.RotationZ)
                    {
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (_targetRot - _spriteRig.Root.RotationZ > MathHelper.Pi ? -1 : 1);
                    }
                    else
                    {
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (_spriteRig.Root.RotationZ - _targetRot > MathHelper.Pi ? 1 : -1);
                    }

                    Move();
                    break;


                case FlyingPodState.TargetedFly:
                    Vector3 targetDirection = Vector3.Zero;
                    targetDirection.X = GameSetting.CurrentPlayer.RootSprite.Position.X - _spriteRig.Root.Position.X;
                    // Aims 16 units above the player's root position.
                    targetDirection.Y = GameSetting.CurrentPlayer.RootSprite.Position.Y - _spriteRig.Root.Position.Y + 16;
                    targetDirection.Z = GameSetting.CurrentPlayer.RootSprite.Position.Z - _spriteRig.Root.Position.Z;

                    // Within 20 units of that aim point the attack starts. The pod hops up at 100
                    // units/s against -250 units/s², and drifts opposite its facing at 80 units/s
                    // braked by 200 units/s². Both the upward speed and the drift reach zero after
                    // 0.4 s.
                    if (targetDirection.Length() < 20)
                    {
                        _target = GameSetting.CurrentPlayer.RootSprite.Position;
                        _target.Y += 4;

                        _spriteRig.Root.YVelocity = 100;
                        _spriteRig.Root.YAcceleration = -250;
                        _spriteRig.Root.XVelocity = _faceDirection == Direction.Left ? 80 : -80;
                        _spriteRig.Root.XAcceleration = _faceDirection == Direction.Left ? -200 : 200;

                        _spriteRig.SetPose("attack_1", 1.7f);
                        _state = FlyingPodState.Locked;
                        break;
                    }

                    Vector3 flyBackDirection = Vector3.Subtract(_spriteRig.Root.Position, _spawnPoint);
                    // The chase ends if the pod strays more than 48 units from home.
                    if (flyBackDirection.Length() > 48.0f)
                    {
                        _spriteRig.Transition("move", 1.0f);
                        _state = FlyingPodState.FlyBack;
                        _moveSpeed = 20;
                        break;
                    }

                    // Facing flips only when the player is more than 16 units to either side.
                    if (Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.X - _spriteRig.Root.X) > 16)
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);

                    // Same heading calculation and shorter-way turn as FlyBack.
                    targetDirection.Normalize();
                    _targetRot = (float)Math.Acos(Vector3.Dot(targetDirection, _faceDirection == Direction.Left ? Vector3.Left : Vector3.Right));
                    _targetRot *= (Vector3.Dot(targetDirection, Vector3.Up) < 0 ? +1 : -1);
                    if (_faceDirection == Direction.Right) { _targetRot = -_targetRot; }
                    if (_targetRot < 0)
                    {
                        _targetRot += Helper.fDoublePi;
                    }

                    if (_targetRot > _spriteRig.Root.RotationZ)
                    {
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (_targetRot - _spriteRig.Root.RotationZ > MathHelper.Pi ? -1 : 1);
                    }
                    else
                    {
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (_spriteRig.Root.RotationZ - _targetRot > MathHelper.Pi ? 1 : -1);
                    }

                    Move();
                    break;

                case FlyingPodState.Locked:
                    // Waits for the top of the hop, when upward speed has run out, then dives
                    // straight at _target at 120 units/s.
                    if (_spriteRig.Root.YVelocity <= 0)
                    {
                        Vector3 targetVectos = Vector3.Subtract(_target, _spriteRig.Root.Position);
                        targetVectos.Normalize();

                        _spriteRig.Root.Velocity = targetVectos * 120f;
                        _spriteRig.Root.Acceleration = Vector3.Zero;
                        _state = FlyingPodState.Attack;

                        _attacked = false;
                    }
                    break;

                case FlyingPodState.Attack:
                    if (!_attacked)
                    {
                        // While the pod is more than 8 units from the target, not colliding and
                        // still moving, the animation is frozen on the attack pose. On arrival or
                        // collision the pod stops and the animation resumes.
                        if (Vector3.Subtract(_target, _spriteRig.Root.Position).Length() > 8 && !_isCollide)
                        {
                            if (_spriteRig.Root.Velocity != Vector3.Zero)
                            {
                                _spriteRig.Animate = false;
                                _spriteRig.SetPose("attack_1", 0.45f);
                            }
                        }
                        else
                        {
                            _spriteRig.Animate = true;
                            _spriteRig.Root.Velocity = Vector3.Zero;
                        }

                        // Once stopped, the pod waits for the animation to finish a cycle, then
                        // hops up again with the same launch values as the wind-up.
                        if (_spriteRig.Root.Velocity == Vector3.Zero && _spriteRig.JustCycled)
                        {
                            _attacked = true;
                            _spriteRig.Root.YVelocity = 100;
                            _spriteRig.Root.YAcceleration = -250;
                        }
                        break;
                    }
                    else
                    {
                        // At the top of the second hop the pod goes back to cruising. Its turn
                        // sense is fixed by facing: +1 when facing left, -1 when facing right.
                        if (_spriteRig.Root.YVelocity <= 0)
                        {
                            _spriteRig.Transition("move", 1.0f);
                            _state = FlyingPodState.IdleFly;
                            _directionFactor = _faceDirection == Direction.Left ? 1 : -1;
                            _idleTime = 0;
                            _moveSpeed = 5;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Rotates the unit facing vector by RotationZ about the z axis, then scales each component
        /// by _moveSpeed. Example: facing right with RotationZ 0 and _moveSpeed 20 gives (20, 0,
        /// 0).
        /// </summary>
        public override void Move()
        {
            _spriteRig.Root.Velocity = Vector3.Transform(_faceDirection == Direction.Left ? Vector3.Left : Vector3.Right,
                Quaternion.CreateFromAxisAngle(Vector3.Backward, _spriteRig.Root.RotationZ));
            _spriteRig.Root.Velocity.X *= _moveSpeed;
            _spriteRig.Root.Velocity.Y *= _moveSpeed;
            _spriteRig.Root.Velocity.Z *= _moveSpeed;
        }

        /// <summary>
        /// Sends the pod straight into the chase at full speed, facing the player.
        /// </summary>
        public override void UnShock()
        {
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
            _spriteRig.Transition("move", 1.0f);
            _state = FlyingPodState.TargetedFly;
            _moveSpeed = 20f;
        }

        /// <summary>
        /// Fans five small material drops out from the pod's position, mirrored around a
        /// straight-up middle drop. The x velocities are -40, -20, 0, 20, 40 and the y velocities
        /// 60, 70, 100, 70, 60. velo is fully reassigned before each drop.
        /// </summary>
        public override void DropItem()
        {
            Vector3 velo = Vector3.Zero;
            velo.X = -40;
            velo.Y = 60;
            velo.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velo, 10f, false);
            velo.X = -20;
            velo.Y = 70;
            velo.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref velo, 10f, false);
            velo.X = 0;
            velo.Y = 100;
            velo.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref velo, 10f, false);
            velo.X = 20;
            velo.Y = 70;
            velo.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velo, 10f, false);
            velo.X = 40;
            velo.Y = 60;
            velo.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref velo, 10f, false);
        }

        #endregion
    }
}

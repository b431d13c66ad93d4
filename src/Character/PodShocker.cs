/*
 * Drives one patrolling enemy that notices the player, charges to where the player stood, attacks,
 * and goes back to patrolling when the player leaves range. LoadPrototype parses a rig into a
 * static prototype, and Init clones it per instance and sets up hit parts and stats. OnRegister
 * turns the enemy toward the player, starts walking and fixes patrol bounds around the spawn X.
 * ProceedAI then runs a per-frame state machine over _state, using the end of a pose cycle to time
 * most changes and _lastX with _hitWallTime to detect being blocked. DropItem scatters five small
 * materials in a fan.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;
using Trashman.Common;
using Trashman.Character;
using Trashman.Items;
using Trashman.AssetLoader.Prototype;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;

namespace Trashman.Character
{
    public class PodShocker : Enemy
    {
        /// <summary>
        /// Shared by every instance; Init clones it, so LoadPrototype must have run before the
        /// first Init.
        /// </summary>
        static SpriteRig _prototype;
        protected enum PodShockerState
        {
            Idle,
            Walk,
            WalkAlert,
            Alert,
            CalmDown,
            Attack
        }
        protected PodShockerState _state;
        #region Enemy implementations

        /// <summary>
        /// Parses the rig again on each call and replaces the shared prototype; only rigs cloned
        /// afterwards see the new one.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = new SpriteENM_Pod_shocker().ParseSpriteRig(Screens.PlayScreen.ContentManagerName);
            _prototype.Name = "PodShocker";
            return _prototype;
        }

        /// <summary>
        /// Returns a blank instance with no state copied; the rig and stats are only set up when
        /// Init runs.
        /// </summary>
        public override object Clone()
        {
            return new PodShocker();
        }

        public override void Init()
        {
            // An instance that already has a rig keeps it rather than cloning the prototype again.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();
            // Order matters: the attach calls below reach these parts by index 0 to 3, and the
            // Body sizes match the root collision rectangle.
            _partList = new List<PartDefinition>()
            {
                        new PartDefinition("Body", 3.7f, 7.0f, 10, PartType.WeakPoint),
                        new PartDefinition("Shocker", 2.0f , 3.0f, 10, PartType.Guard),
                        new PartDefinition("LegL", 1.5f, 2.0f, 10, PartType.WeakPoint),
                        new PartDefinition("LegR", 1.5f, 2.0f, 10, PartType.WeakPoint),
            };

            _spriteRig.Root.SetCollision(
                        new FlatRedBall.Math.Geometry.AxisAlignedRectangle(3.7f, 7.0f));

            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("shocker_b"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("leg01_b"), false);
            _partList[3].Part.AttachTo(_spriteRig.BodySprites.FindByName("leg04_b"), false);

            _destroyed = false;
            _collideWithLevel = true;
            _faceDirection = Direction.Left;
            _checkOutOfCamera = true;
            // Sight and patrol range come from the spawn data when there is any; otherwise
            // OnRegister fills in defaults.
            if (_spawnDescription != null)
            {
                _sight = _spawnDescription.Sight;
                _patrolRange = _spawnDescription.PatrolRange;
            }
            _hp = 60;
            _hpMax = 60;
            // This speed is overridden as soon as AI runs: Walk sets 10 every frame, and Alert and
            // UnShock set 30.
            _moveSpeed = 30;
            _hasDeadAnimation = true;
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            Face(GameSetting.CurrentPlayer.RootSprite.Position.X >
                _spriteRig.Root.X ? Direction.Right : Direction.Left);

            _spriteRig.SetPose("walk", 0);
            _state = PodShockerState.Walk;
            _reachMaxPatrol = _reachMinPatrol = false;
            _hitWallTime = 0;

            // The defaults apply only without spawn data, because Init has already copied its
            // values.
            if (_spawnDescription == null)
            {
                _patrolRange = 48.0f;
                _sight = 32.0f;
            }
            // Bounds are fixed around the X at registration, e.g. X = 100 with range 48 gives 52
            // to 148.
            _minPatrol = _spriteRig.Root.X - _patrolRange;
            _maxPatrol = _spriteRig.Root.X + _patrolRange;
        }

        /// <summary>
        /// _lastX and _hitWallTime detect a stalled rig; _targetX is the player X latched when a
        /// charge starts.
        /// </summary>
        protected float _minPatrol, _maxPatrol, _idleTime, _lastX, _hitWallTime, _targetX;
        protected bool _reachMinPatrol, _reachMaxPatrol;

        public override void ProceedAI()
        {
            switch (_state)
            {
                case PodShockerState.Idle:
                    if (CheckPlayerInRange())
                    {
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X >
                            _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _spriteRig.SetPose("alert", 0);
                        _state = PodShockerState.Alert;
                        return;
                    }
                    else
                    {
                        // The idle countdown finishing is not enough; the idle pose must also
                        // finish a cycle, so walking resumes at an animation boundary.
                        _idleTime -= TimeManager.SecondDifference;
                        if (_idleTime <= 0 && _spriteRig.JustCycled)
                        {
                            _spriteRig.SetPose("walk", 0);
                            _state = PodShockerState.Walk;
                            _reachMaxPatrol = _reachMinPatrol = false;
                            _hitWallTime = 0;
                        }
                    }
                    break;

                case PodShockerState.Walk:
                    // Reset every frame, so a speed left over from the charge never carries into
                    // patrol.
                    _moveSpeed = 10.0f;
                    if (CheckPlayerInRange())
                    {
                        Stop();
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X >
                            _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _spriteRig.SetPose("alert", 0);
                        _state = PodShockerState.Alert;
                        return;
                    }

                    // If the root X still equals the X stored after last frame's Move, the rig did
                    // not move, so stalled time accumulates.
                    if (_spriteRig.Root.X == _lastX)
                        _hitWallTime += TimeManager.SecondDifference;

                    // After a second of stalled time the enemy turns and marks that end as
                    // reached, so a wall counts as a patrol end.
                    if (_hitWallTime >= 1.0f)
                    {
                        _hitWallTime = 0;
                        if (_faceDirection == Direction.Left)
                        {
                            Face(Direction.Right);
                            _reachMinPatrol = true;
                        }
                        else
                        {
                            Face(Direction.Left);
                            _reachMaxPatrol = true;
                        }
                    }
                    if (_spriteRig.Root.X <= _minPatrol)
                    {
                        Face(Direction.Right);
                        _reachMinPatrol = true;
                    }
                    else if (_spriteRig.Root.X >= _maxPatrol)
                    {
                        Face(Direction.Left);
                        _reachMaxPatrol = true;
                    }
                    else if (_reachMinPatrol && _reachMaxPatrol && 
                        (_spriteRig.Root.X - _minPatrol > 15.0f) && 
                        (_maxPatrol - _spriteRig.Root.X > 15.0f))
                    {
                        Stop();
                        _spriteRig.SetPose("idle", 0);
                        _state = PodShockerState.Idle;
                        _idleTime = 3.5f;
                        return;
                    }

                    Move();
                    _lastX = _spriteRig.Root.X;
                    break;

                case PodShockerState.Alert:
                    if (_spriteRig.JustCycled)
                    {
                        // The player X is taken once here; the charge heads to this fixed point,
                        // not to wherever the player moves.
                        _targetX = GameSetting.CurrentPlayer.RootSprite.Position.X;
                        _moveSpeed = 30.0f;
                        _spriteRig.SetPose("walk_alert", 0);
                        _state = PodShockerState.WalkAlert;
                    }
                    break;

                case PodShockerState.WalkAlert:
                    // Losing the player takes priority over reaching the target.
                    if (!CheckPlayerInRange())
                    {
                        Stop();
                        _spriteRig.SetPose("alert_back", 0);
                        _state = PodShockerState.CalmDown;
                        return;
                    }
                    else if (Math.Abs(_spriteRig.Root.X - _targetX) <= 16.0f)
                    {
                        Stop();
                        _spriteRig.SetPose("attack", 0);
                        _state = PodShockerState.Attack;
                        return;
                    }
                    else
                    {
                        if (_spriteRig.Root.X == _lastX)
                            _hitWallTime += TimeManager.SecondDifference;

                        // After two seconds of stalled time, the enemy faces the player again and
                        // latches a fresh target instead of pushing on.
                        if (_hitWallTime >= 2.0f)
                        {
                            _hitWallTime = 0;
                            Face(GameSetting.CurrentPlayer.RootSprite.Position.X >
                                _spriteRig.Root.X ? Direction.Right : Direction.Left);
                            _targetX = GameSetting.CurrentPlayer.RootSprite.Position.X;
                        }
                        Move();
                        _lastX = _spriteRig.Root.X;
                    }
                    break;

                case PodShockerState.CalmDown:
                    if (_spriteRig.JustCycled)
                    {
                        // The patrol flags are cleared, but the bounds stay those set in
                        // OnRegister, so it returns to its original stretch.
                        _moveSpeed = 10.0f;
                        _spriteRig.SetPose("walk", 0);
                        _state = PodShockerState.Walk;
                        _reachMaxPatrol = _reachMinPatrol = false;
                        _hitWallTime = 0;
                    }
                    break;

                case PodShockerState.Attack:
                    if (_spriteRig.JustCycled)
                    {
                        // Once an attack cycle ends, the enemy charges again toward the player's
                        // current X rather than re-checking range first.
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X >
                            _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _targetX = GameSetting.CurrentPlayer.RootSprite.Position.X;
                        _spriteRig.SetPose("walk_alert", 0);
                        _state = PodShockerState.WalkAlert;
                    }
                    break;
            }
            // Runs after every state, capping downward speed at 200 units per second.
            if (_spriteRig.Root.YVelocity < -200.0f)
                _spriteRig.Root.YVelocity = -200.0f;
        }

        /// <summary>
        /// Jumps straight into the charge with the old _targetX, so the enemy heads to the last
        /// latched point.
        /// </summary>
        public override void UnShock()
        {
            _spriteRig.SetPose("walk_alert", 0);
            _moveSpeed = 30.0f;
            _state = PodShockerState.WalkAlert;
        }

        public override void DropItem()
        {
            // Velocity is reused and edited between drops, giving a symmetric fan: (-40,60),
            // (-20,70), (0,100), (20,70), (40,60).
            Vector3 vel = new Vector3(
                -40.0f, 60.0f, 0);
            // Each drop takes a pooled item and starts at the root position; three of the five are
            // Energy, plus one Mechanical and one Shard.
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = -20; vel.Y = 70;
            Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = 0; vel.Y = 100;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = 20; vel.Y = 70;
            Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
            vel.X = 40; vel.Y = 60;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref vel, 10.0f, false);
        }
        #endregion



    }
}

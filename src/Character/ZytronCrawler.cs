/*
 * Ground enemy driven each tick by ProceedAI through four states. Walk patrols a fixed range
 * around its position at registration, Run chases the player's X taken at the moment it spotted
 * them, Attack lunges, and Idle waits for its animation cycle before choosing what to do next.
 * Turning on a wall stall is detected by comparing X with the value after the previous Move. Each
 * instance clones a static rig built by LoadPrototype, so that must run before Init.
 */
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Math.Geometry;
using FlatRedBall.ManagedSpriteGroups;

using Trashman.Common;
using Trashman.Level;
using Trashman.Collision;
using Trashman.AssetLoader.Prototype;

using Point = FlatRedBall.Math.Geometry.Point;


namespace Trashman.Character
{
    public class ZytronCrawler : Enemy
    {
        /// <summary>
        /// One rig shared by all instances; Init gives each instance its own clone of it.
        /// </summary>
        private static SpriteRig _prototype=null;

        protected ZytronCrawlerState _state;
        /// <summary>
        /// Patrol bounds are fixed when the crawler registers and do not follow later moves.
        /// </summary>
        protected float _minPatrol;
        protected float _maxPatrol;
        /// <summary>
        /// X after the last Move; an unchanged X on the next tick counts as being stuck.
        /// </summary>
        protected float _lastX;
        /// <summary>
        /// Seconds spent stuck. It is not cleared when the crawler moves again, so short stalls add
        /// up until a limit is reached.
        /// </summary>
        protected float _hitWallTime;
        /// <summary>
        /// Player X taken when a chase starts; it is only updated after a 2-second stall.
        /// </summary>
        protected float _targetX;
        /// <summary>
        /// Set when the matching patrol end, or a wall while facing that way, is reached; both must
        /// be set before Walk may switch to Idle.
        /// </summary>
        protected bool _reachMinPatrol;
        protected bool _reachMaxPatrol;

        public override SpriteRig LoadPrototype()
        {
            // Builds and names a new rig and replaces the shared prototype each time it is called.
            _prototype = new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_cerberus().ParseSpriteRig("PlayScreen");
            _prototype.Name = "ZytronCrawler";
            return _prototype;
        }

        public override object Clone()
        {
            // Returns a new crawler that takes none of this instance's state.
            return new ZytronCrawler();
        }

        public override void Init()
        {
            base.Init();
            _hp = 60;
            _hpMax = 60;
            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }

            // Weak-point polygon spans x -7..7 and y -7..2, closed by repeating the first point.
            _partList.Add(new PartDefinition("Body", 7, 2, 10, PartType.WeakPoint));
            _partList[0].Part.Points = new Point[] { new Point(-7, 2), new Point(7, 2), new Point(7, -7), new Point(-7, -7), new Point(-7,2)};
            // The FlatRedBall rectangle takes half sizes, so this is a 14 by 9 box; moved down 2.5
            // it covers y -7..2, matching the polygon.
            _spriteRig.Root.SetCollision(new AxisAlignedRectangle(7, 4.5f));
            _spriteRig.Root.CollisionAxisAlignedRectangle.RelativePosition.Y = -2.5f;
            _partList[0].Part.AttachTo(_spriteRig.Root,false);
            // Speeds used here: 40 for running, 20 for walking, 100 for the attack lunge.
            _moveSpeed = 40f;
            _hasDeadAnimation = true;
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
            _spriteRig.SetPose("Run_cycle");
            // The state is Walk while the pose is Run_cycle; on the first Walk tick the chain name
            // differs, so the pose becomes Walk_cycle and the speed 20.
            _state = ZytronCrawlerState.Walk;
            _reachMaxPatrol = _reachMinPatrol = false;
            _hitWallTime = 0;
            // With no spawn description, patrol range and sight default to 48.
            if (_spawnDescription == null)
            {
                _patrolRange = 48;
                _sight = 48;
            }
            // For example, registering at X=100 with range 48 gives a patrol from 52 to 148.
            _minPatrol = _spriteRig.Root.X - _patrolRange;
            _maxPatrol = _spriteRig.Root.X + _patrolRange;
        }

        public override void ProceedAI()
        {
            switch (_state)
            {
                case ZytronCrawlerState.Idle:
                    // Idle decides only when its animation finishes a cycle, which sets how long
                    // the crawler pauses.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.AnimationSpeed = 1f;
                        if (CheckPlayerInRange())
                        {
                            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
                            _spriteRig.SetPose("Run_cycle");
                            _targetX = GameSetting.CurrentPlayer.RootSprite.Position.X;
                            _state = ZytronCrawlerState.Run;
                            _moveSpeed = 40f;
                            return;
                        }
                        else
                        {
                            _spriteRig.SetPose("Walk_cycle");
                            _state = ZytronCrawlerState.Walk;
                            _moveSpeed = 20f;
                            _reachMaxPatrol = _reachMinPatrol = false;
                            // The walk animation plays 1.7 times as fast.
                            _spriteRig.AnimationSpeed = 1.7f;
                            _hitWallTime = 0;
                        }
                    }
                    break;
                case ZytronCrawlerState.Walk:
                    if (_spriteRig.CurrentChain.Name != "Walk_cycle")
                    {
                        _spriteRig.SetPose("Walk_cycle");
                        _moveSpeed = 20f;
                    }
                    // Seeing the player cancels the patrol at once and starts a chase toward the
                    // player's current X.
                    if (CheckPlayerInRange())
                    {
                        Stop();
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _spriteRig.SetPose("Run_cycle");
                        _targetX = GameSetting.CurrentPlayer.RootSprite.Position.X;
                        _moveSpeed = 40f;
                        _state = ZytronCrawlerState.Run;
                        _spriteRig.AnimationSpeed = 1f;
                        return;
                    }

                    if (_spriteRig.Root.X == _lastX)
                        _hitWallTime += TimeManager.SecondDifference;

                    // After 1 second stuck it turns around and treats the wall as the patrol end
                    // it was facing.
                    if (_hitWallTime >= 1f)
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
                    else if (_reachMinPatrol && _reachMaxPatrol && _spriteRig.Root.X - _minPatrol > 15 && _maxPatrol - _spriteRig.Root.X > 15)
                    {
                        Stop();
                        _spriteRig.SetPose("Idle");
                        _state = ZytronCrawlerState.Idle;
                        _spriteRig.AnimationSpeed = 1f;
                        return;
                    }
                    Move();
                    _lastX = _spriteRig.Root.X;
                    break;
                case ZytronCrawlerState.Run:
                    if(!CheckPlayerInRange())
                    {
                        Stop();
                        _spriteRig.SetPose("Idle");
                        _state = ZytronCrawlerState.Idle;
                        return;
                    }
                    
                    // Attacks once within 16 units of the captured target X, even if the player
                    // has moved since.
                    if (System.Math.Abs(_spriteRig.Root.X - _targetX) <= 16)
                    {
                        Stop();
                        _spriteRig.SetPose("Attack_01");
                        _state = ZytronCrawlerState.Attack;
                        _moveSpeed = 100f;
                        return;
                    }
                    if (_spriteRig.Root.X == _lastX)
                        _hitWallTime += TimeManager.SecondDifference;

                    // After 2 seconds stuck it turns toward the player and takes their new X as
                    // the target.
                    if (_hitWallTime >= 2f)
                    {
                        _hitWallTime = 0;
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _targetX = GameSetting.CurrentPlayer.RootSprite.Position.X;
                    }
                    Move();
                    _lastX = _spriteRig.Root.X;
                    break;
                case ZytronCrawlerState.Attack:
                    // During Attack it keeps moving at speed 100 until the attack animation
                    // completes one cycle, then turns to the player and idles.
                    if (_spriteRig.JustCycled)
                    {
                        Stop();
                        
                        Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
                        _spriteRig.SetPose("Idle");
                        _state = ZytronCrawlerState.Idle;
                        // The doubled speed shortens the idle pause that follows an attack.
                        _spriteRig.AnimationSpeed = 2f;
                        return;
                    }
                    else
                        Move();
                    break;
            }
            // Caps the falling speed at 200; branches that return early skip this cap for that
            // tick.
            if (_spriteRig.Root.YVelocity < -200)
                _spriteRig.Root.YVelocity = -200;
        }


        public override void Shock(float lastingTime)
        {
            // Shocks are ignored once the crawler is destroyed.
            if (_destroyed) return;
            base.Shock(lastingTime);
            _spriteRig.AnimationSpeed = 1f;
        }


        /// <summary>
        /// Ending a shock always resumes the chase; if the player is out of range, the next Run
        /// tick sends it to Idle.
        /// </summary>
        public override void UnShock()
        {
            _spriteRig.SetPose("Run_cycle");
            _moveSpeed = 40f;
            _state = ZytronCrawlerState.Run;
        }

        public override void Destroy()
        {
            _spriteRig.AnimationSpeed = 1f;
            base.Destroy();
        }

        public override void DropItem()
        {
            // Drops seven small materials fanned out with X speeds from -40 to 40: three Energy,
            // two Mechanical and two Shard.
            Vector3 velocity = new Vector3();
            velocity.X = -40;
            velocity.Y = 60;
            velocity.Z = 0;
            // The same velocity value is passed by ref for each drop, which is why all three
            // components are set again before every call.
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);
            
            velocity.X = -20;
            velocity.Y = 70;
            velocity.Z = 0;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Mechanical, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);

            velocity.X = 0;
            velocity.Y = 100;
            velocity.Z = 0;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);
        
            velocity.X = 20;
            velocity.Y = 70;
            velocity.Z = 0;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Shard, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);

            velocity.X = 40;
            velocity.Y = 60;
            velocity.Z = 0;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);
            
            velocity.X = -30;
            velocity.Y = 70;
            velocity.Z = 0;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Mechanical, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);

            velocity.X = 30;
            velocity.Y = 70;
            velocity.Z = 0;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Shard, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10, false);
        }
        protected enum ZytronCrawlerState
        {
            Idle, Walk, Run, Attack
        };
    }
}

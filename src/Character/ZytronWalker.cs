/*
 * An enemy that walks a patrol and attacks a nearby player. A rig and texture are loaded once into
 * static fields; each instance clones the rig in Init and attaches three weak-point hit parts to
 * it, so LoadPrototype must run before Init. ProceedAI runs a per-frame state machine. Idle acts
 * only when its animation cycles: it attacks a player in range or starts walking. Walk bounces
 * between patrol bounds and turns after being stuck for a second. Charge and SkyKick play their
 * attack chains and return to Idle when the chain cycles. Hits lower HP and tint the body, and
 * DropItem scatters eight pooled materials in a fan.
 */
using System;
using FlatRedBall;
using FlatRedBall.Math;
using Trashman.AssetLoader.Prototype;
using FlatRedBall.ManagedSpriteGroups;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
using Trashman.Common;
using Trashman.Items;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics;
using X10.FRB;
using Trashman.UI;


namespace Trashman.Character
{
    public class ZytronWalker : Enemy
    {
        /// <summary>
        /// Shared by every instance; each call to LoadPrototype replaces it, and Init clones from
        /// whatever it holds.
        /// </summary>
        private static SpriteRig _prototype;
        private static Texture2D _texture;
        /// <summary>
        /// Protected so the boss subclass can drive the same state values from its own ProceedAI.
        /// </summary>
        protected ZytronWalkerState _state;
        /// <summary>
        /// Patrol bounds, computed in OnRegister as the spawn X minus and plus _patrolRange.
        /// </summary>
        private float _minPatrol;
        private float _maxPatrol;
        /// <summary>
        /// Root X at the end of the previous Walk frame; an unchanged X means the walker made no
        /// progress.
        /// </summary>
        private float _lastX;
        /// <summary>
        /// Seconds of accumulated no-progress frames; reaching 1 forces a turn.
        /// </summary>
        private float _hitWallTime;
        /// <summary>
        /// Set when each patrol end is reached; a walk may fall back to Idle only after both are
        /// true.
        /// </summary>
        private bool _reachMinPatrol;
        private bool _reachMaxPatrol;
        public static bool save;
        public override SpriteRig LoadPrototype()
        {
             _prototype = new SpriteENM_zytron().ParseSpriteRig("PlayScreen"); 
			_prototype.Name = "ZytronWalker";
            
            // Applied to every body sprite in Init, replacing whatever texture the parsed rig
            // carries.
            _texture = FlatRedBallServices.Load<Texture2D>("Content/SPR/RIG/ENM/zytron_b");

            return _prototype;
        }

        public override object Clone()
        {
            return new ZytronWalker();
        }

        public override void Init()
        {
            base.Init();

            _hp = 150f;
            _hpMax =150;
            // Only clones when no rig is assigned, so a rig that is already present is kept.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();

            foreach (Sprite sprite in _spriteRig.BodySprites)
            {
                sprite.Texture = _texture;
            }

            // Part order matters: index 0 is the body and indices 1 and 2 are the feet, and the
            // AttachTo calls below rely on those positions.
            _partList.Add(new PartDefinition("Body", 6f, 12f, 10, PartType.WeakPoint));
            // The fifth point repeats the first so the polygon outline is closed.
            _partList[0].Part.Points = new Point[5]{
                new Point(-5.9f, 12), new Point(5.9f, 12),
                new Point(6, -11.8f), new Point(-6, -11.8f),
                new Point(-5.9f, 12)
            };

            _partList.Add(new PartDefinition("FootF", 5.2f, 1.7f, 15, PartType.WeakPoint));
            _partList.Add(new PartDefinition("FootB", 5.2f, 1.7f, 15, PartType.WeakPoint));
            
            // FlatRedBall rectangle scales are half-extents, so this box is about 11.9 by 23.8
            // units, matching the ±6 by ±12 body polygon.
            _spriteRig.Root.SetCollision(new AxisAlignedRectangle(5.95f, 11.9f));
            _spriteRig.Root.CollisionAxisAlignedRectangle.RelativePosition = new Vector3(0.05f, -0.1f, 0);
            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b1"), false);

			_moveSpeed = 30f;
			_hasDeadAnimation = true;
        }

        public override void OnRegister(int processID)
        {
 	        base.OnRegister(processID);
            // The boss sets its own Open state, so it skips the idle pose and the patrol setup
            // below.
            if ((this is ZytronWalkerBoss)) return;
            _spriteRig.SetPose("idle", 0.0);
            _state = ZytronWalkerState.Idle;
            _AIEnable = true;

            _reachMaxPatrol = _reachMinPatrol = false;
            _hitWallTime = 0f;
			if (_sight == 0)
				_sight = 64;

            // Example: spawn X 200 and patrol range 50 give bounds 150 to 250.
            _minPatrol = _spriteRig.Root.X - _patrolRange;
            _maxPatrol = _spriteRig.Root.X + _patrolRange;
        }

		public override void ProceedAI()
		{
			switch(_state)
			{ 
				case ZytronWalkerState.Idle:
                    _moveSpeed = 30f;
                    // Decisions happen once per idle loop, not every frame, which gives the player
                    // a pause between attacks.
                    if (_spriteRig.JustCycled)
					{
                        _spriteRig.AnimationSpeed = 1f;
                        if (CheckPlayerInRange())
                        {
                            Attack();
                            break;
                        }

                        // With a patrol range of 0 the walker stays idle until a player comes in
                        // range.
                        if (_patrolRange > 0)
                        {
                            _spriteRig.SetPose("walk", 0.0);
                            _state = ZytronWalkerState.Walk;
                            // Cleared so a new patrol has to reach both ends again before it may
                            // stop.
                            _reachMaxPatrol = _reachMinPatrol = false;
                            _hitWallTime = 0f;
                        }
                    }
									
                break;

				case ZytronWalkerState.Walk:
									
						if (CheckPlayerInRange())
						{
							Attack();
							break;
						}
						
						// Exact float equality. The timer is not reset when the walker moves
						// again, so stuck frames add up until the next turn or Idle entry.
						if (_spriteRig.Root.X == _lastX)
						{
							_hitWallTime += TimeManager.SecondDifference;
						}
						
						// A forced turn also marks the end it was heading toward as reached.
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
						else if (_reachMinPatrol && _reachMaxPatrol && (((_spriteRig.Root.X - _minPatrol) > 15) && ((_maxPatrol - _spriteRig.Root.X) > 15)))
						{
							Stop();
							_spriteRig.SetPose("idle", 0.0);
							_state = ZytronWalkerState.Idle;
							_spriteRig.AnimationSpeed = 2f;
							break;
						}

						Move();
						// Recorded after Move so the next frame compares against this frame's
						// position.
						_lastX = _spriteRig.Root.X;
						break;
				
				case ZytronWalkerState.Charge:
						if (_spriteRig.JustCycled)
						{
							_spriteRig.SetPose("idle", 0.0);
							_state = ZytronWalkerState.Idle;
							_spriteRig.AnimationSpeed = 2f;
							_moveSpeed = 30f;
                            
                            break;
						}

						// Pose indices of the attack_1 chain: 3, 7 and 11 halt and play the step
						// sound once on entry, 4, 8 and 12 halt silently, and every other pose
						// moves forward.
						switch(_spriteRig.CurrentPose)
						{ 
							case 3:
							case 7:
							case 11:
								Stop();
								if (_spriteRig.JustChangedPose)
								{
									FlatRedBall.Audio.AudioManager.PlaySound("zytron_walk");
								}
								break;
							case 4:
							case 8:
							case 12:
								Stop();
								break;
							default:
								Move();
								break;
						}
						
						break;

				case ZytronWalkerState.SkyKick:
						if (_spriteRig.JustCycled)
						{
							_spriteRig.SetPose("idle", 0.0);
							_state = ZytronWalkerState.Idle;
							_spriteRig.AnimationSpeed = 2f;
							_moveSpeed = 30f;
							break;
						}

						// Pose 0 holds still, entering pose 1 launches the walker upward once, and
						// later poses move it horizontally through the air.
						if (_spriteRig.CurrentPose  == 0)
						{
							Stop();
						}
						else if (_spriteRig.CurrentPose == 1 && _spriteRig.JustChangedPose)
						{
							_spriteRig.Root.YVelocity = 200.0f;
						}
						else
			 			{
							Move();
						}
						break;
			}
		}

        public override bool ReceivedDamage(int damage, float immortalTime, bool hitCount, bool fromBomber)
        {
            // Hits are ignored and return false while the immortal timer has not passed below the
            // negative added length, or while destroyed or invulnerable.
            if (_immortalTime <= -_addedImmotalLength && !_destroyed && !_invulnerable)
            {
                if (hitCount) ComboCounter.GetInstance().Hit();

                _hp -= damage;

                GameSetting.SCTotalDamage += damage;

                if (_hp <= 0)
                {
                    // _hp is negative here, so adding it removes the overkill: with 10 HP left and
                    // 25 damage the total rises by 25, then falls by 15, a net 10.
                    GameSetting.SCTotalDamage += _hp;
                    _hp = 0;
                    // The achievement is notified only for a bomber kill, and only while its count
                    // is still 0.
                    if (fromBomber &&  Profile.Achievement.Data[24].CurrentCount == 0)
                    {
                        Profile.Achievement.Notify(24, 1);
                    }
                    Destroy();
                    // True tells the caller that this hit killed the enemy.
                    return true;
                }

                _immortalTime = immortalTime;
                _immortalSwapTime = 0.05f;
                _immortalBlink = true;

                // Additive tint brightens the whole body as a hit flash, alongside the blink timer
                // set above.
                foreach (Sprite sprite in _spriteRig.BodySprites)
                {
                    sprite.Red = 0.8f;
                    sprite.Blue = 0.8f;
                    sprite.Green = 0.8f;
                    sprite.ColorOperation = ColorOperation.Add;
                }
            }
            return false;
        }


        private void Attack()
		{
            // Horizontal distance only; height is checked separately below.
            float distance = Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.X - _spriteRig.Root.X);

            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);

            // Attacks move faster than walking; returning to Idle restores 30.
            this._moveSpeed = 50f;

            // Example: a player 20 units away and not above the walker gets a Charge; one 50 units
            // away or standing higher gets a SkyKick.
            if (distance < 36f && GameSetting.CurrentPlayer.RootSprite.Position.Y <= _spriteRig.Root.Y)
            {
                this._state = ZytronWalkerState.Charge;
                this._spriteRig.SetPose("attack_1", 0.0);
                return;
            }
            this._state = ZytronWalkerState.SkyKick;
            this._spriteRig.SetPose("attack_2", 0.0);
            
		}

		public override void UnShock()
		{
            // Turns toward the player and restarts from Idle, restoring global gravity on the
            // root.
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
			_spriteRig.SetPose("idle", 0.0);
			_state = ZytronWalkerState.Idle;
			_spriteRig.AnimationSpeed = 2f;
			_spriteRig.Root.YAcceleration = GameSetting.GlobalGravity;
		}

		public override void DropItem()
		{
			// One vector is reused for all eight drops; negative X throws left, positive X throws
			// right, in mirrored pairs.
			Vector3 velocity;
			velocity.X = -7.5f;
			velocity.Y = 125f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity, 20f, false); 
			
			velocity.X = -22.5f;
			velocity.Y = 75f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = -37.5f;
			velocity.Y = 25f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = 37.5f;
			velocity.Y = 25f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20f, false); 
			
			velocity.X = 22.5f;
			velocity.Y = 75f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = 7.5f;
			velocity.Y = 125f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = 30.5f;
			velocity.Y = 50f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = -30.5f;
			velocity.Y = 50f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20f, false); 	        
        }

        protected enum ZytronWalkerState
        {
            Open,
            Idle,
            Charge,
            SkyKick,
            Walk
        }
    }
}

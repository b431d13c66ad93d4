/*
 * A boss form of the walker that reuses its body, hit parts and attack chains but runs its own AI.
 * It starts in Open, where it only plays step sounds during its walk chain, until Activate
 * switches it to Idle. From Idle it attacks every time the idle animation cycles. It picks Charge
 * or SkyKick from its own X position, and its X is clamped to at least 1620 every frame. On
 * Destroy it drops seven extra materials plus the base fan. When the profile's HELevel is 0, it
 * also disables input and spawns a falling icon sprite with a particle. DeadUpdate lands that
 * icon, hides the rig after the death cycle, then passes the icon to Director.AcquireHEGrenade and
 * removes the process.
 */
using System.Collections.Generic;
using Trashman.AssetLoader.Prototype;
using FlatRedBall.ManagedSpriteGroups;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
using Trashman.Common;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using FlatRedBall;
using Trashman.Cinematic;
using Trashman.Items;
using Trashman.UI;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics.Particle;
using Trashman.Collision;
using FlatRedBall.Graphics;
using X10.FRB;
using Trashman.ParticleEffects;
using Trashman.Profile;

namespace Trashman.Character
{
    public class ZytronWalkerBoss : ZytronWalker
    {
        /// <summary>
        /// Countdown in seconds, set to 1 when the icon spawns; DeadUpdate waits for it to reach 0.
        /// </summary>
        private float droptime;
        /// <summary>
        /// Icon spawned on death; null means none was spawned, and DeadUpdate falls back to the
        /// base behavior.
        /// </summary>
        private Sprite he;
        private TimedEmitParticle wink;
        /// <summary>
        /// Hides the walker's static prototype. Init never calls base.Init, so the zytron_b texture
        /// is not applied to this rig.
        /// </summary>
        private static SpriteRig _prototype;

        /// <summary>
        /// Static and declared new, not override: a call through a ZytronWalker or Enemy reference
        /// runs the walker's version, which fills the walker's field, not this one.
        /// </summary>
        public new static SpriteRig LoadPrototype()
        {
            _prototype = new SpriteENM_zytron().ParseSpriteRig("PlayScreen");
			_prototype.Name = "ZytronWalkerBoss";
            return _prototype;
        }

        public override object Clone()
        {
            return new ZytronWalkerBoss();
        }

        /// <summary>
        /// Does not call base.Init, so it sets the shared enemy fields itself; the parts and
        /// collision mirror the walker's.
        /// </summary>
        public override void Init()  
        {
            _destroyed = false;
            _partList = new List<PartDefinition>();

            _collideWithLevel = true;
            _faceDirection = Direction.Left;
            _checkOutOfCamera = true;
            
            if (_spawnDescription != null)
            {
                _sight = _spawnDescription.Sight;
                _patrolRange = _spawnDescription.PatrolRange;
            }

			_hpMax = 450;
			_hp = 450f;
            
            // Clones this class's own prototype, so the static LoadPrototype here must have run
            // first.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();

            _partList.Add(new PartDefinition("Body", 6f, 12f, 10, PartType.WeakPoint));
            _partList[0].Part.Points = new Point[5]{
                new Point(-5.9f, 12), new Point(5.9f, 12),
                new Point(6, -11.8f), new Point(-6, -11.8f),
                new Point(-5.9f, 12)
            };

            _partList.Add(new PartDefinition("FootF", 5.2f, 1.7f, 15, PartType.WeakPoint));
            _partList.Add(new PartDefinition("FootB", 5.2f, 1.7f, 15, PartType.WeakPoint));

            _spriteRig.Root.SetCollision(new AxisAlignedRectangle(5.95f, 11.9f));
            _spriteRig.Root.CollisionAxisAlignedRectangle.RelativePosition = new Vector3(0.05f, -0.1f, 0);
            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b1"), false);

            // Never changed by the boss's attack flow, so every move uses 60.
            _moveSpeed = 60f;
			_hasDeadAnimation = true;
        }

        public override void OnRegister(int processID)
        {
 	        // The walker's OnRegister returns early for this type, so no idle pose or patrol
 	        // bounds are set.
 	        base.OnRegister(processID);
            
            // Stays in Open, playing only step sounds, until Activate is called.
            _state = ZytronWalkerState.Open;
            _AIEnable = true;
        }

		public void Activate()
		{
			_state = ZytronWalkerState.Idle;
		}

		public override void ProceedAI()
		{
			switch(_state)
			{
                case ZytronWalkerState.Open:
                    // Plays the step sound once, on entering pose 1 or pose 4 of the walk chain.
                    if (_spriteRig.CurrentChain.Name == "walk")
                    {
                        if (_spriteRig.CurrentPose == 1 || _spriteRig.CurrentPose == 4) 
                        {
                            if (_spriteRig.JustChangedPose)
                            {
                                FlatRedBall.Audio.AudioManager.PlaySound("zytron_walk");
                            }
                        }
                    }
                    break;
				case ZytronWalkerState.Idle:
						// try to attack
						if (_spriteRig.JustCycled)
						{
							_spriteRig.AnimationSpeed = 1f;
							// No range or sight check: the boss attacks after every idle cycle.
							Attack();
						}
						break;

				case ZytronWalkerState.Charge:
						if (_spriteRig.JustCycled)
						{
							_spriteRig.SetPose("idle", 0.0);
							_state = ZytronWalkerState.Idle;
							_spriteRig.AnimationSpeed = 2f;
						}
						else
						{
							// Same pose table as the walker's charge: poses 3, 7 and 11 sound and
							// halt, poses 4, 8 and 12 halt, and others move.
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
						}
						
						break;

				case ZytronWalkerState.SkyKick:
						if (_spriteRig.JustCycled)
						{
							_spriteRig.SetPose("idle", 0.0);
							_state = ZytronWalkerState.Idle;
							_spriteRig.AnimationSpeed = 2f;
						}
						else if (_spriteRig.CurrentPose  == 0)
						{
							Stop();
						}
						else if (_spriteRig.CurrentPose == 1 && _spriteRig.JustChangedPose)
						{
							// Launches higher than the walker's 200.
							_spriteRig.Root.YVelocity = 250.0f;
						}
						else
						{
							Move();
						}
						break;
			}

            // Applied after every state, so no attack can carry the boss left of 1620.
            if (_spriteRig.Root.X < 1620)
                _spriteRig.Root.X = 1620;
		}
        
        /// <summary>
        /// Chosen by position, not by distance. Facing left, it charges only when X is over 1688;
        /// facing right, only when X is under 1672. Example: at 1700 facing left it charges, and at
        /// 1650 facing left it sky-kicks.
        /// </summary>
        private void Attack()
		{
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);

			if (_faceDirection == Direction.Left)
			{
				if (_spriteRig.Root.X > 1688)
				{
					_state = ZytronWalkerState.Charge;
					_spriteRig.SetPose("attack_1", 0.0);
				}
				else
				{
					_state = ZytronWalkerState.SkyKick;
					_spriteRig.SetPose("attack_2", 0.0);
				}
			}
			else
			{
				if (_spriteRig.Root.X < 1672)
				{
					_state = ZytronWalkerState.Charge;
					_spriteRig.SetPose("attack_1", 0.0);
				}
				else
				{
					_state = ZytronWalkerState.SkyKick;
					_spriteRig.SetPose("attack_2", 0.0);
				}
			}	
		}

		public override void Destroy()
        {
            
            // Stays 0 unless the icon is spawned below.
            this.droptime = 0;

            if (GameSetting.CurrentProfile.HELevel == 0)
            {
                // Input stays off and pausing is blocked until the icon sequence completes in
                // DeadUpdate.
                InputControlBinder.Enabled = false;
                ProcessManager.DoNotPause();
                this.he = SpriteManager.AddSprite("Content/GUI/HUD/icn_he_small");

				this.he.ScaleX = 4f;
				this.he.ScaleY = 4f;

                // Starts at the boss's position and rises at 50 against −150 acceleration, peaking
                // about 8.3 units up after a third of a second.
                this.he.Position = this.Position;
                this.he.YVelocity = 50f;
                this.he.YAcceleration = -150;

                this.wink = TimedEmitParticlePool.Instance.Summon("yellow_wink", this.he, -1);
                this.droptime = 1;
            }

            Vector3 velocity;
			velocity.X = -15f;
			velocity.Y = 150f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20f, false); 
			
			velocity.X = -30f;
			velocity.Y = 100f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = -45f;
			velocity.Y = 50f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = 45f;
			velocity.Y = 50f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20f, false); 
			
			velocity.X = 30f;
			velocity.Y = 100f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = -15f;
			velocity.Y = 150f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

			velocity.X = 15f;
			velocity.Y = 150f;
			velocity.Z = 0;
			
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity, 20f, false); 

            // Adds the walker's eight-item fan, for fifteen drops in total.
            this.DropItem();

            base.Destroy();
        }

        public override void DeadUpdate()
        {
            // The death animation plays once instead of looping.
            _spriteRig.Cycle = false;
            _spriteRig.Animate = true;
			
            if (he != null)
            {
                this.droptime -= TimeManager.SecondDifference;
                
                // Both the one-second delay and the landing are required; the landing clamp below
                // sets YVelocity to 0.
                if (this.droptime <= 0 && he.YVelocity == 0)
                {
                    Director.GetInstance().AcquireHEGrenade(this.he, this.wink);
                    ProcessManager.RemoveProcess(this);
                }

                // While falling through Y 36 to 24, the icon switches to a slow constant −5
                // descent.
                if (he.Y > 24 && he.Y <= 36 && he.YVelocity < 0)
                {
                    he.YVelocity = -5;
                    he.YAcceleration = 0;
                }

                // After the death animation finishes, the boss stops taking bullets and its rig is
                // hidden while the icon finishes.
                if (_spriteRig.JustCycled)
                {
                    BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
                    _spriteRig.Visible = false;
                }

                // Keeps the rig animating on this path, since base.DeadUpdate is not called here.
                _spriteRig.Manage();
            }
            else
            {
                base.DeadUpdate();
            }

            // Stops the icon at Y 24, and the zero velocity lets the handoff check above pass on a
            // later frame.
            if (he != null && he.Y <= 24)
            {
                he.Y = 24;
                he.YVelocity = 0;
                he.YAcceleration = 0;
            }
        }
    }
}

/*
 * Drives a boss enemy that carries a laser gun sprite and stays within a fixed horizontal range.
 * Each frame, ProceedAI advances a state machine keyed on sprite rig poses: Open only plays step
 * sounds, Activate switches to Idle, and Idle picks the next attack when its animation cycles.
 * Every attack state returns to Idle when its animation cycles. Destroy starts the death pose and
 * drops items. DeadUpdate then runs a timed sequence that counts down from 10 seconds, moving gas
 * emitters and the player and showing dialogs, and ends by handing the gun sprite to the cinematic
 * director.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Input;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Audio;
using FlatRedBall.Math.Geometry;


using Trashman.Common;
using Trashman.Collision;
using Trashman.Items;
using Trashman.Level;
using Trashman.Cinematic;
using Trashman.Weapons;
using Trashman.ParticleEffects;
using Trashman.UI;
using Trashman.Profile;

using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Character
{
	public class ZytronGunner : Enemy
	{
		#region Fields & Properties

		protected enum ZytronGunnerState { Open, Idle, Charge, SkyKick, Fire}
		/// <summary>
		/// Static fields shared by every instance; LoadPrototype must run before Init, which clones
		/// this rig.
		/// </summary>
		private static SpriteRig _prototype;
		private static Texture2D _smgTexture;
		protected Sprite _laserSMG;
		protected ZytronGunnerState _state;
		/// <summary>
		/// Set after a gun attack so that the next ranged choice in Attack is a sky kick, and
		/// cleared after a kick or charge; the two alternate.
		/// </summary>
		protected bool _fired;
		protected int _chargeCount;

		/// <summary>
		/// Six gas emitter slots; the array is allocated in Init but filled only at the 7.5-second
		/// step of DeadUpdate.
		/// </summary>
		protected TimedEmitParticle[] _zytronGas;
		#endregion
		#region Methods

		public override SpriteRig LoadPrototype()
		{
			_prototype = new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_zytron_smg().ParseSpriteRig("PlayScreen");
			_smgTexture = FlatRedBallServices.Load<Texture2D>("Content/SPR/FRM/WPN/lasergun_lv1", "PlayScreen");

			// Registers the drain effect with the particle pool so DeadUpdate's 8.5-second step
			// can summon it three times.
			TimedEmitParticlePool.Instance.LoadParticle("zytron_drain", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterzytron_drain(), 3);
			
			
			_prototype.Name = "ZytronGunner";
			return _prototype;
		}
		public override object Clone()
		{
			return new ZytronGunner();
		}
		public override void Init()
		{
			base.Init();

			_hp = 520;
			_hpMax = 520;

			// A rig may already exist, so the prototype is cloned only when none is set.
			if (_spriteRig == null)
			{
				_spriteRig = _prototype.Clone();
			}
			_partList.Add(new PartDefinition("Body", 6, 12, 15, PartType.WeakPoint));
			// The polygon repeats its first point at the end to close the outline.
			_partList[0].Part.Points = new Point[] { new Point(-5.9f, 12), new Point(5.9f, 12), new Point(6, -11.8f), new Point(-6, -11.8f), new Point(-5.9f, 12) };
			_partList.Add(new PartDefinition("FootF", 5.2f, 1.7f, 15, PartType.WeakPoint));
			_partList.Add(new PartDefinition("FootB", 5.2f, 1.7f, 15, PartType.WeakPoint));
			_spriteRig.Root.SetCollision(new AxisAlignedRectangle(5.95f, 11.9f));

			_spriteRig.Root.CollisionAxisAlignedRectangle.RelativePosition = new Vector3(0.05f, -0.1f, 0);
			_partList[0].Part.AttachTo(_spriteRig.Root, false);
			_partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b"), false);
			_partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b1"), false);

			_laserSMG = new Sprite();
			_laserSMG.Texture = _smgTexture;
			_laserSMG.ScaleX = 7;
			_laserSMG.ScaleY = 7;
			_laserSMG.FlipHorizontal = true;
			// The gun follows the finger joint; the quarter-turn rotation and the offset are
			// relative to that joint.
			_laserSMG.AttachTo(_spriteRig.Joints.FindByName("finger4_j1"), false);
			_laserSMG.RelativePosition = new Vector3(0.3f, -3.2f, 0);
			_laserSMG.RelativeRotationZ = MathHelper.PiOver2;

			_moveSpeed = 60;

			_hasDeadAnimation = true;

			// Only the slots are created here; the emitters are summoned later.
			_zytronGas = new TimedEmitParticle[6];
		}
		public override void OnRegister(int processID)
		{
			base.OnRegister(processID);
			SpriteManager.AddSprite(_laserSMG);
			// A newly registered gunner starts in Open and stays there until Activate is called.
			_state = ZytronGunnerState.Open;
			_AIEnable = true;
		}
		public override void OnRemove()
		{
			base.OnRemove();
			SpriteManager.RemoveSprite(_laserSMG);
		}
		public void Activate()
		{
			_state = ZytronGunnerState.Idle;
		}
		public override void ProceedAI()
		{
			switch (_state)
			{
				case ZytronGunnerState.Open: //擬音
					if (_spriteRig.CurrentChain.Name == "walk")
						if (_spriteRig.CurrentPose == 1 || _spriteRig.CurrentPose == 4)
							if (_spriteRig.JustChangedPose)
								AudioManager.PlaySound("zytron_walk");
					break;
				case ZytronGunnerState.Idle:
					// The pose is evaluated only after a full idle cycle. AnimationSpeed is
					// dropped to 1 before Attack sets the attack pose, and every return to Idle
					// restores it to 2.
					if (_spriteRig.JustCycled)
					{
						_spriteRig.AnimationSpeed = 1;
						Attack();
					}
					break;
				case ZytronGunnerState.Charge:
					if (_spriteRig.JustCycled)
					{
						_spriteRig.SetPose("idle");
						_state = ZytronGunnerState.Idle;
						_spriteRig.AnimationSpeed = 2;
					}
					else switch (_spriteRig.CurrentPose)
					{
						case 3:
						case 7:
						case 11:
							Stop();
							if (_spriteRig.JustChangedPose)
								AudioManager.PlaySound("zytron_walk");
							break;
						case 4:
						case 8:
						case 12:
							Stop();
							break;
						default: Move(); break;
					}
					break;
				case ZytronGunnerState.SkyKick:
					if (_spriteRig.JustCycled)
					{
						_spriteRig.SetPose("idle");
						_state = ZytronGunnerState.Idle;
						_spriteRig.AnimationSpeed = 2;
						_moveSpeed = 60;
					}
					else if (_spriteRig.CurrentPose == 0)
						Stop();
					else if (_spriteRig.CurrentPose == 1 && _spriteRig.JustChangedPose)
						_spriteRig.Root.YVelocity = 250;
					else
						Move();
					break;
				case ZytronGunnerState.Fire:
					if (_spriteRig.JustCycled)
					{
						_spriteRig.SetPose("idle");
						_state = ZytronGunnerState.Idle;
						_spriteRig.AnimationSpeed = 2;
					}
					else if (_spriteRig.CurrentPose == 2 || _spriteRig.CurrentPose == 4 || _spriteRig.CurrentPose == 6)
						if (_spriteRig.JustChangedPose)
							new ZytronGunnerBullet(_laserSMG.Position + new Vector3((int)_faceDirection == (int)Direction.Right ? 8 : -8, 1, 0), _faceDirection);
						
					break;
			}

			
			// The root X is clamped to [1940, 2060] after every state has moved it, so Move and
			// the kick can't carry the boss out of the range.
			if (_spriteRig.Root.X > 2060)
				_spriteRig.Root.X = 2060;
			if (_spriteRig.Root.X < 1940)
				_spriteRig.Root.X = 1940;
		}

		/// <summary>
		/// Turns the gunner toward the player and then picks an attack from its position. Facing
		/// left with X above 2008, or facing right with truncated X below 1992, it alternates Fire
		/// and SkyKick. Otherwise it charges. Example: facing right at X 1980 with _fired false, it
		/// fires. On the next pass _fired is true, so it kicks. With the player 40 units away, the
		/// kick speed is 40 × 1.5 = 60.
		/// </summary>
		private void Attack()
		{
			Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
			float gap = Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.X - _spriteRig.Root.X);

			if (_faceDirection == Direction.Left)
				if (_spriteRig.Root.X > 2008)
				{if (!_fired)
					{
						_state = ZytronGunnerState.Fire;
						_spriteRig.SetPose("attack_gun");
						_fired = true;
					}
					else
					{
						_moveSpeed = gap * 1.5f;
						_state = ZytronGunnerState.SkyKick;
						_spriteRig.SetPose("attack_2");
						_fired = false;
					}
				}
				else
				{
					_state = ZytronGunnerState.Charge;
					_spriteRig.SetPose("attack_1");
					_fired = false;
				}
			else //_faceDirection == Direction.Right
				switch ((int)_spriteRig.Root.X < 1992)
				{
					case false:
							_state = ZytronGunnerState.Charge;
							_spriteRig.SetPose("attack_1");
							_fired = false;
						break;
					case true:
						if (!_fired)
						{
							_state = ZytronGunnerState.Fire;
							_spriteRig.SetPose("attack_gun");
							_fired = true;
						}
						else
						{
							_moveSpeed = gap * 1.5f;
							_state = ZytronGunnerState.SkyKick;
							_spriteRig.SetPose("attack_2");
							_fired = false;
						}
						break;
				}
		}
		/// <summary>
		/// Ends a shock by restoring the defaults that the attacks change: facing, idle pose,
		/// animation speed 2, move speed 60 and gravity. Does nothing once destroyed.
		/// </summary>
		public override void UnShock()
		{
			if (_destroyed)
				return;

			Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Direction.Right : Direction.Left);
			_spriteRig.SetPose("idle");
			_state = ZytronGunnerState.Idle;
			_spriteRig.AnimationSpeed = 2;
			_moveSpeed = 60;
			_spriteRig.Root.YAcceleration = GameSetting.GlobalGravity;
		}
		public override void Destroy()
		{
			// Setting _destroyed makes UnShock a no-op from here on.
			_destroyed = true;

			_spriteRig.SetPose("die_script");
			_spriteRig.Animate = true;
			// Cycle is off so the death pose plays once. _dieTime starts at 0, which leaves
			// DeadUpdate's timed sequence idle until the animation completes.
			_spriteRig.Cycle = false;
			_dieTime = 0;

			//エフェクト
			OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "explosion");
			SoundLibrary.PlaySound(SoundFile.Boom);

			//アイテムドロップ
			BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
			_spriteRig.Root.Z = -1;
			// Shock effects are destroyed and the list is cleared so that none outlive the dead
			// enemy.
			for (int i = 0; i < _shockEffect.Count; i++)
				_shockEffect[i].Destroy();
			_shockEffect.Clear();

			(BulletCollisionProcesser.GetInstance().LevelObjectList["door12"] as BlastDoor).Activate = true;

			// One velocity vector is reused for every drop. Each Drop call receives it by ref
			// before the next assignment overwrites it.
			Vector3 velocity = new Vector3();
			velocity.X = -15; velocity.Y = 150; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity);
			velocity.X = -30; velocity.Y = 100; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity);
			velocity.X = -45; velocity.Y = 50; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity);

			velocity.X = 45; velocity.Y = 50; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity);
			velocity.X = 30; velocity.Y = 100; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity);
			velocity.X = -15; velocity.Y = 150; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity);

			velocity.X = -7.5f; velocity.Y = 125; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity);
			velocity.X = -22.5f; velocity.Y = 75; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity);
			velocity.X = -37.5f; velocity.Y = 25; velocity.Z = 0;
			Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity);

			// The notification is sent only while the counter for entry 13 is below 1000.
			if (Achievement.Data[13].CurrentCount < 1000)
				Achievement.Notify(13);
		}

		#region DeadUpdate


		/// <summary>
		/// Each step fires once, when the countdown crosses its threshold: the value before this
		/// frame's subtraction is above the threshold and the value after is at or below it. Time
		/// runs down from 10, so the steps run from the largest threshold to the smallest. If the
		/// profile already holds weapon key 1, _dieTime stays 0 and only the animation is managed.
		/// </summary>
		public override void DeadUpdate()
		{
			_spriteRig.Animate = true;

			// When the death animation completes, the 10-second countdown starts and input is
			// locked. The player is turned toward the gunner, has its firing reset, and is put
			// into Stand or Fall depending on whether it is on the ground.
			if (_spriteRig.JustCycled && !GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey(1))
			{
				_dieTime = 10;
				GameSetting.CurrentScreen.FadeOffMusic();
				InputControlBinder.Enabled = false;
				GameSetting.CurrentPlayer.FaceDirection = _spriteRig.Root.X < GameSetting.CurrentPlayer.RootSprite.Position.X ? Direction.Left : Direction.Right;
				GameSetting.CurrentPlayer.ResetFire();
				if (GameSetting.CurrentPlayer.IsOnGround)
					GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
				else
					GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
			}

			// Once the timer reaches 1.5 or below, this block no longer runs. That is why the 1.5
			// step needs no check on the previous value.
			if (_dieTime > 1.5f)
			{
				float before = _dieTime;
				_dieTime -= FlatRedBall.TimeManager.SecondDifference;
				if (_dieTime <= 1.5f)
				{
					// The gun is detached from the finger joint before the director takes it over.
					_laserSMG.Detach();
					Cinematic.Director.GetInstance().LaserSMGAcquiring(_laserSMG);
				}
				if (_dieTime <= 2.5f && before > 2.5f)
				{
					InputControlBinder.Enabled = true;
					// Input is enabled while the dialog shows. The DisableControl callback locks
					// input again.
					DialogBoxUI.GetInstance().Show("Gas2", DisableControl);
				}
				if (_dieTime <= 3.5f && before > 3.5f)
				{
					// Removes the six emitters that were summoned at the 7.5-second step.
					for (int i = 0; i < 6; i++)
						_zytronGas[i].Destroy();
				}
				if (_dieTime <= 4.4f && before > 4.4f)
				{
					// The difference vector runs from the player to emitter 5. Acos of its dot
					// product with +X gives an angle between 0 and π, which is passed to
					// FireWeapon.
					Vector3 diff = _zytronGas[5].Emitters[0].Position - GameSetting.CurrentPlayer.RootSprite.Position;
					diff.Normalize();
					GameSetting.CurrentPlayer.FireWeapon((float)System.Math.Acos(Vector3.Dot(diff, Vector3.Right)));
				}
				if (_dieTime <= 4.6f && before > 4.6f)
				{
					for (int i = 0; i < 6; i++)
						_zytronGas[i].Emitters[0].Velocity = Vector3.Transform(Vector3.Right, Quaternion.CreateFromAxisAngle(Vector3.Backward, i * MathHelper.Pi/3)) * 20;
				}
				if (_dieTime <= 4.8f && before > 4.8f)
				{
					Vector3 diff = _zytronGas[5].Emitters[0].Position - GameSetting.CurrentPlayer.RootSprite.Position;
					diff.Normalize();
					GameSetting.CurrentPlayer.FireWeapon((float)System.Math.Acos(Vector3.Dot(diff, Vector3.Right)));
				}
				if (_dieTime <= 5.0f && before > 5.0f)
				{
					// Sends every emitter toward the player at speed 50, using the direction from
					// emitter 5.
					Vector3 diff = GameSetting.CurrentPlayer.RootSprite.Position - _zytronGas[5].Emitters[0].Position;
					diff.Normalize();
					for (int i = 0; i < 6; i++)
						_zytronGas[i].Emitters[0].Velocity = diff * 50;
				}

				if (_dieTime <= 5.5f && before > 5.5f)
				{
					InputControlBinder.Enabled = true;
					DialogBoxUI.GetInstance().Show("Gas1", DisableControl);
				}
				if (_dieTime <= 5.7f && before > 5.7f)
				{
					for (int i = 0; i < 6; i++)
						_zytronGas[i].Emitters[0].Velocity = Vector3.Zero;
				}
			
				if (_dieTime <= 6.8f && before > 6.8f)
				{
					// The midpoint of emitters 0 and 5 is the gathering point. Each velocity is
					// 0.6 of the remaining offset, so emitters farther away move faster.
					Vector3 center = (_zytronGas[0].Emitters[0].Position + _zytronGas[5].Emitters[0].Position ) / 2;
					for (int i = 0; i < 6; i++)
						_zytronGas[i].Emitters[0].Velocity = (center - _zytronGas[i].Emitters[0].Position) * .6f; 
				}
				if (_dieTime <= 7.5f && before > 7.5f)
				{
					Vector3 pos = _spriteRig.Root.Position + new Vector3(-18, 20, 0);
					// Summons six emitters at fixed offsets above the root, four on the left and
					// two on the right. Each is made to inherit parent velocity, has its emission
					// scale doubled, and is added to the sprite manager.
					_zytronGas[0] = TimedEmitParticlePool.Instance.Summon("zytron", ref pos);
					pos = _spriteRig.Root.Position + new Vector3(-13, 23, 0);
					_zytronGas[1] = TimedEmitParticlePool.Instance.Summon("zytron", ref pos);
					pos = _spriteRig.Root.Position + new Vector3(-8, 25, 0);
					_zytronGas[2] = TimedEmitParticlePool.Instance.Summon("zytron", ref pos);
					pos = _spriteRig.Root.Position + new Vector3(-3, 24, 0);
					_zytronGas[3] = TimedEmitParticlePool.Instance.Summon("zytron", ref pos);
					pos = _spriteRig.Root.Position + new Vector3(19, 19, 0);
					_zytronGas[4] = TimedEmitParticlePool.Instance.Summon("zytron", ref pos);
					pos = _spriteRig.Root.Position + new Vector3(24, 18, 0);
					_zytronGas[5] = TimedEmitParticlePool.Instance.Summon("zytron", ref pos);
					for (int i = 0; i < 6; i++)
					{
						_zytronGas[i].Emitters[0].ParentVelocityChangesEmissionVelocity = true;
						_zytronGas[i].Emitters[0].EmissionSettings.ScaleX *= 2;
						_zytronGas[i].Emitters[0].EmissionSettings.ScaleY *= 2;
						SpriteManager.AddEmitter(_zytronGas[i].Emitters[0]);
					}
				}
				if (_dieTime <= 8.5f && before > 8.5f)
				{
					Vector3 pos = _spriteRig.Root.Position + new Vector3(0, -8, 0);
					// Three drain effects share one position and differ only in the second
					// argument passed to Summon.
					TimedEmitParticlePool.Instance.Summon("zytron_drain", ref pos, 0.8f, 2);
					TimedEmitParticlePool.Instance.Summon("zytron_drain", ref pos, 1.6f, 2);
					TimedEmitParticlePool.Instance.Summon("zytron_drain", ref pos, 2.1f, 2);
					AudioManager.PlaySound("zytron_gas");
				}
			}
			// The rig is managed every frame, even when no countdown step applies.
			_spriteRig.Manage();
		}

		private void DisableControl()
		{
			InputControlBinder.Enabled = false;
		}
#endregion
		#endregion
	}
}

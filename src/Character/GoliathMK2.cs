/*
 * Runs a flying boss enemy as a looping attack state machine, from loading its shared rig and
 * particles to a timed death sequence. LoadPrototype must run first, because it fills the static
 * rig and damaged texture that Init clones and applies. Each frame, ProceedAI first clamps or
 * bounces the root's X through positionUpdate and then advances the current _state. The states run
 * in a fixed cycle: SweepPunchL, SweepPunchR, Lightning, Lock, ComboPunch, then back to
 * SweepPunchL. Destroy starts the death sequence, and DeadUpdate then plays it out through
 * _deadState values 1 to 4.
 */
using System;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Trashman;
using Trashman.AssetLoader.Prototype;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Cinematic;
using Trashman.Items;
using Trashman.ParticleEffects;
using Trashman.Weapons;
using Trashman.UI;
using X10.FRB;
using Content = X10.Trashman.AssetLoader.Content;

namespace Trashman.Character
{
	/// <summary>
	/// Moves between attacks by watching the rig's chain name, JustCycled and JustChangedPose flags
	/// each frame. Between most attacks it makes an off-screen jump, which JumpUpdate handles.
	/// </summary>
	public class GoliathMK2 : Enemy
	{
		protected enum GoliathMK2State
		{
			SweepPunchL,
			SweepPunchR,
			Lightning,
			Lock,
			ComboPunch
		};
		
		
		/// <summary>
		/// Shared by every instance; Init clones it for each one, so LoadPrototype must have run
		/// before any Init.
		/// </summary>
		private static SpriteRig _prototype;
		private static Texture2D _damagedSkin;
		protected GoliathMK2State _state;
		/// <summary>
		/// Seconds left before the next death explosion; it is counted down only in DeadUpdate.
		/// </summary>
		protected float _bombTime;
		protected float _delayTime;
		/// <summary>
		/// Charge particles that are still live, kept so Destroy can end them; it is set to null
		/// once they have fired.
		/// </summary>
		protected TimedEmitParticle[] _lightningCharge;
		protected ShockerBall[] _shocker;
		/// <summary>
		/// Death phase: 1 and 2 are explosion phases split by _dieTime, 3 waits on the die3 pose,
		/// and 4 hides the rig after its last cycle.
		/// </summary>
		protected int _deadState;
		/// <summary>
		/// Index of the next entry in _bombPos to explode; it rises by one every 0.2 seconds during
		/// phases 1 and 2.
		/// </summary>
		protected int _bombNum;
		protected int _punchCount;
		/// <summary>
		/// Holds the Animate value across a pause, because JumpUpdate treats Animate == false as
		/// "airborne".
		/// </summary>
		protected bool _savedAnimate;
		protected bool _setBMG;
		protected Vector3[] _bombPos;
		protected TimedEmitParticle _scrash;
		/// <summary>
		/// X bounds of the arena for the root (1488..1616), used outside the Lightning and Lock
		/// states and when placing the boss after a jump.
		/// </summary>
		private int minStageX=1488;
		private int maxStageX=1616;
		/// <summary>
		/// Counts completed Lightning cycles; the third one moves the boss to Lock and resets the
		/// count to 0.
		/// </summary>
		private int lightningLoop;
		
		/// <summary>
		/// Loads the rig and the damaged skin into static fields, and fills the particle pools with
		/// the effects this boss summons. emp_charge gets a pool size of 3, which is the most the
		/// Lightning state summons at once.
		/// </summary>
		public override SpriteRig LoadPrototype()
		{
			_prototype=new Content.SPR.RIG.ENM.SpriteENM_boss_lv1_goliath().
						ParseSpriteRig("PlayScreen");
			_damagedSkin=FlatRedBallServices.Load<Texture2D>(
						"Content/SPR/RIG/ENM/boss_goliath_damaged","PlayScreen");

			OnceEmitParticlePool.Instance.LoadParticle("boss_explode",
							new Content.EMX.ONC.Emitterboss_explode());
			TimedEmitParticlePool.Instance.LoadParticle("emp_charge",
							new Content.EMX.TMD.Emitteremp_charge(),3);
			TimedEmitParticlePool.Instance.LoadParticle("break",
							new Content.EMX.TMD.Emitterbreak(),1);
			TimedEmitParticlePool.Instance.LoadParticle("break_l",
							new Content.EMX.TMD.Emitterbreak_l(),1);
			TimedEmitParticlePool.Instance.LoadParticle("sucking_up",
							new Content.EMX.TMD.Emittersucking_up(),1);
			TimedEmitParticlePool.Instance.LoadParticle("blue_wink",
							new Content.EMX.TMD.Emitterblue_wink(),1);
			
			_prototype.Name="GoliathMK2";
			return _prototype;
		}
		
		/// <summary>
		/// Returns a bare instance; its rig is built later in Init from the static prototype.
		/// </summary>
		public override object Clone()
		{
			return new GoliathMK2();
		}
		
		public override void Init()
		{
			// base.Init runs first, so the HP, parts and flags set below override whatever it set.
			base.Init();
			
			_hp=_hpMax=2200;
			// Clones the rig only when there is none yet, so a re-initialised instance keeps its
			// existing rig.
			if(_spriteRig==null)
				_spriteRig=_prototype.Clone () as SpriteRig;
			foreach(Sprite spr in _spriteRig.BodySprites)
			{
				spr.Texture=_damagedSkin;//危机状态
			}
			
			// Part 0 is the head weak point. Parts 1 and 2 are guards, and ProceedAI uses them as
			// anchors for the landing debris.
			_partList.Add(new PartDefinition("Head",12f,25f,10,PartType.WeakPoint));
			_partList.Add(new PartDefinition("LeftHand",20f,20f,20,PartType.Guard));
			// Closed outline: the 21st point repeats the 1st. Both guards use the same shape.
			_partList[1].Part.Points=new Point[]
			{
				new Point(-9.2272939682006836,19.437314987182617),
				new Point(-5.646483898162842,14.850584983825684),
				new Point(-4.358886241912842,1.019729495048523),
				new Point(6.745849132537842,1.019729495048523),
				new Point(7.067626476287842,13.975234031677246),
				new Point(9.964598655700684,19.205717086791992),
				new Point(17.045896530151367,18.038923263549805),
				new Point(18.413816452026367,12.727965354919434),
				new Point(14.189208030700684,-1.5552672147750854),
				new Point(6.786132335662842,-0.6298827528953552),
				new Point(4.090331554412842,-2.6818387508392334),
				new Point(6.159179210662842,-16.96656608581543),
				new Point(4.319579601287842,-22.669675827026367),
				new Point(-2.548827886581421,-22.731000900268555),
				new Point(-5.062987804412842,-17.702451705932617),
				new Point(-3.515868902206421,-3.029937505722046),
				new Point(-4.521728038787842,0.0681152269244194),
				new Point(-11.641356468200684,-1.6857908964157104),
				new Point(-16.710935592651367,11.993926048278809),
				new Point(-15.986571311950684,17.948637008666992),
				new Point(-9.2272939682006836,19.437314987182617)
			};
			_partList.Add(new PartDefinition("RightHand",20f,20f,20,PartType.Guard));
			_partList[2].Part.Points=new Point[]
			{
				new Point(-9.2272939682006836,19.437314987182617),
				new Point(-5.646483898162842,14.850584983825684),
				new Point(-4.358886241912842,1.019729495048523),
				new Point(6.745849132537842,1.019729495048523),
				new Point(7.067626476287842,13.975234031677246),
				new Point(9.964598655700684,19.205717086791992),
				new Point(17.045896530151367,18.038923263549805),
				new Point(18.413816452026367,12.727965354919434),
				new Point(14.189208030700684,-1.5552672147750854),
				new Point(6.786132335662842,-0.6298827528953552),
				new Point(4.090331554412842,-2.6818387508392334),
				new Point(6.159179210662842,-16.96656608581543),
				new Point(4.319579601287842,-22.669675827026367),
				new Point(-2.548827886581421,-22.731000900268555),
				new Point(-5.062987804412842,-17.702451705932617),
				new Point(-3.515868902206421,-3.029937505722046),
				new Point(-4.521728038787842,0.0681152269244194),
				new Point(-11.641356468200684,-1.6857908964157104),
				new Point(-16.710935592651367,11.993926048278809),
				new Point(-15.986571311950684,17.948637008666992),
				new Point(-9.2272939682006836,19.437314987182617)
			};

			// Parts follow their sprites. Note that part 1 ("LeftHand") follows handgun2_b and
			// part 2 follows handgun1_b.
			_partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("head_b"),false);
			_partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("handgun2_b"),false);
			_partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("handgun1_b"),false);
			
			// The boss flies and ignores level collision. Its position is held in place only by
			// positionUpdate and the Y floors in ProceedAI and JumpUpdate.
			_collideWithLevel=false;
			_hasDeadAnimation=false;
			
			_checkOutOfCamera=false;
			
			_canFly=true;
		}
		
		public override void OnRegister(int processID)
		{
			base.OnRegister(processID);
			// Enters like every jump: frozen in attack_06 and rising at 300, so the first
			// JumpUpdate call treats it as airborne and later drops it in at X 1488.
			_spriteRig.SetPose("attack_06",0.0);
			_spriteRig.Animate=false;
			_spriteRig.Root.YVelocity=300f;
			_state=GoliathMK2State.SweepPunchL;
			_spriteRig.Cycle=false;
			_setBMG=false;
			AudioManager.PlaySound("miniboss_roar");
		}
		
		public override void OnPause()
		{
			// Saved before the base pause and restored after the base resume. This way the Animate
			// flag that JumpUpdate depends on comes back unchanged.
			_savedAnimate=_spriteRig.Animate;
			base.OnPause();
		}
		
		public override void OnResume()
		{
			base.OnResume();
			_spriteRig.Animate=_savedAnimate;
		}

		public override void OnRemove()
		{
			base.OnRemove();
		}
		
		/// <summary>
		/// Outside Lightning and Lock, hard-clamps the root X. Inside them it bounces instead: it
		/// pushes the root at ±150 when a hand sprite crosses an arena edge. In Lightning, the ±40
		/// cap in ProceedAI runs after this.
		/// </summary>
		private void positionUpdate()
		{
			if(_state!=GoliathMK2State.Lightning&&_state!=GoliathMK2State.Lock)
			{
				if(_spriteRig.Root.X<minStageX)
				{
					_spriteRig.Root.X=minStageX;
				}
				else if(_spriteRig.Root.X>maxStageX)
				{
					_spriteRig.Root.X=maxStageX;
				}
			} 
			else
			{
				if(_spriteRig.BodySprites.FindByName("handgun1_b").X<minStageX)
				{
					_spriteRig.Root.XVelocity=150f;
				}
				else if(_spriteRig.BodySprites.FindByName("handgun2_b").X>maxStageX)
				{
					_spriteRig.Root.XVelocity=-150f;
				}
			}
		}
		
		/// <summary>
		/// Each case checks the current chain name. This tells whether the attack is playing yet,
		/// or whether JumpUpdate is still carrying the boss through the air.
		/// </summary>
		public override void ProceedAI()
		{
			positionUpdate();
			Vector3 pos=Vector3.Zero;
			switch(_state)
			{
			case GoliathMK2State.SweepPunchL:
				if(_spriteRig.CurrentChain.Name=="attack_09")
				{
					// Switches the background music once per encounter, the first time the boss is
					// seen above Y 444 during attack_09.
					if(!_setBMG)
					{
						if(_spriteRig.Root.Y>444)
						{
							GameSetting.CurrentScreen.SetBGMusic("mini_boss");
							_setBMG=true;
						}
					}
					// The finished sweep starts a new frozen jump. The jump code does not reset X
					// in SweepPunchR, so the boss lands where this sweep ended.
					if(_spriteRig.JustCycled)
					{
						_spriteRig.SetPose("attack_06",0.0);
						_spriteRig.Animate=false;
						_state=GoliathMK2State.SweepPunchR;
						_spriteRig.Root.XVelocity=0f;
						_spriteRig.Root.YVelocity=300f;
						AudioManager.PlaySound("miniboss_roar");
					}
					else if(_spriteRig.JustChangedPose && _spriteRig.CurrentPose==5)
					{
						_spriteRig.Root.XVelocity=135f;
						_spriteRig.Root.YVelocity=-50f;
						AudioManager.PlaySound("boss_1_punch");
					}
					// Floor at Y 444. On touchdown it spawns break_l debris at offset (8,-22) from
					// guard part 1. The debris emitters ignore the part's rotation, so it stays
					// level.
					if(_spriteRig.Root.YVelocity<0 && _spriteRig.Root.Y<=444)
					{
						_spriteRig.Root.Y=444;
						_spriteRig.Root.YVelocity=0;
						Helper.AssignVector3(ref pos,8f,-22f,1f);
						_scrash=TimedEmitParticlePool.Instance.Summon("break_l",_partList[1].Part,ref pos,0.5f);
						_scrash.Emitters[0].ParentRotationChangesPosition=false;
						_scrash.Emitters[0].ParentRotationChangesRotation=false;
						_scrash.Emitters[1].ParentRotationChangesPosition=false;
						_scrash.Emitters[1].ParentRotationChangesRotation=false;
					}
				}
				else
				{
					// JumpUpdate returns true only after the landing animation finishes. Only then
					// does the sweep chain start.
					if(JumpUpdate())
						_spriteRig.SetPose("attack_09",0.0);
				}
				break;
			case GoliathMK2State.SweepPunchR:
				if(_spriteRig.CurrentChain.Name=="attack_09r")
				{
					if(_spriteRig.JustCycled)
					{
						_spriteRig.SetPose("attack_10",0.0);
						_state=GoliathMK2State.Lightning;
						_spriteRig.Root.XVelocity=0f;
						_spriteRig.Root.YVelocity=0f;
						AudioManager.PlaySound("boss_3_gatherenergy");
					}
					else if(_spriteRig.JustChangedPose && _spriteRig.CurrentPose==5)
					{
						_spriteRig.Root.XVelocity=-135f;
						_spriteRig.Root.YVelocity=-50f;
						AudioManager.PlaySound("boss_1_punch");
					}
					if(_spriteRig.Root.YVelocity<0 && _spriteRig.Root.Y<=444)
					{
						_spriteRig.Root.Y=444;
						_spriteRig.Root.YVelocity=0;
						Helper.AssignVector3(ref pos,-8f,-22f,1f);
						_scrash=TimedEmitParticlePool.Instance.Summon("break",_partList[2].Part,ref pos,0.5f);
						_scrash.Emitters[0].ParentRotationChangesPosition=false;
						_scrash.Emitters[0].ParentRotationChangesRotation=false;
						_scrash.Emitters[1].ParentRotationChangesPosition=false;
						_scrash.Emitters[1].ParentRotationChangesRotation=false;
					}
				}
				else
				{
					if(JumpUpdate())
						_spriteRig.SetPose("attack_09r",0.0);
				}
				break;
			case GoliathMK2State.Lightning:
				// Rises slowly to Y 456 while steering toward the player with ±150 acceleration;
				// speed is capped at 40 in the direction of acceleration. Example: with the player
				// to the right, acceleration is +150 until XVelocity reaches 40, then it holds at
				// 40.
				if(_spriteRig.Root.Y<456)
				{
					_spriteRig.Root.YVelocity=20;
				}
				else
				{
					_spriteRig.Root.YVelocity=0;
				}
				if(_spriteRig.Root.X<GameSetting.CurrentPlayer.RootSprite.Position.X) 
				{
					_spriteRig.Root.XAcceleration=150;
				}
				else
				{
					_spriteRig.Root.XAcceleration=-150;
				}
				if(_spriteRig.Root.XAcceleration<0 && _spriteRig.Root.XVelocity<=-40)
				{
					_spriteRig.Root.XAcceleration=0;
					_spriteRig.Root.XVelocity=-40;
				}
				else if(_spriteRig.Root.XAcceleration>0 && _spriteRig.Root.XVelocity>=40)
				{
					_spriteRig.Root.XAcceleration=0;
					_spriteRig.Root.XVelocity=40;
				}
				// Each cycle of attack_10 stops horizontal motion. The third cycle starts a jump
				// into Lock; the earlier ones replay attack_10.
				if(_spriteRig.JustCycled)
				{
					lightningLoop++;
					_spriteRig.Root.XAcceleration=0;
					_spriteRig.Root.XVelocity=0;
					if(lightningLoop>=3)
					{	
						lightningLoop=0;
						_spriteRig.SetPose("attack_06",0.0);
						_spriteRig.Animate=false;
						_spriteRig.Root.YVelocity=300f;
						_delayTime=0;
						_state=GoliathMK2State.Lock;
						AudioManager.PlaySound("miniboss_roar");
					}
					else
					{
						AudioManager.PlaySound("boss_3_gatherenergy");
						_spriteRig.SetPose("attack_10",0.0);
						_state=GoliathMK2State.Lightning;
					}
				}
				else if(_spriteRig.JustChangedPose)
				{
					// Pose 2 charges both hands and the head (head offset -24 in Y). Pose 5 then
					// fires one LightningBolt at Y 496 on each of those three X positions.
					if(_spriteRig.CurrentPose==2)
					{
						_lightningCharge=new TimedEmitParticle[3];
						_lightningCharge[0]=TimedEmitParticlePool.Instance.Summon("emp_charge",_spriteRig.BodySprites.FindByName("handgun2_b"),1.5f);
						_lightningCharge[1]=TimedEmitParticlePool.Instance.Summon("emp_charge",_spriteRig.BodySprites.FindByName("handgun1_b"),1.5f);
						pos.X=0f;
						pos.Y=-24f;
						pos.Z=0f;
						_lightningCharge[2]=TimedEmitParticlePool.Instance.Summon("emp_charge",_spriteRig.Joints.FindByName("head_j"),ref pos,1.5f);
					}
					else if(_spriteRig.CurrentPose==5)
					{
						// The charges are dropped here because they have fired, so Destroy will
						// not try to end them.
						_lightningCharge=null;
						GameSetting.ActiveCamera.Shake(1,0.5f);
						AudioManager.PlaySound("thunder_close");
						new LightningBolt(new Vector3(_spriteRig.BodySprites.FindByName("handgun2_b").X,496,0));
						new LightningBolt(new Vector3(_spriteRig.BodySprites.FindByName("handgun1_b").X,496,0));
						new LightningBolt(new Vector3(_spriteRig.Joints.FindByName("head_j").X,496,0));
					}
				}
				break;
			case GoliathMK2State.Lock:
				// The Lock state passes through the chains in reverse of their listed order: a
				// jump landing at 480, then attack_10, attack_07, attack_08, and then the hand-off
				// to ComboPunch.
				if(_spriteRig.CurrentChain.Name=="attack_07")
				{
					if(_spriteRig.JustCycled)
					{
						_spriteRig.SetPose("attack_08",0.0);
						// Each ShockerBall starts at a hand sprite's position when it is created.
						// Pose 3 of attack_08 then sends them outward at +50 and -50.
						_shocker=new ShockerBall[2];
						_shocker[0]=new ShockerBall(
							_spriteRig.BodySprites.FindByName("handgun2_b").Position,3.2f);
						_shocker[1]=new ShockerBall(
							_spriteRig.BodySprites.FindByName("handgun1_b").Position,3.2f);
					}
					if(_spriteRig.Root.YVelocity<0 && _spriteRig.Root.Y<=456)
					{
						_spriteRig.Root.Y=456;
						_spriteRig.Root.YVelocity=0;
					}
				}
				else if(_spriteRig.CurrentChain.Name=="attack_08")
				{
					if(_spriteRig.JustCycled)
					{
						// Picks the punch chain by which side the player is on. It also drifts the
						// boss 10 units away from the player: if the boss X is below the player X,
						// the velocity becomes -10.
						_spriteRig.SetPose(
							_spriteRig.Root.X<GameSetting.CurrentPlayer.RootSprite.Position.X
							?"attack_01":"attack_02",
							0.0);
						_spriteRig.Root.XVelocity=
							(_spriteRig.Root.X<GameSetting.CurrentPlayer.RootSprite.Position.X?-1:1)*10;
						_state=GoliathMK2State.ComboPunch;
					}
					else if(_spriteRig.JustChangedPose && _spriteRig.CurrentPose==3)
					{
						_shocker[0].Sprite.XVelocity=50f;
						_shocker[1].Sprite.XVelocity=-50f;
						_lightningCharge=null;
					}
				}
				else if(_spriteRig.CurrentChain.Name=="attack_10")
				{
					// While attack_10 plays, the player's X velocity is moved by 130 toward the
					// boss on each frame the player is more than 8 units to either side.
					if(GameSetting.CurrentPlayer.RootSprite.Position.X<(_spriteRig.Root.X-8))
					{
						GameSetting.CurrentPlayer.RootSprite.XVelocity+=130;
					} else
						if(GameSetting.CurrentPlayer.RootSprite.Position.X>(_spriteRig.Root.X+8))
					{
						GameSetting.CurrentPlayer.RootSprite.XVelocity-=130;
					}
					if(_spriteRig.JustCycled)
					{
						// After the pull, it charges both hands and sinks at -100 until the
						// attack_07 floor at 456.
						_spriteRig.SetPose("attack_07",0.0);
						_lightningCharge=new TimedEmitParticle[2];
						_lightningCharge[0]=TimedEmitParticlePool.Instance.Summon("emp_charge",
							_spriteRig.BodySprites.FindByName("handgun2_b"),1.5f);
						_lightningCharge[1]=TimedEmitParticlePool.Instance.Summon("emp_charge",
							_spriteRig.BodySprites.FindByName("handgun1_b"),1.5f);
						_spriteRig.Root.YVelocity=-100;
						AudioManager.PlaySound("boss_3_gatherenergy");
					}
				}
				else
				{
					// Lock lands at 480 instead of the default 456. Its jump also moves the boss
					// above the player's X before it falls.
					if(JumpUpdate(480))
					{
						_spriteRig.SetPose("attack_10",0.0);
						pos=_spriteRig.Root.Position;
						pos.Y-=16;
						TimedEmitParticlePool.Instance.Summon("sucking_up",ref pos,3.2f);
						AudioManager.PlaySound("miniboss_3_suck");
					}
				}
				break;
			case GoliathMK2State.ComboPunch:
				// Plays the punch sound only on the frame pose 4 begins, not on every frame that
				// pose lasts.
				if(_spriteRig.CurrentPose==4)
				{
					if(_spriteRig.JustChangedPose)
					{
						AudioManager.PlaySound("boss_1_punch");
					}
				}
				if(_spriteRig.JustCycled)
				{
					_spriteRig.SetPose("attack_06",0.0);
					_spriteRig.Animate=false;
					_spriteRig.Root.YVelocity=300f;
					_spriteRig.Root.XVelocity=0f;
					_state=GoliathMK2State.SweepPunchL;
					AudioManager.PlaySound("miniboss_roar");
				}
				break;
			}
		}
		
		/// <summary>
		/// Default landing height for the sweep jumps.
		/// </summary>
		private bool JumpUpdate()
		{
			return JumpUpdate(456);
		}
		
		/// <summary>
		/// Airborne while Animate is false. It rises until Y passes 720, then falls at -300. When
		/// it reaches yLimit it snaps there and plays attack_06 animated as the landing. It returns
		/// true once that landing cycles. The boss is invulnerable from takeoff until that frame.
		/// </summary>
		private bool JumpUpdate(float yLimit)
		{
			if(_spriteRig.Animate)
			{
				if(_spriteRig.JustCycled)
				{
					_invulnerable=false;
					return true;
				}
			}
			else
			{
				_invulnerable=true;
				if(_spriteRig.Root.YVelocity>0)
				{
					if(_spriteRig.Root.Y>720)
					{
						_spriteRig.Root.YVelocity=-300f;
						_spriteRig.Root.Z=0;
						// The X is placed only at the top of the jump: Lock goes above the player
						// and SweepPunchL goes to 1488. Other states keep their X, and the result
						// is then clamped to the arena.
						if(_state==GoliathMK2State.Lock)
							_spriteRig.Root.X=GameSetting.CurrentPlayer.RootSprite.Position.X;
						else if(_state==GoliathMK2State.SweepPunchL)
							_spriteRig.Root.X=1488f;
						if(_spriteRig.Root.X<minStageX)
						{
							_spriteRig.Root.X=minStageX;
						}
						else if(_spriteRig.Root.X>maxStageX)
						{
							_spriteRig.Root.X=maxStageX;
						}
					}
				}
				else if(_spriteRig.Root.YVelocity<0 && _spriteRig.Root.Y<=yLimit)
				{
					_spriteRig.Root.Y=yLimit;
					_spriteRig.Root.YVelocity=0;
					_spriteRig.SetPose("attack_06",0.0);
					_spriteRig.Animate=true;
				}
			}
			return false;
		}
		
		public override void Shock(float lastingTime)
		{
			//do nothing
		}
		
		/// <summary>
		/// Runs every frame after Destroy. _dieTime starts at 6: phase 1 lasts until 4 and then
		/// moves to die2, phase 2 lasts until 2 and then moves to die3. In each of these two phases
		/// there is one explosion every 0.2 seconds at the next stored joint position.
		/// </summary>
		public override void DeadUpdate()
		{
			_dieTime-=TimeManager.SecondDifference;
			if(_deadState==1)
			{
				_bombTime-=TimeManager.SecondDifference;
				if (_bombTime <= 0f)
				{
					// _bombTime is set only here, so on the first death it starts at zero and the
					// first explosion fires on the first call.
					OnceEmitParticlePool.Instance.Emit(ref _bombPos[_bombNum],Direction.None,"explosion");
					AudioManager.PlaySound("boom");
					_bombNum++;
					_bombTime = 0.2f;
				}
				if(_dieTime<=4)
				{
					_spriteRig.Transition("die2",0.1f);
					_deadState=2;
				}
			}
			else if(_deadState==2)
			{
				_bombTime-=TimeManager.SecondDifference;
				if(_bombTime<=0f)
				{
					OnceEmitParticlePool.Instance.Emit(
						ref _bombPos[_bombNum],Direction.None,"explosion");
					AudioManager.PlaySound("boom");
					_bombNum++;
					_bombTime=0.2f;
				}
				if(_dieTime<=2)
				{
					_spriteRig.SetPose("die3",0.0);
					_deadState=3;
				}
			}
			else if(_deadState==3)
			{
					// The process and its collision parts are removed only when die3 cycles and
					// the profile's EMPLevel is above 0.
					if(_spriteRig.JustCycled && GameSetting.CurrentProfile.EMPLevel>0)
					{
						foreach(PartDefinition part in Parts)
						{
							ShapeManager.Remove(part.Part);
						}
						ProcessManager.RemoveProcess(this);
						BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
					}
					else if(_spriteRig.CurrentPose==2 && _spriteRig.JustChangedPose)
					{
						Vector3 p=_spriteRig.Root.Position;
						p.Y+=32;
						OnceEmitParticlePool.Instance.Emit(
							ref p,Direction.None,
							"boss_explode",SpriteManager.TopLayer);
						AudioManager.PlaySound("boss_1_die");
						_deadState=4;
						BossStatusUI.GetInstance().BossDie();
						Director.GetInstance().GoliathMK2Die();
						if(GameSetting.CurrentProfile.AcquiredData.Contains(20)==false)
						{
							Vector3 dropPos=new Vector3(1560f,440f,0f);
							DataCube chip=new DataCube(DataCubeType.GoliathMK2,true);
							chip.Drop(ref dropPos);
						}
					}
			}
			else
			{
				if(_spriteRig.JustCycled)
				{
					_spriteRig.Visible=false;
					_spriteRig.Animate=false; 
				}
			}
			// The rig is managed here on every death frame, whatever the phase.
			_spriteRig.Manage();
		}
		
		/// <summary>
		/// Starts the death sequence that DeadUpdate plays out: it stops all motion, sets a 6
		/// second timer, and ends any charge particles and shocker balls still referenced.
		/// </summary>
		public override void Destroy()
		{
			GameSetting.CurrentScreen.FadeOffMusic();
			_spriteRig.Root.Velocity=Vector3.Zero;
			_spriteRig.Root.Acceleration=Vector3.Zero;
			_spriteRig.AnimationSpeed=1f;
			_dieTime=6f;
			_deadState=1;
			if(_lightningCharge!=null)
			{
				foreach(TimedEmitParticle emit in _lightningCharge)
				{
					emit.Destroy();
				}
			}
			if(_shocker!=null)
			{
				foreach(ShockerBall ball in _shocker)
				{
					ball.Destroy();
				}
			}
			_bombNum=0;
			// Vector3 is a struct, so these are snapshots of the joint positions at the moment of
			// death. Some joints appear twice, which makes those spots explode more than once.
			_bombPos=new Vector3[21];
			_bombPos[0]=_spriteRig.Joints.FindByName("L_wheel_j").Position;
			_bombPos[1]=_spriteRig.Joints.FindByName("R_wheel_j").Position;
			_bombPos[2]=_spriteRig.Joints.FindByName("sensorbase1_j").Position;
			_bombPos[3]=_spriteRig.Joints.FindByName("socket3_j").Position;
			_bombPos[4]=_spriteRig.Joints.FindByName("R_elbow_j").Position;
			_bombPos[5]=_spriteRig.Joints.FindByName("handgun2_j").Position;
			_bombPos[6]=_spriteRig.Joints.FindByName("handgun2_j").Position;
			_bombPos[7]=_spriteRig.Joints.FindByName("socket2_j").Position;
			_bombPos[8]=_spriteRig.Joints.FindByName("L_elbow_j").Position;
			_bombPos[9]=_spriteRig.Joints.FindByName("handgun1_j").Position;
			_bombPos[10]=_spriteRig.Joints.FindByName("sensorbase5_j").Position;
			_bombPos[11]=_spriteRig.Joints.FindByName("socket2_j").Position;
			_bombPos[12]=_spriteRig.Joints.FindByName("R_upperarm_j").Position;
			_bombPos[13]=_spriteRig.Joints.FindByName("L_wheel_j").Position;
			_bombPos[14]=_spriteRig.Joints.FindByName("sensorbase2_j").Position;
			_bombPos[15]=_spriteRig.Joints.FindByName("finger5_j").Position;
			_bombPos[16]=_spriteRig.Joints.FindByName("R_upperarm_j").Position;
			_bombPos[17]=_spriteRig.Joints.FindByName("sensorbase7_j").Position;
			_bombPos[18]=_spriteRig.Joints.FindByName("body_j").Position;
			_bombPos[19]=_spriteRig.Joints.FindByName("finger1_j").Position;
			_bombPos[20]=_spriteRig.Joints.FindByName("sensorbase3_j").Position;
			GameSetting.ActiveCamera.Shake(2,5f);
			// Turns off side-scrolling and player input, and marks the process so it keeps
			// running, before handing over to base.Destroy.
			GameSetting.ActiveCamera.SideScrollingMode=false;
			InputControlBinder.Enabled=false;
			ProcessManager.DoNotPause();
			base.Destroy();
		}
	}
}

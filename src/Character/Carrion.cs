/*
 * Runs a boss fight. ProceedAI is a per-frame state machine: an opening scene, a one-frame Analyze
 * step that picks an attack, an Attack state that runs the chosen combo, and a scripted Wait
 * sequence entered once at low health. DeadUpdate plays a numbered death and exit sequence.
 * Attacks are handed to CarrionCore.ProcessComboAction, and each state updates the core, the
 * PlayerMovement singleton and the CarrionCameraController singleton itself. Several states watch
 * for a player stuck low on the ground; they freeze that player and show a timed jump prompt whose
 * callbacks either jump the player free or arm a swallow attack. At or under 20 percent health the
 * boss refuses damage until the Wait sequence, triggered by a special-move prompt, finishes and
 * restores it.
 */
#region Using Directives

using System;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.PostProcessing;
using Microsoft.Xna.Framework;
using X10.FRB;
using FlatRedBall.Graphics.Particle;
using System.Collections.Generic;
using Trashman.Common;
using Trashman.Collision;
using Trashman.AssetLoader.Prototype;
using Trashman.Level;
using FlatRedBall.Math.Geometry;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
using Trashman.UI;
using X10.Trashman.AssetLoader.Content.EMX.ONC;
using Trashman.ParticleEffects;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Audio;
using Trashman.Cinematic;
using Trashman.Weapons;
using Trashman.Items;
using Trashman.Profile;
using Point = FlatRedBall.Math.Geometry.Point;

#endregion

namespace Trashman.Character {
	/// <summary>
	/// Boss whose whole fight state lives in the fields below. LoadPrototype must run before Init,
	/// because Init clones the static prototype when no rig exists yet.
	/// </summary>
	public class Carrion : Boss {
	
		#region Fields
		/// <summary>
		/// A player root Y below this value (24*16 = 384) while standing on ground counts as stuck
		/// under the arena in PlayerOnUnderground.
		/// </summary>
		private const float _stuckOnGroundYThreshold = 24f*16f;
		/// <summary>
		/// Seconds passed as the time limit to every FinishingButtonUI.Show call that handles a
		/// stuck player.
		/// </summary>
		private const float _playerStuckSurviveTime = 2.0f;
		/// <summary>
		/// Speed in units per second for the scripted sliding in the Wait state. At 80, moving from
		/// the centre 3476 to the left bound 3372 (104 units) takes 1.3 s.
		/// </summary>
		private const float _moveVelocity = 80f;
		
		/// <summary>
		/// Gate checked by both damage entry points. It is cleared when health reaches 20 percent
		/// before the wait sequence, and set again when that sequence ends.
		/// </summary>
		private bool _enableReceiveDamage = true;
		
		/// <summary>
		/// Shared by all instances: LoadPrototype fills it and Init clones it.
		/// </summary>
		private static SpriteRig _prototype;
		
		private CarrionCore _core;
		private CarrionState _state;
		/// <summary>
		/// Sub-state inside CarrionState.Wait. 1 slides the hitbox and the rubbish effect while
		/// dropping walls, 3 oscillates while waiting for the special move, and 4 plays the
		/// scripted cannon sequence. It is reset to 1 when that sequence ends.
		/// </summary>
		private int _waitStateSubState = 1;
		
		/// <summary>
		/// Damage of each entry in _partList, in the same order and count. It is captured at the
		/// end of GeneratePartDefinition so RestoreBodyDamage can undo a zeroing.
		/// </summary>
		private List<int> _savePartListDamage;
		/// <summary>
		/// Engine-crash effects summoned once at low health. The array is sized 18 to match the
		/// count passed when that effect is loaded in LoadPrototype.
		/// </summary>
		private TimedEmitParticle[] _smoke;
		
		/// <summary>
		/// Two extra collision rectangles made by CreateWall. Destroy and OnRemove both remove them
		/// and null the array, so whichever runs second skips the removal.
		/// </summary>
		private AxisAlignedRectangle[] _wall;
		
		/// <summary>
		/// Set while the player is frozen in the stuck prompt. Each stuck check tests it first, so
		/// a second prompt is not raised while one is pending.
		/// </summary>
		private bool _playerStuckFlag = false;
		/// <summary>
		/// Guards that make each wall drop in wait sub-state 1 run once, while the smack count
		/// keeps its value over later frames.
		/// </summary>
		private bool _justTweenLeft = false;
		private bool _justTweenRight = false;
		
		/// <summary>
		/// Set by RushJumpFail above 20 percent health. The next Analyze pass then picks
		/// CarrionSwellow instead of a normal attack, and CarrionSwellow clears the flag.
		/// </summary>
		private bool _swallowFlag = false;
		/// <summary>
		/// Rotation index shared by both combo pickers. Each call advances it modulo the rotation
		/// length of the current health band.
		/// </summary>
		private int _comboStep = 0;
		
		// staff for wait state
		private Direction _cameraMoveDirection = Direction.Left;
		
		/// <summary>
		/// Makes the wait sequence start at most once per fight. It is also exposed through
		/// WasEnteredWaitState.
		/// </summary>
		private bool _wasEnteredWaitState = false;
		private float _timeMeter1 = 0;
		private bool _timeMeter1Start = false;
		/// <summary>
		/// Seconds counted inside the current sub-step of wait sub-state 4. It is zeroed at each
		/// sub-step change.
		/// </summary>
		private float _timeMeter2 = 0;
		private bool _timeMeter2Start = false;
		/// <summary>
		/// Lets the first pass of wait sub-state 1 set up the camera limits, hitbox and rubbish
		/// effect; later passes only move them.
		/// </summary>
		private bool _isInitialFirstCameraPosition = false;
		
		/// <summary>
		/// Position of the rubbish effect sliding under the arena. It starts 56 units below (3476,
		/// 400), and in sub-state 3 the boss hitbox follows it.
		/// </summary>
		private Vector3 _carrionUndergroundMovePosition = Vector3.Zero;
		private Direction _carrionUndergroundMoveDirection = Direction.Left;
		/// <summary>
		/// Counts how many times the underground effect has reached an end of its run. A count of 1
		/// drops the left wall; a count of 2 drops the right wall and moves to sub-state 3.
		/// </summary>
		private int _carrionSmackStageBlock = 0;
		/// <summary>
		/// Steps 0 to 6 of the scripted sequence in wait sub-state 4.
		/// </summary>
		private int _waitStateSubStateSubStep = 0;
		private int _pressSpecialMove = 0;
		
		private TimedEmitParticle _carrionRubbishParticle = null;
		// end staff fro wait state
		
		private bool _forcePlayerJumping = false;
		/// <summary>
		/// Flags for the forced walk and jump to the exit after death. MovePlayerToExit starts the
		/// walk only while both are false.
		/// </summary>
		private bool _forcePlayerRunning = false;
		
		// causued by engine crash of core
		private bool _carrionEngineCrash = false;
		
		/// <summary>
		/// Steps 1 to 8 of DeadUpdate: submerge, rise, die with explosions, then move the player
		/// out and hand out rewards.
		/// </summary>
		private int _deadState = 1;
		/// <summary>
		/// Twelve body sprites that DeadUpdate cycles through for explosions. Index 0 is also where
		/// Destroy places its final explosion.
		/// </summary>
		private Sprite[] _explodeList = null;
		
		#endregion

		#region Properties
		/// <summary>
		/// Write-only switch over all part hitboxes. False zeroes every part's Damage; true copies
		/// the saved values back through RestoreBodyDamage.
		/// </summary>
		public bool EnableBodyDamage {
			set {
				if ( value ) {
					RestoreBodyDamage();
				}
				else {
					foreach ( PartDefinition e in _partList ) {
						e.Damage = 0;
					}
				}
			}
		}
		
		/// <summary>
		/// Write-only, so other code can set or clear the stuck state without reading it.
		/// </summary>
		public bool PlayerStuckFlag {
			set { _playerStuckFlag = value; }
		}
		
		/// <summary>
		/// Readable and writable from outside, so other code can check or reset whether the
		/// one-time wait sequence has run.
		/// </summary>
		public bool WasEnteredWaitState {
			get { return _wasEnteredWaitState; }
			set { _wasEnteredWaitState = value; }
		}
		
		public int WaitStateSubState {
			get { return _waitStateSubState; }
			set { _waitStateSubState = value; }
		}
		
		public int PressSpecialMove {
			get { return _pressSpecialMove; }
			set { _pressSpecialMove = value; }
		}
		
		#endregion

		#region Methods

		#region Public Methods
		
		/// <summary>
		/// Sets 1500 health, builds the part hitboxes on the rig, takes the head sprite as weak
		/// point and picks the twelve explosion sprites by name. The boss ignores level collision,
		/// flies, and starts in the opening scene with a new CarrionCore bound to it.
		/// </summary>
		public override void Init() {
			base.Init();
			
			_hp = 1500f;
			_hpMax = 1500;
			// Reuses an existing rig; otherwise it clones the shared prototype, so LoadPrototype
			// must already have run.
			if ( null == _spriteRig ) {
				_spriteRig = _prototype.Clone();
			}
			
			// Must follow the rig setup, because the hitboxes attach to sprites found by name on
			// that rig.
			GeneratePartDefinition();
			
			_weakPoint = _spriteRig.BodySprites.FindByName("head_base_b1");
			_collideWithLevel = false;
			_hasDeadAnimation = false;
			_canFly = true;
			_state = CarrionState.OpenScene;
			_core = new CarrionCore(this, false);
			// Explosion order in DeadUpdate is index = (int)(clock*5) % 12, so the sprite at each
			// index is hit in turn as the clock counts down.
			_explodeList = new Sprite[12];
			_explodeList[0] = _spriteRig.BodySprites.FindByName("head_base_b1");
			_explodeList[1] = _spriteRig.BodySprites.FindByName("upper_arm_b3");
			_explodeList[2] = _spriteRig.BodySprites.FindByName("upper_arm_b7");
			_explodeList[3] = _spriteRig.BodySprites.FindByName("upper_arm_b2");
			_explodeList[4] = _spriteRig.BodySprites.FindByName("common_pod_b1");
			_explodeList[5] = _spriteRig.BodySprites.FindByName("head_lower_shell_01_b1");
			_explodeList[6] = _spriteRig.BodySprites.FindByName("joint_b1");
			_explodeList[7] = _spriteRig.BodySprites.FindByName("upper_arm_b6");
			_explodeList[8] = _spriteRig.BodySprites.FindByName("head_uppershell_01_b1");
			_explodeList[9] = _spriteRig.BodySprites.FindByName("upper_arm_b5");
			_explodeList[10] = _spriteRig.BodySprites.FindByName("joint_b4");
			_explodeList[11] = _spriteRig.BodySprites.FindByName("upper_arm_b4");
		}
		
		/// <summary>
		/// Parses the rig into the static prototype and registers this fight's effects with the
		/// one-shot and timed particle pools. The trailing number for the engine-crash effect is
		/// 18, matching the 18 slots of _smoke.
		/// </summary>
		public override SpriteRig LoadPrototype() {
			_prototype = new SpriteENM_boss_lv2_carrion_worm().ParseSpriteRig("PlayScreen");
			_prototype.Name = "Carrion";
			
			// particles
			OnceEmitParticlePool.Instance.LoadParticle("Boss_carrion_rubbish_onMove", new EmitterBoss_carrion_rubbish_onMove());
			OnceEmitParticlePool.Instance.LoadParticle("Boss_carrion_rubbish_valkyl", new EmitterBoss_carrion_rubbish_valkyl());
			OnceEmitParticlePool.Instance.LoadParticle("Boss_carrion_smack", new EmitterBoss_carrion_smack());
			OnceEmitParticlePool.Instance.LoadParticle("Boss_goliath_rubbish", new EmitterBoss_goliath_rubbish());
			TimedEmitParticlePool.Instance.LoadParticle("boss_carrion_enginecrash", new Emitterboss_carrion_enginecrash(), 18);
			TimedEmitParticlePool.Instance.LoadParticle("Boss_carrion_rubbish_Hint", new EmitterBoss_carrion_rubbish_Hint(), 1);
			TimedEmitParticlePool.Instance.LoadParticle("Boss_carrion_rubbish", new EmitterBoss_carrion_rubbish(), 1);
			TimedEmitParticlePool.Instance.LoadParticle("carrion_valkyl_01_cutscene", new Emittercarrion_valkyl_01_cutscene(), 4);
			TimedEmitParticlePool.Instance.LoadParticle("he_charge", new Emitterhe_charge(), 1);
			TimedEmitParticlePool.Instance.LoadParticle("flame", new Emitterflame(), 1);			
			
			return _prototype;
		}
		
		/// <summary>
		/// Returns a fresh, uninitialised instance; Init later gives it a rig from the shared
		/// prototype.
		/// </summary>
		public override object Clone() {
			return new Carrion();
		}
		
		/// <summary>
		/// Turns off the active camera's player-out-of-screen check for this fight.
		/// </summary>
		public override void OnRegister(int processID) {
			base.OnRegister(processID);
			GameSetting.ActiveCamera.CheckPlayerOutOfScreen = false;
		}
		
		/// <summary>
		/// Per-frame AI. Health as a percentage drives the phase choices: with the 1500 maximum, 20
		/// percent is 300 health and 50 percent is 750. Each state calls the core and
		/// PlayerMovement updates itself, so a state that skipped those calls would freeze them.
		/// </summary>
		public override void ProceedAI() {
			float hpPercentage = ((float)_hp) / ((float)_hpMax) * 100f;
			// At or under 20 percent, and before the wait sequence, damage is refused so the fight
			// cannot end before that sequence. The end of wait sub-state 4 turns damage back on.
			if ( hpPercentage <= 20f && false == _wasEnteredWaitState ) {
				_enableReceiveDamage = false; // disable receive damage until wait state
			}
			
			// Runs on every call, before the state switch.
			_core.AutoDestroySpawnEnemy();
			
			switch(_state) {
			case CarrionState.OpenScene:
				// Stuck check, repeated in Attack and Wait. A player below Y 384 and on ground
				// loses input and FSM, shows the damage pose, drops level collision and sinks
				// under a -1 Y acceleration while a 2 s jump prompt runs. Success calls
				// PlayerJumpFromObstruct; failure calls RushJumpFail.
				if ( !_playerStuckFlag && GameSetting.CurrentPlayer.CanReceiveInput && PlayerOnUnderground() ) {
					_playerStuckFlag = true;
					GameSetting.CurrentPlayer.CanReceiveInput = false;
					GameSetting.CurrentPlayer.EnableFSM = false;
					GameSetting.CurrentPlayer.SpriteRig.SetPose("damage", 0);
					GameSetting.CurrentPlayer.CollideWithLevel = false;
					GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0f;
					GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = -1f;
					FinishingButtonUI.GetInstance().Show(
						ControlOptionUI.MovementAndCombatInput[5], TrashmanControl.Jump,FinishMoveType.Rush,PlayerJumpFromObstruct,
						RushJumpFail,
						_playerStuckSurviveTime);
				}
				// Both branches update the core and player movement. The second also leaves the
				// opening scene once the core reports it has ended.
				if ( false == _core.OpeningSceneEnd ) {
					_core.Update();
					PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
				}
				else {
					_core.Update();
					PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
					ChangeState(CarrionState.Analyze);
				}
				break;
				
			case CarrionState.Analyze:
				// Picks one attack per visit and switches straight to Attack, so Analyze lasts a
				// single frame.
				if(_swallowFlag) {
					CarrionSwellow();
					ChangeState(CarrionState.Attack);
				}
				else {
					CarrionNormalAttack();
					ChangeState(CarrionState.Attack);
				}
				_core.Update();
				PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
				break;
				
			case CarrionState.Attack:
				// handle player stuck
				if ( !_playerStuckFlag && GameSetting.CurrentPlayer.CanReceiveInput && PlayerOnUnderground() ) {
					_playerStuckFlag = true;
					GameSetting.CurrentPlayer.CanReceiveInput = false;
					GameSetting.CurrentPlayer.EnableFSM = false;
					GameSetting.CurrentPlayer.SpriteRig.SetPose("damage", 0);
					GameSetting.CurrentPlayer.CollideWithLevel = false;
					GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0f;
					GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = -1f;
					FinishingButtonUI.GetInstance().Show(
						ControlOptionUI.MovementAndCombatInput[5], TrashmanControl.Jump,FinishMoveType.Rush,PlayerJumpFromObstruct,
						RushJumpFail,
						_playerStuckSurviveTime);
				}
				// end handle player stuck
				
				if(_core.EndCombo) {
					// When the combo ends, health above 20 percent loops back to Analyze. At or
					// below 20 percent, the first time through, the wait sequence starts only once
					// the player is not stuck and has a hover state other than None. Until then
					// the boss stays in Attack and re-checks every frame.
					if(hpPercentage > 20) {
						ChangeState(CarrionState.Analyze);
					}
					else if(hpPercentage <= 20) {
						// to wait state
						if ( false == _wasEnteredWaitState ) {
							if ( !_playerStuckFlag && GameSetting.CurrentPlayer.HoverState != HoverState.None ) {
								// Zeroes part damage and disables input for the scripted sequence.
								// Both come back at the end of wait sub-state 4.
								EnableBodyDamage = false;
								InputControlBinder.Enabled = false;
								
								GameSetting.FoundCarrion = true;
								
								ChangeState(CarrionState.Wait);
								_wasEnteredWaitState = true;
							}
							
						}
						else {
							// 討打模式
							ChangeState(CarrionState.Analyze);
						}
					}
				}
				
				// emit rubbish attached to body when engine crash, 03/15/2012
				if ( false == _carrionEngineCrash ) {
					// Once per fight, at or under 20 percent, summons an engine-crash effect with
					// time -1 on each joint whose name contains _e, filling _smoke from index 0.
					if ( hpPercentage <= 20f ) {
						_carrionEngineCrash = true;
						int index = 0;
						_smoke = new TimedEmitParticle[18];
						foreach ( Sprite e in _spriteRig.Joints ) {
							if ( e.Name.Contains("_e") ) {
								_smoke[index] = TimedEmitParticlePool.Instance.Summon("boss_carrion_enginecrash", e, -1f);
								// Keeps the emitter's position from being swung by the joint's
								// rotation.
								_smoke[index].Emitters[0].ParentRotationChangesPosition = false;
								index++;
							}
						}
					}
				}
				// end emit rubbish
				
				_core.Update();
				PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
				break;
				
			// Wait runs its own sub-states and updates the camera controller instead of calling
			// the core's Update.
			case CarrionState.Wait:
				// handle player under the ground
				if ( !_playerStuckFlag && GameSetting.CurrentPlayer.CanReceiveInput && PlayerOnUnderground() ) {
					_playerStuckFlag = true;
					GameSetting.CurrentPlayer.CanReceiveInput = false;
					GameSetting.CurrentPlayer.EnableFSM = false;
					GameSetting.CurrentPlayer.SpriteRig.SetPose("damage", 0);
					GameSetting.CurrentPlayer.CollideWithLevel = false;
					GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0f;
					GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = -1f;
					FinishingButtonUI.GetInstance().Show(
						ControlOptionUI.MovementAndCombatInput[5], TrashmanControl.Jump,FinishMoveType.Rush,PlayerJumpFromObstruct,
						RushJumpFail,
						_playerStuckSurviveTime);
				}
				// end handle player under the ground
				
				// move core boss dialog
				Vector3 bossDialogLocation = new Vector3(3476f, 400f, 0f);
				
				// bossDialogLocation, (3476, 400), is the centre that all the scripted movement
				// below is measured from.
				switch (_waitStateSubState) {
					case 1:
						// set for first move
						if ( false == _isInitialFirstCameraPosition ) {
							// First-frame setup: the rubbish effect starts 56 units under the
							// centre, the player bounding shrinks, the camera Y limit becomes 316,
							// and the hitbox becomes a 216 by 118 box at the centre.
							_carrionUndergroundMovePosition = bossDialogLocation + Vector3.Down * 56f;
							CarrionCameraController.GetInstance(_core).ToggleSmallPlayerBoundingPolygon(true);
							CarrionCameraController.GetInstance(_core).YLimit = 316f;
							_core.CarrionBoundingPolygonRelLocation = bossDialogLocation;
							_core.CarrionBoundingPolygon.Points = new Point[] {
								new Point(-108f,64f),
								new Point(108f,64f),
								new Point(108f,-54f),
								new Point(-108f,-54f),
								new Point(-108f,64f)
							};
							_isInitialFirstCameraPosition = true;
							// Summoned with -1 as its time; it is destroyed explicitly in sub-step
							// 3 of sub-state 4.
							_carrionRubbishParticle = TimedEmitParticlePool.Instance.Summon("Boss_carrion_rubbish", ref _carrionUndergroundMovePosition, -1);
						}
						else {
							// manage the move direction
							if ( _core.CarrionBoundingPolygonRelLocation.X <= bossDialogLocation.X - 52f*2) {
								// The hitbox bounces between X 3372 (3476 - 104) and X 3596 (3476
								// + 120). Reaching either end shakes the camera and sets off an
								// explosion near that side.
								GameSetting.ActiveCamera.Shake(2,0.5f);
								Vector3 explosionLocation = new Vector3(3320f,380f,0f);
								OnceEmitParticlePool.Instance.Emit(ref explosionLocation, Direction.None, "explosion");
								_cameraMoveDirection = Direction.Right;
							}
							else if ( _core.CarrionBoundingPolygonRelLocation.X >= bossDialogLocation.X + 60f*2) {
								GameSetting.ActiveCamera.Shake(2,0.5f);
								Vector3 explosionLocation = new Vector3(3632f,380f,0f);
								OnceEmitParticlePool.Instance.Emit(ref explosionLocation, Direction.None, "explosion");
								_cameraMoveDirection = Direction.Left;
							}
							
							// move full move distance in some cases
							if ( _cameraMoveDirection == Direction.Left )
								_core.CarrionBoundingPolygonRelLocation += Vector3.Left*TimeManager.SecondDifference*_moveVelocity;
							else if ( _cameraMoveDirection == Direction.Right )
								_core.CarrionBoundingPolygonRelLocation += Vector3.Right*TimeManager.SecondDifference*_moveVelocity;
							
							// manage the move direction of emitter
							if ( _carrionUndergroundMovePosition.X <= bossDialogLocation.X - 52f*2) {
								// The underground effect bounces between the same bounds on its
								// own. Each arrival puffs smoke twice and adds one smack. From
								// 3476 moving left it reaches 3372 after 1.3 s for smack 1, then
								// needs 224 units, 2.8 s, to reach 3596 for smack 2.
								Vector3 smoke = new Vector3(3320f,340f,-10f);
								OnceEmitParticlePool.Instance.Emit(ref smoke, Direction.None, "Boss_carrion_smack" );
								OnceEmitParticlePool.Instance.Emit(ref smoke, Direction.None, "Boss_carrion_smack" );
								_carrionUndergroundMoveDirection = Direction.Right;
								_carrionSmackStageBlock++;
							}
							else if ( _carrionUndergroundMovePosition.X >= bossDialogLocation.X + 60f*2 ) {
								Vector3 smoke = new Vector3 (3632f,340f,-10f);
								OnceEmitParticlePool.Instance.Emit(ref smoke, Direction.None, "Boss_carrion_smack" );
								OnceEmitParticlePool.Instance.Emit(ref smoke, Direction.None, "Boss_carrion_smack" );
								_carrionUndergroundMoveDirection = Direction.Left;
								_carrionSmackStageBlock++;
							}
							
							if ( _carrionUndergroundMoveDirection == Direction.Left )
								_carrionUndergroundMovePosition += Vector3.Left*TimeManager.SecondDifference*_moveVelocity;
							else if ( _carrionUndergroundMoveDirection == Direction.Right )
								_carrionUndergroundMovePosition += Vector3.Right*TimeManager.SecondDifference*_moveVelocity;
							
							// Drags each emitter of the rubbish effect along with the tracked
							// position.
							foreach ( Emitter e in _carrionRubbishParticle.Emitters ) {
								e.Position = _carrionUndergroundMovePosition;
							}
							
							// add stage block collision
							if ( _carrionSmackStageBlock == 1 ) {
								// First smack: plays the sounds, and if the player is left of X
								// 3360 jumps them to (3424, 400). The jump apex sits 40 units
								// above the midpoint, e.g. from X 3340 the apex is at X 3382. It
								// then removes stage block 2 and drops a wall at X 3312, falling
								// at 250 units per second.
								if ( false == _justTweenLeft ) {
									AudioManager.PlaySound("boom");
									AudioManager.PlaySound("boss_3_roll");
									Vector3 playerLocation = GameSetting.CurrentPlayer.RootSprite.Position;
									Vector3 playerLocation_ = playerLocation;
									if ( playerLocation_.X < 3360f ) {
										GameSetting.CurrentPlayer.EnableFSM = false;
										
										Vector3 target = new Vector3(3424f, 400f, playerLocation.Z);
										Vector3 tween = (playerLocation_+target) / 2f;
										tween.Y += 40f;
										PlayerMovement.GetInstance().Jump(playerLocation_,target , tween, 1f, true);
									}
									BulletCollisionProcesser.GetInstance().LevelObjectList["BossStageBlock2"].DestroyPolygonObject();
									CarrionStageWall wall = new CarrionStageWall(new Vector2(24f,8f),"BossStageBlockWallLeft");
									Vector3 p = new Vector3(3312f,548f,-2f);
									wall.Create(ref p, false);
									CollisionData.AddRectangle(wall);
									ModelManager.AddModel(wall.AttachModel("Content/LVL/GRP/Model/SM_large_wall"));
									// Turns the left wall model half a turn about Y; the right
									// wall keeps its default rotation.
									wall.RelativeRotationY = MathHelper.Pi;
									wall.YAcceleration = 0;
									wall.YVelocity = -250f;
									wall.Model.ScaleX = 1.5f;
									wall.Model.ScaleY = 1.5f;
									
									_justTweenLeft = true;
									_timeMeter1Start = true;
								}
							}
							else if ( _carrionSmackStageBlock == 2 ) {
								// Second smack, mirroring the first. It guards players right of X
								// 3592, lands them at 3528, removes stage block 8 and drops a wall
								// at 3640.
								if ( false == _justTweenRight ) {
									AudioManager.PlaySound("boom");
									AudioManager.PlaySound("boss_3_roll");
									
									Vector3 playerLocation = GameSetting.CurrentPlayer.RootSprite.Position;
									Vector3 playerLocation_ = playerLocation;
									if ( playerLocation_.X > 3592f ) {
										GameSetting.CurrentPlayer.EnableFSM = false;
										
										Vector3 target = new Vector3(3528f, 400f, playerLocation.Z);
										Vector3 tween = (playerLocation_+target) / 2f;
										tween.Y += 40f;
										PlayerMovement.GetInstance().Jump(playerLocation_,target , tween, 1f, true);
									}
									
									BulletCollisionProcesser.GetInstance().LevelObjectList["BossStageBlock8"].DestroyPolygonObject();
									CarrionStageWall wall = new CarrionStageWall(new Vector2(24f,8f),"BossStageBlockWallRight");
									Vector3 p = new Vector3(3640f,548f,-2f);
									wall.Create(ref p, false);
									
									CollisionData.AddRectangle(wall);
									ModelManager.AddModel(wall.AttachModel("Content/LVL/GRP/Model/SM_large_wall"));
									wall.YAcceleration = 0;
									wall.YVelocity = -250f;
									wall.Model.ScaleX = 1.5f;
									wall.Model.ScaleY = 1.5f;
									
									_justTweenRight = true;
									_timeMeter1Start = true;
								}

								// Grants the special-move resource that the coming prompt uses;
								// InvokeValkyl drains it again.
								GameSetting.CurrentPlayer.GainSP(100);
								
								_waitStateSubState = 3;
								
								// A stuck player is freed first. PlayerJumpFromObstruct shows the
								// special-move prompt itself when it finds Wait sub-state 3.
								if ( !_playerStuckFlag ) {
									StartWaitingForValkyl();
								}
							}
						}
						CarrionCameraController.GetInstance(_core).Update();
						PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
						break;
					// Sub-state 3 waits for the special move. The underground effect swings
					// between 3416 and 3536 (3476 ± 60) and plays the roll sound once per turn,
					// and the hitbox follows it.
					case 3: // new move
						if ( _carrionUndergroundMovePosition.X <= bossDialogLocation.X - 30f*2 ) {
							if ( _carrionUndergroundMoveDirection != Direction.Right ) {
								AudioManager.PlaySound("boss_3_roll");
							}
							_carrionUndergroundMoveDirection = Direction.Right;
						}
						else if ( _carrionUndergroundMovePosition.X >= bossDialogLocation.X + 30f*2 ) {
							if ( _carrionUndergroundMoveDirection != Direction.Left ) {
								AudioManager.PlaySound("boss_3_roll");
							}
							_carrionUndergroundMoveDirection = Direction.Left;
						}
						
						if ( _carrionUndergroundMoveDirection == Direction.Left )
							_carrionUndergroundMovePosition += Vector3.Left*TimeManager.SecondDifference*_moveVelocity;
						else if ( _carrionUndergroundMoveDirection == Direction.Right )
							_carrionUndergroundMovePosition += Vector3.Right*TimeManager.SecondDifference*_moveVelocity;
						
						foreach ( Emitter e in _carrionRubbishParticle.Emitters ) {
							e.Position = _carrionUndergroundMovePosition;
						}
						
						_core.CarrionBoundingPolygonRelLocation = _carrionUndergroundMovePosition;
						PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
						CarrionCameraController.GetInstance(_core).Update();
						break;
					// Scripted sequence after InvokeValkyl. Three pairs of cannon hits close in on
					// the centre: 3392/3560 first, 3424/3528 after 0.8 s, then 3456/3496 after 0.7
					// s, which are 84, 52 and 20 units from 3476. A last hit at 3476 follows after
					// 0.7 s, then rise and submerge animations before the fight resumes.
					case 4:
						if ( 0 == _waitStateSubStateSubStep ) {
							// Sub-step 0 waits for the player's rig to report JustCycled on the
							// pose set by InvokeValkyl. It then starts the shockwave, centred on
							// the player, and the bloom post-processing.
							if ( GameSetting.CurrentPlayer.SpriteRig.JustCycled ) {
								AudioManager.PlaySound("valkyl_cannon");
								InputControlBinder.Enabled = false;
								ShockwavePostProcessing shockwave = PostProcessingControl.EnablePostProcessing("Shockwave") as ShockwavePostProcessing;
								shockwave.SetCenter(GameSetting.CurrentPlayer.RootSprite.Position);
								PostProcessingControl.EnablePostProcessing("Bloom");
								
								Vector3 smokeLocation = new Vector3(3392f,340f,0);
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smokeLocation, 1f);
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								smokeLocation.X = 3560f;
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smokeLocation, 1f);
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								
								_waitStateSubStateSubStep = 1;
								_timeMeter2 = 0f;
								_timeMeter2Start = false;
							}
						}
						else if ( 1 == _waitStateSubStateSubStep ) {
							_timeMeter2 += TimeManager.SecondDifference;
							if ( _timeMeter2 >= 0.8f ) {
								AudioManager.PlaySound("valkyl_cannon");
								PostProcessingControl.DisablePostProcessing("Shockwave");
								
								Vector3 smokeLocation = new Vector3(3424f,340f,0);
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smokeLocation, 0.7f);
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								smokeLocation.X = 3528f;
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smokeLocation, 0.7f);
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								
								_waitStateSubStateSubStep = 2;
								_timeMeter2 = 0f;
								_timeMeter2Start = false;
							}
						}
						else if ( 2 == _waitStateSubStateSubStep ) {
							_timeMeter2 += TimeManager.SecondDifference;
							if ( _timeMeter2 >= 0.7f ) {
								AudioManager.PlaySound("valkyl_cannon");
								Vector3 smokeLocation = new Vector3(3456f,340f,0);
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smokeLocation, 0.7f);
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								smokeLocation.X = 3496f;
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smokeLocation, 0.7f);
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smokeLocation, Direction.None, "Boss_carrion_rubbish_valkyl");
								
								_waitStateSubStateSubStep = 3;
								_timeMeter2 = 0f;
								_timeMeter2Start = false;
							}
						}
						else if ( 3 == _waitStateSubStateSubStep ) {
							_timeMeter2 += TimeManager.SecondDifference;
							if ( _timeMeter2 >= 0.7f ) {
								// The sliding rubbish effect ends here, so its field is null from
								// this sub-step on.
								if ( null != _carrionRubbishParticle ) {
									_carrionRubbishParticle.Destroy();
									_carrionRubbishParticle = null;
								}
								
								Vector3 smoke = new Vector3(3476f,340f,0);
								TimedEmitParticlePool.Instance.Summon("carrion_valkyl_01_cutscene", ref smoke, 0.7f);
								OnceEmitParticlePool.Instance.Emit(ref smoke, Direction.None, "Boss_carrion_rubbish_valkyl");
								OnceEmitParticlePool.Instance.Emit(ref smoke, Direction.None, "Boss_carrion_rubbish_valkyl");
								
								_waitStateSubStateSubStep = 4;
								_timeMeter2 = 0f;
								_timeMeter2Start = false;
							}
						}
						else if ( 4 == _waitStateSubStateSubStep ) {
							_timeMeter2 += TimeManager.SecondDifference;
							// Pins the boss root at (3424, 400) on every frame of the 0.5 s wait.
							// It then returns the player's FSM, clears post-processing, plays
							// Rise_C and shrinks the hitbox to 64 by 64 on the head.
							_spriteRig.Root.Position = new Vector3(3424f,400f,0);
							if ( _timeMeter2 >= 0.5f ) {
								GameSetting.CurrentPlayer.EnableFSM = true;
								PostProcessingControl.DisableAllPostProcessing();
								Face(Direction.Left);
								_spriteRig.SetPose("Rise_C");
								_spriteRig.Cycle = true;
								_waitStateSubStateSubStep = 5;
								_timeMeter2 = 0f;
								_timeMeter2Start = false;
								_core.CarrionBoundingPolygon.Points = new Point[] {
									new Point(-32f,32f),
									new Point(32f,32f),
									new Point(32f,-32f),
									new Point(-32f,-32f),
									new Point(-32f,32f)
								};
								_core.CarrionBoundingPolygonRelLocation = _spriteRig.BodySprites.FindByName("head_base_b1").Position;
								CarrionCameraController.GetInstance(_core).ComputePlayerBounding = false;
							}
						}
						else if ( 5 == _waitStateSubStateSubStep ) {
							// The hitbox follows the head while Rise_C plays; Sub_merge starts
							// when Rise_C cycles.
							_core.CarrionBoundingPolygonRelLocation = _spriteRig.BodySprites.FindByName("head_base_b1").Position;
							_timeMeter2 += TimeManager.SecondDifference;
							if ( _spriteRig.JustCycled ) {
								AudioManager.PlaySound("boss2_move");
								_spriteRig.SetPose("Sub_merge");
								_spriteRig.Cycle = true;
								_waitStateSubStateSubStep = 6;
								_timeMeter2 = 0f;
								_timeMeter2Start = false;
							}
						}
						else if ( 6 == _waitStateSubStateSubStep ) {
							_core.CarrionBoundingPolygonRelLocation = _spriteRig.BodySprites.FindByName("head_base_b1").Position;
							// When Sub_merge cycles, the player is set standing, the rig holds
							// Sub_merge_still, and from then on the timer branch below runs every
							// frame.
							if ( _spriteRig.JustCycled ) {
								_core.CarrionBoundingPolygonRelLocation = // not very accurate
									new Vector3(
										3467f,
										400f,
										0f
									);
								GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
								_spriteRig.SetPose("Sub_merge_still");
								_spriteRig.Cycle = false;
								_timeMeter2Start = true;
							}
							// The dive sound is tied to pose 10 of the current chain.
							if ( _spriteRig.JustChangedPose && _spriteRig.CurrentPose == 10 ) {
								AudioManager.PlaySound("boss_2_dive");
							}
							if ( _timeMeter2Start ) {
								
								// During the 2 s hold, the hitbox is a 208 by 64 box fixed near
								// the centre.
								_core.CarrionBoundingPolygonRelLocation = // not very accurate
									new Vector3(
										3467f,
										400f,
										0f
									);
								_core.CarrionBoundingPolygon.Points = new Point[] {
									new Point(-104f,32f),
									new Point(104f,32f),
									new Point(104f,-32f),
									new Point(-104f,-32f),
									new Point(-104f,32f)
								};
								_timeMeter2 += TimeManager.SecondDifference;
								// After 2 s, camera bounding, input, part damage and damage intake
								// are restored, the fight returns to Analyze and the wait counters
								// reset. _wasEnteredWaitState stays true, so later low-health
								// combos loop through Analyze instead of waiting again.
								if ( _timeMeter2 >= 2f ) {
									CarrionCameraController.GetInstance(_core).ComputePlayerBounding = true;
									CarrionCameraController.GetInstance(_core).YLimit = 350f;
									InputControlBinder.Enabled = true;
									GameSetting.CurrentPlayer.CanReceiveInput = true;
									EnableBodyDamage = true;
									_enableReceiveDamage = true;
									
									GameSetting.FoundCarrion = false;
									ChangeState(CarrionState.Analyze);
									
									_waitStateSubState = 1;
									_waitStateSubStateSubStep = 0;
									_timeMeter2 = 0f;
									_timeMeter2Start = false;
								}
							}
						}
						
			            PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
						CarrionCameraController.GetInstance(_core).Update();
						break;
				}
				break;
				
			case CarrionState.Die:
				break;
				
			}
		}
		
		/// <summary>
		/// Shocks have no effect on this boss.
		/// </summary>
		public override void Shock(float lastingTime) {
		}
		
		/// <summary>
		/// Death sequence, advanced once per frame by _deadState after any pending prompt is forced
		/// to succeed. Stuck handling depends on the step: up to step 4 a stuck player is jumped
		/// out at once, while from step 5 on they are frozen and freed only in step 7 or 8.
		/// </summary>
		public override void DeadUpdate() {
		
			
			if ( FinishingButtonUI.GetInstance().Showing )
				FinishingButtonUI.GetInstance().ForceSuccess();
			
				// handle player under the ground
				if ( !_playerStuckFlag ) {
					if ( PlayerOnUnderground() ) {
						if ( _deadState <= 4 )
							PlayerJumpFromObstruct();
						else {
							_playerStuckFlag = true;
							GameSetting.CurrentPlayer.CanReceiveInput = false;
							GameSetting.CurrentPlayer.EnableFSM = false;
							GameSetting.CurrentPlayer.SpriteRig.SetPose("damage", 0);
							GameSetting.CurrentPlayer.CollideWithLevel = false;
							GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0f;
							GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = -1f;
							CarrionCameraController.GetInstance(_core).ComputePlayerBounding = false;
						}
					}
				}
				else {
					// While the player is frozen, vertical motion is held at zero so they stop
					// sinking.
					GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = 0;
					GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0;
				}
				// end handle player under the ground
				
				if ( _deadState <= 5 ) {
					// Up to step 5 the hitbox is a 64 by 80 box on the head, reaching from 16
					// units above to 64 below its centre.
					_core.CarrionBoundingPolygonRelLocation = 
						_spriteRig.BodySprites.FindByName("head_base_b1").Position;
					_core.CarrionBoundingPolygon.Points = new Point[] {
						new Point(-32f,32f/2),
						new Point(32f,32f/2),
						new Point(32f,-32f*2),
						new Point(-32f,-32f*2),
						new Point(-32f,32f/2)
					};
				}
				
				// Step 1 blends to Sub_merge at 0.8 animation speed and fades out the music.
				if ( 1 == _deadState ) {
					AudioManager.PlaySound("boss2_move");
					_spriteRig.Transition("Sub_merge", 0f);
					_spriteRig.AnimationSpeed = 0.8f;
					_deadState = 2;
					
					GameSetting.CurrentScreen.FadeOffMusic();
				}
				else if ( 2 == _deadState ) {
					// Step 2 waits for the submerge animation to cycle.
					if(_spriteRig.CurrentChain.Name == "Sub_merge") {
						if ( _spriteRig.JustCycled ) {
							_deadState = 3;
						}
						else if ( _spriteRig.JustChangedPose && _spriteRig.CurrentPose == 10 ) {
							AudioManager.PlaySound("boss_2_dive");
						}
					}
				}
				else if ( 3 == _deadState ) {
					// Step 3 moves the root to X 3424 facing left and plays Rise_C; step 4 waits
					// for it to cycle.
					_spriteRig.Root.Position.X = 3424f;
					Face(Direction.Left);
					_spriteRig.SetPose("Rise_C");
					AudioManager.PlaySound("boss_2_rise");
					_deadState = 4;
				}
				else if ( 4 == _deadState ) {
					if ( _spriteRig.CurrentChain.Name == "Rise_C" 
						&& _spriteRig.JustCycled ) {
						_deadState = 5;
					}
				}
				else if ( 5 == _deadState ) {
					// Step 5 starts the Die animation once, shakes the camera for 9.61 s (8.61 × 1
					// + 1), removes the two walls if present and starts an 8 s explosion clock.
					_spriteRig.Transition("Die", 0f);
					_spriteRig.AnimationSpeed = 1f;
					GameSetting.ActiveCamera.Shake(3, _spriteRig.AnimationSpeed*8.61f + 1);
					_spriteRig.Cycle = false;
					if(BulletCollisionProcesser.GetInstance().LevelObjectList.ContainsKey("BossStageBlockWallRight"))
						BulletCollisionProcesser.GetInstance().LevelObjectList["BossStageBlockWallRight"].DestroyPolygonObject();
					if(BulletCollisionProcesser.GetInstance().LevelObjectList.ContainsKey("BossStageBlockWallLeft"))
						BulletCollisionProcesser.GetInstance().LevelObjectList["BossStageBlockWallLeft"].DestroyPolygonObject();
					_deadState = 6;
					_dieTime = 8f;
				}
				else if ( 6 == _deadState ) {
					if ( _spriteRig.CurrentChain.Name == "Die" ) {
						if ( _spriteRig.JustCycled ) {
							BossStatusUI.GetInstance().BossDie();
							// When Die ends, the boss bar shows the death, two platforms drop in,
							// the camera is released and the end-of-jump hook is added that
							// restores control after the exit jump.
							DropStageBlock();
							CarrionCameraController.GetInstance(_core).TakeControl(false, false);
							PlayerMovement.GetInstance().onEndJumping += Carrion_onEndJumping;
							_deadState = 7; // jump to scene exit
						}
						else {
							// render explode
							float newTime = _dieTime - TimeManager.SecondDifference;
							// An explosion fires each time the clock crosses a multiple of 0.2 s.
							// With _dieTime at 8.0 stepping to 7.98, (int)40 and (int)39.9 differ,
							// so sprite 40 % 12 = 4 explodes. The modulo keeps the index within
							// the twelve sprites.
							if ( (int)(_dieTime*5) != (int)(newTime*5) ) {
								if ( _dieTime >=0 ) {
									Sprite explodeNode = _explodeList[((int)(_dieTime*5) % 12)];
									Explosive e = new Explosive(ref explodeNode.Position,16f, 0);
									AudioManager.PlaySound("boom");
									e.Sprite.AttachTo(explodeNode, false);
									e.Sprite.RelativeZ = 2f;
								}
							}
							_dieTime = newTime;
							// end render explode
							
							_core.CarrionBoundingPolygonRelLocation = 
								_spriteRig.BodySprites.FindByName("head_base_b1").Position;
							_core.CarrionBoundingPolygon.Points = new Point[] {
								new Point(-32f,32f/2),
								new Point(32f,32f/2),
								new Point(32f,-32f*2),
								new Point(-32f,-32f*2),
								new Point(-32f,32f/2)
							};
						}
					}
				}
				else if ( 7 == _deadState ) {
					// Step 7 frees a stuck player with a jump. Otherwise it walks the player
					// toward the exit until X reaches 3456, then locks the camera on the exit area
					// and disables input for 1 s.
					if ( _playerStuckFlag ) {
						PlayerJumpFromObstruct();
						_playerStuckFlag = false;
					}
					else if ( GameSetting.CurrentPlayer.RootSprite.Position.X < 3456f ) {
						MovePlayerToExit();
					}
					else {
						GameSetting.ActiveCamera.LockCamera(new Rectangle(3496, 344, 296, 144), true, false, 0.5f, 170);
						InputControlBinder.Enabled = false;
						_deadState = 8;
						_dieTime = 1f;
					}
				}
				else if ( 8 == _deadState ) {
					// Step 8: after 1 s input returns, each grenade type at zero is topped up to
					// one, and the dash dialog shows once per profile. A player stuck here gets
					// the same top-up and is warped to (3528, 408).
					Inventory inventory = Inventory.GetInstance();
					if(_dieTime>0)
					{
						_dieTime -= FlatRedBall.TimeManager.SecondDifference;
						if(_dieTime<=0)
						{
							InputControlBinder.Enabled = true;
							if ( 0 == inventory.GetItemAmount(ItemType.EMPGrenade) ) {
								inventory.AddItem(ItemType.EMPGrenade,1);
								StatusUI.GetInstance().UpdateNumber();
							}
							if ( 0 == inventory.GetItemAmount(ItemType.HEGrenade) ) {
								inventory.AddItem(ItemType.HEGrenade,1);
								StatusUI.GetInstance().UpdateNumber();
							}
							if ( !GameSetting.CurrentProfile.Dash ) {
								DialogBoxUI.GetInstance().Show("Dash");
								GameSetting.CurrentProfile.Dash = true;
							}
						}
					}
					if ( _playerStuckFlag ) {
						if ( 0 == inventory.GetItemAmount(ItemType.EMPGrenade) ) {
							inventory.AddItem(ItemType.EMPGrenade,1);
							StatusUI.GetInstance().UpdateNumber();
						}
						if ( 0 == inventory.GetItemAmount(ItemType.HEGrenade) ) {
							inventory.AddItem(ItemType.HEGrenade,1);
							StatusUI.GetInstance().UpdateNumber();
						}
						Director.GetInstance().FadeWarp(
							new Vector3(3528f, 408f, 0f)
						);
						_playerStuckFlag = false;
					}
				}
				
				// Player movement and the camera still need updates after death, so DeadUpdate
				// drives them itself and then manages the rig.
				PlayerMovement.GetInstance().Update(TimeManager.SecondDifference);
				CarrionCameraController.GetInstance(_core).Update();
				
			_spriteRig.Manage();
		}
		
		/// <summary>
		/// Tear-down: disables input, destroys a laser the core still holds, explodes at the head
		/// sprite, removes the walls and reports achievements before the base tear-down.
		/// </summary>
		public override void Destroy() {
			InputControlBinder.Enabled = false;
			ProcessManager.DoNotPause();
			
			if ( _core._laser != null )
				_core._laser.Destroy();
			
			OnceEmitParticlePool.Instance.Emit(ref _explodeList[0].Position, Direction.None, "explosion");
			
			CarrionCameraController.GetInstance(_core).ComputePlayerBounding = false;
			if(_wall != null)
			{
				CollisionData.RemoveRectangle(_wall[0]);
				CollisionData.RemoveRectangle(_wall[1]);
				_wall = null;
			}
			
			// achievements
			if ( Achievement.Data[7].CurrentCount < 5
				&& false == Achievement.Save.BlasterKillCarrion
				&& !GameSetting.SCEasyBoss
				&& !GameSetting.AchNotBlasterBossOnly
				) {
				// Achievement 7 is reported once per save, only when its count is under 5 and
				// neither GameSetting.SCEasyBoss nor GameSetting.AchNotBlasterBossOnly is set.
				Achievement.Save.BlasterKillCarrion = true;
				Achievement.Notify(7, 1);
			}
			
			if ( 0 == Achievement.Data[9].CurrentCount
				&& 0 == GameSetting.SCDamageFromBoss ) {
				// Achievement 9 needs a zero count so far and zero boss damage recorded in
				// GameSetting.SCDamageFromBoss. Achievement 13 keeps counting until it reaches
				// 1000.
				Achievement.Notify(9, 1);
			}
			
			if ( Achievement.Data[13].CurrentCount < 1000 ) {
				Achievement.Notify(13, 1);
			}
			
			base.Destroy();
		}
		
		public override void OnPause() {
			base.OnPause();
		}
		
		public override void OnResume() {
			base.OnResume();
		}
		
		/// <summary>
		/// Releases and deletes the camera controller, removes the player-movement singleton, and
		/// removes the walls if Destroy has not already done so.
		/// </summary>
		public override void OnRemove() {
			base.OnRemove();
			CarrionCameraController.GetInstance(_core).TakeControl(false, false);
			CarrionCameraController.DeleteInstance();
			PlayerMovement.GetInstance().RemoveInstance();
			
			if(_wall != null) {
				CollisionData.RemoveRectangle(_wall[0]);
				CollisionData.RemoveRectangle(_wall[1]);
				_wall = null;
			}
		}
		
		/// <summary>
		/// Ignored while _enableReceiveDamage is false.
		/// </summary>
		public override void ReceiveDirectDamage(int damage) {
			if ( _enableReceiveDamage ) {
				base.ReceiveDirectDamage(damage);
			}
		}
		
		/// <summary>
		/// Returns false without calling the base while damage is refused.
		/// </summary>
		public override bool ReceivedDamage(int damage, float immortalTime, bool hitCount) {
			// when receive damage, if disable damage receive, return false directly
			if ( false == _enableReceiveDamage ) {
				return false;
			}
			return base.ReceivedDamage(damage,immortalTime, hitCount);
		}
		
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Adds two 8 by 96 collision rectangles centred at X 3224 and 3720, Y 432, kept in _wall
		/// for later removal.
		/// </summary>
		public void CreateWall() {
			_wall = new AxisAlignedRectangle[2];
			_wall[0] = new AxisAlignedRectangle(8, 96);
			_wall[0].Position = new Vector3(3224f, 432f, 0f);
			CollisionData.AddRectangle(_wall[0]);
			_wall[1] = new AxisAlignedRectangle(8, 96);
			_wall[1].Position = new Vector3(3720f, 432f, 0f);
			CollisionData.AddRectangle(_wall[1]);
		}
		
		/// <summary>
		/// Builds eleven hitboxes, six WeakPoint and five Guard, as closed polygons whose last
		/// point repeats the first, each attached to a named rig sprite. The fixed indices 0 to 10
		/// assume _partList is empty on entry, and the pairing with _savePartListDamage depends on
		/// this order.
		/// </summary>
		private void GeneratePartDefinition() {
			// head
			_partList.Add(new PartDefinition("Head", 1f, 1f, 20, PartType.WeakPoint));
			_partList[0].Part.Points = new Point[] {
				new Point(-20f,8f),
				new Point(-4f,16f),
				new Point(8f,16f),
				new Point(12f,8f),
				new Point(12f,-8f),
				new Point(8f,-16f),
				new Point(-4f,-16f),
				new Point(-20f,-8f),
				new Point(-20f,8f)
			};
			_partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("head_base_b1"), false);
			
			
			// common pod b1
			_partList.Add(new PartDefinition("Pod01", 1f, 1f, 15, PartType.WeakPoint));
			_partList[1].Part.Points = new Point[] {
				new Point(-16f,8f),
				new Point(8f,16f),
				new Point(16f,16f),
				new Point(16f,-16f),
				new Point(8f,-16f),
				new Point(-16f,-8f),
				new Point(-16f,8f)
			};
			_partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("common_pod_b1"), false);
			
			
			// common pod b2
			_partList.Add(new PartDefinition("Pod02", 1f, 1f, 10, PartType.WeakPoint));
			_partList[2].Part.Points = new Point[] {
				new Point(-16f,8f),
				new Point(8f,16f),
				new Point(16f,16f),
				new Point(16f,-16f),
				new Point(8f,-16f),
				new Point(-16f,-8f),
				new Point(-16f,8f)
			};
			_partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("common_pod_b2"), false);
			

			// common pod b5
			_partList.Add(new PartDefinition("Pod03", 1f, 1f, 10, PartType.WeakPoint));
			_partList[3].Part.Points = new Point[] {
				new Point(-16f,8f),
				new Point(8f,16f),
				new Point(16f,16f),
				new Point(16f,-16f),
				new Point(8f,-16f),
				new Point(-16f,-8f),
				new Point(-16f,8f)
			};
			_partList[3].Part.AttachTo(_spriteRig.BodySprites.FindByName("common_pod_b5"), false);
		
		
			// common pod b6
			_partList.Add(new PartDefinition("Pod04", 1f, 1f, 10, PartType.WeakPoint));
			_partList[4].Part.Points = new Point[] {
				new Point(-16f,8f),
				new Point(8f,16f),
				new Point(16f,16f),
				new Point(16f,-16f),
				new Point(8f,-16f),
				new Point(-16f,-8f),
				new Point(-16f,8f)
			};
			_partList[4].Part.AttachTo(_spriteRig.BodySprites.FindByName("common_pod_b6"), false);
			
			
			// common pod center b1
			_partList.Add(new PartDefinition("PodCenter", 1f, 1f, 10, PartType.WeakPoint));
			_partList[5].Part.Points = new Point[] {
				new Point(-20f, 12f),
            new Point(-12f, 20f),
            new Point(12f, 20f),
            new Point(20f, 12f),
            new Point(20f, -12f),
            new Point(12f, -20f),
            new Point(-12f, -20f),
            new Point(-20f, -12f),
            new Point(-20f, 12f)
			};
			_partList[5].Part.AttachTo(_spriteRig.BodySprites.FindByName("center_pod_b1"), false);
			

			// blade b3
			_partList.Add(new PartDefinition("BladeUpperRight", 1f, 1f, 20, PartType.Guard));
			_partList[6].Part.Points = new Point[] {
				new Point(-16f,2f),
				new Point(12f,2f),
				new Point(16f,-2f),
				new Point(-16f,-2f),
				new Point(-16f,2f)
			};
			_partList[6].Part.AttachTo(_spriteRig.BodySprites.FindByName("blade_b3"), false);
			
			
			// blade b4
			_partList.Add(new PartDefinition("BladeLowerRight", 1f, 1f, 10, PartType.Guard));
			_partList[7].Part.Points = new Point[] {
				new Point(-16f,2f),
				new Point(12f,2f),
				new Point(16f,-2f),
				new Point(-16f,-2f),
				new Point(-16f,2f)
			};
			_partList[7].Part.AttachTo(_spriteRig.BodySprites.FindByName("blade_b4"), false);
			
			// blade b6
			_partList.Add(new PartDefinition("BladeLowerLeft", 1f, 1f, 10, PartType.Guard));
			_partList[8].Part.Points = new Point[] {
				new Point(-16f,2f),
				new Point(16f,2f),
				new Point(12f,-2f),
				new Point(-16f,-2f),
				new Point(-16f,2f)
			};
			_partList[8].Part.AttachTo(_spriteRig.BodySprites.FindByName("blade_b6"), false);
			
			// blade b7
			_partList.Add(new PartDefinition("BladeUpperLeft", 1f, 1f, 10, PartType.Guard));
			_partList[9].Part.Points = new Point[] {
				new Point(-16f,2f),
				new Point(16f,2f),
				new Point(12f,-2f),
				new Point(-16f,-2f),
				new Point(-16f,2f)
			};
			_partList[9].Part.AttachTo(_spriteRig.BodySprites.FindByName("blade_b7"), false);
			
			// tail
			_partList.Add(new PartDefinition("BladeTail", 1f, 1f, 10, PartType.Guard));
			_partList[10].Part.Points = new Point[] {
				new Point(-16f,8f),
				new Point(48f,2f),
				new Point(48f,-2f),
				new Point(-16f,-8f),
				new Point(-16f,8f)
			};
			_partList[10].Part.AttachTo(_spriteRig.BodySprites.FindByName("tail_b1"), false);
			
			// store body parts' damage
			_savePartListDamage = new List<int>();
			// Snapshot taken after all parts exist; it has to stay last so every part is captured.
			for(int index=0; index<_partList.Count; index++) _savePartListDamage.Add(_partList[index].Damage);
		}
		
		/// <summary>
		/// Picks a fixed combo for each health band. Above 50 percent it cycles four kamikaze and
		/// tail actions, from 20 to 50 percent three spawn and tail actions, and above 0 up to 20
		/// percent four kamikaze and laser actions. The three ranges do not overlap, so at most one
		/// block runs per call.
		/// </summary>
		private void CarrionAttackByComboStep() {
			float hpPercentage = ((float)_hp) / ((float)_hpMax) * 100f;
			if(hpPercentage <= 100 && hpPercentage > 50) {
				switch(_comboStep) {
				case 0:
					_core.ProcessComboAction(CarrionComboAction.Kamikaze_L, 4, Direction.Left);
					break;
				case 1:
					_core.ProcessComboAction(CarrionComboAction.Kamikaze_R, 0, Direction.Right);
					break;
				case 2:
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 3, Direction.Left);
					break;
				case 3:
					_core.ProcessComboAction(CarrionComboAction.TailAttack_R, 1, Direction.Right);
					break;
				}
				_comboStep = (_comboStep+1)%4;
			}
			if(hpPercentage <= 50 && hpPercentage > 20) {
				switch(_comboStep) {
				case 0:
					_core.ProcessComboAction(CarrionComboAction.SpawnEnemy_L, 2, Direction.Left);
					break;
				case 1:
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 3, Direction.Left);
					break;
				case 2:
					_core.ProcessComboAction(CarrionComboAction.TailAttack_R, 1, Direction.Right);
					break;
				}
				// The step advances even with no matching case; a step of 3 carried into this band
				// queues nothing and becomes 1.
				_comboStep = (_comboStep+1)%3;
			}
			if(hpPercentage <= 20 && hpPercentage > 0) {
				switch(_comboStep) {
				case 0:
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_L, 1, Direction.Left);
					break;
				case 1:
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_R, 3, Direction.Right);
					break;
				case 2:
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 3, Direction.Left);
					break;
				case 3:
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_R, 1, Direction.Right);
					break;
				}
				_comboStep = (_comboStep+1)%4;
			}
		}
		
		/// <summary>
		/// Chooses an attack from the player's position, with the core giving the attack slot and
		/// the player's side of it. Above 50 percent, six steps alternate tail and move attacks,
		/// then two kamikaze runs. From 20 to 50 percent a spawn on the player's side is added. At
		/// or under 20 percent, two move attacks and a laser follow fixed X bands.
		/// </summary>
		private void CarrionNormalAttack() {
			float hpPercentage = ((float)_hp) / ((float)_hpMax) * 100f;
			Player player = GameSetting.CurrentPlayer;
			int index = _core.GetProperAttackMoveslot(player.Position);
			Direction side = _core.GetSideRefToMoveSlot(index, player.Position);
			
			if ( hpPercentage <= 100 && hpPercentage > 50 ) {
				switch(_comboStep) {
				case 0:
					TailAttack(index, side);
					break;
				case 1:
					MoveAttack(index, side);
					break;
				case 2:
					TailAttack(index, side);
					break;
				case 3:
					MoveAttack(index, side);
					break;
				case 4:
					_core.ProcessComboAction(CarrionComboAction.Kamikaze_R, 0, Direction.Right);
					break;
				case 5:
					_core.ProcessComboAction(CarrionComboAction.Kamikaze_L, 4, Direction.Left);
					break;
				}
				_comboStep = (_comboStep+1)%6;
			}
			else if ( hpPercentage <= 50 && hpPercentage > 20 ) {
				switch(_comboStep) {
				case 0:
					TailAttack(index, side);
					break;
				case 1:
					MoveAttack(index, side);
					break;
				case 2:
					if ( side == Direction.Left )
						_core.ProcessComboAction(CarrionComboAction.SpawnEnemy_L, 2, Direction.Left);
					else
						_core.ProcessComboAction(CarrionComboAction.SpawnEnemy_R, 2, Direction.Right);
					break;
				}
				// Entering this band with a step of 3, 4 or 5 left from the six-step band queues
				// no action on that call and leaves the step at 1, 2 or 0.
				_comboStep = (_comboStep+1)%3;
			}
			else if(hpPercentage <= 20 && hpPercentage > 0) {
				switch(_comboStep) {
				case 0:
					// The slot comes from the player's X band. For example, X 3400 lies in [3392,
					// 3496) and gives MoveAttack(1, Right); outside 3320 to 3632 nothing is
					// chosen.
					if ( player.Position.X < 3392f && player.Position.X >= 3320f )
						MoveAttack(2, Direction.Left);
					else if ( player.Position.X < 3496f && player.Position.X >= 3392f )
						MoveAttack(1, Direction.Right);
					else if ( player.Position.X < 3560f && player.Position.X >= 3496f )
						MoveAttack(3, Direction.Left);
					else if ( player.Position.X < 3632f && player.Position.X >= 3560f )
						MoveAttack(2, Direction.Right);
					break;
				case 1:
					if ( player.Position.X < 3392f && player.Position.X >= 3320f )
						MoveAttack(2, Direction.Left);
					else if ( player.Position.X < 3496f && player.Position.X >= 3392f )
						MoveAttack(1, Direction.Right);
					else if ( player.Position.X < 3560f && player.Position.X >= 3496f )
						MoveAttack(3, Direction.Left);
					else if ( player.Position.X < 3632f && player.Position.X >= 3560f )
						MoveAttack(2, Direction.Right);
					break;
				case 2:
					if ( player.Position.X < 3496f && player.Position.X >= 3320f )
						LaserAttack(3, Direction.Left);
					else if ( player.Position.X < 3632f && player.Position.X >= 3496f )
						LaserAttack(1, Direction.Right);
					break;
				}
				_comboStep = (_comboStep+1)%3;
			}
		}
		
		/// <summary>
		/// Maps an attack slot 0 to 4 and the player's side of it to a core action, passing on an
		/// int and a Direction. Slot 4 with the player on the right maps to KamikazeMini_L instead
		/// of a tail attack.
		/// </summary>
		private void TailAttack(int moveSlot, Direction playerSideRefToMoveslot) {
			switch(moveSlot) {
			case 0:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 1, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 2, Direction.Left);
				break;
			case 1:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 2, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_R, 0, Direction.Right);
				break;
			case 2:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 3, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 4, Direction.Left);
				break;
			case 3:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 4, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_R, 2, Direction.Right);
				break;
			case 4:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_R, 2, Direction.Right);
				else if(playerSideRefToMoveslot == Direction.Right) // be careful of modifying
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_L, 2, Direction.Left);
				break;
			}
		}
		
		/// <summary>
		/// Same slot-and-side mapping for moving attacks, mostly KamikazeMini on the player's side.
		/// Slot 0 left and slot 4 right fall back to tail attacks.
		/// </summary>
		private void MoveAttack(int moveSlot, Direction playerSideRefToMoveslot) {
			switch(moveSlot) {
			case 0:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_L, 1, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_L, 1, Direction.Left);
				break;
			case 1:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_L, 1, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_R, 1, Direction.Right);
				break;
			case 2:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_L, 2, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_R, 2, Direction.Right);
				break;
			case 3:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_L, 3, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_R, 3, Direction.Right);
				break;
			case 4:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.KamikazeMini_R, 3, Direction.Right);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.TailAttack_R, 3, Direction.Right);
				break;
			}
		}
		
		/// <summary>
		/// Laser version of the mapping. CarrionNormalAttack calls it only with slot 3 facing left
		/// or slot 1 facing right, which pass through unchanged.
		/// </summary>
		private void LaserAttack(int moveSlot, Direction playerSideRefToMoveslot) {
			switch(moveSlot) {
			case 0:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 1, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 3, Direction.Left);
				break;
			case 1:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 1, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_R, 1, Direction.Right);
				break;
			case 2:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_R, 1, Direction.Right);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 3, Direction.Left);
				break;
			case 3:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 3, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_R, 3, Direction.Right);
				break;
			case 4:
				if(playerSideRefToMoveslot == Direction.Left)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_L, 4, Direction.Left);
				else if(playerSideRefToMoveslot == Direction.Right)
					_core.ProcessComboAction(CarrionComboAction.LaserAttack_R, 4, Direction.Right);
				break;
			}
		}
		
		/// <summary>
		/// Swallow attack aimed at the player's slot. Slots 0 to 2 use Swellow_R passed with Left,
		/// and slots 3 and 4 use Swellow_L passed with Right. Part damage is zeroed, the player's
		/// level collision is restored and input is held off; the flag is cleared so the next
		/// Analyze returns to normal attacks.
		/// </summary>
		private void CarrionSwellow() {
			EnableBodyDamage = false;
			GameSetting.CurrentPlayer.CollideWithLevel = true;
			GameSetting.CurrentPlayer.CanReceiveInput = false;
			int moveSlotFromPlayer = _core.GetMoveSlotFromActualPosition(GameSetting.CurrentPlayer.RootSprite.Position);
			switch(moveSlotFromPlayer) {
			case 0:
				_core.ProcessComboAction(CarrionComboAction.Swellow_R, 0, Direction.Left);
				break;
			case 1:
				_core.ProcessComboAction(CarrionComboAction.Swellow_R, 1, Direction.Left);
				break;
			case 2:
				_core.ProcessComboAction(CarrionComboAction.Swellow_R, 2, Direction.Left);
				break;
			case 3:
				_core.ProcessComboAction(CarrionComboAction.Swellow_L, 3, Direction.Right);
				break;
			case 4:
				_core.ProcessComboAction(CarrionComboAction.Swellow_L, 4, Direction.Right);
				break;
			}
			_swallowFlag = false;
		}
		
		/// <summary>
		/// Relies on _savePartListDamage having one entry per part, in the same order.
		/// </summary>
		private void RestoreBodyDamage() {
			for(int i = 0; i < _partList.Count; i++)
				_partList[i].Damage = _savePartListDamage[i];
		}
		
		/// <summary>
		/// True when the player's root is below Y 384 and the player is standing on ground.
		/// </summary>
		private bool PlayerOnUnderground() {
			return
				GameSetting.CurrentPlayer.SpriteRig.Root.Position.Y < _stuckOnGroundYThreshold 
				&& GameSetting.CurrentPlayer.IsOnGround;
		}
		
		/// <summary>
		/// Frees a stuck player with a scripted jump to the slot under them, offset 28 units (14*2)
		/// toward the chosen side, with the apex a quarter of the way across and 90 units up. With
		/// the player at X 3400 and that slot at 3424, offset right, the target is 3452 and the
		/// apex X is 3400 + 52 / 4 = 3413. Edge slots point inward, as do slots 1 and 3 at or under
		/// 20 percent; otherwise the facing decides, and held left or right keys can change it.
		/// </summary>
		private void PlayerJumpFromObstruct() {
			Vector3 offset = Vector3.Left;
			float yDistance = 90f;
			Vector3 playerLocation = GameSetting.CurrentPlayer.RootSprite.Position;
			Vector3 target = Vector3.Zero;
			Vector3 tween = Vector3.Zero;
			int moveSlot = _core.GetMoveSlotFromActualPosition(playerLocation);
			Vector3 targetMoveSlotLocation = _core.GetActualPositionFromMoveSlot(moveSlot);
			float distance = 14*2f;
			
			if ( InputControlBinder.KeyHold(TrashmanControl.Left) ) {
				GameSetting.CurrentPlayer.FaceDirection = Direction.Left;
			}
			if ( InputControlBinder.KeyHold(TrashmanControl.Right) ) {
				GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
			}
			
			if ( moveSlot == 0 ) {
				GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
				offset = Vector3.Right;
			}
			else if ( moveSlot == 1 ||
				moveSlot == 2 ||
				moveSlot == 3) {
				if ( moveSlot == 1 && 
					(_hp/(float)_hpMax)*100f <= 20f ) {
					offset = Vector3.Right;
					GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
				}
				else if ( moveSlot == 3 && 
					(_hp/(float)_hpMax)*100f <= 20f ) {
					offset = Vector3.Left;
					GameSetting.CurrentPlayer.FaceDirection = Direction.Left;
				}
				else {
					if ( GameSetting.CurrentPlayer.FaceDirection == Direction.Left ) {
						offset = Vector3.Left;
					}
					else {
						offset = Vector3.Right;
					}
				}
				
			
			}
			else if ( moveSlot == 4 ) {
				GameSetting.CurrentPlayer.FaceDirection = Direction.Left;
				offset = Vector3.Left;
			}
			
			target = targetMoveSlotLocation + offset * distance;
			tween = playerLocation + new Vector3((target.X-playerLocation.X)/4f,0f,0f)
				+ yDistance * Vector3.Up;
			
			PlayerMovement.GetInstance().Jump(playerLocation, target, tween, 1f, true);
			
			// call this when carrion is not cdashable
			EnableBodyDamage = true;
			_playerStuckFlag = false;
			
			// Covers a player who was stuck when the right wall dropped, so the special-move
			// prompt skipped then is shown now.
			if ( _state == CarrionState.Wait && _waitStateSubState == 3 ) {
				StartWaitingForValkyl();
			}
		}
		
		/// <summary>
		/// Failure callback of the stuck prompt. Outside Wait and above 20 percent it stops the
		/// player sinking, zeroes part damage and arms the swallow for the next Analyze. At or
		/// under 20 percent, or in Wait, it shows the prompt again; in any other state it does
		/// nothing.
		/// </summary>
		private void RushJumpFail() {
			switch(_state) {
			case CarrionState.OpenScene:
			case CarrionState.Analyze:
			case CarrionState.Attack:
				GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = 0;
				GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0;
				if ( (_hp/(float)_hpMax)*100f > 20f ) {
					EnableBodyDamage = false;
					_swallowFlag = true;
				}
				else {
					FinishingButtonUI.GetInstance().Show(
						ControlOptionUI.MovementAndCombatInput[5], TrashmanControl.Jump,FinishMoveType.Rush,PlayerJumpFromObstruct,
						RushJumpFail,
						_playerStuckSurviveTime);
				}
				break;
			case CarrionState.Wait:
				GameSetting.CurrentPlayer.SpriteRig.Root.YAcceleration = 0;
				GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 0;
				FinishingButtonUI.GetInstance().Show(
					ControlOptionUI.MovementAndCombatInput[5], TrashmanControl.Jump,FinishMoveType.Rush,PlayerJumpFromObstruct,
					RushJumpFail,
					_playerStuckSurviveTime);
				break;
			}
		}
		
		/// <summary>
		/// Re-enables input and shows the special-move prompt as a Push type, with InvokeValkyl on
		/// success, no failure callback and -1 for the time.
		/// </summary>
		private void StartWaitingForValkyl() {
			// do normal stuff for wait state
			InputControlBinder.Enabled = true;
			
			FinishingButtonUI.GetInstance().Show(
				ControlOptionUI.MovementAndCombatInput[8],
				TrashmanControl.SpecialMove, 
				FinishMoveType.Push,
				InvokeValkyl,
				null,
				-1f);
		}
		
		/// <summary>
		/// Success callback of that prompt. It switches to sub-state 4 at sub-step 0, freezes the
		/// player in a non-cycling pose, drains the resource, fires the cannon effect and widens
		/// the hitbox to 168 by 56 at (3476, 368).
		/// </summary>
		private void InvokeValkyl() {
			_waitStateSubState = 4;
			
			GameSetting.CurrentPlayer.EnableFSM = false;
			GameSetting.CurrentPlayer.SpriteRig.SetPose("瓦尔雨");
			GameSetting.CurrentPlayer.CanReceiveInput = false;
			GameSetting.CurrentPlayer.RootSprite.YAcceleration = 0f;
			GameSetting.CurrentPlayer.RootSprite.Velocity = Vector3.Zero;
			GameSetting.CurrentPlayer.SpriteRig.Cycle = false;
			GameSetting.CurrentPlayer.ResetFire();
			GameSetting.CurrentPlayer.DrainSP();
			_waitStateSubStateSubStep = 0;
			
			OnceEmitParticlePool.Instance.Emit(
					ref GameSetting.CurrentPlayer.RootSprite.Position, Direction.None, "ares_valkyl");
			AudioManager.PlaySound("cannon");
			
			_core.CarrionBoundingPolygon.Points = new Point[] {
					new Point(-42f*2,32f),
					new Point(42f*2,32f),
					new Point(42f*2,-24f),
					new Point(-42f*2,-24f),
					new Point(-42f*2,32f)
				};
			_core.CarrionBoundingPolygonRelLocation = 
				new Vector3(
					3476f, 
					23*16f,
					0f
				);
		}
		
		/// <summary>
		/// Only assigns the state; no entry or exit work runs on a change.
		/// </summary>
		private void ChangeState(CarrionState newState) {
			_state = newState;
		}
		
		/// <summary>
		/// Starts, once, a tween that walks the player right to X 3448 at 50 units per second (2 s
		/// from X 3348) and then calls ForcePlayerJump. Player movement advances at a tenth of
		/// frame time here, while the tweener updates on every call.
		/// </summary>
		private void MovePlayerToExit() {
			Vector3 position = GameSetting.CurrentPlayer.RootSprite.Position;
			float playerXRunSpeed = 50f;
			if ( false == _forcePlayerRunning && false == _forcePlayerJumping && position.X < 3456f ) {
				_forcePlayerRunning = true;
				GameSetting.CurrentPlayer.EnableFSM = false;
				GameSetting.CurrentPlayer.Cycle = true;
				GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
				_core.CarrionCorePlayerTweener.Tween(
					GameSetting.CurrentPlayer,
					new string[] { "Position", "PlayedAnimation" },
					new Object[] { 
						new Vector3(3448f, position.Y, position.Z), 
						"run_idle" 
					},
					0f,
					(3448f-position.X)/playerXRunSpeed,
					ForcePlayerJump
				);
			}
			PlayerMovement.GetInstance().Update(TimeManager.SecondDifference*0.1f);
			_core.CarrionCorePlayerTweener.Update();
		}
		
		/// <summary>
		/// Added in death step 6. After the exit jump it gives control back and locks the camera on
		/// the exit area.
		/// </summary>
		private void Carrion_onEndJumping() {
			GameSetting.CurrentPlayer.EnableFSM = true;
			_forcePlayerRunning = false;
			_forcePlayerJumping = false;
			InputControlBinder.Enabled = true;
			GameSetting.ActiveCamera.LockCamera(new Rectangle(3496, 344, 296, 144), true, false, 0.5f, 170);
		}
		
		/// <summary>
		/// Jumps 72 units right with the apex 30 right and 72 up. From the tween end at 3448 it
		/// lands at 3520, past the 3456 test in death step 7.
		/// </summary>
		private void ForcePlayerJump(object[] args) {
			_forcePlayerRunning = false;
			_forcePlayerJumping = true;
			Vector3 playerPosition = GameSetting.CurrentPlayer.RootSprite.Position;
			PlayerMovement.GetInstance().Jump(
				playerPosition,
				playerPosition+72f*Vector3.Right,
				playerPosition+30f*Vector3.Right+72f*Vector3.Up,
				1f,
				false
			);
		}
		
		/// <summary>
		/// Adds two platforms at X 3696 and 3748, Y 388, each with collision, a model and a
		/// drawable batch; their sizes are 32 by 12 and 20 by 12 as passed to the constructor.
		/// </summary>
		private void DropStageBlock() {
			CarrionStageBlock candidate = new CarrionStageBlock(new Vector2(32f,12f),"DropBossStageBlock1");
			Vector3 position = new Vector3(3696f,388f,-2f);
			candidate.Create(ref position, false);
			CollisionData.AddRectangle(candidate);
			candidate.AttachModel("Content/LVL/GRP/Model/SM_platform_8x3");
			SpriteManager.AddDrawableBatch(candidate);
			candidate.Model.RelativeY = 0f;
			
			candidate = new CarrionStageBlock(new Vector2(20f,12f),"DropBossStageBlock2");
			position.X = 3748f;
			candidate.Create(ref position, false);
			CollisionData.AddRectangle(candidate);
			candidate.AttachModel("Content/LVL/GRP/Model/SM_platform_5x3");
			SpriteManager.AddDrawableBatch(candidate);
			candidate.Model.RelativeY = 0f;
		}
		
		#endregion
		
		#endregion
	}
}

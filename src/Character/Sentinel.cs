/*
 * Runs a three-phase boss fight as a per-frame state machine. ProceedAI switches on _state, then
 * on _subState inside each phase, and on _thousandTailState for the last attack, moving poses,
 * timers and positions inside an arena bounded by walls at X 1800 and 1960 with the floor snapped
 * near Y 120. LoadPrototype must run before Init, because Init clones the static prototype it
 * fills. OnRegister then builds the camera polygons and starts a scripted intro timed by
 * _actionTime. Dropping to 65% and 35% of 2000 health moves the fight through a transition state
 * into the next phase, and Destroy hands control to DeadUpdate, which plays a timed defeat
 * sequence on _actionTime and then _dieTime. The states share _actionTime as a reusable countdown,
 * the dynamic camera's focus polygon list, and global player, input and time-scale settings that
 * many steps switch off and must switch back on.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using Trashman.AssetLoader.Prototype;
using FlatRedBall.ManagedSpriteGroups;
using Trashman.ParticleEffects;
using Trashman.Collision;
using FlatRedBall.Graphics.Particle;
using Microsoft.Xna.Framework;
using Trashman.Weapons;
using FlatRedBall.Audio;
using Trashman.Common;
using Trashman.Level;
using FlatRedBall.Input;
using FlatRedBall.Math.Geometry;
using Trashman.UI;
using Trashman.Profile;
using FlatRedBall.Graphics.Animation;
using Trashman.Cinematic;
using X10.FRB;
using FlatRedBall.Graphics;
using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Character
{
    /// <summary>
    /// Fields such as _hp, _partList, _moveSpeed, _faceDirection, _invulnerable and
    /// _playerTouchDamage are declared in Boss, and the state code below reads and writes them
    /// directly every frame.
    /// </summary>
    public class Sentinel : Boss
    {
        /// <summary>
        /// The fight runs Opening, Phase1, ChangePhase1, Phase2, ChangePhase2, Phase3. A transition
        /// state advances to the next phase only when its landing_decloak chain ends with the boss
        /// back on the stage floor.
        /// </summary>
        protected enum SentinelState { Opening, Phase1, Phase2, Phase3, ChangePhase1, ChangePhase2 };
        /// <summary>
        /// Idle is the decision point in every phase. Phase1 chooses between GroundRolling and
        /// UppercutNValley, Phase2 between RandomCrescent and TailStrike, and Phase3 between
        /// BerserkRolling and ThousandTail. A phase change starts only from Idle, so _subState is
        /// already Idle when the next phase begins.
        /// </summary>
        protected enum SentinelSubState { Idle, GroundRolling, UppercutNValley, RandomCrescent, TailStrike, BerserkRolling, ThousandTail };
        /// <summary>
        /// Steps of the ThousandTail attack. PowerUp and SpinOut set up six clones, and Charge
        /// dashes out from clone positions. After that, either Grab and Strike run, or Counter runs
        /// once OnGrabCounterSuccess fires. BackToIdle waits for the current chain to end.
        /// </summary>
        protected enum ThousandTailState { PowerUp, SpinOut, Charge, Grab, Strike, Counter, BackToIdle };
        /// <summary>
        /// Assigned from outside. Both transition states search its Platform list for a place to
        /// roar from, so it has to be set before a phase change starts.
        /// </summary>
        public static BackgroundContinuousFloatingPlatform BackgroundPlatform;
        /// <summary>
        /// Shared by every Sentinel. LoadPrototype fills it, and Init clones it when an instance
        /// has no rig yet.
        /// </summary>
        static SpriteRig _prototype;
        /// <summary>
        /// Static rig that DeadUpdate builds as a retextured clone of the player's rig. OnRemove
        /// destroys it and removes _waveEmitter along with it.
        /// </summary>
        public static SpriteRig _tarus;
        protected SentinelState _state;
        protected SentinelSubState _subState;
        protected ThousandTailState _thousandTailState;
        /// <summary>
        /// The four spine sprites, collected in Init so they can be shown or hidden together. They
        /// are hidden during the intro and the uppercut, and shown while a transition roar plays.
        /// </summary>
        protected SpriteList _spline;
        /// <summary>
        /// General countdown reused by almost every state and by DeadUpdate. Its sign matters in
        /// places: in UppercutNValley a positive value means a fade-out and a negative one a
        /// fade-in, and in DeadUpdate positive, negative and zero select three different stages.
        /// </summary>
        protected float _actionTime;
        /// <summary>
        /// Interval timer for the shots the intro script makes the player fire.
        /// </summary>
        protected float _playerShotTime;
        /// <summary>
        /// RotationZVelocity stored by OnPause and restored by OnResume.
        /// </summary>
        protected float _savedRolZVelo;
        /// <summary>
        /// Seconds left in the current straight-line dash of the Charge and Grab steps. The timed
        /// stop runs when it reaches zero.
        /// </summary>
        protected float _chargeTime;
        /// <summary>
        /// Drives the pulsing tint while invulnerable. It falls from 1 to 0, jumps to -1, climbs
        /// back to 0 and jumps to 1, so its absolute value repeats a ramp from 1 down to 0.
        /// </summary>
        protected float _invincibleTime;
        /// <summary>
        /// Counts down to the next shadow wave in TailStrike. A value at or below zero means no
        /// wave is pending, and _waveCount stops the series after six.
        /// </summary>
        protected float _waveTime;
        /// <summary>
        /// Created when the intro ends. Every phase calls its Update, and adding or removing
        /// polygons in its _focusBoundingPolygons list changes what it keeps in view.
        /// </summary>
        protected DynamicBoundingCameraController _dynamicCam;
        /// <summary>
        /// _playerBound follows the player's root sprite and _bossBound follows the boss root,
        /// while _stageBound stays at a fixed point. Attacks that use the whole arena swap
        /// _bossBound for _stageBound in the camera focus list and swap them back afterwards.
        /// </summary>
        protected Polygon _playerBound;
        protected Polygon _bossBound;
        protected Polygon _stageBound;
        protected Polygon _grabCheck;
        /// <summary>
        /// Flips each time the boss touches down in GroundRolling: false before the launch hop,
        /// true while rolling on the ground, and false again after the end hop. It also selects the
        /// landing height: 116 for the landing that starts the roll, 120 for the landing that ends
        /// it.
        /// </summary>
        protected bool _rolling;
        /// <summary>
        /// Has two uses. In UppercutNValley it records that the uppercut caught the player. In the
        /// PowerUp step it is cleared and then set once, so the two walls are created only one
        /// time.
        /// </summary>
        protected bool _uppercutHit;
        /// <summary>
        /// Set when the thrown player first touches the ground in the Strike step, so the landing
        /// damage and effects happen only once.
        /// </summary>
        protected bool _impacted;
        /// <summary>
        /// True while the invulnerability tint is applied, so ProceedAI restores the saved colours
        /// only once after invulnerability ends.
        /// </summary>
        protected bool _colorSet;
        protected bool _savedAnimate;
        /// <summary>
        /// Counts wall bounces in the current GroundRolling attack. It can start at -1, which
        /// leaves the first bounce out of the count.
        /// </summary>
        protected int _rollingCount;
        /// <summary>
        /// Counts consecutive rolling attacks in Phase1, and counts again in Phase3 after being
        /// reset to 0 when that phase begins. A value of 2 forces the other attack.
        /// </summary>
        protected int _rollingChainCount;
        /// <summary>
        /// Number of teleports finished in RandomCrescent. The third one ends the attack.
        /// </summary>
        protected int _crescentCount;
        /// <summary>
        /// Counts consecutive TailStrike attacks in Phase2. A value of 2 forces RandomCrescent.
        /// </summary>
        protected int _tailChainCount;
        protected int _currentIllusIndex;
        protected int _waveCount;
        /// <summary>
        /// X position that fades jitter around. Each frame the root steps from the centre to one
        /// side, then to the other side, then back, with an amplitude that depends on the fade
        /// time.
        /// </summary>
        protected float _cloakingCenterX;
        /// <summary>
        /// Clones of the boss rig created by SpinOut. They are updated by hand in ProceedAI and
        /// PausedUpdate, used up one at a time in Charge, and destroyed on grab, removal or defeat.
        /// </summary>
        protected List<SpriteRig> _illusion;
        /// <summary>
        /// The pair of walls created in PowerUp at X 1816 and 1944. They are destroyed on a grab,
        /// when Charge runs out of clones, or in Destroy.
        /// </summary>
        protected SentinelShadowWall[] _wall;
        /// <summary>
        /// Target for each of the six clones, indexed by spawn order. X and Y are positions, and Z
        /// holds the final RotationZ, not a depth. Every target lies on a bound the SpinOut loop
        /// checks (X 1800 or 1960, or Y 232), which is how a clone's arrival is detected.
        /// </summary>
        protected static Vector3[] IllusionTargetPosition = new Vector3[6]{new Vector3(1832f, 232f, -(float)(Math.PI/2)), new Vector3(1960f, 152f, (float)(Math.PI/2)), 
            new Vector3(1800f, 144f, -(float)(Math.PI/2)), new Vector3(1960f, 200f, (float)(Math.PI)), new Vector3(1800f, 192f, -(float)(Math.PI/2)), new Vector3(1928f, 232f, (float)(Math.PI/2))};
        /// <summary>
        /// Weapon sprite that DeadUpdate attaches to the weapon socket of _tarus.
        /// AcquireWaveEmitter passes it to the director.
        /// </summary>
        protected Sprite _waveEmitter;
        /// <summary>
        /// Kept so the roll sound can be stopped when a ground roll ends.
        /// </summary>
        protected FlatRedBall.Audio.Sound _rollSound;

        /// <summary>
        /// Builds the shared rig and registers each particle effect by name with the once-emit and
        /// timed-emit pools. The names passed to Emit and Summon elsewhere in this class must match
        /// these keys.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = (new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_boss_lv3_sentinel()).ParseSpriteRig("PlayScreen");
            OnceEmitParticlePool.Instance.LoadParticle(@"Boss_sentinel_cloak", new X10.Trashman.AssetLoader.Content.EMX.ONC.EmitterBoss_sentinel_cloak());
            OnceEmitParticlePool.Instance.LoadParticle(@"Boss_sentinel_decloak", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterboss_sentinel_decloak());
            OnceEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_blast", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterboss_sentinel_blast());
            OnceEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_wave", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterboss_sentinel_wave());
            OnceEmitParticlePool.Instance.LoadParticle(@"Boss_sentinel_smash", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterboss_sentinel_smash());
            OnceEmitParticlePool.Instance.LoadParticle(@"ares_landing_impact", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterares_landing_impact());
            TimedEmitParticlePool.Instance.LoadParticle(@"break", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterbreak(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_wall", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterboss_sentinel_wall(), 2);
            TimedEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_shot", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterboss_sentinel_shot(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_charge_shot", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterboss_sentinel_charge_shot(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_shock", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterboss_sentinel_shock(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(@"boss_sentinel_charge", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterboss_sentinel_charge(), 1);
            _prototype.Name = @"哨兵";
            return _prototype;
        }

        /// <summary>
        /// Returns a blank Sentinel with nothing copied. The new instance gets its rig from the
        /// shared prototype when Init runs.
        /// </summary>
        public override object Clone()
        {
            return new Sentinel();
        }

        /// <summary>
        /// Sets health to 2000 and builds the hit parts. The order of _partList matters: indices 0
        /// to 5 are weak points (body, head, legs, arms) and 6 to 10 are tail guards. ProceedAI
        /// uses them by index: 4 and 5 for the uppercut hit test, 5 for the grab and the shot
        /// origin, and 6 to 10 for the tail slam.
        /// </summary>
        public override void Init()
        {
            // base.Init runs first, so any value below that the base also sets ends up with the
            // value given here.
            base.Init();
            _hp = 2000;
            _hpMax = 2000;
            // An existing rig is kept, so only the first Init of an instance clones the prototype.
            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }
            _partList.Add(new PartDefinition("Body", 5.2f, 6.6f, 20, PartType.WeakPoint));
            _partList.Add(new PartDefinition("Head", 8f, 4f, 20, PartType.WeakPoint));
            _partList.Add(new PartDefinition("FrontLeg", 4.8f, 11f, 15, PartType.WeakPoint));
            _partList.Add(new PartDefinition("BackLeg", 4.8f, 11f, 15, PartType.WeakPoint));
            _partList.Add(new PartDefinition("FrontArm", 2.4f, 7f, 15, PartType.WeakPoint));
            _partList.Add(new PartDefinition("BackArm", 2.4f, 7f, 15, PartType.WeakPoint));
            _partList.Add(new PartDefinition("Tail1", 6.4f, 5f, 20, PartType.Guard));
            _partList.Add(new PartDefinition("Tail2", 5.6f, 3.8f, 20, PartType.Guard));
            _partList.Add(new PartDefinition("Tail3", 4f, 2.8f, 20, PartType.Guard));
            _partList.Add(new PartDefinition("Tail4", 1.6f, 2.8f, 20, PartType.Guard));
            _partList.Add(new PartDefinition("Tail5", 1.4f, 2f, 20, PartType.Guard));
            // Each part is attached to a named body sprite with a local offset and turn, so it
            // follows that bone as poses play.
            _partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_butt1_b"), false);
            _partList[0].Part.RelativeX = -2f;
            _partList[0].Part.RelativeRotationZ = .7f;
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_chest1_b"), false);
            _partList[1].Part.RelativeX = -1.2f;
            _partList[1].Part.RelativeRotationZ = .7f;
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_thigh1_b"), false);
            _partList[2].Part.RelativeY = -1.4f;
            _partList[3].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_thigh1_b1"), false);
            _partList[3].Part.RelativeY = -1.4f;
            _partList[4].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_arm1_b"), false);
            _partList[4].Part.RelativeY = -2.4f;
            _partList[4].Part.RelativeX = -2f;
            _partList[4].Part.RelativeRotationZ = 5.44f;
            _partList[5].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_arm1_b1"), false);
            _partList[5].Part.RelativeY = -2.4f;
            _partList[5].Part.RelativeX = -2f;
            _partList[5].Part.RelativeRotationZ = 5.44f;
            _partList[6].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_tail_upper1_b"), false);
            _partList[7].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_tail_upper2_b"), false);
            _partList[8].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_tail_upper3_b"), false);
            _partList[9].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_tail1_b"), false);
            _partList[10].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_sentinel_tail2_b"), false);
            _spline = new SpriteList();
            _spline.Add(_spriteRig.BodySprites.FindByName("enm_sentinel_spine1_b"));
            _spline.Add(_spriteRig.BodySprites.FindByName("enm_sentinel_spine2_b"));
            _spline.Add(_spriteRig.BodySprites.FindByName("enm_sentinel_spine3_b"));
            _spline.Add(_spriteRig.BodySprites.FindByName("enm_sentinel_spine4_b"));
            _spriteRig.ScaleBy(2f);
            // The root serves as the weak point. Level collision is off and flying is on, because
            // ProceedAI drives vertical motion itself and snaps the boss to fixed floor heights.
            _weakPoint = _spriteRig.Root;
            _collideWithLevel = false;
            _hasDeadAnimation = false;
            _canFly = true;
        }

        /// <summary>
        /// Puts the boss into its intro state: hidden, frozen on frame 1.54 of midair_decloak,
        /// invulnerable and harmless to touch, with _actionTime at 7 for the scripted countdown in
        /// ProceedAI. It also creates the three camera polygons, each added to ShapeManager here
        /// and removed in OnRemove.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            // The intro reapplies this frozen midair_decloak frame at 1.54 each time it shows the
            // boss in the air.
            _spriteRig.SetPose("midair_decloak", 1.54f);
            _spriteRig.Root.Position = new Vector3(1832f, 160f, 0f);
            _spriteRig.Animate = false;
            _spriteRig.Cycle = false;
            _spriteRig.Visible = false;
            _state = SentinelState.Opening;
            _invulnerable = true;
            _playerTouchDamage = false;
            _actionTime = 7f;
            // _playerBound rides on the player's root sprite so the camera can frame the player.
            // Like the other two polygons, it stays invisible.
            _playerBound = Polygon.CreateRectangle(24, 24);
            ShapeManager.AddPolygon(_playerBound);
            _playerBound.Visible = false;
            _playerBound.AttachTo(GameSetting.CurrentPlayer.RootSprite, false);
            _bossBound = Polygon.CreateRectangle(24, 56);
            // These points replace the generated rectangle with a closed loop (first point
            // repeated) from X -24 to 24 and Y -16 to 56 around the boss root. The camera
            // therefore frames more space above the boss than below it.
            _bossBound.Points = new Point[]{new Point(-24f, 56f), new Point(24f, 56f), new Point(24f, -16f), new Point(-24f, -16f), new Point(-24f, 56f)};
            ShapeManager.AddPolygon(_bossBound);
            _bossBound.Visible = false;
            _bossBound.AttachTo(_spriteRig.Root, false);
            // _stageBound is not attached to anything, so it stays centred at (1880, 156).
            _stageBound = Polygon.CreateRectangle(104, 68);
            ShapeManager.AddPolygon(_stageBound);
            _stageBound.Visible = false;
            _stageBound.Position = new Vector3(1880f, 156f, 0f);
        }

        /// <summary>
        /// Animate is read before base.OnPause so the saved value is the one in effect before
        /// pausing. The spin is stored and zeroed so a rolling boss stops turning while paused.
        /// </summary>
        public override void OnPause()
        {
            _savedAnimate = _spriteRig.Animate;
            base.OnPause();
            _savedRolZVelo = _spriteRig.Root.RotationZVelocity;
            _spriteRig.Root.RotationZVelocity = 0f;
        }

        /// <summary>
        /// Nothing is restored once the boss is destroyed, because Destroy sets its own spin and
        /// animation for the defeat sequence and the saved values would overwrite them.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (!_destroyed)
            {
                _spriteRig.Root.RotationZVelocity = _savedRolZVelo;
                _spriteRig.Animate = _savedAnimate;
            }
        }

        /// <summary>
        /// Undoes global changes the fight may have left behind: time scale returns to 1 and camera
        /// control is released. It then removes the three polygons and destroys any clones and the
        /// _tarus rig with its weapon sprite before the base removal runs.
        /// </summary>
        public override void OnRemove()
        {
            TimeManager.TimeFactor = 1f;
            _dynamicCam.TakeControl(false);
            ShapeManager.Remove(_playerBound);
            ShapeManager.Remove(_bossBound);
            ShapeManager.Remove(_stageBound);
            if (_illusion != null)
            {
                foreach (SpriteRig s in _illusion)
                {
                    s.Destroy();
                }
            }
            if (_tarus != null)
            {
                _tarus.Destroy();
                SpriteManager.RemoveSprite(_waveEmitter);
            }
            base.OnRemove();
        }

        /// <summary>
        /// Called every frame while the boss is alive. The first block tints the boss while it is
        /// invulnerable outside the intro, and the switch then runs the current state. Most
        /// branches act once per event, using the rig's JustChangedPose flag with a pose index or
        /// its JustCycled flag at the end of a chain.
        /// </summary>
        public override void ProceedAI()
        {
            if (_invulnerable && _state != SentinelState.Opening)
            {
                _colorSet = true;
                // Worked example at 60 frames per second: each frame moves the value by 6 × 1/60 =
                // 0.1. It goes 1, 0.9 … 0, jumps to -1, climbs back to 0, then jumps to 1, so each
                // ramp lasts about a sixth of a second.
                if (_invincibleTime < 0f)
                {
                    _invincibleTime += TimeManager.SecondDifference * 6f;
                    if (_invincibleTime >= 0f)
                    {
                        _invincibleTime = 1f;
                    }
                }
                else
                {
                    _invincibleTime -= TimeManager.SecondDifference * 6f;
                    if (_invincibleTime <= 0f)
                    {
                        _invincibleTime = -1f;
                    }         
                }
                // With Modulate, each channel multiplies the texture colour. At an absolute value
                // of 1 the tint is (0.6, 0.36, 0.2), and at 0 the sprites turn black.
                foreach (Sprite s in _spriteRig.BodySprites)
                {
                    s.ColorOperation = ColorOperation.Modulate;
                    s.Red = Math.Abs(_invincibleTime) * .6f;
                    s.Green = Math.Abs(_invincibleTime) * .36f;
                    s.Blue = Math.Abs(_invincibleTime) * .2f;
                }
            }
            else if (_colorSet)
            {
                // Colours come back from _savedColor, the per-sprite record kept by Boss.
                // _invincibleTime is reset so the next tint starts at full strength.
                foreach (Sprite s in _spriteRig.BodySprites)
                {
                    s.ColorOperation = _savedColor[s].Operation;
                    s.Red = _savedColor[s].Red;
                    s.Green = _savedColor[s].Green;
                    s.Blue = _savedColor[s].Blue;
                }
                _colorSet = false;
                _invincibleTime = 1f;
            }
            switch (_state)
            {
                case SentinelState.Opening:
                    // tempTime holds the value from before this frame's decrement, so each
                    // "tempTime > X" test is true only on the frame where _actionTime crosses X,
                    // and that band's setup runs once. Bands are tested from the smallest upward,
                    // but because the timer counts down from 7 they play from the largest down. A
                    // band narrower than one frame's step would be skipped along with its setup.
                    float tempTime = _actionTime;
                    _actionTime -= TimeManager.SecondDifference;
                    if (_actionTime <= 0f)
                    {
                        // Once the countdown is spent, the script waits on the roaring chain. Its
                        // pose 3 triggers the shake, the health bar and the roar, and the end of
                        // the chain hands control to Phase1.
                        if (_spriteRig.CurrentPose == 3 && _spriteRig.JustChangedPose)
                        {
                            GameSetting.ActiveCamera.Shake(2, 1.5f);
                            BossStatusUI.GetInstance().ShowBossStatus(this);
                            AudioManager.PlaySound("boss_3_roar");
                        }
                        else if (_spriteRig.JustCycled)
                        {
                            // Restoring input, side-scrolling and touch damage ends the cutscene
                            // here. The dynamic camera is created at this point and set to frame
                            // both the player and the boss.
                            _state = SentinelState.Phase1;
                            GameSetting.CurrentPlayer.CanReceiveInput = true;
                            InputControlBinder.Enabled = true;
                            GameSetting.ActiveCamera.SideScrollingMode = true;
                            _invulnerable = false;
                            _playerTouchDamage = true;
                            _spriteRig.Cycle = true;
                            _spriteRig.SetPose("Idle");
                            GameSetting.CurrentScreen.SetBGMusic("boss_3_4");
                            _dynamicCam = new DynamicBoundingCameraController();
                            _dynamicCam.TakeControl(true);
                            _dynamicCam._focusBoundingPolygons.Add(_playerBound);
                            _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                            _dynamicCam.YLimit = 72f;
                        }
                    }
                    else if (_actionTime <= 1.2f)
                    {
                        if ( tempTime > 1.2f)
                        {
                            _spriteRig.SetPose("roaring");
                        }
                    }
                    else if (_actionTime <= 2f)
                    {
                        if (tempTime > 2f)
                        {
                            GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
                        }
                    }
                    else if (_actionTime <= 2.1f)
                    {
                        if (tempTime > 2.1f)
                        {
                            _spriteRig.SetPose("Rollback_to_idle");
                        }
                    }
                    else if (_actionTime <= 2.25f)
                    {
                        // At 2.25, normal time and player control return. In this band and in the
                        // 2.4 band before it, the player is pushed left at 40 every frame.
                        if (tempTime > 2.25f)
                        {
                            TimeManager.TimeFactor = 1f;
                            GameSetting.CurrentPlayer.SpriteRig.AnimationSpeed = 1f;
                            GameSetting.CurrentPlayer.EnableFSM = true;
                            GameSetting.ActiveCamera.CameraCullMode = CameraCullMode.UnrotatedDownZ;
                        }
                        GameSetting.CurrentPlayer.SpriteRig.Root.XVelocity = -40f;
                    }
                    else if (_actionTime <= 2.4f)
                    {
                        // Entering this band slows time to 0.08 and spawns the smash effect. The
                        // player fires once when the leftover shot timer runs out; the timer is
                        // then set to 2, so no further shot comes in this short band.
                        if (tempTime > 2.4f)
                        {
                            TimeManager.TimeFactor = 0.08f;
                            Vector3 tempPos = new Vector3(1896, 105, 0);
                            OnceEmitParticlePool.Instance.Emit(ref tempPos, Direction.None, "Boss_sentinel_smash");
                        }
                        GameSetting.CurrentPlayer.SpriteRig.Root.XVelocity = -40f;
                        _playerShotTime -= TimeManager.SecondDifference;
                        if (_playerShotTime <= 0f)
                        {
                            _playerShotTime = 2f;
                            GameSetting.CurrentPlayer.Weapon.Fire((float)(GameSetting.CurrentPlayer.WeaponSprite.RotationZ + 0.4f));
                            GameSetting.CurrentPlayer.Weapon.ResetShootDelay();
                        }
                    }
                    else if (_actionTime <= 2.6f)
                    {
                        // Time returns to normal and the player is made to double-jump with slowed
                        // animation. While this band lasts, the player drifts left at 20 and fires
                        // every 0.05 s at its weapon angle plus 1.
                        if (tempTime > 2.6f)
                        {
                            AudioManager.PlaySound("boss_3_slash");
                            TimeManager.TimeFactor = 1f;
                            GameSetting.CurrentPlayer.SecondJump = true;
                            GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = GameSetting.JumpVelocity;
                            GameSetting.CurrentPlayer.FSM.ChangeState(State_Jump.GetInstance());
                            GameSetting.CurrentPlayer.SpriteRig.AnimationSpeed = .45f;
                            _playerShotTime = .18f;
                            GameSetting.ActiveCamera.TargetingTransform(new Vector3(1912f, 132f, 102f), Vector3.Zero, .35f, true);
                        }
                        GameSetting.CurrentPlayer.SpriteRig.Root.XVelocity = -20f;
                        _playerShotTime -= TimeManager.SecondDifference;
                        if (_playerShotTime <= 0f)
                        {
                            _playerShotTime = .05f;
                            GameSetting.CurrentPlayer.Weapon.Fire((float)(GameSetting.CurrentPlayer.WeaponSprite.RotationZ + 1f));
                            GameSetting.CurrentPlayer.Weapon.ResetShootDelay();
                        }
                    }
                    else if (_actionTime <= 2.7f)
                    {
                        if (tempTime > 2.7f)
                        {
                            TimeManager.TimeFactor = 0.1f;
                        }
                    }
                    else if (_actionTime <= 3f)
                    {
                        // The boss becomes a bullet target here as it decloaks at the right of the
                        // arena. It stays invulnerable until the intro ends, so hits do no damage
                        // yet.
                        if (tempTime > 3f)
                        {
                            BulletCollisionProcesser.GetInstance().AddEnemy(this);
                            Face(Direction.Left);
                            _spriteRig.Animate = true;
                            _spriteRig.SetPose("decloak_tail");
                            _spriteRig.Root.Position = new Vector3(1928f, 120f, 0f);
                            OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                            GameSetting.ActiveCamera.TargetingTransform(new Vector3(1912f, 132f, 82f), new Vector3(0f, 0f, -.6f), .4f, true);
                            GameSetting.ActiveCamera.CameraCullMode = CameraCullMode.None;
                            AudioManager.PlaySound("Boss_3_teleport");
                        }
                    }
                    else if (_actionTime <= 3.4f)
                    {
                        // The cloak effect is spawned 8 units above the root, the same offset
                        // every cloak effect in this class uses.
                        if (tempTime > 3.4f)
                        {
                            GameSetting.ActiveCamera.TargetingTransform(new Vector3(1912f, 132f, 82f), Vector3.Zero, .15f, true);
                            GameSetting.CurrentPlayer.SpriteRig.SetPose("stand_idle");
                            Vector3 temp = _spriteRig.Root.Position;
                            temp.Y += 8f;
                            OnceEmitParticlePool.Instance.Emit(ref temp, Direction.None, "Boss_sentinel_cloak");
                            AudioManager.PlaySound("Boss_3_teleport");
                        }
                    }
                    else if (_actionTime <= 3.6f)
                    {
                        if (tempTime > 3.6f)
                        {
                            _spriteRig.Animate = true;
                            _spriteRig.SetPose("midair_decloak", 1.54f);
                        }
                    }
                    else if (_actionTime <= 3.7f)
                    {
                        // At 3.7, 4.7 and 5.7 the boss is placed at a jitter centre and the player
                        // fires once. The two angles used, 2.3561945 and 0.7853982, add up to π,
                        // so they are mirror images about the vertical.
                        if (tempTime > 3.7f)
                        {
                            _spriteRig.Root.X = 1848f;
                            GameSetting.CurrentPlayer.FireWeapon(2.3561945f);
                        }
                    }
                    else if (_actionTime <= 4.2f)
                    {
                        // Each mid-air stop freezes the boss on a pose at a new centre and gives
                        // the shot timer 0.3 s before the player's volley starts. The player then
                        // fires every 0.12 s, turned toward the boss.
                        if (tempTime > 4.2f)
                        {
                            Face(Direction.Right);
                            _spriteRig.SetPose("midair_decloak", 1.54f);
                            _spriteRig.Animate = false;
                            _spriteRig.Root.Position = new Vector3(1848f, 120f, 0f);
                            _playerShotTime = .3f;
                        }
                        // Three-frame jitter: from the centre the root moves left by (_actionTime
                        // - 3.7) × 12, then right by the same amount, then back. At 4.1 the offset
                        // is 4.8 units, and it shrinks to 0 as the band ends.
                        if (_spriteRig.Root.X == 1848f)
                        {
                            _spriteRig.Root.X = 1848f - (_actionTime - 3.7f) * 12f;
                        }
                        else if (_spriteRig.Root.X < 1848f)
                        {
                            _spriteRig.Root.X = 1848f + (_actionTime - 3.7f) * 12f;
                        }
                        else
                        {
                            _spriteRig.Root.X = 1848f;
                        }
                        _playerShotTime -= TimeManager.SecondDifference;
                        if (_playerShotTime <= 0f)
                        {
                            _playerShotTime = .12f;
                            GameSetting.CurrentPlayer.FaceDirection = Direction.Left;
                            GameSetting.CurrentPlayer.FireWeapon(2.3561945f);
                        }
                    }
                    else if (_actionTime <= 4.4f)
                    {
                        if (tempTime > 4.4f)
                        {
                            GameSetting.ActiveCamera.TargetingTransform(new Vector3(1864f, 132f, 109f), Vector3.Zero, .15f, true);
                            GameSetting.CurrentPlayer.SpriteRig.SetPose("stand_idle");
                        }
                    }
                    else if (_actionTime <= 4.6f)
                    {
                        if (tempTime > 4.6f)
                        {
                            _spriteRig.Animate = true;
                            _spriteRig.SetPose("midair_decloak", 1.54f);
                            Vector3 temp = _spriteRig.Root.Position;
                            temp.Y += 8f;
                            OnceEmitParticlePool.Instance.Emit(ref temp, Direction.None, "Boss_sentinel_cloak");
                            AudioManager.PlaySound("Boss_3_teleport");
                        }
                    }
                    else if (_actionTime <= 4.7f)
                    {
                        if (tempTime > 4.7f)
                        {
                            _spriteRig.Root.X = 1944f;
                            GameSetting.CurrentPlayer.FireWeapon(.7853982f);
                        }
                    }
                    else if (_actionTime <= 5.2f)
                    {
                        if (tempTime > 5.2f)
                        {
                            Face(Direction.Left);
                            _spriteRig.SetPose("midair_decloak", 1.54f);
                            _spriteRig.Animate = false;
                            _spriteRig.Root.Position = new Vector3(1944f, 148f, 0f);
                            _playerShotTime = .3f;
                        }
                        // The same three-frame jitter as the 4.2 band, around X 1944.
                        if (_spriteRig.Root.X == 1944f)
                        {
                            _spriteRig.Root.X = 1944f - (_actionTime - 4.7f) * 12f;
                        }
                        else if (_spriteRig.Root.X < 1944f)
                        {
                            _spriteRig.Root.X = 1944f + (_actionTime - 4.7f) * 12f;
                        }
                        else
                        {
                            _spriteRig.Root.X = 1944f;
                        }
                        _playerShotTime -= TimeManager.SecondDifference;
                        if (_playerShotTime <= 0f)
                        {
                            _playerShotTime = .12f;
                            GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
                            GameSetting.CurrentPlayer.FireWeapon(.7853982f);
                        }
                    }
                    else if (_actionTime <= 5.4f)
                    {
                        if (tempTime > 5.4f)
                        {
                            GameSetting.ActiveCamera.TargetingTransform(new Vector3(1904f, 140f, 132f), Vector3.Zero, .15f, true);
                            GameSetting.CurrentPlayer.SpriteRig.SetPose("stand_idle");
                            Vector3 temp = _spriteRig.Root.Position;
                            temp.Y += 8f;
                            OnceEmitParticlePool.Instance.Emit(ref temp, Direction.None, "Boss_sentinel_cloak");
                            AudioManager.PlaySound("Boss_3_teleport");
                        }
                    }
                    else if (_actionTime <= 5.6f)
                    {
                        if (tempTime > 5.6f)
                        {
                            _spriteRig.Animate = true;
                            _spriteRig.SetPose("midair_decloak", 1.54f);
                        }
                    }
                    else if (_actionTime <= 5.7f)
                    {
                        if(tempTime > 5.7f)
                        {
                            _spriteRig.Root.X = 1832f;
                            GameSetting.CurrentPlayer.FireWeapon(2.3561945f);
                        }
                    }
                    else if (_actionTime <= 6.2f)
                    {
                        // The body sprites become visible here with the spine hidden, and the
                        // first jittered volley begins around X 1832.
                        if (tempTime > 6.2f)
                        {
                            _spriteRig.BodySprites.Visible = true;
                            _spline.Visible = false;
                            _playerShotTime = .3f;
                        }
                        if (_spriteRig.Root.X == 1832f)
                        {
                            _spriteRig.Root.X = 1832f - (_actionTime - 5.7f) * 12f;
                        }
                        else if (_spriteRig.Root.X < 1832f)
                        {
                            _spriteRig.Root.X = 1832f + (_actionTime - 5.7f) * 12f;
                        }
                        else
                        {
                            _spriteRig.Root.X = 1832f;
                        }
                        _playerShotTime -= TimeManager.SecondDifference;
                        if (_playerShotTime <= 0f)
                        {
                            _playerShotTime = .12f;
                            GameSetting.CurrentPlayer.FireWeapon(2.3561945f);
                        }
                    }
                    else if (_actionTime <= 6.5f)
                    {
                        // The earliest step: the camera starts moving half a second after
                        // OnRegister set the timer to 7.
                        if (tempTime > 6.5f)
                        {
                            GameSetting.ActiveCamera.TargetingTransform(new Vector3(1848f, 148f, 125f), Vector3.Zero, .15f, true);
                        }
                    }
                    break;
                // At 65% of 2000 (1300 hp) the boss becomes invulnerable at once, but the switch
                // to ChangePhase1 waits until the current attack returns to Idle.
                case SentinelState.Phase1:
                    _dynamicCam.Update();
                    if (_hp <= _hpMax * .65f)
                    {
                        _invulnerable = true;
                    }
                    switch (_subState)
                    {
                        case SentinelSubState.Idle:
                            if (_hp <= _hpMax * .65f)
                            {
                                // Idle plays ten times faster during the 2 s charge that
                                // ChangePhase1 counts down before the boss jumps away.
                                _spriteRig.AnimationSpeed = 10f;
                                _state = SentinelState.ChangePhase1;
                                _actionTime = 2f;
                                _spriteRig.Cycle = true;
                                TimedEmitParticlePool.Instance.Summon("boss_sentinel_charge", ref _spriteRig.Root.Position, 2f);
                                AudioManager.PlaySound("boss_3_gatherenergy");
                            }
                            else if (_spriteRig.JustCycled)
                            {
                                // The chance of an uppercut grows with the rolling streak. After 0
                                // rolls, Next(1) is always 0, so a roll is certain. After 1 roll,
                                // Next(2) returns 1 half the time. After 2 rolls the uppercut is
                                // forced, so at most two ground rolls come in a row.
                                if (_rollingChainCount == 2 || FlatRedBallServices.Random.Next(_rollingChainCount + 1) == 1)
                                {
                                    _spriteRig.Cycle = false;
                                    _spriteRig.SetPose("lurking_uppercut");
                                    _subState = SentinelSubState.UppercutNValley;
                                    _moveSpeed = 20f;
                                    _actionTime = 0f;
                                    _rollingChainCount = 0;
                                }
                                else
                                {
                                    _spriteRig.Cycle = false;
                                    _spriteRig.SetPose("air_rolling_start");
                                    _subState = SentinelSubState.GroundRolling;
                                    _rolling = false;
                                    _rollingCount = 0;
                                    // Facing right beyond 1928, or left before 1832, means the
                                    // boss reaches the wall it faces almost immediately. Starting
                                    // the count at -1 leaves that bounce out.
                                    if (_faceDirection == Direction.Right && _spriteRig.Root.X > 1928f || _faceDirection == Direction.Left && _spriteRig.Root.X < 1832f)
                                    {
                                        _rollingCount = -1;
                                    }
                                }
                            }
                            break;
                        case SentinelSubState.GroundRolling:
                            // While the chain animates, the boss is either launching
                            // (air_rolling_start) or making its end hop. When the start chain
                            // ends, Animate is switched off and the frozen rig spins as a ball,
                            // which sends later frames into the non-animated branch.
                            var extension = _spriteRig.CurrentChain;
                            if (_spriteRig.Animate)
                            {
                                if (extension.Name == "air_rolling_start")
                                {
                                    if (_spriteRig.JustChangedPose)
                                    {
                                        // Pose 2 starts the hop forward and up. Gravity only turns
                                        // on at pose 3, so until then the boss rises at a constant
                                        // 50.
                                        if (_spriteRig.CurrentPose == 2)
                                        {
                                            _spriteRig.Root.XVelocity = _faceDirection == Direction.Left ? -25 : 25;
                                            _spriteRig.Root.YVelocity = 50f;
                                        }
                                        else if (_spriteRig.CurrentPose == 3)
                                        {
                                            _spriteRig.Root.YAcceleration = -500f;
                                        }
                                    }
                                    // The frozen rig spins at 20 toward its facing, and the roll
                                    // sound is kept so it can be stopped later.
                                    if (_spriteRig.JustCycled)
                                    {
                                        _spriteRig.Animate = false;
                                        _spriteRig.Root.RotationZVelocity = _faceDirection == Direction.Left ? 20 : -20;
                                        _rollSound = AudioManager.GetSound("boss_3_roll");
                                        _rollSound.Play();
                                    }
                                }
                                else
                                {
                                    // During the end hop, Move is called only while _rolling is
                                    // still true. The landing below sets it to false, so the boss
                                    // stops once it touches down.
                                    if (_rolling)
                                    {
                                        Move();
                                    }
                                    if (_spriteRig.JustCycled)
                                    {
                                        // The end hop's chain finishing adds one roll to the
                                        // streak.
                                        _rollingChainCount++;
                                        _spriteRig.SetPose("Idle");
                                        _subState = SentinelSubState.Idle;
                                    }
                                }
                            }
                            else
                            {
                                // At either wall the boss turns round and may stop. After the
                                // count is raised, Random.Next(4 - count) == 0 ends the roll with
                                // a chance of 1/3 on the first counted bounce, 1/2 on the second,
                                // and certainly on the third, so there are at most three counted
                                // bounces.
                                if (_faceDirection == Direction.Left && _spriteRig.Root.X <= 1800f)
                                {
                                    _rollingCount++;
                                    Face(Direction.Right);
                                    if (_rollingCount != 0 && FlatRedBallServices.Random.Next(4 - _rollingCount) == 0)
                                    {
                                        // The end hop clears the spin and tilt, gives an upward
                                        // speed of 100 under gravity, and stops the roll sound if
                                        // one was started.
                                        _spriteRig.Root.RotationZVelocity = 0;
                                        _spriteRig.Root.YVelocity = 100f;
                                        _spriteRig.Root.YAcceleration = -500f;
                                        _spriteRig.Root.RotationZ = 0;
                                        _spriteRig.SetPose("air_rolling_end");
                                        _spriteRig.Animate = true;
                                        _moveSpeed = 30f;
                                        if (_rollSound != null)
                                        {
                                            _rollSound.Stop();
                                        }
                                    }
                                    else
                                    {
                                        _spriteRig.Root.RotationZVelocity = -20f;
                                    }
                                }
                                else if (_faceDirection == Direction.Right && _spriteRig.Root.X >= 1960f)
                                {
                                    _rollingCount++;
                                    Face(Direction.Left);
                                    if (_rollingCount != 0 && FlatRedBallServices.Random.Next(4 - _rollingCount) == 0)
                                    {
                                        _spriteRig.Root.RotationZVelocity = 0;
                                        _spriteRig.Root.YVelocity = 100f;
                                        _spriteRig.Root.YAcceleration = -500f;
                                        _spriteRig.Root.RotationZ = 0;
                                        _spriteRig.SetPose("air_rolling_end");
                                        _spriteRig.Animate = true;
                                        _moveSpeed = 30f;
                                        if (_rollSound != null)
                                        {
                                            _rollSound.Stop();
                                        }
                                    }
                                    else
                                    {
                                        _spriteRig.Root.RotationZVelocity = 20f;
                                    }
                                }
                                Move();
                            }
                            // Shared landing test for both hops, run only while falling under
                            // gravity. The launch hop lands at 116 with _rolling false, flips it
                            // to true and sets speed 150 for the roll. The end hop lands at 120
                            // with _rolling true and flips it back to false.
                            if (_spriteRig.Root.YAcceleration < 0 && _spriteRig.Root.YVelocity < 0f)
                            {
                                if(_spriteRig.Root.Y <= (_rolling ? 120: 116))
                                {
                                    _spriteRig.Root.YAcceleration = 0f;
                                    _spriteRig.Root.YVelocity = 0f;
                                    _spriteRig.Root.Y = (_rolling ? 120 : 116);
                                    _moveSpeed = 150f;
                                    _spriteRig.Root.XVelocity = 0f;
                                    _rolling = !_rolling;
                                }
                            }
                            break;
                        // Three chains run in turn: lurking_uppercut approaches and jumps into an
                        // uppercut, valley_jump reappears beside the player and slams down, and
                        // Rollback_to_idle returns to Idle. The landing and fade code after the
                        // chain checks runs for all three.
                        case SentinelSubState.UppercutNValley:
                            extension = _spriteRig.CurrentChain;
                            if (extension.Name == "lurking_uppercut")
                            {
                                if (_spriteRig.JustChangedPose)
                                {
                                    if (_spriteRig.CurrentPose == 1)
                                    {
                                        _moveSpeed = 40f;
                                    }
                                    else if (_spriteRig.CurrentPose == 2)
                                    {
                                        _moveSpeed = 100f;
                                    }
                                    else if (_spriteRig.CurrentPose == 3)
                                    {
                                        // Run-up speed scales with distance to the player as (|dx|
                                        // - 12) × 2.5. A player 60 units away gives 120. At 130
                                        // away the result is 295, capped to 260. Within 12 units
                                        // the result is negative and 100 is used instead. Touch
                                        // damage is off during the jump, so only the arm test
                                        // below can hit.
                                        _moveSpeed = (System.Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.X - _spriteRig.Root.X) - 12f) * 2.5f;
                                        if (_moveSpeed < 0f)
                                        {
                                            _moveSpeed = 100f;
                                        }
                                        if (_moveSpeed > 260f)
                                        {
                                            _moveSpeed = 260f;
                                        }
                                        _spriteRig.Root.YVelocity = 100f;
                                        _spriteRig.Root.YAcceleration = -500f;
                                        _playerTouchDamage = false;
                                    }
                                    else if (_spriteRig.CurrentPose == 7)
                                    {
                                        _spriteRig.Root.YVelocity = 150f;
                                        _spriteRig.Root.YAcceleration = -500f;
                                    }
                                    else if (_spriteRig.CurrentPose == 8)
                                    {
                                        // Pose 8 starts the 0.25 s fade-out handled at the end of
                                        // this case.
                                        _actionTime = .25f;
                                        _cloakingCenterX = _spriteRig.Root.X;
                                    }
                                }
                                // When the uppercut chain ends, the boss reappears 24 units from
                                // the player on the side toward X 1880, no lower than Y 176. It
                                // then fades in over 0.2 s from a negative _actionTime.
                                if (_spriteRig.JustCycled)
                                {
                                    // If the arms missed, touch damage returns now. After a catch
                                    // it stays off until the caught player lands.
                                    if (!_uppercutHit)
                                    {
                                        _playerTouchDamage = true;
                                    }
                                    _spriteRig.BodySprites.Visible = true;
                                    _spline.Visible = false;
                                    _spriteRig.SetPose("valley_jump");
                                    if (GameSetting.CurrentPlayer.RootSprite.Position.X < 1880f)
                                    {
                                        Face(Direction.Left);
                                        _spriteRig.Root.Position = GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(24f, 0f, 0f);
                                    }
                                    else
                                    {
                                        Face(Direction.Right);
                                        _spriteRig.Root.Position = GameSetting.CurrentPlayer.RootSprite.Position - new Vector3(24f, 0f, 0f);
                                    }
                                    if(_spriteRig.Root.Y < 176f)
                                    {
                                        _spriteRig.Root.Y = 176f;
                                    }
                                    _cloakingCenterX = _spriteRig.Root.X;
                                    _actionTime = -.2f;
                                    _spriteRig.BodySprites.Alpha = 0f;
                                }
                                // From pose 7 on, the two arm parts (indices 4 and 5) are tested
                                // against the player's rectangle. A hit throws the player upward
                                // at 250 in a frozen ground_impact pose, removes input and FSM
                                // control, and calls ProcessManager.DoNotPause, as each scripted
                                // hold in this class does.
                                if (_spriteRig.CurrentPose >= 7 && !_uppercutHit)
                                {
                                    for (int i = 4; i < 6; i++)
                                    {
                                        if (_partList[i].Part.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle))
                                        {
                                            _uppercutHit = true;
                                            GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 250f;
                                            GameSetting.CurrentPlayer.ResetFire();
                                            GameSetting.CurrentPlayer.SpriteRig.SetPose("ground_impact", .4f);
                                            GameSetting.CurrentPlayer.SpriteRig.Animate = false;
                                            InputControlBinder.Enabled = false;
                                            GameSetting.CurrentPlayer.EnableFSM = false;
                                            ProcessManager.DoNotPause();
                                        }
                                    }
                                }
                                // A caught player is held near an upward speed of 20. Whenever its
                                // speed drops to 20 or below, it is set back to 20 with a downward
                                // acceleration of 80, so the player floats instead of falling
                                // until the slam.
                                if (_uppercutHit && GameSetting.CurrentPlayer.RootSprite.YVelocity <= 20f)
                                {
                                    GameSetting.CurrentPlayer.RootSprite.YVelocity = 20f;
                                    GameSetting.CurrentPlayer.RootSprite.YAcceleration = -80f;
                                }
                            }
                            else if (extension.Name == "valley_jump")
                            {
                                if (_spriteRig.JustChangedPose)
                                {
                                    // The downward slam at pose 5 starts only if the boss is above
                                    // the floor at 120. Pose 6 places the smash effect 24 units
                                    // ahead of the boss at Y 105.
                                    if (_spriteRig.CurrentPose == 5 && _spriteRig.Root.Y > 120f)
                                    {
                                        _spriteRig.Root.YVelocity = -100f;
                                        _spriteRig.Root.YAcceleration = -500f;
                                        AudioManager.PlaySound("boss_3_slash");
                                    }
                                    else if (_spriteRig.CurrentPose == 6)
                                    {
                                        Vector3 temp = Vector3.Zero;
                                        temp.X = _spriteRig.Root.X + (_faceDirection == Direction.Right ? 24 : -24);
                                        temp.Y = 105;
                                        OnceEmitParticlePool.Instance.Emit(ref temp, Direction.None, "Boss_sentinel_smash");
                                    }
                                }
                                if (_spriteRig.JustCycled)
                                {
                                    _spriteRig.SetPose("Rollback_to_idle");
                                }
                                // If any tail part (indices 6 to 10) touches a caught player, the
                                // player takes 25 damage and falls at -700. The fall cap is
                                // lowered to -800 and level collision is off, so the Y 112 check
                                // below handles the landing instead of the level.
                                if (_uppercutHit)
                                {
                                    bool flag = false;
                                    for (int i = 6; i < 11; i++)
                                    {
                                        if (GameSetting.CurrentPlayer.RootSprite.CollideAgainst(_partList[i].Part))
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                    if (flag)
                                    {
                                        GameSetting.CurrentPlayer.ReceivedDamage(25);
                                        GameSetting.CurrentPlayer.SpriteRig.Animate = true;
                                        GameSetting.CurrentPlayer.RootSprite.YVelocity = -700f;
                                        GameSetting.MaxPlayerFallVelo = -800f;
                                        GameSetting.CurrentPlayer.CollideWithLevel = false;
                                    }
                                }
                            }
                            else
                            {
                                if (_spriteRig.JustCycled)
                                {
                                    _spriteRig.SetPose("Idle");
                                    _subState = SentinelSubState.Idle;
                                }
                            }
                            // Hand-made floor for the caught player. Once it falls to Y 112 it is
                            // snapped there, and everything the catch switched off is restored:
                            // collision, gravity, the -200 fall cap, input, FSM and touch damage.
                            if (_uppercutHit && GameSetting.CurrentPlayer.RootSprite.Position.Y <= 112.0f && GameSetting.CurrentPlayer.RootSprite.Velocity.Y < 0.0f)
                            {
                                GameSetting.CurrentPlayer.RootSprite.Y = 112.0f;
                                GameSetting.CurrentPlayer.RootSprite.YVelocity = 0f;
                                GameSetting.CurrentPlayer.CollideWithLevel = true;
                                GameSetting.CurrentPlayer.RootSprite.YAcceleration = GameSetting.GlobalGravity;
                                GameSetting.MaxPlayerFallVelo = -200f;
                                InputControlBinder.Enabled = true;
                                GameSetting.CurrentPlayer.EnableFSM = true;
                                _playerTouchDamage = true;
                                _uppercutHit = false;
                                GameSetting.ActiveCamera.Shake(2, .5f);
                                AudioManager.PlaySound("crash");
                            }
                            // Boss floor at 120 for any fall under gravity. Horizontal motion and
                            // _moveSpeed stop with it.
                            if (_spriteRig.Root.YAcceleration < 0.0f && _spriteRig.Root.YVelocity < 0.0f && _spriteRig.Root.Y <= 120f)
                            {
                                _spriteRig.Root.YAcceleration = 0f;
                                _spriteRig.Root.YVelocity = 0f;
                                _spriteRig.Root.Y = 120f;
                                _spriteRig.Root.XVelocity = 0f;
                                _moveSpeed = 0f;
                            }
                            // Fade-out: alpha is _actionTime × 5, so starting from 0.25 it begins
                            // above 1 and reaches 0 when the timer runs out. Meanwhile the root
                            // jitters around _cloakingCenterX by (0.2 - _actionTime) × 30, up to 6
                            // units at the end, and the rig is hidden when the fade completes.
                            if (_actionTime > 0f)
                            {
                                _actionTime -= TimeManager.SecondDifference;
                                _spriteRig.BodySprites.Alpha = _actionTime * 5f;
                                if (_spriteRig.Root.X == _cloakingCenterX)
                                {
                                    _spriteRig.Root.X = _cloakingCenterX - (.2f - _actionTime) * 30f;
                                }
                                else if (_spriteRig.Root.X < _cloakingCenterX)
                                {
                                    _spriteRig.Root.X = _cloakingCenterX + (.2f - _actionTime) * 30f;
                                }
                                else
                                {
                                    _spriteRig.Root.X = _cloakingCenterX;
                                }
                                if (_actionTime <= 0f)
                                {
                                    _spriteRig.Root.YAcceleration = 0f;
                                    _spriteRig.Root.YVelocity = 0f;
                                    _spriteRig.Visible = false;
                                    _actionTime = 0f;
                                }
                            }
                            else if (_actionTime < 0f)
                            {
                                // Fade-in from -0.2: alpha (0.2 + _actionTime) × 5 rises from 0 to
                                // 1, while the jitter amplitude of |_actionTime| × 30 shrinks from
                                // 6 units to 0.
                                _actionTime += TimeManager.SecondDifference;
                                _spriteRig.BodySprites.Alpha = (.2f + _actionTime) * 5f;
                                if (_spriteRig.Root.X == _cloakingCenterX)
                                {
                                    _spriteRig.Root.X = _cloakingCenterX + _actionTime * 30f;
                                }
                                else if (_spriteRig.Root.X < _cloakingCenterX)
                                {
                                    _spriteRig.Root.X = _cloakingCenterX - _actionTime * 30f;
                                }
                                else
                                {
                                    _spriteRig.Root.X = _cloakingCenterX;
                                }
                                if (_actionTime >= 0f)
                                {
                                    _actionTime = 0f;
                                }
                            }
                            Move();
                            break;
                    }
                    break;
                // Works like Phase1, with a 35% threshold (700 of 2000 hp) that leads to
                // ChangePhase2.
                case SentinelState.Phase2:
                    _dynamicCam.Update();
                    if (_hp <= _hpMax * .35f)
                    {
                        _invulnerable = true;
                    }
                    switch (_subState)
                    {
                        case SentinelSubState.Idle:
                            if (_hp <= _hpMax * .35f)
                            {
                                _spriteRig.AnimationSpeed = 10f;
                                _state = SentinelState.ChangePhase2;
                                _actionTime = 2f;
                                _spriteRig.Cycle = true;
                                TimedEmitParticlePool.Instance.Summon("boss_sentinel_charge", ref _spriteRig.Root.Position, 2f);
                                AudioManager.PlaySound("boss_3_gatherenergy");
                            }
                            else if (_spriteRig.JustCycled)
                            {
                                // Uses the same streak rule as the rolling choice. The first
                                // attack after a reset is always TailStrike, the second is
                                // RandomCrescent half the time, and after two TailStrikes
                                // RandomCrescent is forced.
                                if (_tailChainCount == 2 || (FlatRedBallServices.Random.Next(_tailChainCount + 1) == 1))
                                {
                                    _spriteRig.SetPose("jump_cloak");
                                    _subState = SentinelSubState.RandomCrescent;
                                    _crescentCount = 0;
                                    _tailChainCount = 0;
                                }
                                else
                                {
                                    // TailStrike opens with a 1 s charge: Idle runs ten times
                                    // faster, the boss is invulnerable, and the charge effect is
                                    // summoned for the same second.
                                    _spriteRig.SetPose("Idle");
                                    _spriteRig.AnimationSpeed = 10f;
                                    _invulnerable = true;
                                    _spriteRig.Cycle = true;
                                    _subState = SentinelSubState.TailStrike;
                                    _actionTime = 1f;
                                    TimedEmitParticlePool.Instance.Summon("boss_sentinel_charge", ref _spriteRig.Root.Position, 1f);
                                    AudioManager.PlaySound("boss_3_gatherenergy");
                                }
                            }
                            break;
                        // The boss teleports to the half of the arena away from the player. With
                        // the player right of 1880, it appears at X 1816 plus just under 32 at
                        // most (Next(33) times NextDouble); otherwise at 1912 plus the same. Its
                        // height is 160 plus just under 24 at most.
                        case SentinelSubState.RandomCrescent:
                            if (_spriteRig.CurrentChain.Name == "jump_cloak")
                            {
                                if (_spriteRig.JustCycled)
                                {
                                    Vector3 tempPosition = _spriteRig.Root.Position;
                                    tempPosition.Y += 8f;
                                    AudioManager.PlaySound("Boss_3_teleport");
                                    OnceEmitParticlePool.Instance.Emit(ref tempPosition, Direction.None, "Boss_sentinel_cloak");
                                    _spriteRig.SetPose("midair_decloak");
                                    if (GameSetting.CurrentPlayer.RootSprite.Position.X > 1880f)
                                    {
                                        Face(Direction.Right);
                                        _spriteRig.Root.X = 1816f + (float)(FlatRedBallServices.Random.Next(33) * FlatRedBallServices.Random.NextDouble());
                                    }
                                    else
                                    {
                                        Face(Direction.Left);
                                        _spriteRig.Root.X = 1912f + (float)(FlatRedBallServices.Random.Next(33) * FlatRedBallServices.Random.NextDouble());
                                    }
                                    _spriteRig.Root.Y = 160f + (float)(FlatRedBallServices.Random.Next(25) * FlatRedBallServices.Random.NextDouble());
                                    OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                                }
                            }
                            else if (_spriteRig.CurrentChain.Name == "midair_decloak")
                            {
                                if (_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 6)
                                {
                                    // Pose 6 fires a shadow shot from the back arm (part 5),
                                    // angled downward toward the side the boss faces.
                                    new SentinelShadowShot(_partList[5].Part.Position, _faceDirection == Direction.Right ? Direction.DownRight : Direction.DownLeft, 20);
                                }
                                if (_spriteRig.JustCycled)
                                {
                                    // Three volleys in total: the first decloak, then two more
                                    // teleports, each to the side opposite the last. After the
                                    // third, the boss lands on the floor at 1816 or 1944, facing
                                    // inward.
                                    _crescentCount++;
                                    if (_crescentCount < 3)
                                    {
                                        Vector3 tempPosition = _spriteRig.Root.Position;
                                        tempPosition.Y += 8f;
                                        AudioManager.PlaySound("Boss_3_teleport");
                                        OnceEmitParticlePool.Instance.Emit(ref tempPosition, Direction.None, "Boss_sentinel_cloak");
                                        _spriteRig.SetPose("midair_decloak");
                                        if (_faceDirection == Direction.Left)
                                        {
                                            Face(Direction.Right);
                                            _spriteRig.Root.X = 1816f + (float)(FlatRedBallServices.Random.Next(33) * FlatRedBallServices.Random.NextDouble());
                                        }
                                        else
                                        {
                                            Face(Direction.Left);
                                            _spriteRig.Root.X = 1912f + (float)(FlatRedBallServices.Random.Next(33) * FlatRedBallServices.Random.NextDouble());
                                        }
                                        _spriteRig.Root.Y = 160f + (float)(FlatRedBallServices.Random.Next(25) * FlatRedBallServices.Random.NextDouble());
                                        OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                                    }
                                    else
                                    {
                                        _spriteRig.SetPose("landing_decloak");
                                        if (_faceDirection == Direction.Left)
                                        {
                                            Face(Direction.Right);
                                            _spriteRig.Root.Position = new Vector3(1816f, 120f, 0f);
                                        }
                                        else
                                        {
                                            Face(Direction.Left);
                                            _spriteRig.Root.Position = new Vector3(1944f, 120f, 0f);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (_spriteRig.JustCycled)
                                {
                                    _spriteRig.SetPose("Idle");
                                    _subState = SentinelSubState.Idle;
                                }
                            }
                            break;
                        // Starts with the 1 s charge countdown held in the positive _actionTime.
                        // The boss then jumps away, reappears at the arena edge it was facing,
                        // turned inward, and sends six shadow waves across the floor.
                        case SentinelSubState.TailStrike:
                            // 等待大招准备预备动作
                            if (_actionTime > 0f)
                            {
                                // When the charge ends, normal animation speed returns and the
                                // boss becomes damageable for the jump.
                                _actionTime -= TimeManager.SecondDifference;
                                if (_actionTime <= 0f)
                                {
                                    _spriteRig.SetPose("jump_cloak");
                                    _spriteRig.AnimationSpeed = 1f;
                                    _spriteRig.Cycle = false;
                                    _invulnerable = false;
                                }
                            }
                            else if (_spriteRig.CurrentChain.Name == "jump_cloak")
                            {
                                if (_spriteRig.JustCycled)
                                {
                                    Vector3 tempPosition = _spriteRig.Root.Position;
                                    tempPosition.Y += 8f;
                                    AudioManager.PlaySound("Boss_3_teleport");
                                    OnceEmitParticlePool.Instance.Emit(ref tempPosition, Direction.None, "Boss_sentinel_cloak");
                                    _spriteRig.SetPose("tail_attack_wave");
                                    // A _waveTime of -1 keeps the wave timer idle until pose 3
                                    // sets it to 0.01, which fires the first wave almost at once.
                                    _waveTime = -1f;
                                    _waveCount = 0;
                                    if (_faceDirection == Direction.Left)
                                    {
                                        Face(Direction.Right);
                                        _spriteRig.Root.Position = new Vector3(1808f, 120f, 0f);
                                    }
                                    else
                                    {
                                        Face(Direction.Left);
                                        _spriteRig.Root.Position = new Vector3(1952f, 120f, 0f);
                                    }
                                    OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                                }
                            }
                            else if (_spriteRig.CurrentChain.Name == "tail_attack_wave")
                            {
                                if (_spriteRig.JustChangedPose)
                                {
                                    if (_spriteRig.CurrentPose == 3)
                                    {
                                        // Pose 3 widens the camera to the stage and arms the wave
                                        // timer.
                                        _dynamicCam._focusBoundingPolygons.Add(_stageBound);
                                        _waveTime = .01f;
                                    }
                                }
                                if (_spriteRig.JustCycled)
                                {
                                    _spriteRig.SetPose("Rollback_to_idle");
                                }
                            }
                            else if (_spriteRig.JustCycled)
                            {
                                // Any other chain ending here is Rollback_to_idle. It closes the
                                // attack and removes the stage bound from the camera focus.
                                _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                _spriteRig.SetPose("Idle");
                                _subState = SentinelSubState.Idle;
                                _tailChainCount++;
                            }
                            // Waves go out every 0.15 s, six in total, 26 units apart: facing
                            // right they run from X 1824 to 1954, facing left from 1936 down to
                            // 1806.
                            if (_waveTime > 0f)
                            {
                                _waveTime -= TimeManager.SecondDifference;
                                if (_waveTime <= 0f && _waveCount < 6)
                                {
                                    if (_faceDirection == Direction.Right)
                                    {
                                        new SentinelShadowWave(new Vector3(1824 + _waveCount * 26, 104.2f, 0f));
                                    }
                                    else
                                    {
                                        new SentinelShadowWave(new Vector3(1936 - _waveCount * 26, 104.2f, 0f));
                                    }
                                    _waveCount++;
                                    _waveTime = .15f;        
                                }
                            }
                            break;
                    }
                    break;
                // This phase has no health threshold. The fight ends through Destroy, called from
                // the damage methods or from the Idle check below.
                case SentinelState.Phase3:
                    _dynamicCam.Update();
                    switch (_subState)
                    {
                        // Only an exact health of 10 passes this test. Health at or below 0
                        // reaches Destroy through ReceivedDamage or ReceiveDirectDamage instead.
                        case SentinelSubState.Idle:
                            // 死亡条件达成
                            if (_hp == 10)
                            {
                                Destroy();
                            }
                            else if (_spriteRig.JustCycled)
                            {
                                // Uses the same streak rule as Phase1 on _rollingChainCount, which
                                // was reset to 0 when this phase began. BerserkRolling comes
                                // first, then a coin flip, and ThousandTail is forced after two
                                // berserk rolls.
                                if (_rollingChainCount == 2 || (FlatRedBallServices.Random.Next(_rollingChainCount + 1) == 1))
                                {
                                    _spriteRig.SetPose("Idle");
                                    _spriteRig.AnimationSpeed = 10f;
                                    _spriteRig.Cycle = true;
                                    _invulnerable = true;
                                    _rollingChainCount = 0;
                                    _subState = SentinelSubState.ThousandTail;
                                    _thousandTailState = ThousandTailState.PowerUp;
                                    _actionTime = 1f;
                                    TimedEmitParticlePool.Instance.Summon("boss_sentinel_charge", ref _spriteRig.Root.Position, 1f);
                                    AudioManager.PlaySound("boss_3_gatherenergy");
                                }
                                else
                                {
                                    _spriteRig.Cycle = false;
                                    _spriteRig.SetPose("lurking_rolling");
                                    _subState = SentinelSubState.BerserkRolling;
                                    _moveSpeed = 20f;
                                }
                            }
                            break;
                        // The lurking_rolling chain builds speed and jumps. When it ends, the
                        // frozen, spinning boss bounces around the arena for 3.5 s. The
                        // air_rolling_end chain then drops it to the floor, and the break chain
                        // skids it to a stop.
                        case SentinelSubState.BerserkRolling:
                            if (_spriteRig.Animate)
                            {
                                if (_spriteRig.CurrentChain.Name == "lurking_rolling")
                                {
                                    if (_spriteRig.JustChangedPose)
                                    {
                                        if (_spriteRig.CurrentPose == 1)
                                        {
                                            _moveSpeed = 40f;
                                        }
                                        else if (_spriteRig.CurrentPose == 2)
                                        {
                                            _moveSpeed = 100f;
                                        }
                                        else if (_spriteRig.CurrentPose == 3)
                                        {
                                            _moveSpeed = 240f;
                                            _spriteRig.Root.YVelocity = 150f;
                                            _spriteRig.Root.YAcceleration = -400f;
                                        }
                                    }
                                    if (_spriteRig.JustCycled)
                                    {
                                        // Gravity is removed and the boss dives at 180 to start
                                        // bouncing, while the camera switches to the whole stage.
                                        _spriteRig.Animate = false;
                                        _spriteRig.Root.RotationZVelocity = _faceDirection == Direction.Left ? 20 : -20;
                                        _spriteRig.Root.YAcceleration = 0f;
                                        _spriteRig.Root.YVelocity = -180f;
                                        _dynamicCam._focusBoundingPolygons.Add(_stageBound);
                                        _dynamicCam._focusBoundingPolygons.Remove(_bossBound);
                                        _actionTime = 3.5f;
                                        AudioManager.PlaySound("boss_3_roll");
                                    }
                                }
                                else if (_spriteRig.CurrentChain.Name == "air_rolling_end")
                                {
                                    // The end hop lands at 120 and switches to the break chain,
                                    // spawning the break effect on the root at offset (-20, -16),
                                    // with the offset's Z chosen by facing.
                                    if (_spriteRig.Root.Y <= 120f)
                                    {
                                        _spriteRig.Root.YVelocity = 0f;
                                        _spriteRig.Root.YAcceleration = 0f;
                                        _spriteRig.Root.Y = 120f;
                                        _spriteRig.SetPose("break");
                                        Vector3 temp = new Vector3(-20f, -16f, (_faceDirection == Direction.Right ? -1f : 1f));
                                        TimedEmitParticlePool.Instance.Summon("break", _spriteRig.Root, ref temp, .5f);
                                    }
                                }
                                else
                                {
                                    // Skid: _moveSpeed drops by 300 per second, so from the 100
                                    // set when the bounce ended it reaches 0 in a third of a
                                    // second.
                                    _moveSpeed -= TimeManager.SecondDifference * 300f;
                                    if (_moveSpeed < 0f)
                                    {
                                        _moveSpeed = 0f;
                                    }
                                    if (_spriteRig.JustCycled)
                                    {
                                        _moveSpeed = 0f;
                                        _spriteRig.SetPose("Idle");
                                        _subState = SentinelSubState.Idle;
                                        _rollingChainCount++;
                                    }
                                }
                            }
                            else
                            {
                                _actionTime -= TimeManager.SecondDifference;
                                if (_actionTime <= 0f)
                                {
                                    // When the time is up, gravity returns, the rotation matrix is
                                    // reset to upright, and RotationY is set to π when the rig is
                                    // mirrored, so it keeps facing the way InvertZ says.
                                    _spriteRig.Root.YAcceleration = -500f;
                                    _spriteRig.Root.RotationMatrix = Matrix.Identity;
                                    if (_spriteRig.InvertZ)
                                    {
                                        _spriteRig.Root.RotationY = (float)Math.PI;
                                    }
                                    _spriteRig.Root.RotationZVelocity = 0f;
                                    _moveSpeed = 100f;
                                    _spriteRig.SetPose("air_rolling_end");
                                    _spriteRig.Animate = true;
                                    _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                                    _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                }
                                else
                                {
                                    // Wall bounce: facing flips, the spin reverses, and the
                                    // vertical speed is rescaled to _moveSpeed with its sign kept.
                                    // The speed then alternates between 240 and 180.
                                    if (_faceDirection == Direction.Left && _spriteRig.Root.X <= 1800f)
                                    {
                                        Face(Direction.Right);
                                        _spriteRig.Root.RotationZVelocity = -20f;
                                        _spriteRig.Root.YVelocity *= _moveSpeed / (float)System.Math.Abs(_spriteRig.Root.YVelocity);
                                        _moveSpeed = _moveSpeed == 240f ? 180 : 240;
                                    }
                                    else if (_faceDirection == Direction.Right && _spriteRig.Root.X >= 1960f)
                                    {
                                        Face(Direction.Left);
                                        _spriteRig.Root.RotationZVelocity = 20f;
                                        _spriteRig.Root.YVelocity  *= _moveSpeed / (float)System.Math.Abs(_spriteRig.Root.YVelocity);
                                        _moveSpeed = _moveSpeed == 240f ? 180 : 240;
                                    }
                                    // Floor at 116 and ceiling at 204. Multiplying YVelocity by
                                    // _moveSpeed / YVelocity sets it to exactly +_moveSpeed at the
                                    // floor, and the ceiling version gives -_moveSpeed. Example:
                                    // diving at -180 with speed 240, the floor turns this into
                                    // +240 and the speed becomes 180, so the ceiling sends the
                                    // boss down at -180.
                                    if (_spriteRig.Root.Y <= 116f)
                                    {
                                        _spriteRig.Root.Y = 116f;
                                        _spriteRig.Root.YVelocity *= _moveSpeed / _spriteRig.Root.YVelocity;
                                        _moveSpeed = _moveSpeed == 240f ? 180 : 240;
                                    }
                                    else if (_spriteRig.Root.Y >= 204f)
                                    {
                                        _spriteRig.Root.Y = 204f;
                                        _spriteRig.Root.YVelocity *= -_moveSpeed / _spriteRig.Root.YVelocity;
                                        _moveSpeed = _moveSpeed == 240f ? 180 : 240;
                                    }
                                }
                            }
                            Move();
                            break;
                        case SentinelSubState.ThousandTail:
                            switch (_thousandTailState)
                            {
                                case ThousandTailState.PowerUp:
                                    // PowerUp starts on the sped-up Idle chain for 1 s. It then
                                    // begins lurking_rolling and sends a knockback wave out from
                                    // each end of the arena, at X 1800 and 1960.
                                    if (_spriteRig.CurrentChain.Name == "Idle")
                                    {
                                        _actionTime -= TimeManager.SecondDifference;
                                        if (_actionTime <= 0f)
                                        {
                                            _spriteRig.SetPose("lurking_rolling");
                                            _spriteRig.AnimationSpeed = 1f;
                                            _spriteRig.Cycle = false;
                                            _uppercutHit = false;
                                            new SentinelShadowKnockBackWave(new Vector3(1800, 104, 0));
                                            new SentinelShadowKnockBackWave(new Vector3(1960, 104, 0));
                                        }
                                    }
                                    else
                                    {
                                        // The first frame after the chain switch creates the two
                                        // walls. _uppercutHit was cleared just before, so this
                                        // runs once.
                                        if (!_uppercutHit)
                                        {
                                            _uppercutHit = true;
                                            _wall = new SentinelShadowWall[2];
                                            _wall[0] = new SentinelShadowWall(new Vector3(1816, 160f, 0f));
                                            _wall[1] = new SentinelShadowWall(new Vector3(1944, 160f, 0f));
                                        }
                                        if (_spriteRig.JustChangedPose)
                                        {
                                            if (_spriteRig.CurrentPose == 1)
                                            {
                                                _spriteRig.Root.XVelocity = _faceDirection == Direction.Left ? -40 : 40;
                                            }
                                            else if (_spriteRig.CurrentPose == 2)
                                            {
                                                _spriteRig.Root.XVelocity = _faceDirection == Direction.Left ? -100 : 100;
                                            }
                                            else if (_spriteRig.CurrentPose == 3)
                                            {
                                                // Pose 3 flies the boss in a straight line to (1880,
                                                // 160) at 200 units per second, with _actionTime
                                                // holding the flight time. From (1832, 120) the
                                                // distance is about 62.5, giving about 0.31 s, after
                                                // which the boss is snapped exactly onto the point.
                                                Vector3 targetPos = new Vector3(1880, 160, 0) - _spriteRig.Root.Position;
                                                float length = targetPos.Length();
                                                targetPos.Normalize();
                                                _spriteRig.Root.Velocity = targetPos * 200f;
                                                _actionTime = length / 200f;
                                            }
                                        }
                                        if (_spriteRig.JustCycled)
                                        {
                                            _spriteRig.Animate = false;
                                            _spriteRig.Root.RotationZVelocity = _faceDirection == Direction.Left ? 30 : -30;
                                        }
                                        if (_actionTime > 0f)
                                        {
                                            _actionTime -= TimeManager.SecondDifference;
                                            if (_actionTime <= 0f)
                                            {
                                                _spriteRig.Root.Velocity = Vector3.Zero;
                                                _spriteRig.Root.Position = new Vector3(1880, 160, 0);
                                            }
                                        }
                                        // SpinOut starts only when the chain has ended (Animate
                                        // off, the boss spinning in place) and the flight has
                                        // finished. The first clone appears 0.1 s later.
                                        if (!_spriteRig.Animate && _actionTime <= 0f)
                                        {
                                            _illusion = new List<SpriteRig>();
                                            _thousandTailState = ThousandTailState.SpinOut;
                                            _actionTime = .1f;
                                            _dynamicCam._focusBoundingPolygons.Add(_stageBound);
                                            _dynamicCam._focusBoundingPolygons.Remove(_bossBound);
                                        }
                                    }
                                    break;
                                case ThousandTailState.SpinOut:
                                    if (_actionTime > 0f)
                                    {
                                        _actionTime -= TimeManager.SecondDifference;
                                        if (_actionTime <= 0f)
                                        {
                                            // A clone is spawned every 0.2 s until there are six.
                                            // Each flies at 200 toward its entry in
                                            // IllusionTargetPosition, is mirrored when its target
                                            // lies on the side the boss faces, and turns at a rate
                                            // that completes its target rotation within its travel
                                            // time of distance / 200.
                                            if (_illusion.Count < 6)
                                            {
                                                AudioManager.PlaySound("roll");
                                                SpriteRig temp = _spriteRig.Clone();
                                                SpriteManager.AddSpriteRig(temp);
                                                temp.Visible = false;
                                                temp.BodySprites.Visible = true;
                                                float targetX = IllusionTargetPosition[_illusion.Count].X;
                                                float targetY = IllusionTargetPosition[_illusion.Count].Y;
                                                float targetRot = IllusionTargetPosition[_illusion.Count].Z;
                                                Vector3 targetPos = new Vector3(targetX, targetY, 0f) - temp.Root.Position;
                                                float length = targetPos.Length(); // first get length, from its oriented position
                                                if ((targetX < 1880 && _faceDirection == Direction.Left) || (targetX >= 1880 && _faceDirection == Direction.Right))
                                                {
                                                    temp.InvertZ = !temp.InvertZ;
                                                    temp.Root.RotationY += (float)System.Math.PI;
                                                }
                                                targetPos.Normalize();
                                                temp.Root.Velocity = targetPos * 200f;
                                                temp.SetPose("air_rolling_end");
                                                temp.Animate = true;
                                                temp.Cycle = false;
                                                // Example: a clone 62.5 units from its target that
                                                // must turn by π/2 gets RotationZVelocity (π/2) ×
                                                // 200 / 62.5, about 5.03 radians per second,
                                                // completing the turn in 0.31 s.
                                                float yMoveTotalRot = targetRot - temp.Root.RotationZ;
                                                temp.Root.RotationZVelocity = yMoveTotalRot * 200f / length;
                                                // Every clone sprite is set to ColorOperation.None,
                                                // regardless of what the boss's sprites carry from
                                                // the pulsing invulnerability tint, which is active
                                                // during this attack.
                                                foreach (Sprite s in temp.BodySprites)
                                                {
                                                    s.ColorOperation = ColorOperation.None;
                                                }
                                                _illusion.Add(temp);
                                                _actionTime = .2f;
                                                // With all six clones out, the real boss stops
                                                // spinning, hides and moves down to Y 64. It becomes
                                                // damageable but cannot hurt the player by touch.
                                                if (_illusion.Count == 6)
                                                {
                                                    _spriteRig.Root.RotationZVelocity = 0f;
                                                    _spriteRig.Visible = false;
                                                    _spriteRig.Root.Y = 64f;
                                                    _invulnerable = false;
                                                    _playerTouchDamage = false;
                                                }
                                            }
                                        }
                                    }
                                    // For each clone, every frame: fade it toward 0.6 alpha at 2
                                    // per second, settle it onto its target once it crosses an
                                    // arena bound, flicker it by toggling its body sprites, and
                                    // call Manage by hand. When clone index 5 settles, the attack
                                    // moves to Charge with a 1 s wait.
                                    for (int i = 0; i < _illusion.Count; i++)
                                    {
                                        float tempAlpha = _illusion[i].BodySprites[0].Alpha;
                                        if (tempAlpha > .6f)
                                        {
                                            _illusion[i].BodySprites.Alpha = tempAlpha - TimeManager.SecondDifference * 2f;
                                        }
                                        if (_illusion[i].Root.RotationZVelocity != 0f)
                                        {
                                            if (_illusion[i].Root.X >= 1960f || _illusion[i].Root.X <= 1800f || _illusion[i].Root.Y >= 232f || _illusion[i].Root.Y <= 120f)
                                            {
                                                _illusion[i].Root.Position = new Vector3(IllusionTargetPosition[i].X, IllusionTargetPosition[i].Y, 0f);
                                                _illusion[i].Root.RotationZ = IllusionTargetPosition[i].Z;
                                                _illusion[i].Root.Velocity = Vector3.Zero;
                                                _illusion[i].Root.RotationZVelocity = 0f;
                                                if (i == 5)
                                                {
                                                    _thousandTailState = ThousandTailState.Charge;
                                                    _actionTime = 1f;
                                                }
                                            }
                                        }
                                        _illusion[i].BodySprites.Visible = !_illusion[i].BodySprites[0].Visible;
                                        _illusion[i].Manage();
                                    }
                                    break;
                                case ThousandTailState.Charge:
                                    // Each time the countdown ends, a random remaining clone is
                                    // picked. The boss takes its position and rotation, faces
                                    // toward X 1880 and plays grab_n_smash, and the clone is
                                    // destroyed. With no clones left, the boss lands at 1832, the
                                    // walls are removed, and the attack winds down through
                                    // BackToIdle.
                                    if (_actionTime > 0f)
                                    {
                                        _actionTime -= TimeManager.SecondDifference;
                                        if (_actionTime <= 0f)
                                        {
                                            if (_illusion.Count > 0)
                                            {
                                                _currentIllusIndex = FlatRedBallServices.Random.Next(_illusion.Count);
                                                SpriteRig tempRig = _illusion[_currentIllusIndex];
                                                _spriteRig.Root.Position = tempRig.Root.Position;
                                                if (_spriteRig.Root.X < 1880f)
                                                {
                                                    Face(Direction.Right);
                                                }
                                                else
                                                {
                                                    Face(Direction.Left);
                                                }
                                                _spriteRig.Root.RotationZ = tempRig.Root.RotationZ;
                                                _spriteRig.SetPose("grab_n_smash");
                                                _spriteRig.Animate = true;
                                                _spriteRig.BodySprites.Visible = true;
                                                foreach (Sprite s in _spriteRig.BodySprites)
                                                {
                                                    s.AlphaRate = 0f;
                                                    s.Alpha = 1f;
                                                }
                                                _illusion.Remove(tempRig);
                                                tempRig.Destroy();
                                            }
                                            else
                                            {
                                                Face(Direction.Right);
                                                _spriteRig.Root.Position = new Vector3(1832, 120, 0);
                                                _spriteRig.Root.RotationZVelocity = 0f;
                                                _spriteRig.Root.Velocity = Vector3.Zero;
                                                _spriteRig.BodySprites.Visible = true;
                                                foreach (Sprite s in _spriteRig.BodySprites)
                                                {
                                                    s.AlphaRate = 0f;
                                                    s.Alpha = 1f;
                                                }
                                                _spriteRig.Animate = true;
                                                _spriteRig.SetPose("landing_decloak");
                                                _playerTouchDamage = true;
                                                OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                                                _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                                                _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                                _wall[0].Destroy();
                                                _wall[1].Destroy();
                                                _thousandTailState = ThousandTailState.BackToIdle;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (_spriteRig.JustChangedPose)
                                        {
                                            // Pose 2 dashes at the player's position at 200 units
                                            // per second. The turn needed to end upright is
                                            // -RotationZ, moved above -π by adding 2π, and spread
                                            // over the dash time. Example: from RotationZ π/2 over
                                            // 0.5 s the spin is -π radians per second.
                                            if (_spriteRig.CurrentPose == 2)
                                            {
                                                Vector3 targetPos = GameSetting.CurrentPlayer.RootSprite.Position - _spriteRig.Root.Position;
                                                float length = targetPos.Length();
                                                targetPos.Normalize();
                                                _spriteRig.Root.Velocity = targetPos * 200f;
                                                float targetRot = -_spriteRig.Root.RotationZ;
                                                if (targetRot < -(float)(Math.PI))
                                                {
                                                    targetRot += (float)(Math.PI * 2);
                                                }
                                                _chargeTime = length / 200f;
                                                _spriteRig.Root.RotationZVelocity = targetRot / _chargeTime;
                                            }
                                            else if (_spriteRig.CurrentPose == 8)
                                            {
                                                foreach (Sprite s in _spriteRig.BodySprites)
                                                {
                                                    s.AlphaRate = -10f;
                                                }
                                                _actionTime = .1f;
                                                _chargeTime = 0f;
                                            }
                                        }
                                        // Only the back arm (part 5) can grab. On contact the
                                        // player is attached to it at a fixed offset, mirrored
                                        // when both face the same way, and frozen in a fixed pose
                                        // with input, FSM and level collision off. A prompt then
                                        // appears whose success calls OnGrabCounterSuccess, while
                                        // the boss rises slowly and the clones and walls are
                                        // removed.
                                        for (int i = 5; i < 6; i++)
                                        {
                                            if (_partList[i].Part.CollideAgainst(GameSetting.CurrentPlayer.RootSprite.CollisionAxisAlignedRectangle))
                                            {
                                                GameSetting.CurrentPlayer.RootSprite.AttachTo(_partList[i].Part, true);
                                                GameSetting.CurrentPlayer.RootSprite.RelativePosition = new Vector3(-2.53f, -7.41f, -.1f);
                                                if (_faceDirection == GameSetting.CurrentPlayer.FaceDirection)
                                                {
                                                    GameSetting.CurrentPlayer.SpriteRig.InvertZ = !GameSetting.CurrentPlayer.SpriteRig.InvertZ;
                                                    GameSetting.CurrentPlayer.SpriteRig.Root.RelativeRotationY += (float)Math.PI;
                                                }
                                                GameSetting.CurrentPlayer.ResetFire();
                                                GameSetting.CurrentPlayer.SpriteRig.SetPose("瓦尔雨", .16f);
                                                // A running player with BackFire set has it cleared
                                                // through the run state before its FSM is switched
                                                // off.
                                                if (GameSetting.CurrentPlayer.FSM.CurrentState is State_Run)
                                                {
                                                    State_Run run = GameSetting.CurrentPlayer.FSM.CurrentState as State_Run;
                                                    if (run.BackFire)
                                                    {
                                                        run.SetFalseBackFire(GameSetting.CurrentPlayer);
                                                    }
                                                }
                                                GameSetting.CurrentPlayer.SpriteRig.Animate = false;
                                                InputControlBinder.Enabled = false;
                                                GameSetting.CurrentPlayer.EnableFSM = false;
                                                GameSetting.CurrentPlayer.CollideWithLevel = false;
                                                ProcessManager.DoNotPause();
                                                _spriteRig.Root.YVelocity = 18f;
                                                _spriteRig.SetPose("grab_n_smash", 1.1f);
                                                _spriteRig.AnimationSpeed = .5f;
                                                foreach (SpriteRig s in _illusion)
                                                {
                                                    s.Destroy();
                                                }
                                                _illusion.Clear();
                                                // TakeControl(false, true) releases the dynamic
                                                // camera so the scripted TargetingTransform calls
                                                // can move it. The camera moves in over 1.4 s
                                                // (_actionTime 3 minus 1.6). Strike and Counter
                                                // later call TakeControl(true, true) to hand control
                                                // back.
                                                _dynamicCam.TakeControl(false, true);
                                                _actionTime = 3f;
                                                FinishingButtonUI.GetInstance().Show(ControlOptionUI.MovementAndCombatInput[5], TrashmanControl.Jump, FinishMoveType.Rush, OnGrabCounterSuccess, null, 2f, 10);
                                                GameSetting.ActiveCamera.TargetingTransform(GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(0f, 0f, 72), new Vector3(0, 0, (_faceDirection == Direction.Right ? -.3f : .3f)), _actionTime - 1.6f, true);
                                                GameSetting.ActiveCamera.CameraCullMode = CameraCullMode.None;
                                                _wall[0].Destroy();
                                                _wall[1].Destroy();
                                                _thousandTailState = ThousandTailState.Grab;
                                                AudioManager.PlaySound("boss_3_areslift");
                                                // Returning skips the rest of this frame, including
                                                // the dash stop and the loop over the now empty
                                                // clone list.
                                                return;
                                            }
                                        }
                                        // Stops the dash when its time runs out, and keeps the
                                        // boss from dipping below the floor at 120 while the dash
                                        // lasts.
                                        if (_chargeTime > 0f)
                                        {
                                            _chargeTime -= TimeManager.SecondDifference;
                                            if (_chargeTime <= 0f)
                                            {
                                                _spriteRig.Root.RotationZVelocity = 0f;
                                                _spriteRig.Root.Velocity = Vector3.Zero;
                                            }
                                            if (_spriteRig.Root.Y < 120f)
                                            {
                                                _spriteRig.Root.Y = 120f;
                                            }
                                        }
                                    }
                                    foreach (SpriteRig s in _illusion)
                                    {
                                        s.BodySprites.Visible = !s.BodySprites[0].Visible;
                                        s.Manage();
                                    }
                                    break;
                                case ThousandTailState.Grab:
                                    // The dash timer left over from Charge keeps running. When it
                                    // expires only XVelocity is cleared, so the slow rise started
                                    // at the grab continues until pose 10.
                                    if (_chargeTime > 0f)
                                    {
                                        _chargeTime -= TimeManager.SecondDifference;
                                        if (_chargeTime <= 0f)
                                        {
                                            _spriteRig.Root.RotationZVelocity = 0f;
                                            _spriteRig.Root.XVelocity = 0f;
                                        }
                                        if (_spriteRig.Root.Y < 120f)
                                        {
                                            _spriteRig.Root.Y = 120f;
                                        }
                                    }
                                    // _actionTime counts down from 3. Above 1.8, the camera keeps
                                    // closing to 72 units with a 0.3 tilt over _actionTime - 1.6
                                    // seconds. From 1.8 down, it moves to 65 units with a 0.7 tilt
                                    // over the remaining time. The tilt's sign follows the boss's
                                    // facing.
                                    _actionTime -= TimeManager.SecondDifference;
                                    if (_actionTime <= 1.8f)
                                    {
                                        GameSetting.ActiveCamera.TargetingTransform(GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(0f, 0f, 65), new Vector3(0, 0, (_faceDirection == Direction.Right ? -.7f : .7f)), _actionTime, true);
                                    }
                                    else
                                    {
                                        GameSetting.ActiveCamera.TargetingTransform(GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(0f, 0f, 72), new Vector3(0, 0, (_faceDirection == Direction.Right ? -.3f : .3f)), _actionTime - 1.6f, true);
                                    }
                                    // The held player's rotation follows the arm: the arm's
                                    // RotationZ plus π when facing right, or its negative when
                                    // facing left, plus another π when the player was mirrored at
                                    // the grab.
                                    float tempRot = 0;
                                    if (_faceDirection == Direction.Right)
                                    {
                                        tempRot = _partList[5].Part.RotationZ + (float)Math.PI;
                                    }
                                    else
                                    {
                                        tempRot = -_partList[5].Part.RotationZ;
                                    }
                                    GameSetting.CurrentPlayer.RootSprite.RelativeRotationZ = tempRot;
                                    if (_faceDirection == GameSetting.CurrentPlayer.FaceDirection)
                                    {
                                        GameSetting.CurrentPlayer.SpriteRig.Root.RelativeRotationZ += (float)Math.PI;
                                    }
                                    // Pose 10 is the slam. The player is released at Z 0 and
                                    // thrown down at 400 and sideways at 100 toward the boss's
                                    // facing, with the fall cap at -500. The player is made
                                    // upright again (RotationY π if mirrored) with level collision
                                    // back on, and the boss speeds up for Strike.
                                    if (_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 10)
                                    {
                                        _spriteRig.Root.YVelocity = 0f;
                                        _spriteRig.AnimationSpeed = 1f;
                                        GameSetting.ActiveCamera.TargetingTransform(GameSetting.ActiveCamera.Position + new Vector3(0f, -36f, 30f), Vector3.Zero, .1f, true);
                                        GameSetting.CurrentPlayer.SpriteRig.Root.Detach();
                                        GameSetting.CurrentPlayer.SpriteRig.Root.Z = 0f;
                                        GameSetting.CurrentPlayer.SpriteRig.Root.Velocity = new Vector3(_faceDirection == Direction.Right ? 100f : -100f, -400f, 0);
                                        GameSetting.MaxPlayerFallVelo = -500f;
                                        GameSetting.CurrentPlayer.SpriteRig.SetPose("ground_impact");
                                        GameSetting.CurrentPlayer.RootSprite.RotationMatrix = Matrix.Identity;
                                        if (GameSetting.CurrentPlayer.SpriteRig.InvertZ)
                                        {
                                            GameSetting.CurrentPlayer.RootSprite.RotationY = (float)Math.PI;
                                        }
                                        GameSetting.CurrentPlayer.CollideWithLevel = true;
                                        _impacted = false;
                                        _spriteRig.AnimationSpeed = 2f;
                                        _thousandTailState = ThousandTailState.Strike;
                                        _actionTime = .1f;
                                    }
                                    break;
                                case ThousandTailState.Strike:
                                    // After 0.1 s the dynamic camera takes control back and the
                                    // cull mode returns to UnrotatedDownZ.
                                    if (_actionTime > 0f)
                                    {
                                        _actionTime -= TimeManager.SecondDifference;
                                        if (_actionTime <= 0f)
                                        {
                                            GameSetting.ActiveCamera.CameraCullMode = CameraCullMode.UnrotatedDownZ;
                                            _dynamicCam.TakeControl(true, true);
                                        }
                                    }
                    
                                    // The first frame the thrown player is on the ground applies
                                    // 30 damage, a camera shake and an impact effect at floor
                                    // height 104.2. _impacted makes this happen once.
                                    if (GameSetting.CurrentPlayer.IsOnGround && !_impacted)
                                    {
                                        GameSetting.MaxPlayerFallVelo = -200f;
                                        GameSetting.ActiveCamera.Shake(2, .5f);
                                        Vector3 temp = new Vector3(GameSetting.CurrentPlayer.RootSprite.Position.X, 104.2f, 1f);
                                        OnceEmitParticlePool.Instance.Emit(ref temp, Direction.None, "ares_landing_impact");
                                        GameSetting.CurrentPlayer.SpriteRig.Animate = true;
                                        GameSetting.CurrentPlayer.SpriteRig.Cycle = false;
                                        GameSetting.CurrentPlayer.ReceivedDamage(30);
                                        _impacted = true;
                                    }
                                    
                                    // After grab_n_smash, the boss plays midair_decloak with a 0.6
                                    // s charge-shot effect. At pose 6 it fires a shot straight
                                    // down from the back arm and gives the player its FSM back.
                                    // When that chain ends, the player's input and orientation are
                                    // restored and the boss teleports to (1832, 120) facing right.
                                    if (_spriteRig.CurrentChain.Name == "grab_n_smash")
                                    {
                                        if (_spriteRig.JustCycled)
                                        {
                                            _spriteRig.AnimationSpeed = 1f;
                                            _spriteRig.SetPose("midair_decloak", .3f);
                                            TimedEmitParticlePool.Instance.Summon("boss_sentinel_charge_shot", ref _spriteRig.Root.Position, .6f);
                                        }
                                    }
                                    else if (_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 6)
                                    {
                                        new SentinelShadowShot(_partList[5].Part.Position, Direction.Down, 20);
                                        GameSetting.CurrentPlayer.EnableFSM = true;
                                    }
                                    else if (_spriteRig.JustCycled)
                                    {
                                        GameSetting.CurrentPlayer.SpriteRig.Animate = true;
                                        InputControlBinder.Enabled = true;
                                        GameSetting.ActiveCamera.SideScrollingMode = true;
                                        GameSetting.CurrentPlayer.RootSprite.RotationMatrix = Matrix.Identity;
                                        GameSetting.CurrentPlayer.SpriteRig.InvertZ = false;
                                        if (GameSetting.CurrentPlayer.FaceDirection == Direction.Left)
                                        {
                                            GameSetting.CurrentPlayer.SpriteRig.InvertZ = !GameSetting.CurrentPlayer.SpriteRig.InvertZ;
                                            GameSetting.CurrentPlayer.SpriteRig.Root.RotationY += (float)Math.PI;
                                        }
                                        _playerTouchDamage = true;
                                        _moveSpeed = 0f;
                                        Vector3 temp = _spriteRig.Root.Position;
                                        temp.Y += 8f;
                                        OnceEmitParticlePool.Instance.Emit(ref temp, Direction.None, "Boss_sentinel_cloak");
                                        Face(Direction.Right);
                                        _spriteRig.Root.Position = new Vector3(1832f, 120f, 0f);
                                        _spriteRig.SetPose("landing_decloak");
                                        OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                                        _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                                        _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                        _thousandTailState = ThousandTailState.BackToIdle;
                                    }
                                    break;
                                // Entered from OnGrabCounterSuccess with _actionTime at 0.2. While
                                // the timer is positive, the player is pushed at 100 the way the
                                // boss faces, and fires once when the timer crosses 0.1. At 0 the
                                // boss is knocked back the other way in a hop under gravity, and
                                // time slows to 0.1 for another 0.2 counted up from -0.2.
                                case ThousandTailState.Counter:
                                    if (_actionTime > 0f)
                                    {
                                        float counterTime = _actionTime;
                                        _actionTime -= TimeManager.SecondDifference;
                                        if (_actionTime <= 0f)
                                        {
                                            GameSetting.CurrentPlayer.SpriteRig.AnimationSpeed = .5f;
                                            TimeManager.TimeFactor = .1f;
                                            _spriteRig.Root.XVelocity = _faceDirection == Direction.Right ? -30 : 30;
                                            _spriteRig.Root.YVelocity = 50f;
                                            _spriteRig.Root.YAcceleration = -500f;
                                            _actionTime = -.2f;
                                        }
                                        else if (_actionTime <= .1f)
                                        {
                                            if (counterTime > .1f)
                                            {
                                                GameSetting.CurrentPlayer.Weapon.Fire((float)GameSetting.CurrentPlayer.WeaponSprite.RotationZ);
                                            }
                                        }
                                        GameSetting.CurrentPlayer.RootSprite.XVelocity = _faceDirection == Direction.Right ? 100 : -100;
                                    }
                                    else if (_actionTime < 0f)
                                    {
                                        _actionTime += TimeManager.SecondDifference;
                                        if (_actionTime >= 0f)
                                        {
                                            _actionTime = 0f;
                                            TimeManager.TimeFactor = 1f;
                                            GameSetting.CurrentPlayer.SpriteRig.AnimationSpeed = 1f;
                                        }
                                        GameSetting.CurrentPlayer.RootSprite.XVelocity = _faceDirection == Direction.Right ? 100 : -100;
                                    }
                                    // Landing at 120 ends the whole attack: the camera and its
                                    // focus are restored, the boss becomes vulnerable again and
                                    // input returns. _subState goes straight to Idle, and
                                    // _thousandTailState stays at BackToIdle until the next
                                    // ThousandTail resets it to PowerUp.
                                    if (_spriteRig.Root.Y <= 120f)
                                    {
                                        _spriteRig.Root.Y = 120f;
                                        _spriteRig.Root.Velocity = Vector3.Zero;
                                        _spriteRig.Root.YAcceleration = 0f;
                                        GameSetting.ActiveCamera.CameraCullMode = CameraCullMode.UnrotatedDownZ;
                                        _dynamicCam.TakeControl(true, true);
                                        _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                                        _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                        _spriteRig.SetPose("Idle");
                                        _subState = SentinelSubState.Idle;
                                        _thousandTailState = ThousandTailState.BackToIdle;
                                        _invulnerable = false;
                                        InputControlBinder.Enabled = true;
                                    }
                                    // When the player's counter animation ends, its control and
                                    // orientation and the boss's touch damage are restored. This
                                    // check is separate from the landing check, so it can happen
                                    // before or after the boss lands.
                                    if (GameSetting.CurrentPlayer.SpriteRig.JustCycled)
                                    {
                                        GameSetting.CurrentPlayer.SpriteRig.Cycle = true;
                                        GameSetting.CurrentPlayer.EnableFSM = true;
                                        GameSetting.ActiveCamera.SideScrollingMode = true;
                                        GameSetting.CurrentPlayer.RootSprite.RotationMatrix = Matrix.Identity;
                                        GameSetting.CurrentPlayer.SpriteRig.InvertZ = false;
                                        if (GameSetting.CurrentPlayer.FaceDirection == Direction.Left)
                                        {
                                            GameSetting.CurrentPlayer.SpriteRig.InvertZ = !GameSetting.CurrentPlayer.SpriteRig.InvertZ;
                                            GameSetting.CurrentPlayer.SpriteRig.Root.RotationY += (float)Math.PI;
                                        }
                                        _playerTouchDamage = true;
                                    }
                                    break;
                                // Waits for the current chain, the landing_decloak started by
                                // Charge or Strike, to end before returning to Idle.
                                case ThousandTailState.BackToIdle:
                                    if (_spriteRig.JustCycled)
                                    {
                                        _spriteRig.SetPose("Idle");
                                        _subState = SentinelSubState.Idle;
                                    }
                                    break;
                            }
                            break;
                    }
                    break;
                // Both transitions share this code and differ only in the roar chain and the
                // background-ray event. The chains run in this order: Idle as a 2 s charge,
                // jump_cloak away, landing_decloak onto a background platform, the roar,
                // jump_cloak back, landing_decloak on the stage, then the next phase.
                case SentinelState.ChangePhase1:
                case SentinelState.ChangePhase2:
                    _dynamicCam.Update();
                    if (_spriteRig.CurrentChain.Name == "Idle")
                    {
                        _actionTime -= TimeManager.SecondDifference;
                        if (_actionTime <= 0f)
                        {
                            _spriteRig.SetPose("jump_cloak");
                            _spriteRig.Cycle = false;
                            _spriteRig.AnimationSpeed = 1f;
                            // The boss becomes damageable again as soon as it jumps away, and the
                            // camera widens to the whole stage.
                            _invulnerable = false;
                            _dynamicCam._focusBoundingPolygons.Add(_stageBound);
                            _dynamicCam._focusBoundingPolygons.Remove(_bossBound);
                        }
                    }
                    else if (_spriteRig.CurrentChain.Name == "jump_cloak")
                    {
                        // Root Z tells the two jump_cloak endings apart. A Z of 0 means the boss
                        // is on the stage and goes to a background platform. Any other Z means it
                        // is on the platform and returns to (1832, 120).
                        if (_spriteRig.Root.Z == 0f && _spriteRig.JustCycled)
                        {
                            Vector3 tempPosition = _spriteRig.Root.Position;
                            tempPosition.Y += 8f;
                            AudioManager.PlaySound("Boss_3_teleport");
                            OnceEmitParticlePool.Instance.Emit(ref tempPosition, Direction.None, "Boss_sentinel_cloak");
                            _spriteRig.SetPose("landing_decloak");
                            _playerTouchDamage = false;
                            PositionedObject backgroundPlatform = null;
                            // The platform list is scanned from its end, taking the first entry
                            // whose name contains Platform or Box1 and whose Y is at most 224. The
                            // boss is set on top of it (32 up for Box1; otherwise 16 up and 8
                            // along Z) and attached, so it moves with the platform until the roar
                            // ends and Detach is called.
                            for (int i = BackgroundPlatform.Platform.Count - 1; i >= 0; i--)
                            {
                                if ((BackgroundPlatform.Platform[i].Name.Contains("Platform") || BackgroundPlatform.Platform[i].Name.Contains("Box1")) && BackgroundPlatform.Platform[i].Y <= 224f)
                                {
                                    backgroundPlatform = BackgroundPlatform.Platform[i];
                                    break;
                                }
                            }
                            _spriteRig.Root.Position = backgroundPlatform.Position + 
                                (backgroundPlatform.Name.Contains("Box1") ? new Vector3(0f, 32f, 0f) : new Vector3(0f, 16f, 8f));
                            _spriteRig.Root.AttachTo(backgroundPlatform, true);
                            OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                        }
                        else if (_spriteRig.JustCycled)
                        {
                            Vector3 tempPosition = _spriteRig.Root.Position;
                            tempPosition.Y += 8f;
                            AudioManager.PlaySound("Boss_3_teleport");
                            OnceEmitParticlePool.Instance.Emit(ref tempPosition, Direction.None, "Boss_sentinel_cloak");
                            Face(Direction.Right);
                            _spriteRig.Root.Position = new Vector3(1832f, 120f, 0f);
                            _spriteRig.SetPose("landing_decloak");
                            OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "Boss_sentinel_decloak");
                            _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                            _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                        }
                    }
                    else if (_spriteRig.CurrentChain.Name == "landing_decloak")
                    {
                        // A landing at Z 0 is the return to the stage: it starts the next phase
                        // with the rolling streak reset. A landing anywhere else starts the roar
                        // on the platform at double speed with the spine shown.
                        if (_spriteRig.Root.Z == 0f && _spriteRig.JustCycled)
                        {
                            _playerTouchDamage = true;
                            _state = _state == SentinelState.ChangePhase1 ? SentinelState.Phase2 : SentinelState.Phase3;
                            _rollingChainCount = 0;
                            _spriteRig.SetPose("Idle");
                        }
                        else if (_spriteRig.JustCycled)
                        {
                            _spriteRig.SetPose(_state == SentinelState.ChangePhase1 ? "roaring_spine_out" : "roaring");
                            _spriteRig.AnimationSpeed = 2f;
                            _spline.Visible = true;
                        }
                    }
                    else if (_spriteRig.CurrentPose == 3 && _spriteRig.JustChangedPose)
                    {
                        // Pose 3 of the roar removes input and halves the time scale. In the
                        // second transition it also passes the screen sprites whose names contain
                        // boss_bg_ray to the player's EventLightIn.
                        InputControlBinder.Enabled = false;
                        ProcessManager.DoNotPause();
                        TimeManager.TimeFactor = .5f;
                        GameSetting.ActiveCamera.Shake(2, 1f);
                        AudioManager.PlaySound("boss_3_roar");
                        if (_state == SentinelState.ChangePhase2)
                        {
                            SpriteList bgRays = new SpriteList();
                            bgRays.AddRange(GameSetting.CurrentScreen.SpriteList.FindSpritesWithNameContaining("boss_bg_ray"));
                            GameSetting.CurrentPlayer.EventLightIn(this, bgRays);
                        }
                    }
                    else if (_spriteRig.JustCycled)
                    {
                        // The roar's end restores input, time and animation speed, and detaches
                        // the boss from the platform before it jumps away.
                        InputControlBinder.Enabled = true;
                        TimeManager.TimeFactor = 1f;
                        _spriteRig.AnimationSpeed = 1f;
                        _spriteRig.Root.Detach();
                        _spriteRig.SetPose("jump_cloak");
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps calling Manage on every clone while the game is paused, as ProceedAI does each
        /// frame while it runs.
        /// </summary>
        public override void PausedUpdate()
        {
            base.PausedUpdate();
            if (_illusion != null)
            {
                foreach (SpriteRig s in _illusion)
                {
                    s.Manage();
                }
            }
        }

        /// <summary>
        /// Callback passed to the grab prompt in Charge. It drops the player from the arm with a
        /// small hop forward, replays the grab pose at five times speed, stuns the boss under
        /// invulnerability and starts Counter with 0.2 s on the timer. Because it changes
        /// _thousandTailState, the Grab step's slam at pose 10 never runs after a success.
        /// </summary>
        public void OnGrabCounterSuccess()
        {
            _spriteRig.Root.YVelocity = 0f;
            _spriteRig.AnimationSpeed = 1f;
            GameSetting.ActiveCamera.TargetingTransform(GameSetting.ActiveCamera.Position + new Vector3(0f, 0f, 10), Vector3.Zero, .5f, true);
            GameSetting.CurrentPlayer.SpriteRig.Root.Detach();
            GameSetting.CurrentPlayer.SpriteRig.Root.Z = 0f;
            GameSetting.CurrentPlayer.RootSprite.YVelocity = 50;
            GameSetting.CurrentPlayer.RootSprite.XVelocity = _faceDirection == Direction.Right ? 50f : -50f;
            GameSetting.CurrentPlayer.SpriteRig.AnimationSpeed = 5f;
            GameSetting.CurrentPlayer.SpriteRig.Animate = true;
            GameSetting.CurrentPlayer.SpriteRig.SetPose("瓦尔雨", .16f);
            GameSetting.CurrentPlayer.SpriteRig.Cycle = false;
            GameSetting.CurrentPlayer.CollideWithLevel = true;
            _invulnerable = true;
            _spriteRig.Transition("stun", .3f);
            _thousandTailState = ThousandTailState.Counter;
            _actionTime = .2f;
        }

        /// <summary>
        /// Applies damage only when the immortal window has run out (the timer must have fallen to
        /// -_addedImmotalLength), the boss is alive and it is not invulnerable. Returns true only
        /// for the killing hit.
        /// </summary>
        public override bool ReceivedDamage(int damage, float immortalTime, bool hitCount)
        {
            if (_immortalTime <= -_addedImmotalLength && !_destroyed && !_invulnerable)
            {
                if (hitCount)
                {
                    ComboCounter.GetInstance().Hit();
                }
                _hp -= damage;
                GameSetting.SCTotalDamage += damage;
                if (_hp <= 0)
                {
                    // The overshoot is taken back out of the damage total so only health actually
                    // removed counts. With 15 hp left, a 20-damage hit adds 20 and then -5.
                    GameSetting.SCTotalDamage += _hp;
                    Destroy();
                    return true;
                }
                // Outside the Counter step, a hit starts the immortal window and a light grey
                // blink tint. During Counter neither is started.
                if (_thousandTailState != ThousandTailState.Counter)
                {
                    _immortalTime = immortalTime;
                    _immortalSwapTime = .05f;
                    _immortalBlink = true;
                    foreach (Sprite s in _spriteRig.BodySprites)
                    {
                        s.Red = .8f;
                        s.Blue = .8f;
                        s.Green = .8f;
                        s.ColorOperation = ColorOperation.Modulate;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Direct damage skips the immortal window, the damage total and the blink. It still
        /// respects invulnerability and still ends the fight at 0 hp or below.
        /// </summary>
        public override void ReceiveDirectDamage(int damage)
        {
            if (!_invulnerable)
            {
                ComboCounter.GetInstance().Hit();
                _hp -= damage;
                if (_hp <= 0)
                {
                    Destroy();
                }
            }
        }

        /// <summary>
        /// The body is empty, so a shock has no effect on this boss.
        /// </summary>
        public override void Shock(float lastingTime)
        {
        }

        /// <summary>
        /// Runs when the MeetTarus dialog closes. It removes input, starts _tarus animating,
        /// releases the camera into a 2 s side-scrolling move, and hands _waveEmitter to the
        /// director.
        /// </summary>
        void AcquireWaveEmitter()
        {
            InputControlBinder.Enabled = false;
            ProcessManager.DoNotPause();
            _tarus.Animate = true;
            _dynamicCam.TakeControl(false);
            GameSetting.ActiveCamera.TransformToSideScrollingMode(2f, 87f);
            Director.GetInstance().AcquireWaveEmitter(_waveEmitter);
        }

        /// <summary>
        /// Runs after Destroy in three stages selected by _actionTime. While positive, the boss
        /// fades out as the player walks into place. While negative, the player walks left until
        /// the boss reappears beside it. At zero, a _dieTime countdown from 10 plays the final
        /// exchange. Every frame ends by managing the boss rig and updating the camera.
        /// </summary>
        public override void DeadUpdate()
        {
            // Destroy set this to 4.5. From 4.5 to 3 the boss stays visible in its stun loop, from
            // 3 to 2 it fades with a jitter of up to 16 units around _cloakingCenterX, and from 2
            // onward it is fully transparent.
            if (_actionTime > 0f)
            {
                _actionTime -= TimeManager.SecondDifference;
                if (_actionTime <= 0f)
                {
                    // When the fade ends, the music fades out and the player is turned left into
                    // run_idle with its FSM off. Setting -1 moves DeadUpdate to its second stage.
                    GameSetting.CurrentScreen.FadeOffMusic();
                    _actionTime = -1f;
                    // 放开大门
                    (BulletCollisionProcesser.GetInstance().LevelObjectList["door24"] as BlastDoor).Activate = true;
                    GameSetting.CurrentPlayer.EnableFSM = false;
                    GameSetting.CurrentPlayer.FaceDirection = Direction.Left;
                    GameSetting.CurrentPlayer.SpriteRig.SetPose("run_idle");
                    GameSetting.CurrentPlayer.Cycle = true;
                }
                else if (_actionTime <= 2f)
                {
                    _spriteRig.BodySprites.Alpha = 0f;
                }
                else if (_actionTime <= 3f)
                {
                    _spriteRig.BodySprites.Alpha = _actionTime - 2f;
                    if (_spriteRig.Root.X == _cloakingCenterX)
                    {
                        _spriteRig.Root.X = _cloakingCenterX - (3f - _actionTime) * 16f;
                    }
                    else if (_spriteRig.Root.X < _cloakingCenterX)
                    {
                        _spriteRig.Root.X = _cloakingCenterX + (3f - _actionTime) * 16f;
                    }
                    else
                    {
                        _spriteRig.Root.X = _cloakingCenterX;
                    }
                }
                // If the player is left of 1864 once the timer is at 4 or less, it is turned right
                // and walked at 50. If it is right of 1864, it is put into stand_idle.
                if (GameSetting.CurrentPlayer.RootSprite.Position.X <= 1864f)
                {
                    if (_actionTime <= 4f)
                    {
                        if (GameSetting.CurrentPlayer.SpriteRig.CurrentChain.Name != "run_idle")
                        {
                            GameSetting.CurrentPlayer.EnableFSM = false;
                            GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
                            GameSetting.CurrentPlayer.SpriteRig.SetPose("run_idle");
                            GameSetting.CurrentPlayer.Cycle = true;
                        }
                        GameSetting.CurrentPlayer.RootSprite.XVelocity = 50f;
                    }
                }
                else if (GameSetting.CurrentPlayer.SpriteRig.CurrentChain.Name != "stand_idle" && _actionTime > 0f)
                {
                    GameSetting.CurrentPlayer.SpriteRig.SetPose("stand_idle");
                }
            }
            else if (_actionTime < 0f)
            {
                // When the player reaches 1848, the boss reappears 24 units to its right and 8
                // above it, upright and unmirrored, playing decloak_tail. _actionTime 0 then
                // starts the final stage, and the stage bound is swapped out of the camera focus
                // if it was still there.
                if (GameSetting.CurrentPlayer.RootSprite.Position.X <= 1848f)
                {
                    if (_dynamicCam._focusBoundingPolygons.Contains(_stageBound))
                    {
                        _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                        _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                    }
                    _spriteRig.Root.Position = GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(24, 8, 0);
                    _spriteRig.BodySprites.Visible = true;
                    _spriteRig.BodySprites.Alpha = 1f;
                    _spriteRig.Root.RotationMatrix = Matrix.Identity;
                    _spriteRig.InvertZ = false;
                    _spriteRig.SetPose("decloak_tail");
                    _spriteRig.Cycle = false;
                    AudioManager.PlaySound("Boss_3_teleport");
                    _actionTime = 0f;
                }
                GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
            }
            else
            {
                // Uses the same one-shot band pattern as the intro, on _dieTime counting down from
                // 10. At 9.7 time slows; at 9.6 the boss animation slows by 10 per second down to
                // 0.1; at 9.5 time returns and a wave fires leftward from 60 units right of the
                // boss; at 9.3 the boss moves to cut_off; at 9.1 a shock effect plays; at 9 time
                // slows again; at 8.8 time returns and the boss moves along Z at -10 until 8.3.
                // The player is pushed left at 50 from 9.7 down to 8.8.
                float tempTime = _dieTime;
                _dieTime -= TimeManager.SecondDifference;
                if (_dieTime <= 5f)
                {
                    // The band from 5 down has no lower limit, so _tarus is managed every frame
                    // for the rest of the sequence. The dialog depends on whether weapon key 2 is
                    // in the profile, and only the MeetTarus dialog leads on to
                    // AcquireWaveEmitter.
                    if (tempTime > 5f)
                    {
                        InputControlBinder.Enabled = true;
                        _tarus.Animate = false;
                        if (GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey(2))
                        {
                            DialogBoxUI.GetInstance().Show("EndingDialog");
                            _dynamicCam.TakeControl(false);
                        }
                        else
                        {
                            DialogBoxUI.GetInstance().Show("MeetTarus", new PostDialogEventHandler(AcquireWaveEmitter));
                        }
                    }
                    _tarus.Manage();
                }
                else if (_dieTime <= 6f)
                {
                    if (tempTime > 6f)
                    {
                        _tarus.Root.XVelocity = 0f;
                        _tarus.SetPose("stand_idle");
                    }
                    _tarus.Manage();
                }
                else if (_dieTime <= 6.9f)
                {
                    if (tempTime > 6.9f)
                    {
                        // _tarus is a clone of the player's rig with ArmorTexture[2] set on every
                        // sprite and on every frame of its animation chains, so playing a chain
                        // does not restore the old texture. It faces left, runs in at 30 from 128
                        // units right of the player, and its collision polygon is added to the
                        // camera focus.
                        _tarus = GameSetting.CurrentPlayer.SpriteRig.Clone();
                        foreach (Sprite s in _tarus.BodySprites)
                        {
                            s.Texture = Player.ArmorTexture[2];
                            foreach (AnimationChain chain in s.AnimationChains)
                            {
                                foreach (AnimationFrame frame in chain)
                                {
                                    frame.Texture = Player.ArmorTexture[2];
                                }
                            }
                        }
                        SpriteManager.AddSpriteRig(_tarus);
                        _tarus.SetPose("run");
                        _tarus.Root.RotationMatrix = Matrix.Identity;
                        _tarus.Root.RotationY = (float)Math.PI;
                        _tarus.InvertZ = true;
                        _tarus.Root.Acceleration = Vector3.Zero;
                        _tarus.Root.Velocity = new Vector3(-30f, 0, 0);
                        _tarus.Root.Position = GameSetting.CurrentPlayer.RootSprite.Position + new Vector3(128, 0, 0);
                        _tarus.Root.SetCollision(Polygon.CreateRectangle(16, 16));
                        _dynamicCam._focusBoundingPolygons.Add(_tarus.Root.CollisionPolygon);
                        // The weapon sprite is placed at the weapon socket and mirrored when the
                        // player faces left. It is then attached while keeping that placement,
                        // before its local offsets are set.
                        _waveEmitter = SpriteManager.AddSprite(@"Content/SPR/FRM/WPN/wavegun_lv1");
                        _waveEmitter.ScaleX = 5.28f;
                        _waveEmitter.ScaleY = 5.28f;
                        _waveEmitter.Position = (_tarus.Joints.FindByName("weapon_socket_j")).Position;
                        if (GameSetting.CurrentPlayer.FaceDirection == Direction.Left)
                        {
                            _waveEmitter.RotationY += (float)(System.Math.PI);
                        }
                        _waveEmitter.AttachTo(_tarus.Joints.FindByName("weapon_socket_j"), true);
                        _waveEmitter.RelativeRotationZ = 5.14f;
                        _waveEmitter.RelativeX = 1.82f;
                        _waveEmitter.RelativeY = -1.78f;
                    }
                    _tarus.Manage();
                }
                else if (_dieTime <= 8.3f)
                {
                    if (tempTime > 8.3f)
                    {
                        _spriteRig.Root.ZVelocity = 0;
                    }
                }
                else if (_dieTime <= 8.8f)
                {
                    if (tempTime > 8.8f)
                    {
                        TimeManager.TimeFactor = 1f;
                        GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
                        GameSetting.CurrentPlayer.SpriteRig.SetPose("stand_idle");
                        _spriteRig.Root.ZVelocity = -10f;
                    }
                }
                else if (_dieTime <= 9f)
                {
                    if (tempTime > 9f)
                    {
                        TimeManager.TimeFactor = .1f;
                    }
                    GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
                }
                else if (_dieTime <= 9.1f)
                {
                    if (tempTime > 9.1f)
                    {
                        Vector3 temp = _spriteRig.Root.Position;
                        temp.Z += 5;
                        TimedEmitParticlePool.Instance.Summon("boss_sentinel_shock", ref temp, .5f);
                        AudioManager.PlaySound("deadly_steam");
                    }
                    GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
                }
                else if (_dieTime <= 9.3f)
                {
                    if (tempTime > 9.3f)
                    {
                        _spriteRig.AnimationSpeed = 1f;
                        _spriteRig.Transition("cut_off", .1f);
                    }
                    GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
                }
                else if (_dieTime <= 9.5f)
                {
                    if (tempTime > 9.5f)
                    {
                        TimeManager.TimeFactor = 1f;
                        Wave wave = new Wave(null);
                        Vector3 newPos = _spriteRig.Root.Position + new Vector3(60f, 0f, 0f);
                        Vector3 newDir = Vector3.Left;
                        wave.Fire(ref newPos, (float)System.Math.PI, ref newDir);
                        wave.LifeTime = .7f;
                    }
                    GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
                }
                else if (_dieTime <= 9.6f)
                {
                    _spriteRig.AnimationSpeed -= TimeManager.SecondDifference * 10f;
                    if (_spriteRig.AnimationSpeed < .1)
                    {
                        _spriteRig.AnimationSpeed = .1f;
                    }
                    GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
                }
                else if (_dieTime <= 9.7f)
                {
                    if (tempTime > 9.7f)
                    {
                        TimeManager.TimeFactor = .1f;
                        AudioManager.PlaySound("roll");
                    }
                    GameSetting.CurrentPlayer.RootSprite.XVelocity = -50f;
                }
            }
            _spriteRig.Manage();
            _dynamicCam.Update();
        }

        /// <summary>
        /// Starts the defeat sequence rather than removing the boss. Input is turned off,
        /// _destroyed is set, and _dieTime 10 and _actionTime 4.5 are set for DeadUpdate. Motion
        /// stops, the current X becomes the fade's jitter centre, and the stun loop starts.
        /// </summary>
        public override void Destroy()
        {
            InputControlBinder.Enabled = false;
            ProcessManager.DoNotPause();
            _destroyed = true;
            _dieTime = 10f;
            _actionTime = 4.5f;
            _spriteRig.Root.Velocity = Vector3.Zero;
            _spriteRig.Root.Acceleration = Vector3.Zero;
            _spriteRig.Root.RotationZVelocity = 0f;
            _cloakingCenterX = _spriteRig.Root.X;
            _spriteRig.SetPose("stun");
            _spriteRig.AnimationSpeed = 1f;
            _spriteRig.Animate = true;
            _spriteRig.Cycle = true;
            // Every joint whose name ends in _socket gets an emp_shock effect for 2 s, with each
            // emitter's scale and scale range tripled.
            foreach (Sprite s in _spriteRig.Joints)
            {
                if (s.Name.EndsWith("_socket"))
                {
                    TimedEmitParticle emitser = TimedEmitParticlePool.Instance.Summon("emp_shock", s, 2f);
                    foreach (Emitter e in emitser.Emitters)
                    {
                        e.EmissionSettings.ScaleX *= 3;
                        e.EmissionSettings.ScaleY *= 3;
                        e.EmissionSettings.ScaleXRange *= 3;
                        e.EmissionSettings.ScaleYRange *= 3;
                    }
                }
            }
            // 打败之后，哨兵不是立刻死亡的，还有短暂的倒下期，玩家，的恢复
            if (_illusion != null)
            {
                // Clones and walls exist only after a ThousandTail attack has started, so both are
                // null-checked before they are destroyed.
                foreach (SpriteRig s in _illusion)
                {
                    s.Destroy();
                }
                _illusion.Clear();
            }
            if (_wall != null)
            {
                if (_wall[0] != null)
                {
                    _wall[0].Destroy();
                }
                if (_wall[1] != null)
                {
                    _wall[1].Destroy();
                }
            }
            // The player's firing is reset, and its state machine is set to stand or fall
            // depending on whether it is on the ground.
            GameSetting.CurrentPlayer.ResetFire();
            if (GameSetting.CurrentPlayer.IsOnGround)
            {
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
            }
            else
            {
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
            }
            // The boss stops being a bullet target and normal enemy spawning resumes.
            BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
            EnemyFactory.GetInstance().ReturnToNormalEnemySpawn();
            BossStatusUI.GetInstance().BossDie();
            // 成就
            if (Achievement.Data[7].CurrentCount < 5 && !Achievement.Save.BlasterKillSentinel
                && !GameSetting.SCEasyBoss && !GameSetting.AchNotBlasterBossOnly)
            {
                // Achievement 7 requires a count below 5, its save flag unset, and both SCEasyBoss
                // and AchNotBlasterBossOnly false. Setting the flag means this boss adds to that
                // achievement only once per save.
                Achievement.Save.BlasterKillSentinel = true;
                Achievement.Notify(7, 1);
            }
            // Achievement 10 requires a count of 0 and no damage taken from the boss during the
            // fight. Achievement 13 keeps counting up while it is below 1000.
            if (Achievement.Data[10].CurrentCount == 0 && GameSetting.SCDamageFromBoss == 0)
            {
                Achievement.Notify(10, 1);
            }
            if (Achievement.Data[13].CurrentCount < 1000)
            {
                Achievement.Notify(13, 1);
            }
        }
    }
}

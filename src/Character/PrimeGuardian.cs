/*
 * Runs a boss fight as a state machine. Each call to ProceedAI first updates the invulnerability
 * tint and the barrier particles, then switches on _state (Opening, Phase1, ChangePhase, Phase2)
 * and, in the two phases, on _subState. Most transitions fire when the sprite rig finishes an
 * animation chain or reaches a given pose, and Attack, Attack2 and PostAttack pick the next
 * substate from counters, flags and coin flips. One _actionTime timer is shared by several
 * substates and by the death sequence. LoadPrototype must run before Init, and Activate must run
 * before any code that touches _dynamicCam.
 */
using System;
using System.Collections.Generic;

using Content = X10.Trashman.AssetLoader.Content;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Trashman.Cinematic;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Level;
using Trashman.ParticleEffects;
using Trashman.Profile;
using Trashman.Screens;
using Trashman.UI;
using Trashman.Weapons;
using X10.FRB;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Character
{
    /// <summary>
    /// Fields used here but not declared, such as _hp, _partList, _spriteRig, _faceDirection,
    /// _invulnerable, _savedColor and _dieTime, are inherited from Boss or its bases.
    /// </summary>
    public class PrimeGuardian : Boss
    {
        /// <summary>
        /// Top-level phase. ProceedAI switches on it every frame, and only Phase1 and Phase2
        /// consult _subState.
        /// </summary>
        protected enum PrimeGuardianState
        {
            Opening,
            Phase1,
            Phase2,
            ChangePhase
        }

        /// <summary>
        /// Attack in progress. Idle, Charge, Throw, ElectricStrom and GatherBarrier are handled
        /// under Phase1, while Jump, Smash, EarthShake and WallShock are handled under Phase2. A
        /// substate set during the other phase matches no case in that phase's switch.
        /// </summary>
        protected enum PrimeGuardianSubState
        {
            Idle,
            Charge,
            Throw,
            ElectricStrom,
            GatherBarrier,
            Jump,
            Smash,
            EarthShake,
            WallShock
        }

        /// <summary>
        /// Shared by all instances: LoadPrototype fills it and Init clones it. Init dereferences it
        /// when the instance has no rig yet, so LoadPrototype has to run first.
        /// </summary>
        private static SpriteRig _prototype;

        protected PrimeGuardianState _state;
        protected PrimeGuardianSubState _subState;

        /// <summary>
        /// Assigned only in Activate. Its focus polygon list decides what the camera frames, and
        /// the code swaps _bossBound, _stageBound and _lanceBound in and out of that list as
        /// attacks move the boss.
        /// </summary>
        protected DynamicBoundingCameraController _dynamicCam;
        /// <summary>
        /// Invisible rectangles used only as camera focus targets. The player one follows the
        /// player, the boss one follows the rig root, the stage one sits at a fixed point, and the
        /// lance one follows the free lance.
        /// </summary>
        protected Polygon _playerBound;
        protected Polygon _bossBound;
        protected Polygon _stageBound;
        protected Polygon _lanceBound;

        /// <summary>
        /// Multipurpose timer. A positive value counts down to an event: lance impact, reappearing
        /// after a jump, shot spacing, the transformation hold, or the next death step. In Throw
        /// and WallShock a negative value counts up while the lance flies back.
        /// </summary>
        protected float _actionTime;
        /// <summary>
        /// Seconds the barrier has been down. Idle starts GatherBarrier once this exceeds 12, and
        /// PostAttack does so once it exceeds 15.
        /// </summary>
        protected float _barrierOutTime;
        /// <summary>
        /// Per-hit cooldown for the barrier. A hit sets it to the incoming immortalTime, and
        /// ProceedAI counts it down. ReceivedDamage accepts the next barrier hit only once it has
        /// reached -_addedImmotalLength.
        /// </summary>
        protected float _barrierImmortalTime;

        /// <summary>
        /// Phase of the flashing tint shown while invulnerable; ProceedAI explains the sawtooth it
        /// follows.
        /// </summary>
        protected float _invincibleTime;

        /// <summary>
        /// Body part position at the end of the previous ProceedAI. It is used to move the live
        /// barrier particles by the same amount the body moved.
        /// </summary>
        protected Vector3 _lastPos;

        /// <summary>
        /// Counts attacks since the last Idle in Phase1 and since the last Jump in Phase2. Attack,
        /// Attack2 and PostAttack all branch on it.
        /// </summary>
        protected int _attackCount;
        /// <summary>
        /// Barrier hit points. While this is above zero, both damage overrides send every hit to
        /// the barrier instead of to HP. ProceedAI tears the barrier down at zero or below, but
        /// only while the orbit effect is off.
        /// </summary>
        protected int _barrierHP;

        /// <summary>
        /// _charged marks that a dash has ended and the recovery animation is playing. _threw keeps
        /// Attack from throwing twice in one round. _stromed lets ElectricStrom run once per round,
        /// until PostAttack returns to Idle.
        /// </summary>
        protected bool _charged;
        protected bool _threw;
        protected bool _stromed;

        /// <summary>
        /// Shot state for ElectricStrom. _shotCount runs from 1 to 9 in three volleys of three, and
        /// _lastShotXVelo is the current volley's base horizontal speed. _firstShotDir records
        /// whether the first volley leaned left (-1), right (1) or neither (0), so the third volley
        /// can be steered.
        /// </summary>
        protected int _shotCount;
        protected float _lastShotXVelo;
        protected int _firstShotDir;

        /// <summary>
        /// Point where the lance stops, and where the ShockField appears when the outbound timer
        /// ends.
        /// </summary>
        protected Vector3 _lanceTarget;

        /// <summary>
        /// Seconds since the last WallShock in Phase2. Attack2 forces a WallShock once this reaches
        /// 18. ChangePhase starts it at 5, so the first WallShock comes at least 13 seconds into
        /// Phase2.
        /// </summary>
        protected float _wallShockTime;

        /// <summary>
        /// Whether the barrier particles are emitted and the barrier's HP and cooldown are
        /// processed. Possessed and GatherBarrier set it; ProceedAI and ChangePhase clear it.
        /// </summary>
        protected bool _barrierActive;

        /// <summary>
        /// Set whenever an EarthShake starts. Attack2 reads it to choose Smash or Jump next.
        /// </summary>
        protected bool _earthShaked;

        /// <summary>
        /// _lance is a separate sprite drawn in place of the rig's own lance, _baseLance, which
        /// OnRegister hides. It rides attached to _baseLance until Throw or WallShock detach it and
        /// move it by its own velocity.
        /// </summary>
        protected Sprite _lance;
        protected Sprite _baseLance;
        /// <summary>
        /// Lance velocity and spin saved by OnPause and restored by OnResume, because the lance is
        /// stopped while paused.
        /// </summary>
        protected Vector3 _savedLanceVelo;
        protected float _savedLanceRolZVelo;

        /// <summary>
        /// Large flash sprite, scaled 128 by 72, faded in and out during ChangePhase. Its Alpha and
        /// AlphaRate also act as the step markers of the transformation.
        /// </summary>
        protected Sprite _flash;
        /// <summary>
        /// Maps each body sprite name to its "_giant" texture. ChangePhase swaps these onto the rig
        /// at full flash.
        /// </summary>
        protected static Dictionary<string, Texture2D> _ultimateTexture;

        /// <summary>
        /// True while the invulnerability tint is applied, so ProceedAI restores the saved colors
        /// only once after invulnerability ends.
        /// </summary>
        protected bool _colorSet;

        /// <summary>
        /// While the barrier is active, _barrier or _orbital is emitted around the body each frame.
        /// _ball runs from a fixed spot in Phase1 and early ChangePhase. _barrierSprite collects
        /// the barrier particles so they can follow the body and be hidden on a hit.
        /// </summary>
        protected EmitterList _barrier;
        protected EmitterList _ball;
        protected EmitterList _orbital;
        protected SpriteList _barrierSprite;

        /// <summary>
        /// Rig Animate flag saved across a pause.
        /// </summary>
        protected bool _savedAnimate;

        /// <summary>
        /// Sound attached to the player. It starts on WallShock impact and stops when WallShock's
        /// chain ends or the boss is destroyed.
        /// </summary>
        protected PositionedSound _shockSound;

        /// <summary>
        /// Death explosion state: twelve rig joints looked up in Destroy, a 0.15 second interval
        /// timer, and an index that wraps back to the first joint after the twelfth.
        /// </summary>
        protected Sprite[] _bombPos;
        protected float _bombTime;
        protected int _bombCount;

        /// <summary>
        /// Gates the Opening branch and the camera update at the end of ProceedAI. The Opening
        /// clears it after the drop-in, so nothing more happens until Start sets it again.
        /// </summary>
        protected bool _activated;

        /// <summary>
        /// When true, the barrier uses the _orbital emitters and ProceedAI skips the barrier's HP
        /// check and cooldown. The Opening clears it at pose 5 of Attack_Core3.
        /// </summary>
        protected bool _orbitActive;

        /// <summary>
        /// Icon sprite and its sparkle effect, spawned after death when the profile's
        /// AcquiredWeapon has no key 3. DeadUpdate drops the icon and passes both to the director.
        /// </summary>
        private Sprite photon;
        private TimedEmitParticle wink;

        /// <summary>
        /// Loads the rig and registers the effects this boss uses in the shared pools. It also
        /// builds _ultimateTexture by loading, for each body sprite, a texture named after that
        /// sprite's texture plus "_giant". Dictionary.Add throws if two body sprites share a name.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = new Content.SPR.RIG.ENM.SpriteENM_boss_lv4_chariot().ParseSpriteRig(Screen.PLAY);
            _ultimateTexture = new Dictionary<string, Texture2D>();
            foreach (Sprite s in _prototype.BodySprites)
            {
                _ultimateTexture.Add(s.Name, FlatRedBallServices.Load<Texture2D>(s.Texture.Name + "_giant", Screen.PLAY));
            }

            OnceEmitParticlePool.Instance.LoadParticle("lightning_bolt", new Content.EMX.ONC.Emitterlightning_bolt());
            OnceEmitParticlePool.Instance.LoadParticle("Boss_sentinel_smash", new Content.EMX.ONC.Emitterboss_sentinel_smash());
            OnceEmitParticlePool.Instance.LoadParticle("boss_explode2", new Content.EMX.ONC.Emitterboss_explode2());

            // The third argument is given per effect. The names registered here are the keys later
            // passed to Summon or Emit.
            TimedEmitParticlePool.Instance.LoadParticle("prime_lance", new Content.EMX.TMD.Emitterprime_lance(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("prime_shot", new Content.EMX.TMD.Emitterprime_shot(), 9);
            TimedEmitParticlePool.Instance.LoadParticle("prime_efield", new Content.EMX.TMD.Emitterprime_efield(), 9);
            TimedEmitParticlePool.Instance.LoadParticle("prime_efield_small", new Content.EMX.TMD.Emitterprime_efield_small(), 6);
            TimedEmitParticlePool.Instance.LoadParticle("lightning_strom", new Content.EMX.TMD.Emitterlightning_strom(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("prime_targeting", new Content.EMX.TMD.Emitterprime_targeting(), 5);
            TimedEmitParticlePool.Instance.LoadParticle("orbital", new Content.EMX.TMD.Emitterorbital(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("zytron_drain", new Content.EMX.TMD.Emitterzytron_drain(), 8);

            _prototype.Name = "PrimeGuardian";
            return _prototype;
        }

        /// <summary>
        /// Returns a blank instance rather than a copy; Init later fills its rig by cloning the
        /// shared prototype.
        /// </summary>
        public override object Clone()
        {
            return new PrimeGuardian();
        }

        /// <summary>
        /// Sets 2000 HP, builds the separate throwable lance and the six hit parts, and creates the
        /// effect emitters. OnRegister later adds them to their managers.
        /// </summary>
        public override void Init()
        {
            base.Init();
            // The 600 HP threshold used by the damage overrides, ProceedAI and PostAttack is 30
            // percent of this maximum.
            _hp = 2000;
            _hpMax = 2000;
            // An instance that already has a rig keeps it; only a bare instance clones the
            // prototype.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();

            _baseLance = _spriteRig.BodySprites.FindByName("enm_boss_chariot_lance1");
            // The free lance copies the base lance's texture and scale but not its position.
            // OnRegister attaches it to _baseLance so it inherits its placement.
            _lance = new Sprite();
            _lance.Texture = _baseLance.Texture;
            _lance.ScaleX = _baseLance.ScaleX;
            _lance.ScaleY = _baseLance.ScaleY;

            // Index order matters. ProceedAI tracks _partList[0] as the body when moving the
            // barrier particles. The barrier polygon is appended later and read back as
            // _partList[6].
            _partList.Add(new PartDefinition("Body", 8f, 10f, 20, PartType.WeakPoint));
            _partList.Add(new PartDefinition("Leg1", 6.5f, 4f, 20, PartType.WeakPoint));
            _partList.Add(new PartDefinition("Leg2", 6.5f, 4f, 20, PartType.WeakPoint));
            _partList.Add(new PartDefinition("Leg3", 6.5f, 4f, 20, PartType.WeakPoint));
            _partList.Add(new PartDefinition("Leg4", 6.5f, 4f, 20, PartType.WeakPoint));
            // The lance part is attached to the free _lance, so its hit area travels with the
            // thrown lance.
            _partList.Add(new PartDefinition("Lance", 3f, 26f, 25, PartType.Attack));

            _partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_boss_chariot_body1"), false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_boss_chariot_upperleg1"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_boss_chariot_upperleg2"), false);
            _partList[3].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_boss_chariot_upperleg3"), false);
            _partList[4].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_boss_chariot_upperleg4"), false);
            _partList[5].Part.AttachTo(_lance, false);

            // These emitter lists are created per instance. _barrierSprite starts empty and
            // receives the particles that TimedEmit produces in ProceedAI.
            _barrier = new Content.EMX.TMD.Emitterprime_barrier().GetEmitterList(Screen.PLAY);
            _barrierSprite = new SpriteList();

            _ball = new Content.EMX.TMD.Emitterprime_eball().GetEmitterList(Screen.PLAY);
            _orbital = new Content.EMX.TMD.Emitterorbital().GetEmitterList(Screen.PLAY);

            _flash = new Sprite();
            _flash.Texture = FlatRedBallServices.Load<Texture2D>("Content/GUI/CTL/flash");
            // The rig root is the weak point. The boss moves at speed 150, ignores level
            // collision, and can fly. The base death animation is off because DeadUpdate scripts
            // the death itself.
            _weakPoint = _spriteRig.Root;
            _moveSpeed = 150f;
            _collideWithLevel = false;
            _hasDeadAnimation = false;
            _canFly = true;
        }

        /// <summary>
        /// Adds the lance, camera polygons, barrier and ball emitters, flash and shock sound to
        /// their managers. It resets the fight to Opening with the rig frozen on Core_stab until
        /// Activate turns animation on.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            SpriteManager.AddSprite(_lance);
            // Attached to the hidden base lance, the free lance follows the rig's animation until
            // a throw detaches it.
            _lance.AttachTo(_baseLance, false);
            _baseLance.Visible = false;

            _state = PrimeGuardianState.Opening;
            _spriteRig.SetPose("Core_stab");
            _spriteRig.Cycle = false;
            _spriteRig.Animate = false;
            _activated = false;

            // These rectangles (24 by 16, 28 by 20, 69 by 51 and 8 by 48) stay invisible and are
            // only given to the camera controller as focus targets.
            _playerBound = Polygon.CreateRectangle(24f, 16f);
            ShapeManager.AddPolygon(_playerBound);
            _playerBound.Visible = false;
            _playerBound.AttachTo(GameSetting.CurrentPlayer.RootSprite, false);

            _bossBound = Polygon.CreateRectangle(28f, 20f);
            ShapeManager.AddPolygon(_bossBound);
            _bossBound.Visible = false;
            _bossBound.AttachTo(_spriteRig.Root, false);

            _stageBound = Polygon.CreateRectangle(69f, 51f);
            ShapeManager.AddPolygon(_stageBound);
            _stageBound.Visible = false;
            // The stage bound sits at a fixed world point, the same X and Y used later for the
            // storm effect and the flash.
            _stageBound.Position = new Vector3(2544f, 95f, 0f);

            _lanceBound = Polygon.CreateRectangle(8f, 48f);
            ShapeManager.AddPolygon(_lanceBound);
            _lanceBound.Visible = false;
            _lanceBound.AttachTo(_lance, false);
            
            foreach (Emitter em in _barrier)
            {
                SpriteManager.AddEmitter(em);
            }

            // The ball emitters are placed at a fixed position, from which Phase1 emits them every
            // frame.
            foreach (Emitter em in _ball)
            {
                SpriteManager.AddEmitter(em);
                em.Position = new Vector3(2542.5f, 136, -42f);
            }
            SpriteManager.AddSprite(_flash);
            // The flash sits at Z 60 and stays hidden until ChangePhase fades it in.
            _flash.Position = new Vector3(2544f, 95f, 60f);
            _flash.ScaleX = 128f;
            _flash.ScaleY = 72f;
            _flash.Visible = false;

            // Attached to the player, so the sound's position follows the player rather than the
            // boss.
            _shockSound = AudioManager.GetPositionedSound("deadly_spark");
            _shockSound.AttachTo(GameSetting.CurrentPlayer.RootSprite, false);

            _charged = false;
        }

        /// <summary>
        /// Saves the rig's Animate flag and the free lance's motion, then stops the lance before
        /// the base pause runs. The lance is stopped explicitly because it moves by its own
        /// velocity rather than through the rig.
        /// </summary>
        public override void OnPause()
        {
            _savedAnimate = _spriteRig.Animate;
            _savedLanceVelo = _lance.Velocity;
            _savedLanceRolZVelo = _lance.RotationZVelocity;
            _lance.Velocity = Vector3.Zero;
            _lance.RotationZVelocity = 0f;
            base.OnPause();
        }

        /// <summary>
        /// The base resume runs first, then the saved animation flag and lance motion are put back.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            _spriteRig.Animate = _savedAnimate;
            _lance.Velocity = _savedLanceVelo;
            _lance.RotationZVelocity = _savedLanceRolZVelo;
        }

        /// <summary>
        /// Resets the global TimeManager.TimeFactor to 1, gives camera control back, and removes
        /// the shapes, lance and sound this class added. _dynamicCam is assigned only in Activate,
        /// so removal expects Activate to have run.
        /// </summary>
        public override void OnRemove()
        {
            TimeManager.TimeFactor = 1f;

            _dynamicCam.TakeControl(false, false);

            ShapeManager.Remove(_playerBound);
            ShapeManager.Remove(_bossBound);
            ShapeManager.Remove(_stageBound);

            SpriteManager.RemoveSprite(_lance);

            _shockSound.Detach();
            AudioManager.RemovePositionedSound(_shockSound);
            
            base.OnRemove();
        }

        /// <summary>
        /// Puts the boss in its shielded state: orbital particles, an active barrier, and
        /// invulnerability, which also starts the tint flashing in ProceedAI.
        /// </summary>
        public void Possessed()
        {
            _orbitActive = true;
            _barrierActive = true;
            _invulnerable = true;
        }

        /// <summary>
        /// Starts the Opening. It animates Core_stab, plays a scream, and creates the camera
        /// controller framing the player and the stage. The Opening branch of ProceedAI then steps
        /// through Core_stab, Attack_Core1 and the drop-in.
        /// </summary>
        public void Activate()
        {
            _activated = true;
            _spriteRig.Animate = true;
            _spriteRig.SetPose("Core_stab");
            AudioManager.PlaySound("miniboss_scream");
            _dynamicCam = new DynamicBoundingCameraController();
            _dynamicCam.TakeControl(true, false);
            _dynamicCam._focusBoundingPolygons.Add(_playerBound);
            _dynamicCam._focusBoundingPolygons.Add(_stageBound);
            _dynamicCam.YLimit = 24f;

        }

        /// <summary>
        /// Resumes the Opening after the dialog with Attack_Core3. Its pose 5 clears the orbit and
        /// shows the boss status, and the end of the chain starts Phase1.
        /// </summary>
        public void Start()
        {
            _activated = true;
            _spriteRig.SetPose("Attack_Core3");
        }

        /// <summary>
        /// Called each frame while the boss is alive. It runs, in order, the tint, the barrier
        /// particles and barrier HP, the state switch, the camera update, and the storing of
        /// _lastPos. _lastPos must be stored last so that next frame's barrier offset covers this
        /// frame's whole body movement.
        /// </summary>
        public override void ProceedAI()
        {
            if(_invulnerable)
            {
                _colorSet = true;

                // _invincibleTime moves toward zero at 6 units per second and jumps to the
                // opposite end when it gets there. From 1 it falls to 0 in 1/6 s and becomes -1,
                // then rises to 0 in another 1/6 s and becomes 1. Its absolute value therefore
                // falls from 1 to 0 and snaps back every 1/6 second.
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
                // Additive tint proportional to that value. At 1 it adds 0.6 red, 0.36 green and
                // 0.2 blue; at 0 it adds nothing.
                foreach (Sprite s in _spriteRig.BodySprites)
                {
                    s.ColorOperation = ColorOperation.Add;
                    s.Red = Math.Abs(_invincibleTime) * 0.6f;
                    s.Green = Math.Abs(_invincibleTime) * 0.36f;
                    s.Blue = Math.Abs(_invincibleTime) * 0.2f;
                }
            }
            else if (_colorSet)
            {
                // Restores the colors stored in _savedColor once invulnerability ends, and resets
                // the tint phase to 1 for next time.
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

            if (_barrierActive)
            {
                // Particles already emitted are shifted by the body's movement since last frame,
                // so the barrier cloud travels with the boss.
                Vector3 moved = _partList[0].Part.Position - _lastPos;
                foreach (Sprite s in _barrierSprite)
                    s.Position += moved;
                // The emitter positions are offsets from the body. Each emitter is moved to body
                // plus offset (plus 2 in Z), emits into _barrierSprite, then moved back, so its
                // stored position stays an offset for the next frame.
                foreach (Emitter em in _orbitActive? _orbital : _barrier)
                {
                    em.Position += _partList[0].Part.Position + new Vector3(0f, 0f, 2f);
                    em.TimedEmit(_barrierSprite);
                    em.Position -= _partList[0].Part.Position + new Vector3(0f, 0f, 2f);
                }
                // The barrier's HP teardown and hit cooldown are processed only while the orbit
                // effect is off.
                if(!_orbitActive)
                {
                    // A broken barrier detaches and removes the polygon at index 6, the slot where
                    // both places that build the barrier put it.
                    if(_barrierHP <= 0)
                    {
                        _barrierActive = false;
                        _partList[6].Part.Detach();
                        ShapeManager.Remove(_partList[6].Part);
                        _partList.RemoveAt(6);
                    }
                    // The cooldown stops at -_addedImmotalLength, the same value ReceivedDamage
                    // compares against.
                    if (_barrierImmortalTime > -_addedImmotalLength)
                    {
                        _barrierImmortalTime -= TimeManager.SecondDifference;
                    }
                }
            }
            else
            {
                // Barrier down time builds up only here. The Opening's Core_stab pose 8 and
                // GatherBarrier reset it.
                _barrierOutTime += TimeManager.SecondDifference;
            }

            switch (_state)
            {
                case PrimeGuardianState.Opening:
                    // Runs only while _activated. Between the end of the drop-in and Start, the
                    // Opening waits and does nothing.
                    if (_activated)
                    {
                        // The end of each chain selects the next step of the Opening.
                        if (_spriteRig.JustCycled)
                        {
                            if (_spriteRig.CurrentChain.Name == "Core_stab")
                            {
                                _spriteRig.SetPose("Attack_Core1");
                            }
                            else if (_spriteRig.CurrentChain.Name == "Attack_Core1")
                            {
                                // Places the boss above the ground and lets it fall at 240 units
                                // per second with animation frozen; the landing branch below stops
                                // it at Y 64. From Y 104 the fall takes 40 / 240 = 1/6 second.
                                _spriteRig.SetPose("Attack_Core5");
                                _spriteRig.Root.Position = new Vector3(2584f, 104f, 0f);
                                _spriteRig.Root.YVelocity = -240f;
                                _spriteRig.Animate = false;

                            }
                            else if (_spriteRig.CurrentChain.Name == "Attack_Core5")
                            {
                                // Drop-in complete. Input returns, _activated is cleared so the
                                // Opening pauses, an orbital effect is summoned at the root, and a
                                // dialog is shown. Start is what continues the fight.
                                InputControlBinder.Enabled = true;
                                _activated = false;
                                Vector3 pos = _spriteRig.Root.Position + new Vector3(0, 0, 2f);
                                TimedEmitParticlePool.Instance.Summon("orbital", ref pos, 0.1f);
                                DialogBoxUI.GetInstance().Show("Boss", Director.GetInstance().BossPrimeGuardian5);
                            }
                            else if (_spriteRig.CurrentChain.Name == "Attack_Core3")
                            {
                                // End of the Opening. Phase1 begins in Idle at double animation
                                // speed, the camera switches to side scrolling and frames the
                                // player and the boss instead of the stage, and the boss becomes
                                // vulnerable.
                                GameSetting.CurrentScreen.SetBGMusic("boss_3_4");
                                _spriteRig.SetPose("Idle");
                                _spriteRig.AnimationSpeed = 2f;
                                _state = PrimeGuardianState.Phase1;
                                _subState = PrimeGuardianSubState.Idle;
                                InputControlBinder.Enabled = true;
                                GameSetting.ActiveCamera.SideScrollingMode = true;
                                _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                                _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                _invulnerable = false;
                            }
                        }
                        else if (!_spriteRig.Animate && _spriteRig.Root.Y <= 64f)
                        {
                            // Landing: clamps the root to Y 64, stops the fall, and restarts
                            // Attack_Core5 with animation on, so the end of that chain finishes
                            // the drop-in.
                            _spriteRig.Root.Y = 64f;
                            _spriteRig.Root.YVelocity = 0f;
                            _spriteRig.Animate = true;
                            _spriteRig.SetPose("Attack_Core5");
                        }
                        else if(_spriteRig.CurrentChain.Name == "Attack_Core3" &&_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 5)
                        {
                            // At pose 5 of Attack_Core3, the orbit effect gives way to the regular
                            // barrier emitters and the boss status UI appears. Two lightning bolts
                            // strike, one 40 units above the boss and one at a fixed point.
                            _orbitActive = false;
                            BossStatusUI.GetInstance().ShowBossStatus(this);
                            GameSetting.ActiveCamera.Shake(3, 2f, true);

                            AudioManager.PlaySound("miniboss_roar");
                            Vector3 vec3 = _spriteRig.Root.Position;
                            vec3.Y += 40f;
                            OnceEmitParticlePool.Instance.Emit(ref vec3, Direction.None, "lightning_bolt");
                            vec3.X = 2542.5f;
                            vec3.Y = 140f;
                            vec3.Z = -40f;
                            OnceEmitParticlePool.Instance.Emit(ref vec3, Direction.None, "lightning_bolt");
                            AudioManager.PlaySound("thunder_close");
                        }
                        else if (_spriteRig.CurrentChain.Name == "Core_stab" && _spriteRig.JustChangedPose && _spriteRig.CurrentPose == 8)
                        {
                            // At pose 8 of Core_stab, the barrier hit polygon is created as part
                            // index 6 with 300 HP, and the barrier down time is reset. It is an
                            // eight-sided polygon attached to the rig root.
                            _barrierOutTime = 0f;

                            _partList.Add(new PartDefinition("barrier", Polygon.CreateEquilateral(8, 30f, 0f), 0, PartType.WeakPoint));
                            ShapeManager.AddPolygon(_partList[6].Part);
                            _partList[6].Part.Visible = false;
                            _partList[6].Part.AttachTo(_spriteRig.Root, false);
                            _barrierHP = 300;

                            Vector3 vec3 = new Vector3(2544f, 95f, -16f);
                            TimedEmitParticlePool.Instance.Summon("lightning_strom", ref vec3, 5f);
                            AudioManager.PlaySound("thunder_strom");
                            GameSetting.ActiveCamera.Shake(3, 3.4f, true);
                        }

                    }
                    break;
                case PrimeGuardianState.Phase1:
                    {
                        // The ball effect runs every frame of Phase1 from its fixed position.
                        foreach (Emitter em in _ball)
                        {
                            _ball.TimedEmit();
                        }

                        // Below 600 HP, Phase1 makes the boss invulnerable. The damage overrides
                        // also stop HP at 600, and PostAttack moves to ChangePhase at 600 or less.
                        if (_hp < 600)
                        {
                            _invulnerable = true;
                        }

                        switch (_subState)
                        {
                            // Between rounds, the Idle chain plays at double speed. When it ends,
                            // speed returns to 1, and the boss either regathers a barrier that has
                            // been down over 12 seconds or starts a new round with Attack.
                            case PrimeGuardianSubState.Idle:
                                if (_spriteRig.JustCycled)
                                {
                                    _spriteRig.AnimationSpeed = 1f;
                                    if (_barrierOutTime > 12f)
                                    {
                                        _subState = PrimeGuardianSubState.GatherBarrier;
                                        _spriteRig.SetPose("Attack_Core3");

                                    }
                                    else
                                    {
                                        Attack();
                                    }
                                }
                                break;
                            case PrimeGuardianSubState.Charge:
                                // While dashing, reaching X 2480 or less, or 2608 or more, ends
                                // the dash. The boss stops, sets _charged, and replays
                                // Attack_Dash1 as the recovery, passing 0.6 to SetPose.
                                if (_spriteRig.Root.XVelocity != 0)
                                {
                                    if (_spriteRig.Root.X <= 2480 || _spriteRig.Root.X >= 2608)
                                    {
                                        Stop();
                                        _charged = true;
                                        _spriteRig.SetPose("Attack_Dash1", 0.6f);
                                        break;
                                    }
                                }
                                // The first Attack_Dash1 is the wind-up, and when it ends without
                                // _charged the dash begins. The recovery Attack_Dash1 ends with
                                // _charged set, which passes control to PostAttack.
                                if (_spriteRig.JustCycled)
                                {
                                    if (_spriteRig.CurrentChain.Name == "Attack_Dash1")
                                    {
                                        if (_charged)
                                        {
                                            _charged = false;
                                            PostAttack();
                                        }
                                        else
                                        {
                                            // Dash start: the lance trail effect is summoned on
                                            // _lance and the 'break' effect on the root, with its
                                            // Z sign following the facing. Move then starts the
                                            // run.
                                            _spriteRig.SetPose("Attack_Dash_2");
                                            Vector3 zero = Vector3.Zero;
                                            zero.X = 20f;
                                            TimedEmitParticlePool.Instance.Summon("prime_lance", _lance, ref zero, MathHelper.PiOver2, 0.7f);
                                            zero.X = -16f; zero.Y = -16f;
                                            zero.Z = _faceDirection == Direction.Left ? -1f : 1f;
                                            TimedEmitParticlePool.Instance.Summon("break", _spriteRig.Root, ref zero, 0.7f);
                                            Move();
                                            AudioManager.PlaySound("roll");
                                        }
                                    }
                                    else
                                    {
                                        // If Attack_Dash_2 finishes before the boss reaches an X
                                        // limit, the dash ends the same way.
                                        Stop();
                                        _charged = true;
                                        _spriteRig.SetPose("Attack_Dash1", 0.6f);
                                    }
                                }
                                else if (_charged && _spriteRig.JustChangedPose && _spriteRig.CurrentPose == 8)
                                {
                                    // At pose 8 of the recovery the boss turns around, so it faces
                                    // back the way it came.
                                    Face(_faceDirection == Direction.Left ? Direction.Right : Direction.Left);
                                }
                                break;
                            // Throw uses _actionTime as the lance flight clock: positive while
                            // flying out, negative while returning. Attack sets it to 0 on entry,
                            // so neither branch runs before pose 7.
                            case PrimeGuardianSubState.Throw:
                                // When the outbound time runs out, the lance stops near
                                // _lanceTarget and a ShockField is created at the target.
                                if (_actionTime > 0f)
                                {
                                    _actionTime -= TimeManager.SecondDifference;
                                    if (_actionTime <= 0f)
                                    {
                                        _lance.RotationZVelocity = 0f;
                                        _lance.Velocity = Vector3.Zero;
                                        _actionTime = 0f;
                                        new ShockField(_lanceTarget, "prime_efield", 1.5f, 20);
                                        AudioManager.PlaySound("hurt");
                                        AudioManager.PlaySound("photon_blast");
                                    }
                                }
                                else if (_actionTime < 0f)
                                {
                                    // When the return time runs out, the lance is reattached to
                                    // _baseLance and follows the rig again.
                                    _actionTime += TimeManager.SecondDifference;
                                    if (_actionTime >= 0f)
                                    {
                                        _lance.Velocity = Vector3.Zero;
                                        _lance.AttachTo(_baseLance, false);
                                        _actionTime = 0f;
                                    }
                                }
                                if (_spriteRig.JustChangedPose)
                                {
                                    // Pose 7 releases the lance toward the player. Both the
                                    // fallback direction and the final rotation depend on
                                    // _faceDirection.
                                    if (_spriteRig.CurrentPose == 7)
                                    {
                                        _lance.Detach();
                                        Vector3 dir = GameSetting.CurrentPlayer.RootSprite.Position - _lance.Position;

                                        // If the player is not at least 32 units ahead on the side
                                        // tested for the current facing, a fixed direction, (4,
                                        // -1) or (-4, -1), replaces the aim. For example, facing
                                        // Left with the player 10 units to the lance's right, 10 <
                                        // 32, so the lance uses (4, -1).
                                        if (_faceDirection == Direction.Left)
                                        {
                                            if (GameSetting.CurrentPlayer.RootSprite.Position.X - _lance.Position.X < 32f)
                                            {
                                                dir = new Vector3(4f, -1f, 0f);
                                            }
                                        }
                                        else
                                        {
                                            if (GameSetting.CurrentPlayer.RootSprite.Position.X - _lance.Position.X > -32f)
                                            {
                                                dir = new Vector3(-4f, -1f, 0f);
                                            }
                                        }
                                        // The aim is flattened to the XY plane and normalized, so
                                        // the velocity and the angle math work with a unit vector.
                                        dir.Z = 0f;
                                        dir.Normalize();
                                        // Acos of the dot product gives the angle from +X, between
                                        // 0 and pi. It is clamped to at most 1 radian when facing
                                        // Left and to at least pi - 1 otherwise. Only the sprite's
                                        // final rotation is clamped; the flight direction dir is
                                        // not.
                                        float angle = (float)Math.Acos(Vector3.Dot(dir, Vector3.Right));
                                        if (_faceDirection == Direction.Left)
                                        {
                                            if (angle > 1f)
                                            {
                                                angle = 1f;
                                            }
                                        }
                                        else
                                        {
                                            if (angle < MathHelper.Pi - 1f)
                                            {
                                                angle = MathHelper.Pi - 1f;
                                            }
                                        }
                                        // Acos cannot tell up from down, so a downward aim is
                                        // mirrored to 2pi - angle, giving a full-circle angle. For
                                        // dir (0.97, -0.24), acos gives about 0.24 and the result
                                        // is about 6.04. A quarter turn is then added or
                                        // subtracted depending on facing.
                                        if (dir.Y < 0f)
                                        {
                                            angle = MathHelper.Pi * 2 - angle;
                                        }
                                        angle += MathHelper.Pi / (_faceDirection == Direction.Left ? 2 : -2);

                                        // The aim is extended 300 units out and cut at the first
                                        // side of the IntersectWithRoom rectangle that it crosses.
                                        _lanceTarget = IntersectWithRoom(new Segment(_lance.Position, _lance.Position + dir * 300f));
                                        Vector3 targetDir = _lanceTarget - _lance.Position;
                                        float lanceLength = targetDir.Length();
                                        // The flight time at 300 units per second covers the
                                        // distance minus 20, so the lance stops 20 units short of
                                        // the crossing. A 170-unit throw takes (170 - 20) / 300 =
                                        // 0.5 s.
                                        lanceLength -= 20f;
                                        _actionTime = lanceLength / 300f;

                                        _lance.Velocity = dir * 300f;
                                        // The spin is set so RotationZ reaches the target angle
                                        // just as the flight timer runs out.
                                        _lance.RotationZVelocity = (angle - _lance.RotationZ) / _actionTime;
                                        
                                        AudioManager.PlaySound("roll");
                                    }
                                    else if (_spriteRig.CurrentPose == 10)
                                    {
                                        // Pose 10 starts the return. The speed is chosen so the
                                        // lance covers its current distance to _baseLance in 0.6
                                        // seconds, and the negative timer counts those 0.6
                                        // seconds.
                                        Vector3 dir = _baseLance.Position - _lance.Position;
                                        float length = dir.Length();
                                        dir.Normalize();
                                        _actionTime = -0.6f;
                                        _lance.Velocity = dir * length / 0.6f;

                                        AudioManager.PlaySound("roll");
                                    }
                                    
                                }
                                // When the Throw chain ends, PostAttack picks what follows.
                                if (_spriteRig.JustCycled)
                                {
                                    PostAttack();
                                }
                                break;
                            // ElectricStrom steps from Attack_Core1 to Attack_Core5. The boss
                            // moves to a fixed spot framed with the stage, fires nine shots, then
                            // drops back down at one side and the camera frames the boss again.
                            case PrimeGuardianSubState.ElectricStrom:
                                if (_spriteRig.JustCycled)
                                {
                                    if (_spriteRig.CurrentChain.Name == "Attack_Core1")
                                    {
                                        // Camera focus moves from the boss to the stage while the
                                        // boss hovers at this fixed point.
                                        _spriteRig.Root.Position = new Vector3(2542.5f, 118f, -40f);
                                        _dynamicCam._focusBoundingPolygons.Add(_stageBound);
                                        _dynamicCam._focusBoundingPolygons.Remove(_bossBound);
                                        _spriteRig.SetPose("Attack_Core2");
                                    }
                                    else if (_spriteRig.CurrentChain.Name == "Attack_Core2")
                                    {
                                        // Arms the first shot 0.5 seconds after Attack_Core3
                                        // begins. The shots keep firing on their own timer while
                                        // the later chains play.
                                        _spriteRig.SetPose("Attack_Core3");
                                        _actionTime = 0.5f;
                                    }
                                    else if (_spriteRig.CurrentChain.Name == "Attack_Core3")
                                    {
                                        // Marks the storm as used, so Attack will not pick it
                                        // again before the next Idle.
                                        _stromed = true;
                                        _spriteRig.SetPose("Attack_Core4");
                                    }
                                    else if (_spriteRig.CurrentChain.Name == "Attack_Core4")
                                    {
                                        // The boss drops in from X 2584 or 2504 depending on
                                        // facing, using the same freeze-and-fall landing as the
                                        // Opening.
                                        _spriteRig.Root.Position = new Vector3(_faceDirection == Direction.Left? 2584 : 2504, 104f, 0f);
                                        _spriteRig.Root.YVelocity = -240f;
                                        _spriteRig.Animate = false;
                                        _dynamicCam._focusBoundingPolygons.Add(_bossBound);
                                        _dynamicCam._focusBoundingPolygons.Remove(_stageBound);
                                        _spriteRig.SetPose("Attack_Core5");
                                    }
                                    else if (_spriteRig.CurrentChain.Name == "Attack_Core5")
                                    {
                                        PostAttack();
                                    }
                                }
                                // Landing check for that drop. It can only match while animation
                                // is frozen for the fall.
                                if (!_spriteRig.Animate && _spriteRig.Root.Y <= 64f)
                                {
                                    _spriteRig.Root.Y = 64f;
                                    _spriteRig.Root.YVelocity = 0f;
                                    _spriteRig.Animate = true;
                                    _spriteRig.SetPose("Attack_Core5");
                                }
                                // Volley clock. A shot fires each time the timer runs out: 0.1 s
                                // apart within a volley and 0.5 s after the third shot of a
                                // volley, until nine shots have fired.
                                if (_actionTime > 0f)
                                {
                                    _actionTime -= TimeManager.SecondDifference;
                                    if (_actionTime <= 0f && _shotCount < 9)
                                    {
                                        _shotCount++;
                                        // The first shot of each volley (shots 1, 4 and 7) picks a
                                        // new base speed; the other two shots reuse it.
                                        if (_shotCount % 3 == 1)
                                        {
                                            if (_shotCount == 1)
                                            {
                                                // Shot 1 picks any base from -120 to 119.
                                                _lastShotXVelo = FlatRedBallServices.Random.Next(240) - 120f;
                                            }
                                            else if (_shotCount == 4)
                                            {
                                                // Shot 4 records which way volley 1 leaned and picks
                                                // a base shifted away from it. After a base below
                                                // -40 it picks -40 to 119. After a base above 40 it
                                                // picks -120 to 39. After a middle base it picks 40
                                                // to 119 in a random direction.
                                                if (_lastShotXVelo < -40)
                                                {
                                                    _firstShotDir = -1;
                                                    _lastShotXVelo = FlatRedBallServices.Random.Next(160) - 40f;
                                                }
                                                else if (_lastShotXVelo > 40)
                                                {
                                                    _firstShotDir = 1;
                                                    _lastShotXVelo = FlatRedBallServices.Random.Next(160) - 120f;
                                                }
                                                else
                                                {
                                                    _firstShotDir = 0;
                                                    _lastShotXVelo = FlatRedBallServices.Random.Next(40, 120) * (FlatRedBallServices.Random.Next(2) == 0 ? 1 : -1);
                                                }
                                            }
                                            else
                                            {
                                                // Shot 7 uses firstShotDir and the volley 2 base to
                                                // pick a band: 40 to 119, -40 to 39, or -119 to -40.
                                                // For example, volley 1 leaning left (-1) and a
                                                // volley 2 base of 100 select -40 to 39. If no
                                                // condition matches, such as a base of exactly 40
                                                // with firstShotDir -1, the base is kept.
                                                if ((_firstShotDir < 0 && _lastShotXVelo < 40) || (_firstShotDir == 0 && _lastShotXVelo < -40))
                                                {
                                                    _lastShotXVelo = FlatRedBallServices.Random.Next(40, 120);
                                                }
                                                else if ((_firstShotDir < 0 && _lastShotXVelo > 40) || (_firstShotDir > 0 && _lastShotXVelo < -40))
                                                {
                                                    _lastShotXVelo = FlatRedBallServices.Random.Next(80) - 40f;
                                                }
                                                else if ((_firstShotDir > 0 && _lastShotXVelo > -40) || (_firstShotDir == 0 && _lastShotXVelo > 40))
                                                {
                                                    _lastShotXVelo = -FlatRedBallServices.Random.Next(40, 120);
                                                }
                                            }
                                        }
                                        AudioManager.PlaySound("photon_launcher");
                                        // Each volley fans out from the base. (n % 3) - 1 gives 0,
                                        // 1 and -1, so shot 1 uses the base, shot 2 uses base +
                                        // 24, and shot 3 uses base - 24. Each PrimeShot is created
                                        // at the rig root.
                                        new PrimeShot(_spriteRig.Root.Position, _lastShotXVelo + 24 * ((_shotCount % 3) - 1));
                                        _actionTime = _shotCount % 3 == 0 ? 0.5f : 0.1f;
                                    }
                                }
                                break;
                            // At pose 6, the barrier is rebuilt much as in the Opening: part index
                            // 6, 300 HP, down time reset, and the same two lightning bolts. This
                            // path also sets _barrierActive.
                            case PrimeGuardianSubState.GatherBarrier:
                                if (_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 6)
                                {
                                    _barrierActive = true;
                                    _barrierOutTime = 0f;

                                    _partList.Add(new PartDefinition("barrier", Polygon.CreateEquilateral(8, 30f, 0f), 0, PartType.WeakPoint));
                                    ShapeManager.AddPolygon(_partList[6].Part);
                                    _partList[6].Part.Visible = false;

                                    _partList[6].Part.AttachTo(_spriteRig.Root, false);
                                    _barrierHP = 300;
                                    Vector3 pos = _spriteRig.Root.Position;
                                    pos.Y += 40f;
                                    OnceEmitParticlePool.Instance.Emit(ref pos, Direction.None, "lightning_bolt");
                                    pos.X = 2542.5f;
                                    pos.Y = 140f;
                                    pos.Z = -40f;
                                    OnceEmitParticlePool.Instance.Emit(ref pos, Direction.None, "lightning_bolt");
                                    AudioManager.PlaySound("thunder_close");
                                }
                                if (_spriteRig.JustCycled)
                                {
                                    PostAttack();
                                }
                                break;
                        }
                        break;
                    }

                // Phase2 moves forward only through Attack2, which each substate calls when its
                // chain ends.
                case PrimeGuardianState.Phase2:

                    // The WallShock clock runs throughout Phase2, including during other attacks.
                    _wallShockTime += TimeManager.SecondDifference;

                    switch (_subState)
                    {
                        // After Attack_Core1 ends, Jump hides the body and lance for one second.
                        // The boss then reappears at X 2592 or 2496 and plays Attack_Core5; when
                        // that ends, it becomes vulnerable and Attack2 picks the follow-up.
                        case PrimeGuardianSubState.Jump:
                            if (_actionTime > 0f)
                            {
                                _actionTime -= TimeManager.SecondDifference;
                                if (_actionTime <= 0f)
                                {
                                    _spriteRig.BodySprites.Visible = true;
                                    _baseLance.Visible = false;
                                    _lance.Visible = true;
                                    _spriteRig.Root.Position = new Vector3(_faceDirection == Direction.Left? 2592 : 2496, 80, 0);
                                    _spriteRig.SetPose("Attack_Core5");
                                }
                            }
                            if (_spriteRig.JustCycled)
                            {
                                if (_spriteRig.CurrentChain.Name == "Attack_Core1")
                                {
                                    _actionTime = 1f;
                                    // The facing set here decides where the boss reappears: facing
                                    // Right places it at X 2496, and facing Left at 2592.
                                    Face(GameSetting.CurrentPlayer.RootSprite.Position.X > 2544 ? Direction.Right : Direction.Left);
                                    _spriteRig.BodySprites.Visible = false;
                                    _lance.Visible = false;
                                }
                                else
                                {
                                    _invulnerable = false;
                                    Attack2();
                                }
                            }
                            break;
                        case PrimeGuardianSubState.Smash:
                            if (_spriteRig.JustCycled)
                            {
                                Attack2();
                            }
                            else if(_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 7)
                            {
                                // At pose 7, the smash shakes the camera and bursts an effect 32
                                // units from the lance, on the side set by the facing.
                                GameSetting.ActiveCamera.Shake(1, 0.5f);
                                Vector3 pos = _lance.Position;
                                pos.X += _faceDirection == Direction.Left ? 32 : -32;
                                OnceEmitParticlePool.Instance.Emit(ref pos, Direction.None, "Boss_sentinel_smash");
                                AudioManager.PlaySound("boss_2_dive");
                            }
                            break;
                        // The targeting strikes of an EarthShake are created by the code that
                        // starts it; this state only waits for the chain to end.
                        case PrimeGuardianSubState.EarthShake:
                            if (_spriteRig.JustCycled)
                            {
                                Attack2();
                            }
                            break;
                        // WallShock works like Throw but aims at a fixed point and spins the lance
                        // an extra full turn.
                        case PrimeGuardianSubState.WallShock:
                            if (_actionTime > 0f)
                            {
                                _actionTime -= TimeManager.SecondDifference;
                                if (_actionTime <= 0f)
                                {
                                    _lance.RotationZVelocity = 0f;
                                    _lance.Velocity = Vector3.Zero;
                                    _actionTime = 0f;
                                    // Impact also creates five WallShock effects: three along Y
                                    // 160 at X 2452, 2528 and 2604, one at (2448, 88), and one at
                                    // (2640, 120). The two single-pass loops each create one.
                                    new ShockField(_lanceTarget, "prime_efield", 1.5f, 20);
                                    for (int i = 0; i < 3; i++)
                                        new WallShock(_faceDirection == Direction.Right, new Vector3(2452 + i * 76, 160, 0), "prime_efield_small", 10f, 15);
                                    for (int i = 0; i < 1; i++)
                                        new WallShock(_faceDirection == Direction.Right, new Vector3(2448, 88 + i * 76, 0), "prime_efield_small", 10f, 15);
                                    for (int i = 0; i < 1; i++)
                                        new WallShock(_faceDirection == Direction.Right, new Vector3(2640, 120 + i * 76, 0), "prime_efield_small", 10f, 15);
                                    AudioManager.PlaySound("hurt");
                                    AudioManager.PlaySound("photon_blast");
                                    // The shock sound plays until the WallShock chain ends.
                                    _shockSound.Play();
                                }
                            }
                            else if (_actionTime < 0f)
                            {
                                _actionTime += TimeManager.SecondDifference;
                                if (_actionTime >= 0f)
                                {
                                    _lance.Velocity = Vector3.Zero;
                                    _lance.AttachTo(_baseLance, false);
                                    _actionTime = 0f;
                                }
                            }
                            if (_spriteRig.JustChangedPose)
                            {
                                if (_spriteRig.CurrentPose == 7)
                                {
                                    _lance.Detach();
                                    // Target X 2448 or 2640 is the left or right edge of the
                                    // IntersectWithRoom rectangle, at Y 104.
                                    _lanceTarget = new Vector3(_faceDirection == Direction.Left? 2448 : 2640, 104, 0);
                                    Vector3 dir = _lanceTarget - _lance.Position;
                                    dir.Z = 0f;
                                    dir.Normalize();
                                    float angle = (float)Math.Acos(Vector3.Dot(dir, Vector3.Right));
                                    if (_faceDirection == Direction.Left)
                                    {
                                        if (angle > 1f)
                                        {
                                            angle = 1f;
                                        }
                                    }
                                    else
                                    {
                                        if (angle < MathHelper.Pi - 1f)
                                        {
                                            angle = MathHelper.Pi - 1f;
                                        }
                                    }
                                    if (dir.Y < 0f)
                                    {
                                        angle = MathHelper.Pi * 2 - angle;
                                    }
                                    angle += MathHelper.Pi / (_faceDirection == Direction.Left ? 2 : -2);

                                    // The lance stops 32 units short of the target. A 230-unit
                                    // path takes (230 - 32) / 300 = 0.66 s.
                                    float lanceLength = (_lanceTarget - _lance.Position).Length();
                                    lanceLength -= 32f;
                                    _actionTime = lanceLength / 300f;

                                    _lance.Velocity = dir * 300f;
                                    // Facing Left, the spin covers the angle difference plus a
                                    // full turn. Facing Right, it covers the difference minus a
                                    // full turn. Either way the lance makes one extra rotation and
                                    // still ends on the target angle.
                                    if (_faceDirection == Direction.Left)
                                    {
                                        _lance.RotationZVelocity = (MathHelper.TwoPi + (angle - _lance.RotationZ)) / _actionTime;
                                    }
                                    else
                                    {
                                        _lance.RotationZVelocity = -(MathHelper.TwoPi - (angle - _lance.RotationZ)) / _actionTime;
                                    }

                                    // The camera also frames the flying lance until the chain
                                    // ends.
                                    _dynamicCam._focusBoundingPolygons.Add(_lanceBound);
                                }
                                else if (_spriteRig.CurrentPose == 10)
                                {
                                    // The return works as in Throw: the current distance to
                                    // _baseLance is covered in 0.6 s.
                                    Vector3 dir = _baseLance.Position - _lance.Position;
                                    float length = dir.Length();
                                    dir.Normalize();
                                    _actionTime = -0.6f;
                                    _lance.Velocity = dir * length / 0.6f;
                                }
                            }
                            // The end of the chain drops the lance from the camera framing,
                            // chooses the next attack, and stops the shock sound.
                            if (_spriteRig.JustCycled)
                            {
                                _dynamicCam._focusBoundingPolygons.Remove(_lanceBound);
                                Attack2();
                                _shockSound.Stop();
                            }
                            break;
                    }
                    break;
                // ChangePhase runs the transformation. The boss moves to the fixed spot used by
                // ElectricStrom, and Core_stab pose 8 starts the flash. At full flash the rig
                // doubles in size and takes the giant textures. One second later the flash fades
                // out, and at zero alpha Phase2 begins.
                case PrimeGuardianState.ChangePhase:
                    // The ball effect keeps running while _actionTime is exactly zero, which
                    // PostAttack sets on entry; the texture swap sets it to 1.
                    if (_actionTime == 0f)
                    {
                        foreach (Emitter em in _ball)
                        {
                            _ball.TimedEmit();
                        }
                    }
                    if (_spriteRig.JustCycled)
                    {
                        if (_spriteRig.CurrentChain.Name == "Attack_Core1")
                        {
                            _spriteRig.Root.Position = new Vector3(2542.5f, 118f, -40f);
                            _dynamicCam._focusBoundingPolygons.Add(_stageBound);
                            _dynamicCam._focusBoundingPolygons.Remove(_bossBound);
                            _spriteRig.SetPose("Attack_Core2");
                        }
                        else if (_spriteRig.CurrentChain.Name == "Attack_Core2")
                        {
                            // Core_stab plays next, and its pose 8 triggers the flash.
                            _spriteRig.SetPose("Core_stab");
                            AudioManager.PlaySound("miniboss_scream");
                        }
                        else if (_spriteRig.CurrentChain.Name == "Attack_Core5")
                        {
                            // After the giant form's Attack_Core5 ends, the rig idles with cycling
                            // on while the flash fades.
                            _spriteRig.SetPose("Idle");
                            _spriteRig.Cycle = true;
                        }
                    }
                    else if (_spriteRig.CurrentChain.Name == "Core_stab" && _spriteRig.JustChangedPose && _spriteRig.CurrentPose == 8)
                    {
                        // The barrier is switched off and the flash begins fading in at 0.25 per
                        // second, so it reaches full alpha after 4 seconds.
                        _barrierHP = 0;
                        _barrierActive = false;
                        _flash.Alpha = 0f;
                        _flash.Visible = true;
                        _flash.AlphaRate = 0.25f;
                        GameSetting.ActiveCamera.Shake(3, 8f, true);
                        Vector3 vec3 = new Vector3(2544, 95, -16);
                        TimedEmitParticlePool.Instance.Summon("lightning_strom", ref vec3, 5f);
                        AudioManager.PlaySound("thunder_strom");
                    }

                    // This branch runs once: the swap sets _actionTime to 1, which fails its
                    // condition from then on.
                    if (_flash.Alpha == 1f && _flash.AlphaRate > 0f && _actionTime == 0f)
                    {
                        // Every body sprite takes its giant texture by name. This includes
                        // _baseLance, whose new texture is then copied to the free lance.
                        foreach (Sprite s in _spriteRig.BodySprites)
                        {
                            s.Texture = _ultimateTexture[s.Name];
                        }
                        _lance.Texture = _baseLance.Texture;
                        // The hit parts are doubled in size to match the rig, which is doubled
                        // right after.
                        foreach (PartDefinition pd in _partList)
                        {
                            pd.Part.ScaleBy(2d);
                        }
                        _spriteRig.Root.Position = new Vector3(_faceDirection == Direction.Left? 2592 : 2496, 80, 0);
                        _spriteRig.ScaleBy(2f, false);
                        _spriteRig.SetPose("Attack_Core5");
                        // The free lance copies the base lance's scale again after the rig's
                        // ScaleBy call.
                        _lance.ScaleX = _baseLance.ScaleX;
                        _lance.ScaleY = _baseLance.ScaleY;
                        _actionTime = 1f;
                        // Contact damage to the player is off from the swap until the fade-out
                        // finishes.
                        _playerTouchDamage = false;
                    }
                    else if (_flash.Alpha == 0f && _flash.AlphaRate < 0f)
                    {
                        // Flash gone: Phase2 starts directly in EarthShake. Five targeting strikes
                        // are created, _attackCount is set to 1 so the next Attack2 picks Smash
                        // unless a WallShock is due, and the WallShock clock starts at 5.
                        _playerTouchDamage = true;
                        _invulnerable = false;
                        _attackCount = 1;
                        _earthShaked = true;
                        _wallShockTime = 5f;
                        for (int i = 0; i < 5; i++)
                            new LigthningBoltTargeting(new Vector3(2484 + i * 30, 49, 0));
                        _state = PrimeGuardianState.Phase2;
                        _subState = PrimeGuardianSubState.EarthShake;
                        _spriteRig.SetPose("Giant_stab");
                        _spriteRig.Cycle = false;
                    }
                    else if (_actionTime > 0f)
                    {
                        // After one second at full flash, the fade-out begins at -0.25 per second
                        // and the screen sprite named 'boss' is made visible.
                        _actionTime -= TimeManager.SecondDifference;
                        if (_actionTime <= 0f)
                        {
                            AudioManager.PlaySound("boss_3_gatherenergy");
                            _flash.AlphaRate = -0.25f;
                            GameSetting.CurrentScreen.SpriteList.FindByName("boss").Visible = true;
                        }
                    }
                    break;
            }
            // The camera updates only while _activated, which stays set from Start onward.
            if (_activated)
            {
                _dynamicCam.Update();
            }
            _lastPos = _partList[0].Part.Position;
        }

        /// <summary>
        /// Tests the segment against the rectangle from X 2448 to 2640 and Y 48 to 160. It returns
        /// the first crossing found, checking the top, left, bottom and right sides in that order.
        /// A NaN X from IntersectionPoint is read as no crossing, and if no side is crossed the
        /// result is Vector3.Zero.
        /// </summary>
        private Vector3 IntersectWithRoom(Segment lanceDir)
        {
            Point p1 = new Point(2448, 160);
            Point p2 = new Point(2640, 160);
            Point p3 = new Point(2448, 48);
            Point p4 = new Point(2640, 48);
            Segment s1 = new Segment(p1, p2);
            Segment s2 = new Segment(p1, p3);
            Segment s3 = new Segment(p3, p4);
            Segment s4 = new Segment(p2, p4);
            Point cross = new Point();
            lanceDir.IntersectionPoint(ref s1, out cross);
            if (!double.IsNaN(cross.X))
                return new Vector3((float)cross.X, (float)cross.Y, 0);
            lanceDir.IntersectionPoint(ref s2, out cross);
            if (!double.IsNaN(cross.X))
                return new Vector3((float)cross.X, (float)cross.Y, 0);
            lanceDir.IntersectionPoint(ref s3, out cross);
            if (!double.IsNaN(cross.X))
                return new Vector3((float)cross.X, (float)cross.Y, 0);
            lanceDir.IntersectionPoint(ref s4, out cross);
            if (!double.IsNaN(cross.X))
                return new Vector3((float)cross.X, (float)cross.Y, 0);

            return Vector3.Zero;
        }

        /// <summary>
        /// A live barrier takes the hit, subject to its cooldown, death and invulnerability, and
        /// the method returns false. In Phase2 the base receives 40 percent of the damage,
        /// truncated. Otherwise damage is trimmed so HP stops at 600. For example, at 650 HP a 100
        /// hit becomes 50, leaving 600; in Phase2 a 25 hit becomes 10.
        /// </summary>
        public override bool ReceivedDamage(int damage, float immortalTime)
        {
            if (_barrierHP > 0)
            {
                if (_barrierImmortalTime <= -_addedImmotalLength && !_destroyed && !_invulnerable)
                {
                    // A barrier hit makes the barrier particles fully transparent.
                    foreach (Sprite s in _barrierSprite)
                    {
                        s.Alpha = 0f;
                    }
                    // A barrier hit still counts toward the combo.
                    ComboCounter.GetInstance().Hit();
                    _barrierHP -= damage;
                   _barrierImmortalTime = immortalTime;
                }
                return false;
            }
            else if (_state == PrimeGuardianState.Phase2)
            {
                return base.ReceivedDamage((int)(damage * 0.4f), immortalTime);
            }
            if (_hp - damage < 600)
            {
                damage = (int)_hp - 600;
            }
            return base.ReceivedDamage(damage, immortalTime);
        }

        /// <summary>
        /// Routes damage the same way as ReceivedDamage, except that the barrier branch has no
        /// cooldown, destroyed or invulnerable check, so every call lowers _barrierHP.
        /// </summary>
        public override void ReceiveDirectDamage(int damage)
        {
            if (_barrierHP > 0)
            {
                foreach (Sprite s in _barrierSprite)
                {
                    s.Alpha = 0f;
                }
                ComboCounter.GetInstance().Hit();
                _barrierHP -= damage;
                return;
            }
            else if (_state == PrimeGuardianState.Phase2)
            {
                base.ReceiveDirectDamage((int)(damage * 0.4f));
                return;
            }
            if (_hp - damage < 600)
            {
                damage = (int)_hp - 600;
            }
            base.ReceiveDirectDamage(damage);
        }

        /// <summary>
        /// Acts only on an actual change of direction. It flips the rig's InvertZ, rotates the root
        /// half a turn about Y, and negates the barrier emitters' Z offsets so they mirror with the
        /// rig. The _orbital emitters are left unchanged.
        /// </summary>
        public override void Face(Direction direction)
        {
            if (_faceDirection != direction)
            {
                _faceDirection = direction;
                _spriteRig.InvertZ = !_spriteRig.InvertZ;
                _spriteRig.Root.RotationY += (float)Math.PI;
                foreach (Emitter em in _barrier)
                    em.RelativeZ = -em.RelativeZ;
            }
        }

        /// <summary>
        /// Phase1 attack picker. If there has been no throw this round, a coin flip decides a throw
        /// while _attackCount is below 3, and from 3 on it always throws. Otherwise it picks
        /// ElectricStrom or Charge. _attackCount then rises by one.
        /// </summary>
        private void Attack()
        {
            if (_threw || (FlatRedBallServices.Random.Next(2) != 0 && !_threw && _attackCount < 3))
            {
                // _threw is cleared only on the first pick of a round. So after an Idle entered
                // from a Throw, the first attack is a Charge, because the storm needs _attackCount
                // above 0.
                if (_threw)
                    _threw = _attackCount == 0? false : true;
                // The storm is never the first pick and is unavailable once used this round. After
                // one attack it depends on a coin flip, and after two it is forced.
                if ((!_stromed && FlatRedBallServices.Random.Next(2) != 0 && _attackCount > 0) || (_attackCount > 1 && !_stromed))
                {
                    _shotCount = 0;
                    _spriteRig.SetPose("Attack_Core1");
                    _subState = PrimeGuardianSubState.ElectricStrom;
                }
                else
                {
                    _spriteRig.SetPose("Attack_Dash1");
                    _subState = PrimeGuardianSubState.Charge;

                    AudioManager.PlaySound("boss2_move");
                }
            }
            else
            {
                // _actionTime starts at 0, so no lance timer runs until pose 7.
                _threw = true;
                _actionTime = 0f;
                _spriteRig.SetPose("Attack_Throw");
                _subState = PrimeGuardianSubState.Throw;
            }
            
            _attackCount++;
        }

        /// <summary>
        /// Phase2 attack picker. WallShock takes priority once its clock reaches 18. After a Jump
        /// it picks EarthShake or Smash on a coin flip. Otherwise the choice depends on
        /// _earthShaked and _attackCount, with EarthShake as the default.
        /// </summary>
        private void Attack2()
        {
            if (_wallShockTime >= 18f)
            {
                // Zeroing _actionTime keeps WallShock's flight timer idle until pose 7.
                _actionTime = 0f;
                _wallShockTime = 0f;
                _spriteRig.SetPose("Attack_Throw");
                _subState = PrimeGuardianSubState.WallShock;
            }
            else if (_subState == PrimeGuardianSubState.Jump)
            {
                if (FlatRedBallServices.Random.Next(2) == 0)
                {
                    _earthShaked = true;
                    // Each time an EarthShake starts, five targeting strikes are created along Y
                    // 49 at X 2484, 2514, 2544, 2574 and 2604.
                    for (int i = 0; i < 5; i++)
                        new LigthningBoltTargeting(new Vector3(2484 + i * 30, 49, 0));
                    _spriteRig.SetPose("Giant_stab");
                    _subState = PrimeGuardianSubState.EarthShake;
                }
                else
                {
                    _spriteRig.SetPose("Giant_smash");
                    _subState = PrimeGuardianSubState.Smash;
                }
            }
            else if (_earthShaked)
            {
                // Example from the start of Phase2: EarthShake ends with _attackCount 1, so Smash
                // follows and the count becomes 2. When Smash ends at count 2, it did not come
                // from an EarthShake, so the boss jumps and the count restarts.
                if ((_attackCount == 1) || ((_subState == PrimeGuardianSubState.EarthShake) && FlatRedBallServices.Random.Next(2) == 0 && _attackCount == 2))
                {
                    _spriteRig.SetPose("Giant_smash");
                    _subState = PrimeGuardianSubState.Smash;
                }
                else
                {
                    // A Jump resets _attackCount to 0, and the increment below makes it 1 while
                    // the Jump plays. The boss stays invulnerable until the Jump ends.
                    _earthShaked = false;
                    _spriteRig.SetPose("Attack_Core1");
                    _subState = PrimeGuardianSubState.Jump;
                    _attackCount = 0;
                    _actionTime = 0;
                    _invulnerable = true;
                }
            }
            else
            {
                _earthShaked = true;
                for (int i = 0; i < 5; i++)
                    new LigthningBoltTargeting(new Vector3(2484 + i * 30, 49 ,0));
                _spriteRig.SetPose("Giant_stab");
                _subState = PrimeGuardianSubState.EarthShake;
            }
            _attackCount++;
        }

        /// <summary>
        /// Ends a Phase1 attack. At 600 HP or less it starts ChangePhase. If the barrier has been
        /// down over 15 s it regathers it. Otherwise it returns to Idle or attacks again.
        /// </summary>
        private void PostAttack()
        {
            // ChangePhase keeps the current _subState, but the ChangePhase branch never reads it.
            if (_hp <= 600)
            {
                _spriteRig.SetPose("Attack_Core1");
                _state = PrimeGuardianState.ChangePhase;
                _actionTime = 0f;
                _invulnerable = true;
            }
            else if (_barrierOutTime > 15f)
            {

                _spriteRig.SetPose("Attack_Core3");
                _subState = PrimeGuardianSubState.GatherBarrier;
            }
            else if (_attackCount == 4 || FlatRedBallServices.Random.Next(3 - _attackCount, 6 - _attackCount) == 1)
            {
                // Random.Next(min, max) excludes max, so the chance of Idle depends on
                // _attackCount. At 1 it draws 2 to 4 and never idles; at 2 it draws 1 to 3, and at
                // 3 it draws 0 to 2, each a one in three chance; at 4 it always idles. _threw
                // records whether this round ended with a Throw.
                _threw = _subState == PrimeGuardianSubState.Throw;
                _stromed = false;
                _attackCount = 0;

                _spriteRig.SetPose("Idle");
                _spriteRig.AnimationSpeed = 2f;
                _subState = PrimeGuardianSubState.Idle;
            }
            else
            {
                Attack();
            }
        }

        /// <summary>
        /// Empty, so calls to Shock have no effect on this boss.
        /// </summary>
        public override void Shock(float lastingTime)
        {

        }

        /// <summary>
        /// Death sequence driven by _dieTime. At 0 it plays the Die chains with explosions. A
        /// positive value is the four-second wait after the final blast, and a negative value means
        /// the weapon icon is falling. The rig and camera are updated on every call.
        /// </summary>
        public override void DeadUpdate()
        {
            if (_dieTime > 0)
            {
                _dieTime -= TimeManager.SecondDifference;
                // When the wait ends, the BlastDoor registered as door14 is activated. If
                // AcquiredWeapon already has key 3, the boss process ends and the director runs
                // HallwayEnding; otherwise an icon drops from the boss position.
                if (_dieTime <= 0)
                {
                    (BulletCollisionProcesser.GetInstance().LevelObjectList["door14"] as BlastDoor).Activate = true;
                    if (GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey(3))
                    {
                        ProcessManager.RemoveProcess(this);
                        Director.GetInstance().HallwayEnding();
                    }
                    else
                    {
                        _dieTime = -1f;
                        photon = SpriteManager.AddSprite("Content/GUI/HUD/icn_proton_lv1");
                        photon.ScaleX = 5f;
                        photon.ScaleY = 5f;
                        photon.Position = _spriteRig.Root.Position;
                        // The icon falls at 7 units per second, and the last branch stops it at Y
                        // 56.
                        photon.YVelocity = -7f;
                        wink = TimedEmitParticlePool.Instance.Summon("yellow_wink", photon, -1f);
                    }
                }
            }
            else if (_dieTime == 0)
            {
                // Die1 and Die2 cycle for 1.5 s each, Die3 plays once, and Die4 cycles for 1.5 s.
                // Die5 then plays once, and its end triggers the final blast.
                if(_spriteRig.JustCycled)
                {
                    if (_spriteRig.CurrentChain.Name == "Die3")
                    {
                        _spriteRig.SetPose("Die4");
                        _actionTime = 1.5f;
                        _spriteRig.Cycle = true;
                    }
                    else if(_spriteRig.CurrentChain.Name == "Die5")
                    {
                        // The final blast hides the boss and lance, starts the four-second wait,
                        // and stops and removes every sound in the screen's SoundList.
                        AudioManager.PlaySound("thunder_close");
                        AudioManager.PlaySound("boss_1_die");
                        OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "boss_explode2", SpriteManager.TopLayer);
                        _spriteRig.BodySprites.Visible = false;
                        _lance.Visible = false;
                        _dieTime = 4f;
                        // The loop always reads index 0 and ends only when SoundList is empty.
                        while (GameSetting.CurrentScreen.SoundList.Count > 0)
                        {
                            GameSetting.CurrentScreen.SoundList[0].Stop();
                            AudioManager.RemovePositionedSound(GameSetting.CurrentScreen.SoundList[0]);
                        }
                    }
                }
                else if(_actionTime > 0)
                {
                    _actionTime -= TimeManager.SecondDifference;
                    if (_actionTime <= 0)
                    {
                        if (_spriteRig.CurrentChain.Name == "Die1")
                        {
                            _spriteRig.SetPose("Die2");
                            _actionTime = 1.5f;
                        }
                        else if (_spriteRig.CurrentChain.Name == "Die2")
                        {
                            _spriteRig.SetPose("Die3");
                            _spriteRig.Cycle = false;
                        }
                        else
                        {
                            _spriteRig.SetPose("Die5");
                            _spriteRig.Cycle = false;
                        }
                    }
                    // While a Die timer runs, an explosion goes off every 0.15 s at the next of
                    // the twelve joints, wrapping back to the first after the twelfth.
                    _bombTime -= TimeManager.SecondDifference;
                    if (_bombTime <= 0f)
                    {
                        _bombTime = 0.15f;
                        AudioManager.PlaySound("boom");
                        OnceEmitParticlePool.Instance.Emit(ref _bombPos[_bombCount].Position, Direction.None, "explosion");
                        _bombCount++;
                        _bombCount %= 12;
                    }
                }
                else if(_spriteRig.CurrentChain.Name == "Die3")
                {
                    // Explosions also continue during Die3, which has no timer.
                    _bombTime -= TimeManager.SecondDifference;
                    if (_bombTime <= 0f)
                    {
                        _bombTime = 0.15f;
                        AudioManager.PlaySound("boom");
                        OnceEmitParticlePool.Instance.Emit(ref _bombPos[_bombCount].Position, Direction.None, "explosion");
                        _bombCount++;
                        _bombCount %= 12;
                    }
                }
            }
            else if (photon.Y <= 56f)
            {
                // The icon has landed: the boss process ends, camera control is released, side
                // scrolling returns, and the director takes over the icon and its effect.
                photon.Y = 56f;
                photon.YVelocity = 0f;
                ProcessManager.RemoveProcess(this);
                _dynamicCam.TakeControl(false, false);
                GameSetting.ActiveCamera.TransformToSideScrollingMode(0.5f, 102f);
                Director.GetInstance().AcquirePhotonLauncher(photon, wink);
            }
            _spriteRig.Manage();
            _dynamicCam.Update();
        }

        /// <summary>
        /// Starts the death. It locks input, sets up the Die1 chain and the twelve explosion
        /// joints, and restores the player to standing or falling. It then removes the boss from
        /// bullet collision and the boss UI, fades the music, and reports achievements.
        /// </summary>
        public override void Destroy()
        {
            InputControlBinder.Enabled = false;
            ProcessManager.DoNotPause();
            _destroyed = true;
            // DeadUpdate's 1.5 s Die1 timer starts here, and _dieTime 0 selects its animation
            // branch.
            _actionTime = 1.5f;
            _dieTime = 0f;
            _spriteRig.SetPose("Die1");
            _spriteRig.AnimationSpeed = 1f;
            _spriteRig.Animate = true;
            _spriteRig.Cycle = true;
            _shockSound.Stop();
            // Joints are stored in a fixed order, which DeadUpdate walks through by index.
            _bombPos = new Sprite[12];
            _bombPos[0] = _spriteRig.Joints.FindByName("redball25");
            _bombPos[1] = _spriteRig.Joints.FindByName("redball3");
            _bombPos[2] = _spriteRig.Joints.FindByName("redball19");
            _bombPos[3] = _spriteRig.Joints.FindByName("redball11");
            _bombPos[4] = _spriteRig.Joints.FindByName("redball2");
            _bombPos[5] = _spriteRig.Joints.FindByName("redball10");
            _bombPos[6] = _spriteRig.Joints.FindByName("redball20");
            _bombPos[7] = _spriteRig.Joints.FindByName("redball12");
            _bombPos[8] = _spriteRig.Joints.FindByName("redball18");
            _bombPos[9] = _spriteRig.Joints.FindByName("redball13");
            _bombPos[10] = _spriteRig.Joints.FindByName("redball4");
            _bombPos[11] = _spriteRig.Joints.FindByName("redball5");
            _bombTime = 0f;
            _bombCount = 0;
            // The lance bound is dropped from the camera framing in case the boss dies during a
            // WallShock.
            _dynamicCam._focusBoundingPolygons.Remove(_lanceBound);
            GameSetting.CurrentPlayer.ResetFire();
            // The player is put into the standing or falling state, depending on whether they are
            // on the ground.
            if (GameSetting.CurrentPlayer.IsOnGround)
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
            else
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
            BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
            EnemyFactory.GetInstance().ReturnToNormalEnemySpawn();
            BossStatusUI.GetInstance().BossDie();
            GameSetting.CurrentScreen.FadeOffMusic();
            // Achievement 7 is reported once, guarded by its save flag and by its count being
            // under 5. It is skipped when SCEasyBoss or AchNotBlasterBossOnly is set.
            if (Achievement.Data[7].CurrentCount < 5 && !Achievement.Save.BlasterKillPrimeGuardian && !GameSetting.SCEasyBoss && !GameSetting.AchNotBlasterBossOnly)
            {
                Achievement.Save.BlasterKillPrimeGuardian = true;
                Achievement.Notify(7, 1);
            }
            // Achievement 11 is reported when its count is still 0 and SCDamageFromBoss is 0.
            if (Achievement.Data[11].CurrentCount == 0 && GameSetting.SCDamageFromBoss == 0)
            {
                Achievement.Notify(11, 1);
            }
            // Achievement 13 is reported each time until its count reaches 1000.
            if (Achievement.Data[13].CurrentCount < 1000)
            {
                Achievement.Notify(13, 1);
            }
        }
    }
}

/*
 * Runs a multi-phase boss fight through a per-frame state machine in ProceedAI: a timed opening, a
 * phase where four separately spawned turrets attack while the core is the weak point, a raised
 * laser-rotor phase, a transformation, and a final phase where six attached weapons fire on
 * timers. Public calls such as Openning, Activate, Dispatch, Start, FullCharge, ChangePhase1, End
 * and GoToCinematic only set timers, velocities or flags. ProceedAI or DeadUpdate then reads those
 * values each frame, so the order of these calls decides which branch runs. One timer, _delayTime,
 * and one counter, _turretMode, are reused with a different meaning in each state, and _chargeTime
 * serves as both a countdown and a colour-pulse value. Destroy starts a death sequence that
 * DeadUpdate plays out as _dieTime crosses fixed thresholds; it then walks the player to the arena
 * centre and opens a final dialog.
 */
using System;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using FlatRedBall.ManagedSpriteGroups;

using X10.FRB;

using Trashman.AssetLoader.Prototype;
using Trashman.ParticleEffects;
using Trashman.Weapons;
using Trashman.Collision;
using Trashman.UI;
using Trashman.Cinematic;
using Trashman.Common;

using Trashman.Profile;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Trashman.Character
{
    public class TheCore : Boss
    {
        /// <summary>
        /// Shared by every instance: LoadPrototype fills these once, and Init clones the rig from
        /// _prototype, so LoadPrototype must run before any instance is initialised.
        /// </summary>
        private static SpriteRig _prototype;
        private static Texture2D _roterTexture;

        /// <summary>
        /// Current phase, switched on by ProceedAI each frame; OnRegister sets Opening and Start
        /// moves it to Turret.
        /// </summary>
        protected TheCoreState _state;
        /// <summary>
        /// Four turrets at the corners of a rectangle centred on x 1072: index 0 lower left (982,
        /// 158.7), 1 upper left (982, 274), 2 upper right (1162, 274), 3 lower right (1162, 158.7).
        /// </summary>
        protected CoreTurret[] _turret;
        /// <summary>
        /// Six weapons addressed by index in Dispatched and DeadUpdate: 0 Missile, 1 Scatter, 2
        /// Wave and 3 Magnet on the back sprite, 4 Ray and 5 Laser on the shoulders.
        /// </summary>
        protected CoreWeapon[] _weapon;
        /// <summary>
        /// Created only when the rig reaches pose 5 in ChangePhase2, so it stays null until then;
        /// Destroy checks for that.
        /// </summary>
        protected ShockField[] _shockField;
        protected Sprite _laserRoter;

        protected PositionedModel _hanger;

        /// <summary>
        /// Attack selector whose range depends on the state: it cycles 1 to 3 in Turret and
        /// Dispatched and 1 to 2 in Engage, and in DeadUpdate it holds the walk direction, -1 or 1.
        /// </summary>
        protected int _turretMode;
        protected int _roterHP;

        /// <summary>
        /// Phase timer in seconds, counted down by ProceedAI and DeadUpdate; its range also selects
        /// branches, such as the bands above 20 and at or below 10 in Opening, and positive, zero
        /// or negative in ChangePhase2 and DeadUpdate.
        /// </summary>
        protected float _delayTime;
        protected float _kidLDeadTime;
        protected float _kidRDeadTime;
        /// <summary>
        /// Countdown before the rotor lightning in Engage; in ChangePhase2 and DeadUpdate it swings
        /// between -1 and 1 to drive the pulsing tint.
        /// </summary>
        protected float _chargeTime;
        protected float _bombTime;

        /// <summary>
        /// Rotor spin saved by OnPause and put back by OnResume.
        /// </summary>
        protected float _savedRoterVelo;

        /// <summary>
        /// Countdown to the next looping charge sound, reset to 0.25 s each time the sound plays.
        /// </summary>
        protected float _soundTime;

        /// <summary>
        /// Alternation flag: in Engage it alternates the second chosen turret between Energy and
        /// Laser, and in Dispatched it alternates the Laser and Wave weapons.
        /// </summary>
        protected bool _tmpFlag;

        protected EmitterList _orbital;
        /// <summary>
        /// Charge effect summoned as the Opening timer passes 22; FullCharge and ChangePhase2
        /// address its emitters by index (3, then 0 to 2), so it must exist before those run.
        /// </summary>
        protected TimedEmitParticle _chargeBall;

        protected FlatRedBall.Audio.Sound _sparkSound;

        /// <summary>
        /// Loads the rig and rotor texture into the PlayScreen content scope and registers the five
        /// timed particle effects that later Summon calls use by name, then returns the shared
        /// prototype named TheCore.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_boss_lv5_thecore().ParseSpriteRig("PlayScreen");

            _roterTexture = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/RIG/ENM/lv5_boss_laser_roter", "PlayScreen");

            TimedEmitParticlePool.Instance.LoadParticle(
                "laser_charge",
                new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterlaser_charge(),
                1
            );
            TimedEmitParticlePool.Instance.LoadParticle(
                "lightning_chaos",
                new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterlightning_chaos(),
                1
            );

            TimedEmitParticlePool.Instance.LoadParticle(
                "minos_charge_1",
                new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterminos_charge_1(),
                1
            );

            TimedEmitParticlePool.Instance.LoadParticle(
                "minos_charge_2",
                new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterminos_charge_2(),
                1
            );

            TimedEmitParticlePool.Instance.LoadParticle(
                "minos_lightning_spark",
                new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterminos_lightning_spark(),
                1
            );

            _prototype.Name = "TheCore";
            return _prototype;
        }

        /// <summary>
        /// Returns a fresh instance with no state copied; Init builds everything afterwards, taking
        /// its rig from the static prototype.
        /// </summary>
        public override object Clone()
        {
            var thecore = new TheCore();
            return thecore;
        }

        public TheCoreState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Counts turrets not yet destroyed, from 0 to 4; Engage moves to ChangePhase2 when it
        /// reaches 0. Init must have filled _turret first.
        /// </summary>
        public int CurrentTurretNumber
        {
            get
            {
                int n = 0;
                for (int i = 0; i < 4; ++i)
                    if (!_turret[i].Destroyed)
                        ++n;
                return n;
            }
        }

        /// <summary>
        /// Sets up health, the rotor sprite, the weak-point part, the turrets, the weapons and the
        /// orbital emitters. An existing rig is reused, but everything else is created anew on each
        /// call.
        /// </summary>
        public override void Init()
        {
            base.Init();

            // Starting health is 3200; the Turret phase ends once it drops to 1602 or less, and
            // pose 5 in ChangePhase2 raises it to 3500.
            _hp = 3200;
            _hpMax = (int)_hp;

            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }

            _laserRoter = new Sprite();
            _laserRoter.Texture = _roterTexture;
            _laserRoter.ScaleX = 16.0f;
            _laserRoter.ScaleY = 16.0f;

            _partList.Add(new PartDefinition("Body", 12.0f, 12.0f, 25, PartType.WeakPoint));
            // The weak-point collision part follows the inner core sprite, which is also stored as
            // _weakPoint and anchors the lightning effect in End.
            _partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("lv5_boss_innercore1"), false);

            _weakPoint = _spriteRig.BodySprites.FindByName("lv5_boss_innercore1");

            _turret = new CoreTurret[4];

            Vector3 tmpV = Vector3.Zero;
            tmpV = new Vector3(982.0f, 158.7f, 0.0f);
            // Each turret is spawned at a fixed world position, facing the diagonal that points
            // toward the rectangle's centre.
            _turret[0] = EnemyFactory.GetInstance().CreateEnemy("CoreTurret", ref tmpV, Direction.UpRight) as CoreTurret;
            tmpV = new Vector3(982.0f, 274.0f, 0.0f);
            _turret[1] = EnemyFactory.GetInstance().CreateEnemy("CoreTurret", ref tmpV, Direction.DownRight) as CoreTurret;
            tmpV = new Vector3(1162.0f, 274.0f, 0.0f);
            _turret[2] = EnemyFactory.GetInstance().CreateEnemy("CoreTurret", ref tmpV, Direction.DownLeft) as CoreTurret;
            tmpV = new Vector3(1162.0f, 158.7f, 0.0f);
            _turret[3] = EnemyFactory.GetInstance().CreateEnemy("CoreTurret", ref tmpV, Direction.UpLeft) as CoreTurret;

            // Turrets get a back reference to the core and keep running off screen, because the
            // phase logic reads all four every round.
            for (int i = 0; i < 4; ++i)
            {
                _turret[i].Core = this;
                _turret[i].CheckOutOfCamera = false;
            }

            // Weapons hang on rig sprites at local offsets that mirror each other in X (±16,
            // ±5.07, ±13); they only become processes at pose 3 of ChangePhase2.
            _weapon = new CoreWeapon[6];

            _weapon[0] = new CoreWeapon(CoreWeaponType.Missile, _spriteRig.BodySprites.FindByName("lv5_boss_bodyback1"),
                new Vector3(-16.0f, 10.0f, 5.0f));
            _weapon[1] = new CoreWeapon(CoreWeaponType.Scatter, _spriteRig.BodySprites.FindByName("lv5_boss_bodyback1"),
                new Vector3(-5.07f, 21.9f, 5.0f));
            _weapon[2] = new CoreWeapon(CoreWeaponType.Wave, _spriteRig.BodySprites.FindByName("lv5_boss_bodyback1"),
                new Vector3(5.07f, 21.9f, 5.0f));
            _weapon[3] = new CoreWeapon(CoreWeaponType.Magnet, _spriteRig.BodySprites.FindByName("lv5_boss_bodyback1"),
                new Vector3(16.0f, 10.0f, 5.0f));

            _weapon[5] = new CoreWeapon(CoreWeaponType.Laser, _spriteRig.BodySprites.FindByName("lv5_boss_sholder1"),
                new Vector3(13f, 9.0f, 5.5f));
            _weapon[4] = new CoreWeapon(CoreWeaponType.Ray, _spriteRig.BodySprites.FindByName("lv5_boss_sholder2"),
                new Vector3(-13f, 9.0f, 5.5f));

            // Six orbital emitters: 0 to 2 start in stages during the opening countdown, and 3 to
            // 5 run in every active Opening frame and throughout Turret.
            _orbital = new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterminos_orbital().GetEmitterList(
                "PlayScreen"
            );

            // The core ignores level geometry, has no built-in dead animation and may fly, so
            // later phases can move it freely through velocities.
            _collideWithLevel = false;
            _hasDeadAnimation = false;
            _canFly = true;
        }

        /// <summary>
        /// Resets the fight to Opening and attaches the rotor and the ceiling model to the rig. A
        /// _delayTime of 15 lies between the two Opening bands, so the core stays idle until
        /// Openning or Activate sets a value inside one of them.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);

            _state = TheCoreState.Opening;

            _spriteRig.SetPose("Idle", 0.0);

            SpriteManager.AddSprite(_laserRoter);
            _laserRoter.AttachTo(_spriteRig.Joints.FindByName("neck_j"), false);

            _hanger = GameSetting.CurrentScreen.ModelList.FindByName("lv5_bossroom_ceiling1");
            ModelManager.ConvertToAutomaticallyUpdated(_hanger);
            // Passing true keeps the ceiling model's current world position as its offset, so it
            // then moves with the root.
            _hanger.AttachTo(_spriteRig.Root, true);

            // Each orbital emitter is shifted by the root position so the emitters sit around the
            // core.
            foreach (var emitter in _orbital)
                emitter.Position += _spriteRig.Root.Position;

            _turretMode = 1;

            _delayTime = 15.0f;

            _savedRoterVelo = 0.0f;

            _playerTouchDamage = false;

            // The AI keeps running while the game is paused; the rig stays frozen until OnPause
            // hands it the same flag.
            _proceedAIWhenPause = true;
            _spriteRig.Animate = false;
        }

        /// <summary>
        /// Stops the rotor and keeps a downward Z motion alive across a pause: the Z velocity is
        /// read before the base call and written back only when it is negative, so the sink started
        /// by End continues.
        /// </summary>
        public override void OnPause()
        {
            float zVelo = _spriteRig.Root.Velocity.Z;

            base.OnPause();

            // The rig keeps animating through a pause only when the AI also does.
            _spriteRig.Animate = _proceedAIWhenPause;

            if (_laserRoter != null)
            {
                _savedRoterVelo = _laserRoter.RelativeRotationZVelocity;
                _laserRoter.RelativeRotationZVelocity = 0.0f;
            }

            if (zVelo < 0.0f)
                _spriteRig.Root.Velocity.Z = zVelo;
        }

        /// <summary>
        /// Reads the root's velocities before the base call and writes them back afterwards, Z
        /// always and Y only when it is non-zero, then restores the saved rotor spin if the rotor
        /// still exists.
        /// </summary>
        public override void OnResume()
        {
            float zVelo = _spriteRig.Root.ZVelocity;
            float yVelo = _spriteRig.Root.YVelocity;

            base.OnResume();

            _spriteRig.Root.ZVelocity = zVelo;
            if (yVelo != 0.0f)
                _spriteRig.Root.YVelocity = yVelo;
            if (_laserRoter != null)
                _laserRoter.RelativeRotationZVelocity = _savedRoterVelo;
        }

        /// <summary>
        /// Takes the rotor sprite out of the sprite manager and stops the spark loop if End started
        /// it.
        /// </summary>
        public override void OnRemove()
        {
            base.OnRemove();

            SpriteManager.RemoveSprite(_laserRoter);

            if (_sparkSound != null)
                _sparkSound.Stop();
        }

        /// <summary>
        /// Puts the opening into its lower band: orbital 0 starts at once, orbital 1 after 3 s
        /// (timer at 7) and orbital 2 after 6 s (timer at 4).
        /// </summary>
        public void Openning()
        {
            _delayTime = 10.0f;
        }

        /// <summary>
        /// Puts the opening into its upper band: charge sounds repeat every 0.25 s until the timer
        /// reaches 21, bursts fire as it passes 24 and 23, the charge ball appears at 22, and at 20
        /// the timer jumps to 0.
        /// </summary>
        public void Activate()
        {
            _delayTime = 25.0f;

            _soundTime = 0.0f;

            TimedEmitParticlePool.Instance.Summon("minos_charge_1", _spriteRig.Root, 4.0f);
        }

        /// <summary>
        /// Starts the transformation with a single non-looping ChangeForm run and an upward Y
        /// motion; ChangePhase2 clamps the motion at y 208 and detects the end of the run through
        /// JustCycled.
        /// </summary>
        public void Dispatch()
        {
            _spriteRig.Transition("ChangeForm", 0.1f);
            _spriteRig.Cycle = false;
            _spriteRig.Root.YVelocity = 3.0f;

            GameSetting.ActiveCamera.Shake(2, 6.0f);
            FlatRedBall.Audio.AudioManager.PlaySound("shake_2");

            // From here on the AI stops during pauses.
            _proceedAIWhenPause = false;
        }

        /// <summary>
        /// Enters the Turret phase with side scrolling, the boss health display and player input
        /// turned on. _delayTime is left unchanged, so if the opening countdown reached 0, the
        /// first turret round is chosen on the next frame.
        /// </summary>
        public void Start()
        {
            _proceedAIWhenPause = false;

            _state = TheCoreState.Turret;

            GameSetting.ActiveCamera.SideScrollingMode = true;

            GameSetting.ActiveCamera.Shake(2, 2.0f);

            BossStatusUI.GetInstance().ShowBossStatus(this);

            InputControlBinder.Enabled = true;
        }

        /// <summary>
        /// Removes emitter 3 from the charge ball and gives ChangePhase2 a 5 s charge. Until this
        /// runs, ChangePhase2 waits with _delayTime at 0, which neither of its branches handles.
        /// With _chargeTime at 0, the first frame flips it to -1.
        /// </summary>
        public void FullCharge()
        {
            _chargeTime = 0.0f;

            _chargeBall.Emitters.RemoveAt(3);

            _delayTime = 5.0f;
        }

        /// <summary>
        /// Starts the rise that the ChangePhase1 state stops at z -8, and gives that state 5 s of
        /// spark timing.
        /// </summary>
        public void ChangePhase1()
        {
            GameSetting.ActiveCamera.Shake(2, 4.0f);

            _spriteRig.Root.ZVelocity = 10.0f;

            FlatRedBall.Audio.AudioManager.PlaySound("shake_2");

            _delayTime = 5.0f;
        }

        /// <summary>
        /// Starts the final sink: the negative timer sends DeadUpdate to its sinking branch once
        /// _dieTime has run out, and Z velocity -10 carries the root down to z -60. _sparkSound is
        /// created here, so GoToCinematic must come after this call.
        /// </summary>
        public void End()
        {
            _delayTime = -5.0f;

            _spriteRig.Root.ZVelocity = -10.0f;

            _sparkSound = FlatRedBall.Audio.AudioManager.GetSound("deadly_spark");
            _sparkSound.Play();

            TimedEmitParticlePool.Instance.Summon("lightning_chaos",
                _spriteRig.BodySprites.FindByName("lv5_boss_innercore1"), 5.0f);

            GameSetting.ActiveCamera.Shake(1, 4.0f);

            _proceedAIWhenPause = true;
        }

        /// <summary>
        /// Stops the spark sound and moves the root just past -60; once the sink has stopped,
        /// DeadUpdate's exact test for z -60 fails from then on, so the repeating charge sound
        /// ends.
        /// </summary>
        public void GoToCinematic()
        {
            _sparkSound.Stop();

            _spriteRig.Root.Position.Z = -60.01f;
        }

        /// <summary>
        /// Advances the current phase by one frame. Each case counts its timer down by
        /// TimeManager.SecondDifference and acts when a threshold is crossed. Many steps compare
        /// the timer with its value before the subtraction, so a one-off effect fires only on the
        /// frame the threshold is passed.
        /// </summary>
        public override void ProceedAI()
        {
            switch (_state)
            {
                case TheCoreState.Opening:
                    // Lower band: counts down to 0 and holds there, starting orbitals 0, 1 and 2
                    // in stages. For example, from Openning's 10, orbital 0 starts at once,
                    // orbital 1 after 3 s and orbital 2 after 6 s.
                    if (_delayTime <= 10.0f)
                    {
                        _delayTime -= TimeManager.SecondDifference;
                        if (_delayTime <= 0.0f)
                        {
                            _delayTime = 0.0f;
                        }

                        if (_delayTime <= 4.0f)
                        {
                            _orbital[2].TimedEmit();
                        }

                        if (_delayTime <= 7.0f)
                        {
                            _orbital[1].TimedEmit();
                        }

                        _orbital[0].TimedEmit();
                    }
                    else if (_delayTime > 20.0f)
                    {
                        // Upper band, entered after Activate: this countdown only advances while
                        // the game is not paused, even though the AI itself runs during pauses.
                        if (!ProcessManager.Paused)
                        {
                            float lastDelayTime = _delayTime;
                            _delayTime -= TimeManager.SecondDifference;
                            // The else-if chain tests the lowest band first, and lastDelayTime
                            // makes each effect fire once, as the timer passes 24, 23 and then 22.
                            // Passing 20 drops the timer to 0, which the lower band then handles.
                            if (_delayTime <= 20.0f)
                            {
                                _delayTime = 0.0f;
                            }

                            else if (_delayTime <= 22.0f)
                            {
                                if (lastDelayTime > 22.0f)
                                {
                                    // Kept in _chargeBall so FullCharge and ChangePhase2 can
                                    // change it and destroy it; unlike the two earlier bursts, it
                                    // is summoned with -1 as its time.
                                    _chargeBall = TimedEmitParticlePool.Instance.Summon("minos_charge_2", _spriteRig.Root, -1.0f);
                                    FlatRedBall.Audio.AudioManager.PlaySound("thunder_close");
                                }
                            }
                            else if (_delayTime <= 23.0f)
                            {
                                if (lastDelayTime > 23.0f)
                                {
                                    TimedEmitParticlePool.Instance.Summon("minos_charge_2", _spriteRig.Root, 0.5f);
                                    FlatRedBall.Audio.AudioManager.PlaySound("emp_bomb");
                                }
                            }
                            else if (_delayTime <= 24.0f)
                            {
                                if (lastDelayTime > 24.0f)
                                {
                                    TimedEmitParticlePool.Instance.Summon("minos_charge_2", _spriteRig.Root, 0.5f);
                                    FlatRedBall.Audio.AudioManager.PlaySound("emp_bomb");
                                }
                            }
                        }

                        // The charge sound loop runs while the timer is above 21. Because it sits
                        // outside the pause test, its own timer also ticks during pauses.
                        if (_delayTime > 21.0f)
                        {
                            _soundTime -= TimeManager.SecondDifference;
                            if (_soundTime <= 0.0f)
                            {
                                _soundTime = 0.25f;
                                FlatRedBall.Audio.AudioManager.PlaySound("charge");
                            }
                        }
                    }
                    else
                    {
                        // Between the bands, for example at the 15 set by OnRegister, nothing
                        // runs, not even orbitals 3 to 5.
                        break;
                    }
                    // Orbitals 3 to 5 run in both active bands.
                    _orbital[3].TimedEmit();
                    _orbital[4].TimedEmit();
                    _orbital[5].TimedEmit();
                    break;

                case TheCoreState.Turret:
                    {
                        _orbital[3].TimedEmit();
                        _orbital[4].TimedEmit();
                        _orbital[5].TimedEmit();

                        // At 1602 or less the turrets are made invulnerable every frame, while the
                        // current round still finishes before the phase changes.
                        if (_hp <= 1602.0f)
                        {
                            for (int i = 0; i < 4; ++i)
                                _turret[i].Invulnerable = true;
                        }

                        _delayTime -= TimeManager.SecondDifference;
                        if (_delayTime <= 0.0f)
                        {
                            // Health is checked before an attack is chosen, so once it is low no
                            // new turret round starts.
                            if (_hp <= 1602.0f)
                            {
                                _state = TheCoreState.ChangePhase1;
                                Cinematic.Director.GetInstance().BossTheCoreChange1();
                                break;
                            }

                            // Mode 1: the upper pair, turrets 1 and 2, fire missiles, and every
                            // turret's ShotThisTurn is cleared for mode 3 to read.
                            if (_turretMode == 1)
                            {
                                _turret[1].SetMode(CoreTurretState.Missile);
                                _turret[2].SetMode(CoreTurretState.Missile);

                                for (int i = 0; i < 4; ++i)
                                    _turret[i].ShotThisTurn = false;
                            }
                            else if (_turretMode == 2)
                            {
                                // Mode 2 splits the arena at x 1072 and y 208: the turret in the
                                // player's quarter gets Gas and the diagonally opposite one gets
                                // Laser. For example, a player at (1100, 250) makes turret 2 at
                                // (1162, 274) gas and turret 0 at (982, 158.7) fire a laser.
                                float x = GameSetting.CurrentPlayer.RootSprite.Position.X;
                                float y = GameSetting.CurrentPlayer.RootSprite.Position.Y;
                                if (x > 1072.0f)
                                    if (y > 208.0f)
                                    {
                                        _turret[2].SetMode(CoreTurretState.Gas);
                                        _turret[0].SetMode(CoreTurretState.Laser);
                                    }
                                    else
                                    {
                                        _turret[3].SetMode(CoreTurretState.Gas);
                                        _turret[1].SetMode(CoreTurretState.Laser);
                                    }
                                else
                                    if (y > 208.0f)
                                    {
                                        _turret[1].SetMode(CoreTurretState.Gas);
                                        _turret[3].SetMode(CoreTurretState.Laser);
                                    }
                                    else
                                    {
                                        _turret[0].SetMode(CoreTurretState.Gas);
                                        _turret[2].SetMode(CoreTurretState.Laser);
                                    }
                            }
                            else if (_turretMode == 3)
                            {
                                // Mode 3 walks the turrets that have not shot since mode 1. The
                                // first one within 80 units of the player gets Gas, and every
                                // candidate after it gets Energy. Before such a turret is found,
                                // the first candidate gets Energy and later ones get Missile,
                                // because last turns true after the first candidate.
                                bool last = false;
                                bool nearGased = false;
                                for (int i = 0; i < 4; ++i)
                                {
                                    if (!_turret[i].ShotThisTurn)
                                    {
                                        if (!nearGased)
                                        {
                                            Vector3 dist = GameSetting.CurrentPlayer.RootSprite.Position - _turret[i].SpriteRig.Root.Position;
                                            if (dist.Length() <= 80.0f)
                                            {
                                                nearGased = true;
                                                _turret[i].SetMode(CoreTurretState.Gas);
                                            }
                                            else
                                            {
                                                _turret[i].SetMode(last == true ? CoreTurretState.Missile : CoreTurretState.Energy);
                                            }
                                        }
                                        else
                                        {
                                            _turret[i].SetMode(CoreTurretState.Energy);
                                        }

                                        last = true;
                                    }
                                }
                            }

                            // Rounds are 3 s apart and the mode cycles 1, 2, 3, 1: from 3, 3 % 3 =
                            // 0 and adding 1 gives 1; from 1, 1 % 3 + 1 gives 2.
                            _delayTime = 3.0f;
                            _turretMode %= 3;
                            _turretMode += 1;
                        }
                        break;
                    }

                case TheCoreState.ChangePhase1:
                    {
                        // Stops the rise started by ChangePhase1 exactly at z -8; the equality
                        // test below depends on this assignment.
                        if (_spriteRig.Root.ZVelocity > 0.0f &&
                            _spriteRig.Root.Z >= -8.0f)
                        {
                            _spriteRig.Root.Z = -8.0f;
                            _spriteRig.Root.ZVelocity = 0.0f;
                        }
                        // Rotor spark bursts fire as the 5 s timer passes 4 and 2, and a 2 s burst
                        // fires on the frame it passes 0, after which this block no longer runs.
                        if (_delayTime > 0.0f)
                        {
                            float lastDelayTime = _delayTime;
                            _delayTime -= TimeManager.SecondDifference;

                            Vector3 dir = Vector3.Forward;
                            if (_delayTime <= 0.0f)
                            {
                                TimedEmitParticlePool.Instance.Summon("minos_lightning_spark", _laserRoter,
                                    ref dir, 2.0f);
                            }
                            else if (_delayTime <= 2.0f)
                            {
                                if (lastDelayTime > 2.0f)
                                {
                                    TimedEmitParticlePool.Instance.Summon("minos_lightning_spark", _laserRoter,
                                        ref dir, 0.5f);
                                }
                            }
                            else if (_delayTime <= 4.0f)
                            {
                                if (lastDelayTime > 4.0f)
                                {
                                    TimedEmitParticlePool.Instance.Summon("minos_lightning_spark", _laserRoter,
                                        ref dir, 0.5f);
                                }
                            }
                        }

                        // Once the core sits at z -8, the turrets are revived at half health and
                        // Engage begins, with its first round after 1 s in mode 1 (rotor
                        // lightning).
                        if (_spriteRig.Root.Z == -8.0f)
                        {
                            for (int i = 0; i < 4; ++i)
                            {
                                _turret[i].Invulnerable = false;
                                _turret[i].SetHalfHP();
                                _turret[i].RemoveSmoke();
                            }

                            _delayTime = 1.0f;
                            _turretMode = 1;

                            _chargeTime = 0.0f;

                            _state = TheCoreState.Engage;
                            GameSetting.ActiveCamera.TransformToSideScrollingMode(0.5f);
                            InputControlBinder.Enabled = true;
                        }
                        break;
                    }
                case TheCoreState.Engage:
                    {
                        // When the 1.2 s charge set by mode 1 runs out, the rotor spins at π/3
                        // rad/s and three lightning bolts launch 120° apart, at the rotor angle
                        // plus 30°, 150° and 270°.
                        if (_chargeTime > 0.0f)
                        {
                            _chargeTime -= TimeManager.SecondDifference;
                            if (_chargeTime <= 0.0f)
                            {
                                _laserRoter.RelativeRotationZVelocity = MathHelper.Pi / 3.0f;
                                for (int i = 0; i < 3; ++i)
                                {
                                    new CoreLightning(_laserRoter.Position + new Vector3(0.0f, 0.0f, -0.1f),
                                        _laserRoter.RotationZ + MathHelper.Pi * i * 2.0f / 3.0f + MathHelper.Pi / 6.0f);
                                    FlatRedBall.Audio.AudioManager.PlaySound("boss_3_gatherenergy");
                                }
                            }
                        }

                        _delayTime -= TimeManager.SecondDifference;
                        if (_delayTime <= 0.0f)
                        {
                            // With every turret destroyed, the rotor stops and the fight moves to
                            // ChangePhase2 with _delayTime at 0, where it waits for FullCharge;
                            // the AI runs through pauses again.
                            if (CurrentTurretNumber == 0)
                            {
                                _laserRoter.RelativeRotationZVelocity = 0.0f;

                                Director.GetInstance().BossTheCore6();
                                _state = TheCoreState.ChangePhase2;
                                _delayTime = 0.0f;

                                _proceedAIWhenPause = true;
                                break;
                            }

                            // Mode 1 charges the rotor: the laser_charge effect lasts 1.4 s and
                            // the lightning fires after 1.2 s.
                            if (_turretMode == 1)
                            {
                                _chargeTime = 1.2f;
                                TimedEmitParticlePool.Instance.Summon("laser_charge",
                                    ref _laserRoter.Position, 1.4f);
                            }
                            else
                            {
                                // Mode 2 stops the rotor and picks up to two live turrets by their
                                // distance from the player, starting from a 300-unit limit, so a
                                // turret farther away than that is never chosen.
                                _laserRoter.RelativeRotationZVelocity = 0.0f;

                                int minIndex = -1;
                                int minIndex2 = -1;
                                float minDist = 300.0f;
                                float minDist2 = 300.0f;
                                for (int i = 0; i < 4; ++i)
                                {
                                    if (!_turret[i].Destroyed)
                                    {
                                        float dist = (_turret[i].SpriteRig.Root.Position -
                                            GameSetting.CurrentPlayer.RootSprite.Position).Length();
                                        if (dist < minDist)
                                        {
                                            minDist = dist;
                                            minIndex = i;
                                        }
                                        if (dist < minDist2)
                                        {
                                            minDist = minDist2;
                                            minIndex = minIndex2;
                                            minDist2 = dist;
                                            minIndex2 = i;
                                        }
                                    }
                                }

                                // The turret in minIndex fires a laser; the one in minIndex2
                                // alternates through _tmpFlag and takes Laser only when minIndex
                                // picked nothing.
                                if (minIndex >= 0)
                                    _turret[minIndex].SetMode(CoreTurretState.Laser);
                                if (minIndex2 >= 0)
                                {
                                    if (minIndex < 0 && _tmpFlag)
                                    {
                                        _turret[minIndex2].SetMode(CoreTurretState.Laser);
                                        _tmpFlag = false;
                                    }
                                    else
                                    {
                                        _turret[minIndex2].SetMode(CoreTurretState.Energy);
                                        _tmpFlag = true;
                                    }
                                }
                            }

                            // Engage alternates modes 1, 2, 1 with rounds 3.2 s apart, which is
                            // longer than the 1.2 s charge.
                            _turretMode %= 2;
                            _turretMode++;

                            _delayTime = 3.2f;
                        }
                        break;
                    }
                case TheCoreState.ChangePhase2:
                    {
                        // ChangePhase2 has three sub-stages keyed on _delayTime: positive for the
                        // 5 s charge set by FullCharge, zero while waiting for it, and negative
                        // for the rotor spin-up and transformation.
                        if (_delayTime > 0.0f)
                        {
                            // _chargeTime sweeps at 3 per second: it rises from -1 to 0, jumps to
                            // 1 with a charge sound, falls back to 0 and jumps to -1. Its absolute
                            // value therefore falls from 1 to 0 every third of a second, and the
                            // sound plays every two thirds of a second.
                            if (_chargeTime < 0.0f)
                            {
                                _chargeTime += TimeManager.SecondDifference * 3.0f;
                                if (_chargeTime >= 0.0f)
                                {
                                    _chargeTime = 1.0f;
                                    FlatRedBall.Audio.AudioManager.PlaySound("charge");
                                }
                            }
                            else
                            {
                                _chargeTime -= TimeManager.SecondDifference * 3.0f;
                                if (_chargeTime <= 0.0f)
                                {
                                    _chargeTime = -1.0f;
                                }
                            }

                            // Multiply tint scaled by that value; at full strength the red, green
                            // and blue factors are 0.2, 0.36 and 0.6.
                            foreach (Sprite s in _spriteRig.BodySprites)
                            {
                                s.ColorOperation = FlatRedBall.Graphics.ColorOperation.Multiply;
                                s.Red = Math.Abs(_chargeTime) * 0.2f;
                                s.Green = Math.Abs(_chargeTime) * 0.36f;
                                s.Blue = Math.Abs(_chargeTime) * 0.6f;
                            }

                            _laserRoter.ColorOperation = FlatRedBall.Graphics.ColorOperation.Multiply;
                            _laserRoter.Red = Math.Abs(_chargeTime) * 0.2f;
                            _laserRoter.Green = Math.Abs(_chargeTime) * 0.36f;
                            _laserRoter.Blue = Math.Abs(_chargeTime) * 0.6f;

                            _delayTime -= FlatRedBall.TimeManager.SecondDifference;
                            // When the charge ends, the normal texture colours return, the charge
                            // ball is destroyed, and -1 moves the phase to the spin-up stage.
                            if (_delayTime <= 0.0f)
                            {
                                foreach (Sprite s in _spriteRig.BodySprites)
                                {
                                    s.ColorOperation = FlatRedBall.Graphics.ColorOperation.Texture;
                                }

                                _laserRoter.ColorOperation = FlatRedBall.Graphics.ColorOperation.Texture;

                                _chargeBall.Destroy();
                                _delayTime = -1.0f;
                            }

                            // For the first 3 s, while the timer is above 2, the three remaining
                            // charge-ball emitters rise at 10 units per second.
                            if (_delayTime > 2.0f)
                            {
                                _chargeBall.Emitters[0].RelativePosition.Y += 10.0f * TimeManager.SecondDifference;
                                _chargeBall.Emitters[1].RelativePosition.Y += 10.0f * TimeManager.SecondDifference;
                                _chargeBall.Emitters[2].RelativePosition.Y += 10.0f * TimeManager.SecondDifference;
                                break;
                            }
                        }
                        else
                        {
                            if (_delayTime < 0.0f)
                            {
                                // The spin-up only advances while the game is not paused.
                                if (!ProcessManager.Paused)
                                {
                                    if (_laserRoter != null)
                                    {
                                        // The rotor's spin grows by 4 rad/s every second. Starting
                                        // from rest after Engage, it passes 15 after about 3.75 s,
                                        // when the rotor explodes and is removed; later frames
                                        // skip it through the null check.
                                        _laserRoter.RelativeRotationZVelocity += TimeManager.SecondDifference * 4.0f;
                                        if (_laserRoter.RelativeRotationZVelocity > 15.0f)
                                        {
                                            _chargeBall.Destroy();

                                            // The player stays invincible from the explosion until
                                            // the transformation finishes.
                                            GameSetting.CurrentPlayer.Invincible = true;
                                            OnceEmitParticlePool.Instance.Emit(ref _laserRoter.Position, Direction.None, "explosion");
                                            FlatRedBall.Audio.AudioManager.PlaySound("boom");

                                            SpriteManager.RemoveSprite(_laserRoter);
                                            _laserRoter = null;
                                        }
                                    }

                                    // Stops the upward motion started by Dispatch at y 208.
                                    if (_spriteRig.Root.YVelocity > 0.0f &&
                                        _spriteRig.Root.Y >= 208.0f)
                                    {
                                        _spriteRig.Root.YVelocity = 0.0f;
                                        _spriteRig.Root.Y = 208.0f;
                                    }

                                    // Dispatch turned cycling off, so JustCycled marks the end of
                                    // the single ChangeForm run. The rig then loops DetachIdle,
                                    // and Dispatched starts with its first volley after 3 s and
                                    // its first missile after 2 s.
                                    if (_spriteRig.JustCycled && _spriteRig.CurrentChain.Name == "ChangeForm")
                                    {
                                        _spriteRig.SetPose("DetachIdle", 0.0);
                                        _spriteRig.Cycle = true;

                                        _delayTime = 3.0f;
                                        _bombTime = 2.0f;
                                        _turretMode = 1;
                                        _getHitWhenZNotZero = true;

                                        GameSetting.CurrentPlayer.Invincible = false;

                                        _state = TheCoreState.Dispatched;
                                        break;
                                    }
                                    else if (_spriteRig.JustChangedPose)
                                    {
                                        // Pose 3 of the transformation registers the weapons as
                                        // processes. Pose 5 resets health to 3500, shows the
                                        // weapons, places shock fields at both hands and gives
                                        // control back to the player.
                                        if (_spriteRig.CurrentPose == 3)
                                        {
                                            foreach (CoreWeapon w in _weapon)
                                                ProcessManager.AddProcess(w);
                                        }
                                        else if (_spriteRig.CurrentPose == 5)
                                        {
                                            _hp = 3500.0f;
                                            _hpMax = 3500;

                                            foreach (CoreWeapon w in _weapon)
                                                w.Appear();
                                            _shockField = new ShockField[2];
                                            _shockField[0] = new ShockField(
                                                _spriteRig.BodySprites.FindByName("lv5_boss_hand2").Position,
                                                "prime_efield", -1.0f, 20
                                            );
                                            _shockField[1] = new ShockField(
                                                _spriteRig.BodySprites.FindByName("lv5_boss_hand1").Position,
                                                "prime_efield", -1.0f, 20
                                            );

                                            GameSetting.ActiveCamera.TransformToSideScrollingMode(0.5f);
                                            InputControlBinder.Enabled = true;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case TheCoreState.Dispatched:
                    {
                        // Volleys come every 3 s, cycling modes 1, 2, 3: mode 1 fires Scatter,
                        // mode 2 fires Ray, and mode 3 fires Magnet together with Laser or Wave in
                        // turn, chosen by _tmpFlag.
                        _delayTime -= TimeManager.SecondDifference;
                        if (_delayTime <= 0.0f)
                        {
                            if (_turretMode == 1)
                            {
                                _weapon[1].SetFire();
                            }
                            else if (_turretMode == 2)
                            {
                                _weapon[4].SetFire();
                            }
                            else
                            {
                                if (_tmpFlag)
                                {
                                    _weapon[5].SetFire();
                                    _tmpFlag = false;
                                }
                                else
                                {
                                    _weapon[2].SetFire();
                                    _tmpFlag = true;
                                }

                                _weapon[3].SetFire();
                            }

                            _turretMode %= 3;
                            _turretMode++;

                            _delayTime = 3.0f;
                        }

                        // Missiles run on their own timer, first after 2 s and then every 5 s,
                        // independent of the volley cycle.
                        _bombTime -= TimeManager.SecondDifference;
                        if (_bombTime <= 0.0f)
                        {
                            _weapon[0].SetFire();
                            _bombTime = 5.0f;
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        public override void Shock(float lastingTime)
        {
            // Core不接受shock
        }

        /// <summary>
        /// Plays the death sequence that Destroy starts by setting _dieTime to 6, then walks the
        /// player to x 1072, then runs the sinking started by End. The stage is chosen first by
        /// _dieTime above 0, then by _delayTime being positive or negative. Whenever the game is
        /// not paused, the rig is managed here directly.
        /// </summary>
        public override void DeadUpdate()
        {
            if (_dieTime > 0.0f)
            {
                // During the last 4 s the body pulses with the same tint sweep as in ChangePhase2.
                if (_dieTime < 4.0f)
                {
                    if (_chargeTime < 0.0f)
                    {
                        _chargeTime += TimeManager.SecondDifference * 3.0f;
                        if (_chargeTime >= 0.0f)
                        {
                            _chargeTime = 1.0f;
                        }
                    }
                    else
                    {
                        _chargeTime -= TimeManager.SecondDifference * 3.0f;
                        if (_chargeTime <= 0.0f)
                        {
                            _chargeTime = -1.0f;
                        }
                    }

                    foreach (Sprite s in _spriteRig.BodySprites)
                    {
                        s.ColorOperation = FlatRedBall.Graphics.ColorOperation.Multiply;
                        s.Red = Math.Abs(_chargeTime) * 0.2f;
                        s.Green = Math.Abs(_chargeTime) * 0.36f;
                        s.Blue = Math.Abs(_chargeTime) * 0.6f;
                    }
                }

                // Each else-if band fires its event once, on the frame _dieTime crosses it: the
                // camera at 5 s; fast animation, the status UI and the music fade at 4; then the
                // weapons from index 0 at 3 s to index 5 at 1 s, one every 0.4 s; and normal
                // animation speed at 0.5.
                float lastDieTime = _dieTime;
                _dieTime -= TimeManager.SecondDifference;
                if (_dieTime <= 0.0f)
                {
                    // When the countdown ends, the player is turned toward x 1072 and made to run
                    // there, with _delayTime holding the walk time plus one second and _turretMode
                    // the direction. For example, a player at x 972 gives a delta of 100, a 3 s
                    // timer and direction 1, so 2 s at 50 units/s covers the 100 units.
                    float delta = 1072.0f - GameSetting.CurrentPlayer.RootSprite.Position.X;
                    if (GameSetting.CurrentPlayer.FaceDirection == Direction.Left &&
                        delta > 0.0f)
                        GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
                    if (GameSetting.CurrentPlayer.FaceDirection == Direction.Right &&
                        delta < 0.0f)
                        GameSetting.CurrentPlayer.FaceDirection = Direction.Left;

                    GameSetting.CurrentPlayer.EnableFSM = false;
                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Run.GetInstance());

                    _delayTime = (Math.Abs(delta) / 50.0f) + 1.0f;
                    _turretMode = delta < 0.0f ? -1 : 1;

                    foreach (Sprite s in _spriteRig.BodySprites)
                    {
                        s.ColorOperation = FlatRedBall.Graphics.ColorOperation.Texture;
                    }
                }
                else if (_dieTime <= 0.5f)
                {
                    if (lastDieTime > 0.5f)
                    {
                        _spriteRig.AnimationSpeed = 1.0f;
                    }
                }
                else if (_dieTime <= 1.0f)
                {
                    if (lastDieTime > 1.0f)
                    {
                        _weapon[5].Destroy();
                    }
                }
                else if (_dieTime <= 1.4f)
                {
                    if (lastDieTime > 1.4f)
                    {
                        _weapon[4].Destroy();
                    }
                }
                else if (_dieTime <= 1.8f)
                {
                    if (lastDieTime > 1.8f)
                    {
                        _weapon[3].Destroy();
                    }
                }
                else if (_dieTime <= 2.2f)
                {
                    if (lastDieTime > 2.2f)
                    {
                        _weapon[2].Destroy();
                    }
                }
                else if (_dieTime <= 2.6f)
                {
                    if (lastDieTime > 2.6f)
                    {
                        _weapon[1].Destroy();

                        // The data cube reward with id 26 is granted once per profile, and the
                        // profile is saved immediately.
                        if (!GameSetting.CurrentProfile.AcquiredData.Contains(26))
                        {
                            GameSetting.CurrentProfile.AcquiredData.Add(26);
                            GameMenuUI.GetInstance().AcquireDataCube(DataCubeType.MinosCore);

                            ProfileManager.SaveProfile(GameSetting.CurrentProfile);

                            FlatRedBall.Audio.AudioManager.PlaySound("success");
                        }
                    }
                }
                else if (_dieTime <= 3.0f)
                {
                    if (lastDieTime > 3.0f)
                    {
                        _weapon[0].Destroy();
                    }
                }
                else if (_dieTime <= 4.0f)
                {
                    if (lastDieTime > 4.0f)
                    {
                        _spriteRig.AnimationSpeed = 30.0f;
                        BossStatusUI.GetInstance().BossDie();

                        GameSetting.CurrentScreen.FadeOffMusic();
                    }
                }
                else if (_dieTime <= 5.0f)
                {
                    if (lastDieTime > 5.0f)
                    {
                        GameSetting.ActiveCamera.TargetingTransform(new Vector3(1072.0f, 200.0f, 160.0f), Vector3.Zero, 1.0f, false);
                    }
                }
            }
            else if (_delayTime > 0.0f)
            {
                // The player's speed is forced only while more than 1 s remains, and the run and
                // fall states are switched to match whether the player is on the ground.
                if (_delayTime > 1.0f)
                    GameSetting.CurrentPlayer.RootSprite.Velocity.X = 50 * _turretMode;

                if (!GameSetting.CurrentPlayer.IsOnGround && GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Run.GetInstance()))
                {
                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
                }
                else if (GameSetting.CurrentPlayer.IsOnGround && GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Fall.GetInstance()))
                {
                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Run.GetInstance());
                }

                // In the last second the player is stopped and made to stand once grounded.
                if (_delayTime <= 1.0f)
                {
                    if (GameSetting.CurrentPlayer.IsOnGround && !(GameSetting.CurrentPlayer.FSM.CurrentState is State_Stand))
                    {
                        GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
                        GameSetting.CurrentPlayer.RootSprite.XVelocity = 0.0f;
                    }
                }

                // When the walk ends, input returns and the LastShot dialog opens with CoreEnding
                // as its callback.
                _delayTime -= TimeManager.SecondDifference;
                if (_delayTime <= 0.0f)
                {
                    _delayTime = 0.0f;

                    InputControlBinder.Enabled = true;
                    DialogBoxUI.GetInstance().Show("LastShot", Director.GetInstance().CoreEnding);
                }
            }
            else if (_delayTime < 0.0f)
            {
                // Sinking branch after End: the root stops exactly at z -60, a charge effect is
                // placed 32 units below it, and the charge sound repeats every 0.25 s until
                // GoToCinematic moves the root off -60.
                if (_spriteRig.Root.ZVelocity < 0.0f &&
                    _spriteRig.Root.Z <= -60.0f)
                {
                    _spriteRig.Root.ZVelocity = 0.0f;
                    _spriteRig.Root.Z = -60.0f;

                    Vector3 pos = _spriteRig.Root.Position + new Vector3(0.0f, -32.0f, 0.0f);
                    TimedEmitParticlePool.Instance.Summon("minos_charge_1", ref pos, -1.0f);
                }

                if (_spriteRig.Root.Z == -60.0f)
                {
                    _soundTime -= TimeManager.SecondDifference;
                    if (_soundTime <= 0.0f)
                    {
                        _soundTime = 0.25f;
                        FlatRedBall.Audio.AudioManager.PlaySound("charge");
                    }
                }
            }
            if (!ProcessManager.Paused)
                _spriteRig.Manage();
        }

        /// <summary>
        /// Begins the death sequence rather than removing the core. It turns off player input and
        /// side scrolling, resets the player's firing and sets the player standing or falling, and
        /// disables pausing. It also destroys the shock fields if pose 5 created them, stops the
        /// weapons, and hands control to DeadUpdate through _dieTime of 6.
        /// </summary>
        public override void Destroy()
        {
            InputControlBinder.Enabled = false;

            GameSetting.ActiveCamera.SideScrollingMode = false;
            GameSetting.ActiveCamera.DoNotTurnOnSideScrolling = true;

            GameSetting.CurrentPlayer.ResetFire();
            if (GameSetting.CurrentPlayer.IsOnGround)
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
            else
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());

            ProcessManager.DoNotPause();

            _destroyed = true;
            if (_shockField != null)
            {
                _shockField[0].Destroy();
                _shockField[1].Destroy();
            }

            foreach (CoreWeapon w in _weapon)
                w.Stop();

            _dieTime = 6.0f;

            // The core stops taking bullet hits and normal enemy spawning resumes.
            BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
            EnemyFactory.GetInstance().ReturnToNormalEnemySpawn();

            // check achievements
            if (Achievement.Data[7].CurrentCount < 5 &&
                !Achievement.Save.BlasterKillMinos &&
                !GameSetting.SCEasyBoss && !GameSetting.AchNotBlasterBossOnly)
            {
                // Achievement 7 is notified at most once per save, guarded by its save flag, and
                // only while its count is below 5 and both GameSetting flags are false.
                Achievement.Save.BlasterKillMinos = true;
                Achievement.Notify(7, 1);
            }
            // Achievement 13 is counted on every kill until its count reaches 1000.
            if (Achievement.Data[13].CurrentCount < 1000)
                Achievement.Notify(13, 1);
        }
    }
}

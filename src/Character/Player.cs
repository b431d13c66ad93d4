/*
 * Implements the player character as a sprite-rig object driven each frame by a state machine, and
 * handles the input, shooting, damage and lighting effects that sit around that machine. Update
 * runs the mercy-invincibility blink and gravity, then the current state, then grenade charging,
 * special-move and fire input. It then aims the shoulder and neck joints, fires any queued shot,
 * and animates the dark mask, the critical-damage blur and the charge particles. Armor textures,
 * maximum HP and unlocked abilities come from the profile in the constructor and OnRegister. Later
 * events (light out/in, flash, critical damage, armor upgrade, suit changes) change that shared
 * state while the game runs.
 */
using System;
using System.Linq;
using FlatRedBall.Graphics.Animation;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Math;
using Microsoft.Xna.Framework; 
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Input;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Graphics;
using Trashman.Common;
using Trashman.Weapons;
using Trashman.Items;
using Trashman.UI;
using Microsoft.Xna.Framework.Graphics;
using X10.Trashman.AssetLoader.Content.EMX.ONC;
using FlatRedBall.Graphics.Particle;
using Trashman.AssetLoader.Prototype;
using Trashman.ParticleEffects;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using FlatRedBall.Graphics.PostProcessing;
using Trashman.Profile;
using Microsoft.Xna.Framework.Input;
using X10.FRB;

namespace Trashman.Character
{
    /// <summary>
    /// 玩家操控的角色類別。104.11.12
    /// </summary>
    public class Player : SpriteRigObject
    {
        #region Constant
        /// <summary>
        /// 玩家受傷後，短暫無敵的時間
        /// </summary>
        private const float _immortalLastingTime = 1.5f;
        #endregion

        #region Variable
        #region FSM
        /// <summary>
        /// 玩家使用的狀態機
        /// </summary>
        private StateMachine<Player> _fsm;
        /// <summary>
        /// 玩家狀態機，玩家狀態機對象。
        /// </summary>
        public StateMachine<Player> FSM { get { return _fsm; } }
        #endregion

        #region Direction Variable
        /// <summary>
        /// 前一個面對的方向。
        /// </summary>
        private Direction _lastFaceDirection;
        /// <summary>
        /// 玩家面對的方向。
        /// </summary>
        public Direction FaceDirection {
            // The setter is ignored while _lockFaceDirectionForThisFrame is set. Update sets that
            // flag just before entering the grenade state and clears it at its very end, so facing
            // changes made during that one frame are dropped.
            get { return _faceDirection; }
            set { if (!_lockFaceDirectionForThisFrame) _faceDirection = (value); }
        }
        /// <summary>
        /// 移動的方向
        /// </summary>
        private Direction _moveDirection;
        /// <summary>
        /// 玩家的移動方向。101.01.19
        /// </summary>
        public Direction MoveDirection
        {
            // Update recomputes this each frame from vertical movement and facing, so values set
            // from outside last only until the next Update.
            get { return _moveDirection; }
            set { _moveDirection = value; }
        }
        /// <summary>
        /// 射擊的方向
        /// </summary>
        private float _fireDirection;
        /// <summary>
        /// 玩家射擊的方向。101.06.28
        /// </summary>
        public float FireDirection 
        { 
            // Angle in radians in world space. Update and the aim methods mirror it to Pi minus
            // the angle when the rig is flipped (InvertZ) before rotating the shoulder; the
            // unmirrored value is what Weapon.Fire receives.
            get { return _fireDirection; }
            set { _fireDirection = value; }
        }
        #endregion

        #region Sprite Variable
        /// <summary>
        /// Rig joints looked up by name in OnRegister. Their RelativeRotationZ is overwritten while
        /// _fireDelay is positive so the arm and head follow the fire angle.
        /// </summary>
        private Sprite _shoulder;
        private Sprite _head;
        /// <summary>
        /// Root velocity and acceleration captured by OnPause and written back by OnResume, unless
        /// the Valkyl state is active. That state keeps running during the pause and is replaced on
        /// resume instead.
        /// </summary>
        private Vector3 _savedVelo;
        private Vector3 _savedAcc;
        #endregion

        #region Control Variable
        /// <summary>
        /// 玩家的上一次y座標，用來分析玩家朝上跟朝下。
        /// </summary>
        private float _lastYPos;
        /// <summary>
        /// 由於是用動畫控制是否可以射擊，因此我要讓動畫完成，到指定的影格才能進行射擊動作。這變數開始計時，當到指定時間時可以進行射擊。
        /// 射擊間隔也是使用這變數。
        /// </summary>
        private float _fireDelay;
        /// <summary>
        /// 在FSM起效的那個frame裡面鎖定方向轉換。
        /// </summary>
        private bool _lockFaceDirectionForThisFrame;
        /// <summary>
        /// LastPosition for level collision
        /// </summary>
        private Vector3 _lastPos;
        /// <summary>
        /// 射擊時，手臂的角度修正值
        /// </summary>
        private float _fireAngleOffset;
        /// <summary>
        /// 射擊時，頭的角度修正值
        /// </summary>
        private float _headOffset;
        /// <summary>
        /// 射擊計時
        /// </summary>
        private int _toFire;
        #endregion

        #region Weapon Variable
        /// <summary>
        /// 玩家使用的上次武器，用來做裝備解除後的自動裝備。
        /// </summary>
        private Weapon _lastWeapon;
        /// <summary>
        /// 玩家持有的武器
        /// </summary>
        private Weapon _weapons;
        /// <summary>
        /// 玩家所持有的武器。
        /// 若是Null則是什麼都沒有拿。
        /// </summary>
        public Weapon Weapon
        {
            get { return _weapons; }
        }
        #endregion

        #region Status Variable
        /// <summary>
        /// Set by both damage methods. Nothing in this class clears it, so outside code reads and
        /// resets it through JustDamage.
        /// </summary>
        private bool _justDamage;
        /// <summary>
        /// 狀態旗標
        /// </summary>
        private bool _isImmortal;
        /// <summary>
        /// When true, ReceivedDamage returns at once. ReceivedDamageWOImmortal does not check it.
        /// </summary>
        private bool _invincible;
        /// <summary>
        /// Seconds of mercy invincibility left. ReceivedDamage only subtracts HP while this is at
        /// or below zero, and sets it to _immortalLastingTime after a hit that is not fatal.
        /// </summary>
        private float _immortalTime;
        /// <summary>
        /// Countdown to the next blink toggle. It starts at zero, so the first ImmortalUpdate after
        /// a hit toggles at once, then every 0.05 seconds.
        /// </summary>
        private float _immortalBlinkTime;
        private float _knockBackTime;
        private float _knockBackSpeed;
        private bool _immortalBlink;

        /// <summary>
        /// HP can go above zero only up to _hpMax through UseRepairKit and UpgradeArmor. The damage
        /// paths clamp it to 0 on death or set it to 1 on a Valkyl revive.
        /// </summary>
        private int _hp;
        /// <summary>
        /// Special gauge kept between 0 and 100. Damage taken is added to it and GainSP adds to it;
        /// exactly 100 enables the SpecialMove input.
        /// </summary>
        private int _sp;
        private int _hpMax;

        /// <summary>
        /// Suit and ability flags. The constructor derives the prototype and dark suits and air
        /// dash from the profile; _destroyer is set by OnRegister or ChangetoDestroyer and doubles
        /// all incoming damage.
        /// </summary>
        private bool _prototypeSuit;
        private bool _darkSuit;
        private bool _airDash;
        private bool _destroyer;

        private bool _secondJump;
        private bool _dashed;

        /// <summary>
        /// Chooses which inventory item gates grenade input, through the (ItemType) cast, and which
        /// charge emitters play.
        /// </summary>
        private GrenadeType _grenadeType;

        /// <summary>
        /// 是否啟動FSM
        /// </summary>
        private bool _enableFSM;
        /// <summary>
        /// When false, Update skips grenade, special-move and fire input entirely.
        /// </summary>
        private bool _canReceiveInput;
        #endregion

        #region Defend Effect
        /// <summary>
        /// 玩家受傷而爆炸的特效
        /// </summary>
        private EmitterList _damagedEffect;
        #endregion

        #region Armor Variable
        /// <summary>
        /// Indexed by armor number. This class reads index 1 (prototype), 6 (ArchCannon) and
        /// whatever GameSetting.ArmorType or the suit flags pick in OnRegister; it must be filled
        /// before OnRegister runs.
        /// </summary>
        public static Texture2D[] ArmorTexture;
        /// <summary>
        /// Full-screen darkening sprite attached to the rig root. Its Alpha and AlphaRate are
        /// driven by the light-out, light-in and flash timers in Update.
        /// </summary>
        private SpriteRig _armorMask;
        private Sprite _darkMask;
        /// <summary>
        /// 光罩專屬的Layer，用來之後調整用的。
        /// </summary>
        private Layer _maskLayer;
        /// <summary>
        /// 燈光熄滅的時間
        /// </summary>
        private float _lightOutTime;
        /// <summary>
        /// 閃光時間
        /// </summary>
        private float _flashTime;
        /// <summary>
        /// 不需要被回覆光明的燈
        /// </summary>
        private SpriteList _lightSprite;
        #endregion

        #region Critical Damage
        /// <summary>
        /// Radial blur used by the critical-damage pulse. It is only assigned by
        /// EventCriticalDamage, and Update reads it only while _criticalDamaged is true.
        /// </summary>
        private RadialBlur _blur;
        private bool _criticalDamaged;
        private bool _blurLengthIncrese;
        private float _blurGap;
        #endregion

        #region Additional FX Variable
        /// <summary>
        /// Emitters whose positions are treated as offsets from the player. Update adds the root
        /// position before emitting and subtracts it afterwards.
        /// </summary>
        private EmitterList _empCharge;
        private EmitterList _heCharge;
        private EmitterList _empReady;
        private EmitterList _heReady;
        /// <summary>
        /// Particles spawned by the charge emitters. Update shifts them by the player's per-frame
        /// movement so they stay attached while charging.
        /// </summary>
        private SpriteList _chargeSprite;
        /// <summary>
        /// Seconds the grenade key has been held in dash mode. Charge particles start above 0.2 and
        /// the ready effect and ToDash start at 2.
        /// </summary>
        private float _chargeTime;
        private float _chargeSoundTime;
        #endregion
        #endregion

        #region Property
        /// <summary>
        /// Read and written by the states, for example to limit air moves; this class never changes
        /// them itself.
        /// </summary>
        public bool Dashed {
            get { return _dashed; }
            set { _dashed = value; }
        }

        public bool SecondJump {
            get { return _secondJump; }
            set { _secondJump = value; }
        }

        public bool JustDamage
        {
            get { return _justDamage; }
            set { _justDamage = value; }
        }

        public int HP
        {
            get { return _hp; }
        }

        public int HPMax {
            get { return _hpMax; }
            set { _hpMax = value; }
        }

        public int SP {
            get { return _sp; }
        }

        public GrenadeType GrenadeType {
            get { return _grenadeType; }
            set { _grenadeType = value; }
        }

        public float MoveablePlatformYVelocity
        {
            get { return _moveablePlatformYvelocity; }
        }

        public float FireDelay
        {
            get { return _fireDelay; }
        }

        /// <summary>
        /// Turning the machine off while it is on calls Disable on the current state first, so that
        /// state can undo its effects. Turning it back on does not re-enter any state.
        /// </summary>
        public bool EnableFSM {
            set {
                if (_enableFSM && !value && _fsm.CurrentState != null) {
                    _fsm.CurrentState.Disable(this);    
                }
                _enableFSM = value; 
            }
        }

        public float FireAngleOffset {
            get { return _fireAngleOffset; }
            set { _fireAngleOffset = value; }
        }

        public float HeadOffset {
            get { return _headOffset; }
            set { _headOffset = value; }
        }

        public bool CanReceiveInput {
            get { return _canReceiveInput; }
            set { _canReceiveInput = value; }
        }

        /// <summary>
        /// Null when no weapon is equipped.
        /// </summary>
        public Sprite WeaponSprite
        {
            get
            {
                if (_weapons != null)
                    return _weapons.Sprite;
                else
                    return null;
            }
        }

        /// <summary>
        /// True only after a light-out sequence has fully finished: the mask stays visible and the
        /// timer has been zeroed. During a transition, and after light-in hides the mask, it is
        /// false.
        /// </summary>
        public bool BlackOut
        {
            get { return _darkMask.Visible && _lightOutTime == 0; }
        }

        public Layer MaskLayer {
            get { return _maskLayer; }
        }

        public bool PrototypeSuit {
            get { return _prototypeSuit; }
            set { _prototypeSuit = value; }
        }

        public bool DarkSuit {
            get { return _darkSuit; }
        }

        public bool Destroyer {
            get { return _destroyer; }
        }

        public bool AirDash {
            get { return _airDash; }
        }

        public bool CriticalDamaged {
            get { return _criticalDamaged; }
        }

        /// <summary>
        /// read dash.
        /// </summary>
        public bool ToDash {
            // Becomes true once the grenade key has been held for 2 seconds in dash mode; the same
            // threshold switches Update to the ready particles and the charge_full sound.
            get { return _chargeTime >= 2f; }
        }
        #endregion

        #region Action
        public Vector3 LastPos
        {
            get { return _lastPos; }
        }

        /// <summary>
        /// Returns _isImmortal, which stays true from a hit until the invincibility timer ends and
        /// ImmortalUpdate restores normal colors.
        /// </summary>
        public bool ImmotalBlink
        {
            get { return _isImmortal; }
        }

        public bool Invincible {
            get { return _invincible; }
            set { _invincible = value; }
        }

        /// <summary>
        /// Template rig that every Player clones in its constructor, so it must be assigned before
        /// the first Player is created.
        /// </summary>
        public static FlatRedBall.ManagedSpriteGroups.SpriteRig PrototypeRig;
        #endregion

        #region Init
        /// <summary>
        /// Builds stats from the profile; nothing is shown on screen until OnRegister. The
        /// profile's Score must hold at least five entries.
        /// </summary>
        public Player(UserProfile profile) {
            _immortalBlink = true;
            _grenadeType = GrenadeType.HE;
            _enableFSM = true;
            _canReceiveInput = true;

            _fsm = new StateMachine<Player>(this);

            // The hard-coded polygon size (4.3 by 8) is passed to SetCollisionPolygon.
            _spriteRig = Player.PrototypeRig.Clone();
            SetCollisionPolygon(4.3f, 8f);

            _damagedEffect = new Emitterares_critical_damaged().GetEmitterList("PlayScreen");

            // Armor level 2 means the prototype suit, worth +20 maximum HP.
            _prototypeSuit = (profile.ArmorLevel == 2);
            _hpMax = 100;
            if (_prototypeSuit)
                _hpMax += 20;
            if (profile.AcquiredData.Contains((int)AcquiredDataType.Max_Hp_1))
                _hpMax += 10;
            if (profile.AcquiredData.Contains((int)AcquiredDataType.Max_Hp_2))
                _hpMax += 10;
            if (profile.AcquiredData.Contains((int)AcquiredDataType.Max_Hp_3))
                _hpMax += 10;

            //check score
            int score = 0;
            // Averages the five scores, raising each one below 4000 to 4000 first. Example: 9000,
            // 9500, 10000, 8000, 3000 counts as 9000+9500+10000+8000+4000 = 40500, and 40500 / 5 =
            // 8100. That grants +10 and +20 and +20 but not air dash. The thresholds are separate
            // ifs, so every bonus at or below the average is added.
            for (int i = 0; i < 5; ++i) {
                score += (profile.Score[i] < 4000) ? 4000 : profile.Score[i];
            }
            score /= 5;
            if (score >= 9000)
                _airDash = true;
            if (score >= 8000)
                _hpMax += 10;
            if (score >= 7000)
                _hpMax += 20;
            if (score >= 5000)
                _hpMax += 20;

            // The dark suit needs an average strictly above 9800. It also implies air dash, since
            // 9800 is already past the 9000 threshold.
            if (score > 9800)
                _darkSuit = true;

            // HP starts full, SP starts empty, and the player faces right.
            _hp = _hpMax;
            _sp = 0;
            _faceDirection = Direction.Right;

            _lightSprite = new SpriteList();

            // The dark mask is scaled large (180 by 90) so it covers the view around the player;
            // OnRegister attaches it to the rig and hides it.
            _darkMask = new Sprite();
            _darkMask.Texture = FlatRedBallServices.Load<Texture2D>("Content/LVL/GRP/lightout_mask", "PlayScreen");
            _darkMask.ScaleX = 180;
            _darkMask.ScaleY = 90;

            _chargeSprite = new SpriteList();
            _empCharge = new Emitteremp_charge().GetEmitterList("PlayScreen");
            _empReady = new Emitteremp_ready().GetEmitterList("PlayScreen");
            _heCharge = new Emitterhe_charge().GetEmitterList("PlayScreen");
            _heReady = new Emitterhe_ready().GetEmitterList("PlayScreen");
        }

        /// <summary>
        /// Must run before the first Update. It puts the machine in the stand state, applies armor
        /// textures, creates the mask layer and finds the joints that Update and the aim methods
        /// rotate.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            _fsm.ChangeState(State_Stand.GetInstance());
            _spriteRig.AnimationSpeed = 1;
            _spriteRig.Animate = true;
            // Hides the root sprite; only the body sprites and attachments draw.
            _spriteRig.Root.Visible = false;
            _collideWithLevel = true;

            foreach (Sprite s in _spriteRig.BodySprites) {
                // With Add, a sprite's Red/Green/Blue values are added to its texture color. 0
                // leaves it unchanged and HighLightColor's 0.8 makes it glow during the blink.
                s.ColorOperation = ColorOperation.Add;
            }

            int armor;

            // Armor 0 in the settings means "pick from the suit": dark prototype gives 3,
            // prototype gives 1, otherwise 0 (keep the template's texture). Any nonzero setting is
            // used as is.
            armor = (GameSetting.ArmorType == 0) ? (_prototypeSuit ? (_darkSuit ? 3 : 1) : 0) : GameSetting.ArmorType;
            // Equipping the ArchCannon forces armor 6 and destroyer mode, and writes 6 back to the
            // settings.
            if (GameSetting.CurrentProfile.EquipedWeapon == WeaponType.ArchCannon) {
                _destroyer = true;
                armor = 6;
                GameSetting.ArmorType = 6;
            }
            // Default weapon given back by the no-argument ChangeToNormalSuit if nothing else was
            // saved.
            _lastWeapon = ZytronBlaster.GetInstance();

            // Every animation frame gets the texture too, not just the sprite. Otherwise the next
            // frame change would bring the old texture back.
            if (armor != 0) {
                Texture2D newTexture = ArmorTexture[armor];
                foreach (Sprite s in _spriteRig.BodySprites) {
                    s.Texture = newTexture;
                    foreach (FlatRedBall.Graphics.Animation.AnimationChain p in s.AnimationChains) {
                        foreach (FlatRedBall.Graphics.Animation.AnimationFrame a in p) {
                            a.Texture = newTexture;
                        }
                    }
                }
            }
            // The mask lives on its own layer moved to the back of the layer order.
            _maskLayer = SpriteManager.AddLayer();
            SpriteManager.MoveToBack(_maskLayer);
            SpriteManager.AddSprite(_darkMask);
            SpriteManager.AddToLayer(_darkMask, _maskLayer);

            // ParentRotationChangesPosition is false so the Pi rotation around Y used for turning
            // does not swing the mask's 2.5 offset to another place.
            _darkMask.AttachTo(_spriteRig.Root, false);
            _darkMask.RelativePosition = new Vector3(0, 2.5f, 0);
            _darkMask.Alpha = 0.95f;
            _darkMask.ParentRotationChangesPosition = false;
            _darkMask.Visible = false;

            _shoulder = _spriteRig.Joints.FindByName("R_shoulder_j"); //find us the shoulder so we can rotate this for shooting.
            _head = _spriteRig.Joints.FindByName("neck_j");

            // -1 means no shot is queued; Update only counts down values of 0 or more.
            _toFire = -1;
            _lightOutTime = 0;
        }

        /// <summary>
        /// Freezes the rig, saving its motion for OnResume, unless the Valkyl state is running.
        /// That state keeps playing through PausedUpdate. Colors are reset so a blink highlight is
        /// not left showing.
        /// </summary>
        public override void OnPause()
        {
            if (!_fsm.CurrentState.Equals(State_Valkyl.GetInstance()))
            {
                _spriteRig.Animate = false;
                _savedVelo = _spriteRig.Root.Velocity;
                _savedAcc = _spriteRig.Root.Acceleration;
                _spriteRig.Root.Velocity = Vector3.Zero;
                _spriteRig.Root.Acceleration = Vector3.Zero;
            }
            NormalColor();
            base.OnPause();
        }

        /// <summary>
        /// After a Valkyl pause the state is replaced by stand or fall depending on _hoverState,
        /// and no saved motion is restored because none was saved.
        /// </summary>
        public override void OnResume()
        {
            _spriteRig.Animate = true;
            if (_fsm.CurrentState.Equals(State_Valkyl.GetInstance()))
            {
                if (_hoverState == HoverState.None)
                    _fsm.ChangeState(State_Stand.GetInstance());
                else
                    _fsm.ChangeState(State_Fall.GetInstance());
            }
            else
            {
                _spriteRig.Root.Velocity = _savedVelo;
                _spriteRig.Root.Acceleration = _savedAcc;
            }

            base.OnResume();
        }

        /// <summary>
        /// Removes the mask and its layer and unmounts the weapon; the mask must still be
        /// registered from OnRegister.
        /// </summary>
        public override void OnRemove()
        {
            SpriteManager.RemoveSprite(_darkMask);
            SpriteManager.RemoveLayer(_maskLayer);
            UnEquipWeapon();
            base.OnRemove();
        }
        #endregion

        #region Update
        /// <summary>
        /// Horizontal velocity is zeroed first, so the states and the moving-platform term must set
        /// it again in every frame.
        /// </summary>
        public override void Update()
        {
            ImmortalUpdate();
            _spriteRig.Root.XVelocity = 0f;
            // Gravity applies while airborne or not colliding. With air dash unlocked it is
            // skipped during the roll state, which keeps the current Y acceleration instead.
            if (!CheckLevelCollision() || !_isOnGround)
            {
                if (_enableFSM) {
                    if (!_airDash || _fsm.CurrentState.Name != "roll")
                        RootSprite.YAcceleration = GameSetting.GlobalGravity;
                }
            }

            // Knockback moves X directly rather than through velocity. Example: KnockBack(-1, 30)
            // gives -30 units per second for 0.2 seconds, about 6 units left.
            if (_knockBackTime > 0)
            {
                _knockBackTime -= TimeManager.SecondDifference;
                _spriteRig.Root.Position.X += _knockBackSpeed * TimeManager.SecondDifference;

            }

            if (_enableFSM)
                _fsm.Update();

            // Clears any charge in progress while input is globally disabled, so a held key cannot
            // release a grenade later.
            if (!InputControlBinder.Enabled) {
                _chargeTime = 0;
                _chargeSoundTime = 0;
            }

            if (GameSetting.ActiveCamera.SideScrollingMode && _canReceiveInput)
            {
                // Grenade input only counts while at least one item of the current grenade type is
                // in the inventory; otherwise the charge is dropped.
                if (Inventory.GetInstance().GetItemAmount((ItemType)_grenadeType) > 0)
                {
                    // Dash mode charges while the key is held and throws on release. Any charge
                    // time above zero throws, and ToDash tells the grenade state whether the
                    // 2-second level was reached. Normal mode throws on the press.
                    if (GameSetting.CurrentProfile.Dash) { //dash
                        if (InputControlBinder.KeyHold(TrashmanControl.Grenade)) {
                            _chargeTime += TimeManager.SecondDifference;
                        }
                        else {
                            if (_chargeTime > 0) {
                                _lockFaceDirectionForThisFrame = true;
                                _fsm.ChangeState(State_Grenade.GetInstance());
                            }
                            _chargeTime = 0;
                            _chargeSoundTime = 0;
                        }
                    }
                    else if (InputControlBinder.KeyPushed(TrashmanControl.Grenade)) { //normal
                        _lockFaceDirectionForThisFrame = true;
                        _fsm.ChangeState(State_Grenade.GetInstance());
                    }
                }
                else {
                    _chargeTime = 0;
                    _chargeSoundTime = 0;
                }

                // The special move needs a full gauge. It pauses the game with UseValkyl as the
                // callback, which switches to the Valkyl state that PausedUpdate keeps running.
                if (InputControlBinder.KeyPushed(TrashmanControl.SpecialMove) &&
                    (_sp == 100) && !GameSetting.FoundCarrion)
                {
                    ProcessManager.Pause(UseValkyl);
                }
                else if (_weapons != null)
                {
                    // The right stick counts as fire once its magnitude passes 0.5.
                    if (InputControlBinder.KeyHold(TrashmanControl.Fire) ||
                        InputControlBinder.RightStickMagnitude() > 0.5)
                    {
                        // From an idle chain the shot waits 2 updates, giving the fire pose time
                        // to start; otherwise 0, which fires in this same Update.
                        _toFire = (_spriteRig.CurrentChain.Name.Contains("_idle")) ? 2 : 0;

                        if (_fsm.CurrentState is State_Run)
                        {
                            // While running, the legs keep their cycle: only an idle run chain is
                            // swapped to "run" at the same animation time.
                            if (_spriteRig.CurrentChain.Name.Contains("_idle")) //fix for mutiple joy stick diraction control
                                _spriteRig.SetPose("run", _spriteRig.TimeFromStartOfAnimation); //need transition, not exact transition
                        }
                        else if (_weapons.Ready)
                        {
                            // Other states play their "<state>_fire" chain once from the start,
                            // but only when the weapon reports Ready.
                            _spriteRig.Cycle = false;
                            _spriteRig.SetPose(_fsm.CurrentState.Name + "_fire", 0);
                        }
                        // Holding fire keeps restarting this countdown, so the aim pose lasts
                        // until FireActionDelay after the key is released.
                        _fireDelay = _weapons.FireActionDelay;
                    }
                    else if (_spriteRig.JustCycled && _spriteRig.CurrentChain.Name.Contains("_fire") && !(_fsm.CurrentState is State_Run))
                    {
                        _spriteRig.Cycle = true;
                        _spriteRig.SetPose(_fsm.CurrentState.Name, 0);
                    }
                }
            }

            // When the aim countdown runs out, running switches to "run_idle" at the same time
            // offset, and other states blend into "<state>_idle" over 0.1 seconds.
            if (_fireDelay > 0 && _weapons != null)
            {
                _fireDelay -= TimeManager.SecondDifference;
                if (_fireDelay <= 0)
                {
                    _spriteRig.Cycle = true;
                    if (_fsm.CurrentState.Equals(State_Run.GetInstance()))
                        _spriteRig.SetPose("run_idle", _spriteRig.TimeFromStartOfAnimation);
                    else
                        _spriteRig.Transition(_fsm.CurrentState.Name + "_idle", 0.1f);
                }
            }

            _spriteRig.Manage();
            // Platform velocity is added after Manage so it rides on top of whatever the state
            // set.
            _spriteRig.Root.XVelocity += _moveablePlatformXvelocity; // Process Moving Platform Action
            // YVelocity is clamped from below to GameSetting.MaxPlayerFallVelo.
            if (_spriteRig.Root.YVelocity < GameSetting.MaxPlayerFallVelo)
                _spriteRig.Root.YVelocity = GameSetting.MaxPlayerFallVelo;

            //Check is change side
            Direction oldDir = _lastFaceDirection;
            // Turning mirrors the rig by toggling InvertZ and rotating the root half a turn around
            // Y.
            if (_lastFaceDirection != _faceDirection)
            {
                _lastFaceDirection = _faceDirection;
                _spriteRig.InvertZ = !_spriteRig.InvertZ;
                _spriteRig.Root.RotationY += MathHelper.Pi;
            }

            if (_fireDelay > 0)
            {
                // Mirrors the angle when flipped and wraps it once into (-Pi, Pi]. Example: -0.5
                // while flipped becomes Pi+0.5, then 0.5-Pi, about -2.64. The head turns a third
                // as far as the arm.
                float fireDir = (_spriteRig.InvertZ) ? (MathHelper.Pi - _fireDirection) : _fireDirection;
                if (_fsm.CurrentState is State_Run)
                {
                    State_Run runState = _fsm.CurrentState as State_Run;
                    // Back-fire while running points the arm the opposite way by adding Pi before
                    // wrapping.
                    if (runState.BackFire)
                        fireDir += MathHelper.Pi;
                }
                if (fireDir > MathHelper.Pi)
                    fireDir -= MathHelper.TwoPi;
                _shoulder.RelativeRotationZ = fireDir + _fireAngleOffset;
                _head.RelativeRotationZ = fireDir / 3 + _headOffset;
            }

            // Counts a queued shot down once per Update. If facing changed this frame, the count
            // restarts at 2 so the shot leaves after the flip has settled.
            if (_toFire >= 0 && _weapons != null)
            {
                --_toFire;
                if (_toFire <= 0)
                {
                    if(_faceDirection!=oldDir)
                        _toFire=2;
                    else {
                        _toFire = -1;
                        _weapons.Fire(_fireDirection);
                    }
                }
            }

            // Combines vertical movement since the last frame with facing. Any facing other than
            // Left counts as right for the diagonals.
            if (_spriteRig.Root.Y < _lastYPos)
                _moveDirection = (_faceDirection == Direction.Left) ? Direction.DownLeft : Direction.DownRight;
            else if (_spriteRig.Root.Y > _lastYPos)
                _moveDirection = (_faceDirection == Direction.Left) ? Direction.UpLeft : Direction.UpRight;
            else
                _moveDirection = _faceDirection;

            _lastYPos = _spriteRig.Root.Y;

            // At 30 HP or less, the damage emitters follow the player, 2 units nearer in Z, and
            // emit on their timers every frame.
            if (_hp <= 30) {
                for (int i = 0; i < _damagedEffect.Count; i++) {
                    Emitter e = _damagedEffect[i];
                    e.Position.X = _spriteRig.Root.Position.X;
                    e.Position.Y = _spriteRig.Root.Position.Y;
                    e.Position.Z = _spriteRig.Root.Position.Z + 2;
                    e.TimedEmit();
                }
            }

            #region Light Out
            // Light out counts 0.5 down to 0, and the branches are tested from the lowest time up.
            // From 0.5 to 0.45 the mask fades from 1 at -1/s. At 0.45 to 0.4 it flickers to 0.2
            // with lights at 0.8. At 0.4 to 0.3 it is dark (mask 1, lights 0). From 0.3 the mask
            // fades at -2.5/s while the lights rise. At 0 the mask rests at 0.8 and the light
            // sprites are hidden.
            if (_lightOutTime > 0) {
                _lightOutTime -= TimeManager.SecondDifference;
                if (_lightOutTime <= 0) {
                    _lightOutTime = 0;
                    _darkMask.Alpha = 0.8f;
                    _darkMask.AlphaRate = 0f;

                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.Visible = false;
                        s.Alpha = 0f;
                        s.AlphaRate = 0f;
                    }
                }
                else if (_lightOutTime <= 0.3f) {
                    _darkMask.AlphaRate = -2.5f;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.AlphaRate = 2.5f;
                    }
                }
                else if (_lightOutTime <= 0.4f) {
                    _darkMask.Alpha = 1f;
                    _darkMask.AlphaRate = 0f;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.Alpha = 0;
                        s.AlphaRate =
                         0f;

                    }
                }
                else if (_lightOutTime <= 0.45f) {
                    _darkMask.Alpha = 0.2f;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.Alpha = 0.8f;
                    }
                }
            }
            else if (_lightOutTime < 0) {
                _lightOutTime += TimeManager.SecondDifference;
                if (_lightOutTime >= 0) {
                    _lightOutTime = 0;
                    _darkMask.Alpha = 0f;
                    _darkMask.AlphaRate = 0f;
                    _darkMask.Visible = false;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.Alpha = 1f;
                        s.AlphaRate = 0f;
                    }
                    AudioManager.PlaySound("electirc_on");
                }
                else if (_lightOutTime >= -0.3f) {
                    _darkMask.AlphaRate = 2.5f;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.AlphaRate = -2.5f;
                    }
                }
                else if (_lightOutTime >= -0.4f) {
                    _darkMask.Alpha = 0f;
                    _darkMask.AlphaRate = 0f;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.Alpha = 1f;
                        s.AlphaRate =
                         0f;

                    }
                }
                else if (_lightOutTime >= -0.45f) {
                    _darkMask.Alpha = 0.8f;
                    for (int i = 0; i < _lightSprite.Count; i++) {
                        Sprite s = _lightSprite[i];

                        s.Alpha = 0.2f;
                    }
                }
            }
            #endregion

            #region Flash
            // Flash starts the mask at 0.5 rising by 0.3/duration, so it reaches 0.8 just as the
            // timer ends; the value is then pinned at 0.8 to absorb frame overshoot.
            if (_flashTime > 0) {
                _flashTime -= TimeManager.SecondDifference;
                if (_flashTime <= 0) {
                    _darkMask.Alpha = 0.8f;
                    _darkMask.AlphaRate = 0f;
                }
            }
            #endregion

            #region Critical Damage Blur
            // The pulse grows the blur length at 80 per second until it passes 30 (about 0.4 s),
            // shrinks it at the same rate to 0, and waits 0.9 seconds before growing again. It
            // repeats until UpgradeArmor clears the flag.
            if (_criticalDamaged) {
                if (_blurLengthIncrese) {
                    _blur.Length += TimeManager.SecondDifference * 80;
                    if (_blur.Length > 30) {
                        _blurLengthIncrese = false;
                    }
                }
                else {
                    if (_blur.Length > 0) {
                        _blur.Length -= TimeManager.SecondDifference * 80;
                        if (_blur.Length <= 0)
                            _blurGap = 0.9f;
                    }
                    else {
                        _blurGap -= TimeManager.SecondDifference;
                        if (_blurGap <= 0) {
                            _blurLengthIncrese = true;
                        }
                    }
                }
            }
            #endregion

            // _lastPos still holds last frame's position here; it is updated only at the end of
            // Update.
            Vector3 deltaPos = _spriteRig.Root.Position - _lastPos;

            for (int i = 0; i < _chargeSprite.Count; i++) {
                Sprite s = _chargeSprite[i];
                s.Position += deltaPos;
            }
            #region Grenade Charge
            // Charge effects begin after 0.2 seconds of holding. The sound timer was zeroed on
            // release, so the first charge sound plays at once.
            if (_chargeTime > 0.2f) {
                _chargeSoundTime -= TimeManager.SecondDifference;

                if (_grenadeType == GrenadeType.HE) {
                    for (int i = 0; i < _heCharge.Count; i++) {
                        Emitter e = _heCharge[i];
                        // Adding then subtracting the same vector keeps the emitter's stored
                        // offset unchanged while emitting at the player's position.
                        e.Position += _spriteRig.Root.Position + new Vector3(0, 0, 2);
                        e.TimedEmit(_chargeSprite);
                        e.Position -= _spriteRig.Root.Position + new Vector3(0, 0, 2);
                    }
                }
                else {
                    for (int i = 0; i < _empCharge.Count; i++) {
                        Emitter e = _empCharge[i];
                        e.Position += _spriteRig.Root.Position + new Vector3(0, 0, 2);
                        e.TimedEmit(_chargeSprite);
                        e.Position -= _spriteRig.Root.Position + new Vector3(0, 0, 2);
                    }
                }
                // Past 2 seconds the ready emitters join the charge ones and charge_full repeats
                // every 0.2 s; before that, "charge" repeats every 0.25 s.
                if (_chargeTime > 2f) {
                    if (_grenadeType == GrenadeType.HE) {
                        for (int i = 0; i < _heReady.Count; i++) {
                            Emitter e = _heReady[i];
                            e.Position += _spriteRig.Root.Position + new Vector3(0, 0, 2);
                            e.TimedEmit(_chargeSprite);
                            e.Position -= _spriteRig.Root.Position + new Vector3(0, 0, 2);
                        }
                    }
                    else {
                        for (int i = 0; i < _empReady.Count; i++) {
                            Emitter e = _empReady[i];
                            e.Position += _spriteRig.Root.Position + new Vector3(0, 0, 2);
                            e.TimedEmit(_chargeSprite);
                            e.Position -= _spriteRig.Root.Position + new Vector3(0, 0, 2);
                        }
                    }
                    if (_chargeSoundTime <= 0) {
                        _chargeSoundTime = 0.2f;
                        AudioManager.PlaySound("charge_full");
                    }
                }
                else {
                    if (_chargeSoundTime <= 0) {
                        _chargeSoundTime = 0.25f;
                        AudioManager.PlaySound("charge");
                    }
                }
            }
            #endregion

            // Saved for the next frame's charge-sprite shift and for LastPos level-collision use.
            // The facing lock is released here.
            _lastPos = _spriteRig.Root.Position;
            _lockFaceDirectionForThisFrame = false;
        }
        #endregion

        #region Pause Update
        /// <summary>
        /// During a pause only the Valkyl state's logic advances, though the rig still animates.
        /// _lastYPos follows the root so the first Update afterward does not read movement made
        /// while paused.
        /// </summary>
        public override void PausedUpdate()
        {
            if (_fsm.CurrentState.Equals(State_Valkyl.GetInstance())) //code only unpause update status
                _fsm.Update();
            _spriteRig.Manage();
            _lastYPos = _spriteRig.Root.Y;
        }
        #endregion

        #region Attack
        /// <summary>
        /// Scripted shot: the pose and aim are set at once, and the shot is queued so Update fires
        /// it on its second pass with the facing unchanged. Nothing happens without a weapon.
        /// </summary>
        public void FireWeapon(float angle) { 
            if (_weapons != null) {
                _toFire = 2;
                _fireDelay = _weapons.FireActionDelay;

                _spriteRig.SetPose(_fsm.CurrentState.Name + "_fire", 0);
                _spriteRig.Cycle = false;
                _fireDirection = angle;
                float fireDir = (_spriteRig.InvertZ) ? (MathHelper.Pi - _fireDirection) : _fireDirection;
                if (fireDir > MathHelper.Pi)
                    fireDir -= MathHelper.TwoPi;
                _shoulder.RelativeRotationZ = fireDir + _fireAngleOffset;
                _head.RelativeRotationZ = fireDir / 3 + _headOffset;
            }
        }

        /// <summary>
        /// Same pose and aim as FireWeapon but no shot is queued. aimTime is used as the aim
        /// countdown, after which Update returns the rig to idle.
        /// </summary>
        public void AimWeapon(float angle, float aimTime) {
            if (_weapons != null) {
                _fireDelay = aimTime; //no shot

                _spriteRig.SetPose(_fsm.CurrentState.Name + "_fire", 0);
                _spriteRig.Cycle = false;
                _fireDirection = angle;
                float fireDir = (_spriteRig.InvertZ) ? (MathHelper.Pi - _fireDirection) : _fireDirection;
                if (fireDir > MathHelper.Pi)
                    fireDir -= MathHelper.TwoPi;
                _shoulder.RelativeRotationZ = fireDir + _fireAngleOffset;
                _head.RelativeRotationZ = fireDir / 3 + _headOffset;
            }
        }
        #endregion

        #region Protection
        public void DrainSP() {
            _sp = 0;
        }

        /// <summary>
        /// Adds only while below 100 and clamps at 100. Example: 95 plus 10 becomes 100 and emits
        /// the ready particle, and later gains are ignored.
        /// </summary>
        public void GainSP(int value) {
            if (_sp < 100) {
                _sp += value;
                if (_sp >= 100) {
                    _sp = 100;
                    OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "ares_valkyl_ready");
                }
            }
        }
        #endregion

        #region Weapon
        /// <summary>
        /// Retextures the body sprites of GameSetting.CurrentPlayer's rig with armor 6, including
        /// every animation frame. It then swaps to the ArchCannon and updates the status UI,
        /// profile and menu.
        /// </summary>
        public void ChangetoDestroyer() {
            _destroyer = true;

            foreach (Sprite s in GameSetting.CurrentPlayer.SpriteRig.BodySprites) {
                s.Texture = ArmorTexture[6];
                foreach (FlatRedBall.Graphics.Animation.AnimationChain p in s.AnimationChains) {
                    foreach (FlatRedBall.Graphics.Animation.AnimationFrame a in p) {
                        a.Texture = ArmorTexture[6];
                    }
                }
            } 

            // The current weapon, if any, is saved before unequipping so the no-argument
            // ChangeToNormalSuit() can give it back.
            if (_weapons != null)
                _lastWeapon = _weapons;
            UnEquipWeapon();
            EquipWeapon(ArchCannon.GetInstance());
            StatusUI.GetInstance().WeaponType = WeaponType.ArchCannon;

            GameSetting.CurrentProfile.EquipedWeapon = WeaponType.ArchCannon;
            GameMenuUI.GetInstance().SetWeapon(WeaponType.ArchCannon);
        }

        /// <summary>
        /// Gives back the weapon saved by ChangetoDestroyer, or the blaster default from
        /// OnRegister.
        /// </summary>
        public void ChangeToNormalSuit() {
            ChangeToNormalSuit(_lastWeapon);
        }

        /// <summary>
        /// toEquip must not be null, since EquipWeapon calls Mount on it. Armor setting 0 lets
        /// OnRegister derive the texture next time; the current textures are not changed here.
        /// </summary>
        public void ChangeToNormalSuit(Weapon toEquip) {
            _destroyer = false;
            GameSetting.ArmorType = 0;
            UnEquipWeapon();
            EquipWeapon(toEquip);
            StatusUI.GetInstance().WeaponType = toEquip.WeaponType;

            GameSetting.CurrentProfile.EquipedWeapon = toEquip.WeaponType;
            GameMenuUI.GetInstance().SetWeapon(toEquip.WeaponType);
        }
        #endregion

        #region Damaged
        /// <summary>
        /// Clamped to _hpMax only from above; a negative restoreValue would lower HP without a
        /// floor.
        /// </summary>
        public void UseRepairKit(int restoreValue) {
            _hp += restoreValue;
            if (_hp > _hpMax) _hp = _hpMax;
        }

        /// <summary>
        /// Order matters. Destroyer doubling happens before the zero check, and boss-damage
        /// tracking records the doubled value before easy mode cuts it. Example: 25 becomes 50
        /// recorded, and easy mode applies (int)(50*0.4) = 20.
        /// </summary>
        public void ReceivedDamage(int damage) {
            if (_destroyer)
                damage *= 2;

            if (damage == 0 || _invincible)
                return;
            // These flags are set even when the hit lands inside the mercy window, so the blink
            // continues until the timer expires.
            _isImmortal = true;
            _immortalBlink = true;

            if (_immortalTime <= 0) {
                if(BossStatusUI.GetInstance().Boss!=null) {
                    GameSetting.SCDamageFromBoss+=damage;
                    if (GameSetting.CurrentProfile.EasyMode) {
                        damage = (int)(damage * 0.4f);
                    }
                }
                ComboCounter.GetInstance().Break();
                InputControlBinder.Vibrate(0.5f, 0.5f, 1f);
                _hp -= damage;
                StatusUI.GetInstance().Damage();
                _justDamage = true;
                // With the Valkyl_By_Dead upgrade and a full gauge, a fatal hit leaves 1 HP and
                // spends the gauge. Damage is zeroed so the SP gain below adds nothing. Otherwise
                // HP is 0 and the method returns without sound or mercy time.
                if (_hp <= 0) {
                    if (GameSetting.CurrentProfile.AcquiredData.Contains((int)AcquiredDataType.Valkyl_By_Dead) &&
                        _sp == 100)
                    {
                        OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "ares_valkyl_ready");
                        _hp = 1;
                        _sp = 0;
                        damage = 0; //code for SP add
                    } 
                    else {
                        _hp = 0;
                        return;
                    }
                }
                // SP grows by the damage actually taken after easy-mode scaling, capped at 100.
                _sp += damage;
                if (_sp > 100)
                    _sp = 100;

                AudioManager.PlaySound("hurt");
                _spriteRig.Root.YVelocity = 0;

                _immortalTime = _immortalLastingTime;
            }
        }

        /// <summary>
        /// Same accounting and revive rule as ReceivedDamage, but with no invincible or zero check,
        /// no mercy window, and no vertical stop.
        /// </summary>
        public void ReceivedDamageWOImmortal(int damage) {
            if (_destroyer)
                damage *= 2;

            if (BossStatusUI.GetInstance().Boss != null) {
                GameSetting.SCDamageFromBoss += damage;
                if (GameSetting.CurrentProfile.EasyMode) {
                    damage = (int)(damage * 0.4f);
                }
            }
            ComboCounter.GetInstance().Break();
            InputControlBinder.Vibrate(0.5f, 0.5f, 1f);
            _hp -= damage;
            StatusUI.GetInstance().Damage();
            _justDamage = true;
            if (_hp <= 0) {
                if (GameSetting.CurrentProfile.AcquiredData.Contains((int)AcquiredDataType.Valkyl_By_Dead) &&
                _sp == 100)
                {
                    OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "ares_valkyl_ready");
                    _hp = 1;
                    _sp = 0;
                    damage = 0; //code for SP add
                } else {
                    _hp = 0;
                    return;
                }
            }
            _sp += damage;
            if (_sp > 100)
                _sp = 100;

            AudioManager.PlaySound("hurt");
        }

        /// <summary>
        /// direction is expected as a sign (for example -1 or 1) multiplied by force to give units
        /// per second; Update applies it for 0.2 seconds.
        /// </summary>
        public void KnockBack(int direction, float force)
        {
            _knockBackTime = 0.2f;
            _knockBackSpeed = direction * force;
        }

        /// <summary>
        /// Calling it again while already dying does nothing, so the die state is entered only
        /// once.
        /// </summary>
        public override void Destroy()
        {
            if (_fsm.CurrentState.Equals(State_Die.GetInstance()))
                return;

            _hp = 0;
            _fsm.ChangeState(State_Die.GetInstance());
        }
        #endregion

        #region Equip
        /// <summary>
        /// Mounts on the rig's weapon_socket_j joint. The previous weapon is not unmounted here;
        /// both callers in this class call UnEquipWeapon first.
        /// </summary>
        public void EquipWeapon(Weapon weapon)
        {
            _weapons = weapon;
            weapon.Mount(_spriteRig.Joints.FindByName("weapon_socket_j"));
        }

        public void UnEquipWeapon()
        {
            if (_weapons != null)
            {
                _weapons.UnMount();
                _weapons = null;
            }
        }

        /// <summary>
        /// Zeroing the countdown skips Update's return-to-idle step, which runs only when a
        /// positive countdown crosses zero.
        /// </summary>
        public void ResetFire() {
            _fireDelay = 0;
        }

        #endregion

        /// <summary>
        /// Called first in Update. It toggles between highlight and normal color every 0.05 s
        /// during mercy time, then restores normal color once when the window ends.
        /// </summary>
        private void ImmortalUpdate()
        {
            if (_immortalTime > 0)
            {
                _immortalTime -= TimeManager.SecondDifference;
                _immortalBlinkTime -= TimeManager.SecondDifference;
                if (_immortalBlinkTime <= 0)
                {
                    _immortalBlink = !_immortalBlink;
                    _immortalBlinkTime = 0.05f;
                }

                if (_immortalBlink)
                    HighLightColor();
                else
                    NormalColor();
            }
            else if (_isImmortal)
            {
                NormalColor();
                _isImmortal = false;
            }
        }

        /// <summary>
        /// Body sprites use Add, so 0 means untinted; the weapon sprite is reset the same way.
        /// </summary>
        private void NormalColor()
        {
            foreach (Sprite s in _spriteRig.BodySprites) {
                s.Red = 0; s.Blue = 0; s.Green = 0;
            }
            if (_weapons != null) {
                _weapons.Sprite.Red = 0; _weapons.Sprite.Blue = 0; _weapons.Sprite.Green = 0;
            }
        }

        private void HighLightColor()
        {
            foreach (Sprite s in _spriteRig.BodySprites) {
                s.Red = 0.8f; s.Blue = 0.8f; s.Green = 0.8f;
            }
            if (_weapons != null) {
                _weapons.Sprite.Red = 0.8f; _weapons.Sprite.Blue = 0.8f; _weapons.Sprite.Green = 0.8f;
            }
        }

        #region Valkyl
        /// <summary>
        /// 玩家使用valkyl的callback
        /// </summary>
        private void UseValkyl(object sender, EventArgs e)
        {
            _fsm.ChangeState(State_Valkyl.GetInstance());
        }
        #endregion

        #region Light Events
        /// <summary>
        /// Starts the 0.5-second light-out sequence. A SpriteList in args[0] becomes the set of
        /// lights that fade in against the dark; with no argument the held list is emptied.
        /// </summary>
        public void EventLightOut(object sender, params object[] args) {
            _darkMask.AlphaRate = -1;
            _darkMask.Alpha = 1f;
            _lightOutTime = 0.5f;
            _darkMask.Visible = true;
            if (args.Length > 0) {
                _lightSprite = (args[0] as SpriteList);
                foreach (Sprite s in _lightSprite) {
                    s.Alpha = 0f;
                    s.AlphaRate = 1f;
                }
            }
            else {
                _lightSprite.Clear();
            }
        }

        /// <summary>
        /// Starts the light-in sequence at -0.5. The given lights start visible and full and fade
        /// out as the mask lifts; the mask itself becomes invisible when the timer reaches 0.
        /// </summary>
        public void EventLightIn(object sender, params object[] args) {
            _darkMask.AlphaRate = 1;
            _darkMask.Alpha = 0;
            _lightOutTime = -0.5f;
            if (args.Length > 0) {
                _lightSprite = (args[0] as SpriteList);
                foreach (Sprite s in _lightSprite) {
                    s.Visible = true;
                    s.Alpha = 1f;
                    s.AlphaRate = -1f;
                }
            }
            else {
                _lightSprite.Clear();
            }
        }
        #endregion

        #region Critical Damage Events
        /// <summary>
        /// Enables the radial blur pulse and drops HP to exactly 2.
        /// </summary>
        public void EventCriticalDamage() {
            _blur = PostProcessingControl.EnablePostProcessing("RadialBlur") as RadialBlur;
            _criticalDamaged = true;
            _blurLengthIncrese = true;
            _blur.Length = 0f;
            _hp = 2;
        }

        /// <summary>
        /// Ends the pulse and switches to the prototype texture (index 1) on every frame. It grants
        /// +20 maximum HP with a full heal, stores armor level 2 in the profile, and writes a fixed
        /// checkpoint before saving the inventory and profile.
        /// </summary>
        public void UpgradeArmor() {
            PostProcessingControl.DisableAllPostProcessing();
            _criticalDamaged = false;
            foreach (Sprite s in _spriteRig.BodySprites) {
                s.Texture = ArmorTexture[1];
                foreach (FlatRedBall.Graphics.Animation.AnimationChain p in s.AnimationChains) {
                    foreach (FlatRedBall.Graphics.Animation.AnimationFrame a in p) {
                        a.Texture = ArmorTexture[1];
                    }
                }
            }

            _hpMax+=20;
            _hp = _hpMax;
            _prototypeSuit = true;
            GameSetting.ArmorType = 0;
            GameSetting.CurrentProfile.ArmorLevel = 2;
            GameSetting.LastCheckPoint = new Vector3(1760, 740, 0);
            GameSetting.CheckPointRoom = new Rectangle(1688, 700, 144, 80);
            GameSetting.CheckPointRoomCreateLeftWall = false;
            GameSetting.CheckPointRoomCreateRightWall = false;
            GameSetting.CheckPointPlayerZOffset = 102.0f;
            GameSetting.CheckPointLightOut = false;
            GameSetting.CheckPointCriticalDamaged = false;
            GameSetting.CheckPointPlayerFaceLeft = false;
            Inventory.GetInstance().SaveCheckPoint();
            ProfileManager.SaveProfile(GameSetting.CurrentProfile);
            GameMenuUI.GetInstance().RefreshMenuItemList();
        }
        #endregion

        #region 閃光
        /// <summary>
        /// duration must be positive, because it divides the alpha rate.
        /// </summary>
        public void Flash(float duration) {
            _darkMask.AlphaRate = 0.3f / duration;
            _flashTime = duration;
            _darkMask.Alpha = 0.5f;
        }
        #endregion

        /// <summary>
        /// Light-out counts as active only while the mask is both visible and not fully
        /// transparent.
        /// </summary>
        public void SavePlayerCheckPoint() {
            GameSetting.CheckPointLightOut = (_darkMask.Alpha != 0f && _darkMask.Visible);
            GameSetting.CheckPointCriticalDamaged = _criticalDamaged;
            GameSetting.CheckPointPlayerFaceLeft = (_faceDirection == Direction.Left);
        }
    }
}

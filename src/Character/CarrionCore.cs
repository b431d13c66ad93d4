/*
 * Drives the Carrion boss fight by turning high-level combo actions into a queue of movement and
 * effect messages, then playing them one per animation cycle on the boss's sprite rig. Each frame,
 * Update triggers pose-keyed sounds and advances the message queue through an Idle, Processed and
 * Delayed state machine. It also spawns attacks, bullets and enemies on specific animation poses,
 * and reshapes the boss's collision polygon to match the current chain and pose. Position is
 * tracked as a move slot from 0 to the limit, each slot 104 units apart, and mapped to world X for
 * both the rig root and collision. Combos always end with an EndCombo marker that sets EndCombo
 * back to true, which tells the caller when the next combo may be started.
 */
using System;
using System.Collections.Generic;

using Trashman.Common;
using Trashman.Cinematic;
using Trashman.Animation;
using Trashman.Collision;
using Trashman.ParticleEffects;

using FlatRedBall.Audio;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using X10.FRB;

using Microsoft.Xna.Framework;

namespace Trashman.Character
{
    /// <summary>
    /// Owns the per-frame behaviour of one Carrion instance: the message queue, the current move
    /// slot, the collision polygon and the list of enemies it spawned. The instance is passed to
    /// CarrionCameraController.GetInstance on every update, so the camera controller is always
    /// looked up with this core as its key.
    /// </summary>
    public class CarrionCore
    {
        #region Field

        /// <summary>
        /// Highest valid move slot index. Slots run from 0 to this value inclusive, giving five
        /// positions. Movement steps never push the slot above it (the right-hand moves check "less
        /// than" before adding).
        /// </summary>
        private const int _moveSlotLimit = 4;
        /// <summary>
        /// World-unit distance between neighbouring move slots. GetActualPositionFromMoveSlot
        /// multiplies a slot index by this value, and GetProperAttackMoveslot uses half of it (52)
        /// as the width of each slot's catch range.
        /// </summary>
        private const float _moveDistance = 104f;
        /// <summary>
        /// Hit points taken from the player at each of the three damage poses of the Swellow chain,
        /// so a full swallow costs 30 HP.
        /// </summary>
        private const int _swellowDamage = 10;

        /// <summary>
        /// The boss entity whose sprite rig, facing, HP and damage flags every method here reads
        /// and writes.
        /// </summary>
        private Carrion _carrion;

        /// <summary>
        /// The message being executed now. AnimationUpdate branches on its runtime type (movement
        /// or effect); null means nothing is queued and AnimationUpdate does nothing.
        /// </summary>
        private CarrionMessage _currentMessage;
        /// <summary>
        /// The message that finished most recently. An effect's onCompleteProcess is called with
        /// this once its timer runs out, because by then _currentMessage has already moved on.
        /// </summary>
        private CarrionMessage _lastMessage;
        
        /// <summary>
        /// First-in-first-out queue of pending messages. ReceiveMessage appends to the end and
        /// FetchCurrentMessage removes from index 0.
        /// </summary>
        private List<CarrionMessage> _messageQueue;

        /// <summary>
        /// Set once, by the last step of the opening combo, and exposed through OpeningSceneEnd.
        /// </summary>
        private bool _openingSceneEnd;
        /// <summary>
        /// Seconds left in a movement's post-animation pause while the status is Delayed, counted
        /// down by TimeManager.SecondDifference each frame.
        /// </summary>
        private float _animationDelayRemainTime;
        /// <summary>
        /// Current slot index, 0 to _moveSlotLimit in normal movement. Changed by movement
        /// completion, by the ProcessComboAction overloads and by the opening handlers.
        /// </summary>
        private int _moveSlot = 0;
        /// <summary>
        /// Slot used to derive _firstMoveSlotPosition. The constructor overwrites this initial
        /// value with 3 before anything reads it.
        /// </summary>
        private int _initialMoveSlot = 2;
        /// <summary>
        /// World position of the rig root at start, (3528, 400). That equals the root position for
        /// slot 3 facing left.
        /// </summary>
        private Vector3 _initialRootPosition;
        /// <summary>
        /// World position of slot 0, derived in the constructor. Every other slot's position is
        /// this plus slot times 104 on X.
        /// </summary>
        private Vector3 _firstMoveSlotPosition;

        /// <summary>
        /// Seconds remaining for the effect message now playing. Only meaningful while
        /// _isEffectPlaying is true.
        /// </summary>
        private float _effectTimeRemain;
        /// <summary>
        /// While true, AnimationUpdate only counts down the effect timer and returns early, so
        /// queued movement messages wait until the effect ends.
        /// </summary>
        private bool _isEffectPlaying;

        /// <summary>
        /// Tweener used to carry the player out of the boss's mouth at the end of the Swellow
        /// chain. It is updated every frame in Update.
        /// </summary>
        private PlayerTweener _playerTweener;
        /// <summary>
        /// State of the movement-message state machine in AnimationUpdate. Idle starts the
        /// message's animation, Processed waits for the chain to finish, and Delayed waits out
        /// MovementEndDelayTime.
        /// </summary>
        private CarrionAnimationCoreStatus _carrionAnimationCoreStatus;
        /// <summary>
        /// Flame particle summoned at pose 5 of the Laser_attack chain; it is replaced each time
        /// the laser fires.
        /// </summary>
        public TimedEmitParticle _laser;
        /// <summary>
        /// Enemies spawned during the Spawn_enemy chain that are still alive. AutoDestroySpawnEnemy
        /// removes and destroys those that have landed low enough.
        /// </summary>
        private List<Enemy> _carrionSpawnEnemy;
        /// <summary>
        /// Scratch list reused by AutoDestroySpawnEnemy. It collects enemies to remove so that
        /// _carrionSpawnEnemy is not modified while it is being enumerated.
        /// </summary>
        private List<Enemy> _deletedSpawnEnemy;
        /// <summary>
        /// Latch so the tail-attack rubbish is emitted only once per pass through pose 4. It is
        /// cleared again at pose 6.
        /// </summary>
        private bool _tailTrashEmitted = false;

        /// <summary>
        /// Combo most recently started by ProcessComboAction. BoundingPolygonUpdate and
        /// AttackUpdate switch some behaviour on whether it is None or one of the Kamikaze
        /// variants.
        /// </summary>
        private CarrionComboAction _currentCombo = CarrionComboAction.None;
        /// <summary>
        /// False from the moment a combo starts until its trailing EndCombo message is reached. The
        /// public EndCombo property lets the caller wait before issuing the next combo.
        /// </summary>
        private bool _endCombo = true;

        /// <summary>
        /// World position the collision polygon is placed at. The polygon's points are relative to
        /// this location.
        /// </summary>
        private Vector3 _carrionBoundingPolygonRelLocation;
        /// <summary>
        /// Collision polygon whose points are rewritten per movement type, chain and pose. Its
        /// Position is only applied when it is read through CarrionBoundingPolygon.
        /// </summary>
        private Polygon _carrionBoundingPolygon;

        #endregion

        #region Properties

        public int MoveSlot
        {
            get { return _moveSlot; }
        }

        public int MoveSlotLimit
        {
            get { return _moveSlotLimit; }
        }

        public float MoveDistance
        {
            get { return _moveDistance; }
        }

        public bool OpeningSceneEnd
        {
            get { return _openingSceneEnd; }
        }

        public bool EndCombo
        {
            get { return _endCombo; }
        }

        public PlayerTweener CarrionCorePlayerTweener
        {
            get { return _playerTweener; }
        }

        /// <summary>
        /// Reading this property moves the polygon to _carrionBoundingPolygonRelLocation before
        /// returning it. Any Position set on the returned object directly is therefore overwritten
        /// on the next read.
        /// </summary>
        public Polygon CarrionBoundingPolygon
        {
            get 
            {
                _carrionBoundingPolygon.Position = _carrionBoundingPolygonRelLocation;
                return _carrionBoundingPolygon; 
            }
            set { _carrionBoundingPolygon = value; }
        }

        public Vector3 CarrionBoundingPolygonRelLocation
        {
            set { _carrionBoundingPolygonRelLocation = value; }
            get { return _carrionBoundingPolygonRelLocation; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Sets up slot geometry, lists and a placeholder polygon, then starts the opening combo
        /// straight away, so a new core already has messages queued. The initialPresetCombo
        /// argument is not read here.
        /// </summary>
        public CarrionCore(Carrion carrion, bool initialPresetCombo)
        {
            _carrion = carrion;
            _messageQueue = new List<CarrionMessage>();

            // Overrides the field's initial value of 2 before it is used in the slot geometry
            // below.
            _initialMoveSlot = 3;
            _moveSlot = _initialMoveSlot;
            _initialRootPosition = new Vector3(3528f, 400f, 0f);
            // Slot 0 sits 2.5 slot widths left of the root: 3528 - (3 - 0.5) * 104 = 3268. So slot
            // 3 is at X 3580, and the root at 3528 is 52 left of it, matching the left-facing
            // offset in GetCarrionRootPositionFromMoveSlot.
            _firstMoveSlotPosition = _initialRootPosition - new Vector3((_initialMoveSlot - 0.5f) * _moveDistance, 0f, 0f);
            // Body damage stays off during the opening. OpeningEndRiseLeft turns it on once the
            // boss has risen.
            _carrion.EnableBodyDamage = false;

            _playerTweener = new PlayerTweener();

            _carrionSpawnEnemy = new List<Enemy>();
            _deletedSpawnEnemy = new List<Enemy>();

            _carrionBoundingPolygon = new Polygon();
            // A 2 by 1 placeholder rectangle. Every movement and combo replaces these points
            // before they matter. The first point is repeated at the end to close the shape, as in
            // every point list in this class.
            _carrionBoundingPolygon.Points = new Point[] {   new Point(-1f, 0f),
                                                             new Point(1f, 0f),
                                                             new Point(1f, -1f),
                                                             new Point(-1f, -1f),
                                                             new Point(-1f, 0f)
            };

            // The state machine must start Idle so the first fetched movement message starts its
            // animation on the first update.
            _carrionAnimationCoreStatus = CarrionAnimationCoreStatus.Idle;
            // Starts the opening sequence from slot 0 facing left, with no explosion effect in
            // front of it. This sets _moveSlot to 0, queues the opening messages and makes the
            // first one current.
            ProcessComboActionWOEffect(CarrionComboAction.Opening, 0 , Common.Direction.Left);
        }

        #endregion

        #region Method

        /// <summary>
        /// Pops the head of the queue. On an empty queue it returns null, which leaves
        /// AnimationUpdate with nothing to run.
        /// </summary>
        private CarrionMessage FetchCurrentMessage()
        {
            CarrionMessage result;

            if (_messageQueue.Count > 0)
            {
                result = _messageQueue[0];
                _messageQueue.RemoveAt(0);
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Appends without any check, so duplicate or null entries are queued as given. A null
        /// entry becomes current like any other and simply stops the state machine until something
        /// else sets _currentMessage.
        /// </summary>
        public void ReceiveMessage(CarrionMessage message)
        {
            _messageQueue.Add(message);
        }

        /// <summary>
        /// Per-frame entry point. Sounds and animation run before attacks and collision, so attack
        /// and polygon checks see the pose and message selected in this same frame.
        /// </summary>
        public void Update()
        {
            SoundUpdate();
            AnimationUpdate();
            AttackUpdate();

            // Runs after AttackUpdate and AnimationUpdate, so the polygon reflects the newest
            // chain and pose, overriding what CarrionCorePlayAnimation set when the movement
            // began.
            BoundingPolygonUpdate();

            _playerTweener.Update();

            // The camera controller is fetched with this core each frame and updated last, after
            // the polygon and tweens have moved.
            CarrionCameraController.GetInstance(this).Update();
        }

        /// <summary>
        /// Treats the rig's JustCycled flag as the end of a one-shot chain.
        /// CarrionCorePlayAnimation turns cycling off before each movement, and this is what the
        /// Processed state waits on.
        /// </summary>
        private bool CarrionCurrentAnimationEnd()
        {
            bool result;

            result = _carrion.SpriteRig.JustCycled;

            return result;
        }

        /// <summary>
        /// Starts one movement: places the rig root for the movement's start slot and facing, plays
        /// its sound, plays the chain named by the message from timeInSecondInChain at the
        /// message's speed, and sets the matching collision shape. The slot itself is not changed
        /// here; EndAnimationMovementProceed does that when the chain ends.
        /// </summary>
        private void CarrionCorePlayAnimation(CarrionMovementMessage msg, float timeInSecondInChain)
        {
            CarrionMovementType type = msg.MovementType;
            Vector3 emitPosition = Vector3.Zero;

            switch (type)
            {
                case CarrionMovementType.Idle:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, _carrion.FaceDirection);
                    break;
                case CarrionMovementType.MoveLeft:                    
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    _carrion.Face(Direction.Left);

                    AudioManager.PlaySound("boss_2_rise");
                    break;
                case CarrionMovementType.MoveRight:                    
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    _carrion.Face(Direction.Right);

                    AudioManager.PlaySound("boss_2_rise");
                    break;
                case CarrionMovementType.SubMergeLeft:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    _carrion.Face(Direction.Left);

                    AudioManager.PlaySound("boss2_move");
                    break;
                case CarrionMovementType.SubMergeRight:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    _carrion.Face(Direction.Right);

                    AudioManager.PlaySound("boss2_move");
                    break;
                // A left cross starts two slots to the left of the current slot, facing right.
                // From slot 3 the root goes to slot 1's X 3372 plus 52, which is 3424.
                case CarrionMovementType.CrossLeft:                    
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot - 2, Direction.Right);
                    _carrion.Face(Direction.Right);

                    AudioManager.PlaySound("boss_2_rise");
                    break;
                // A right cross starts one slot to the right, at its right-facing offset, but the
                // boss then faces left. From slot 3 that is slot 4's X 3684 plus 52, which is
                // 3736.
                case CarrionMovementType.CrossRight:                    
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot + 1, Direction.Right);
                    _carrion.Face(Direction.Left);

                    AudioManager.PlaySound("boss_2_rise");
                    break;
                case CarrionMovementType.RiseLeft:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    _carrion.Face(Direction.Left);

                    AudioManager.PlaySound("boss_2_rise");
                    break;
                case CarrionMovementType.RiseRight:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    _carrion.Face(Direction.Right);

                    AudioManager.PlaySound("boss_2_rise");
                    break;
                case CarrionMovementType.SpawnEnemy:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, _carrion.FaceDirection);
                    AudioManager.PlaySound("boss_2_kids");
                    break;
                // The laser only plays a sound and a charge particle on the head bone. The root is
                // left where the previous movement put it.
                case CarrionMovementType.Laser_attack:
                    AudioManager.PlaySound("boss_3_areslift");

                    // Local offset handed by reference to the particle pool, 16 units left of the
                    // head_base_b1 sprite.
                    emitPosition = new Vector3(-16, 0f, 0f);
                    TimedEmitParticlePool.Instance.Summon("he_charge", _carrion.SpriteRig.BodySprites.FindByName("head_base_b1"), ref emitPosition, 2.0f);
                    break;
                
                case CarrionMovementType.Tail_submergeRight:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    _carrion.Face(Direction.Right);
                    break;

                case CarrionMovementType.SwellowLeft:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    _carrion.Face(Direction.Left);
                    break;

                case CarrionMovementType.SwellowRight:
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    _carrion.Face(Direction.Right);
                    break;
                default:
                    break;
            }

            // Each chain plays once, so that JustCycled in CarrionCurrentAnimationEnd marks when
            // this movement is done.
            _carrion.SpriteRig.Cycle = false;
            _carrion.SpriteRig.AnimationSpeed = msg.AnimationSpeed;
            _carrion.SpriteRig.SetPose(msg.MovementAnimName, timeInSecondInChain);

            // Sets the polygon shape for this movement and anchors it at the root position chosen
            // above.
            BoundingPolygonOnMoveMessageCall(msg);
        }

        /// <summary>
        /// Puts the root back at its constructor position (3528, 400).
        /// </summary>
        private void ResetToInitialRootPosition()
        {
            _carrion.SpriteRig.Root.Position = _initialRootPosition;
        }

        /// <summary>
        /// Applies the slot change a movement causes once its chain has finished, and snaps the
        /// root to the new slot. Single steps move one slot and crosses move three. Types listed at
        /// the bottom, such as rises, attacks and Die, leave slot and root untouched.
        /// </summary>
        private void EndAnimationMovementProceed(CarrionMovementMessage mMsg)
        {
            switch (mMsg.MovementType)
            {
                // The guard only checks that the slot is above zero before subtracting three. From
                // slot 3 the result is 0, and the root goes to 3268 - 52 = 3216.
                case CarrionMovementType.CrossLeft:
                    if (_moveSlot > 0)
                    {
                        _moveSlot = _moveSlot - 3;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    break;
                // Adds three when the slot is below the limit. From slot 1 the result is 4, with
                // the root at 3684 + 52 = 3736.
                case CarrionMovementType.CrossRight:
                    if (_moveSlot < _moveSlotLimit)
                    {
                        _moveSlot = _moveSlot + 3;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    break;
                // Single left steps stop at slot 0: a MoveLeft issued at slot 0 leaves the slot at
                // 0 and just re-snaps the root.
                case CarrionMovementType.MoveLeft:
                    if (_moveSlot > 0)
                    {
                        _moveSlot = _moveSlot - 1;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    break;
                // Single right steps stop at the limit: from slot 4 the slot stays 4.
                case CarrionMovementType.MoveRight:
                    if (_moveSlot < _moveSlotLimit)
                    {
                        _moveSlot = _moveSlot + 1;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    break;
                case CarrionMovementType.SubMergeLeft:
                    if (_moveSlot > 0)
                    {
                        _moveSlot = _moveSlot - 1;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    break;
                case CarrionMovementType.SubMergeRight:
                    if (_moveSlot < _moveSlotLimit)
                    {
                        _moveSlot = _moveSlot + 1;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    break;
                case CarrionMovementType.Tail_submergeLeft:
                    if (_moveSlot > 0)
                    {
                        _moveSlot = _moveSlot - 1;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Left);
                    break;

                case CarrionMovementType.Tail_submergeRight:
                    if (_moveSlot < _moveSlotLimit)
                    {
                        _moveSlot = _moveSlot + 1;
                    }
                    _carrion.SpriteRig.Root.Position = GetCarrionRootPositionFromMoveSlot(_moveSlot, Direction.Right);
                    break;

                // These movements finish where they started, so no slot change is applied.
                case CarrionMovementType.RiseLeft:
                case CarrionMovementType.RiseRight:
                case CarrionMovementType.SpawnEnemy:
                case CarrionMovementType.Laser_attack:
                case CarrionMovementType.Tail_attack:
                case CarrionMovementType.Tail_attack_fire:
                case CarrionMovementType.SwellowRight:
                case CarrionMovementType.SwellowLeft:
                case CarrionMovementType.Die:
                default:
                    break;
            }

        }

        /// <summary>
        /// Plays one-shot sounds tied to particular poses of particular chains. It only reacts on
        /// the frame the pose changes, so a sound fires once per pose entry even if the pose is
        /// held for several frames.
        /// </summary>
        private void SoundUpdate()
        {
            // Without this check the sound would replay on every frame that the rig stays on the
            // listed pose.
            if (_carrion.SpriteRig.JustChangedPose)
            {
                if (_carrion.SpriteRig.CurrentChain.Name == "Sub_merge")
                {                    
                    if(_carrion.SpriteRig.CurrentPose == 10)
                    {                        
                        AudioManager.PlaySound("boss_2_dive");
                    }
                }
                else if (_carrion.SpriteRig.CurrentChain.Name == "Quick_jump_D_C")
                {
                    if (_carrion.SpriteRig.CurrentPose == 6)
                    {
                        AudioManager.PlaySound("boss_2_dive");
                    }
                }
                else if (_carrion.SpriteRig.CurrentChain.Name == "Long_jump_A_D")
                {
                    // The long jump has two cues: a move sound at pose 1 and a dive sound at pose
                    // 2.
                    if (_carrion.SpriteRig.CurrentPose == 2)
                    {
                        AudioManager.PlaySound("boss_2_dive");
                    }
                    else if (_carrion.SpriteRig.CurrentPose == 1)
                    {
                        AudioManager.PlaySound("boss2_move");
                    }
                }
                else if (_carrion.SpriteRig.CurrentChain.Name == "Tail_submerge")
                {
                    if (_carrion.SpriteRig.CurrentPose == 12)
                    {
                        AudioManager.PlaySound("boss_2_dive");
                    }
                    else if (_carrion.SpriteRig.CurrentPose == 3)
                    {
                        AudioManager.PlaySound("boss2_move");
                    }
                }
                else if (_carrion.SpriteRig.CurrentChain.Name == "Tail_attack")
                {
                    if (_carrion.SpriteRig.CurrentPose == 5)
                    {
                        AudioManager.PlaySound("boss_2_tailstab");
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs the message queue. An effect message starts, sets a timer and immediately releases
        /// the queue, but movement is held off until the timer expires. A movement message goes
        /// Idle, then Processed until its chain cycles, then optionally Delayed, before the next
        /// message is fetched.
        /// </summary>
        private void AnimationUpdate()
        {
            bool isAnimationEnd = CarrionCurrentAnimationEnd();

            // While an effect is running, nothing else in this method runs. When the timer reaches
            // zero, the completion callback of the effect stored in _lastMessage is called, and
            // processing resumes on the next frame.
            if (_isEffectPlaying)
            {
                _effectTimeRemain -= TimeManager.SecondDifference;
                if (_effectTimeRemain <= 0)
                { 
                    if(_lastMessage is CarrionEffectMessage && _lastMessage != null)
                    {
                        CarrionEffectMessage effectMessage = _lastMessage as CarrionEffectMessage;
                        if (effectMessage.onCompleteProcess != null)
                        {
                            effectMessage.onCompleteProcess(_carrion, _lastMessage);
                        }
                    }
                    _isEffectPlaying = false;
                }
                
                // Returning here delays even the start of the message fetched when the effect
                // began. For example, a 2-second explode effect holds off the combo's first
                // movement for about 2 seconds.
                return;
            }

            if (_currentMessage is CarrionMovementMessage)
            {
                CarrionMovementMessage movementMessage = _currentMessage as CarrionMovementMessage;

                switch (_carrionAnimationCoreStatus)
                {
                    // EndCombo is a marker, not an animation. It raises _endCombo, parks the rig
                    // on the "Sub_merge_still" pose and pulls the next message (normally null)
                    // without changing status.
                    case CarrionAnimationCoreStatus.Idle:
                        if ((_currentMessage as CarrionMovementMessage).MovementType == CarrionMovementType.EndCombo)
                        {
                            _endCombo = true;
                            _carrion.SpriteRig.SetPose("Sub_merge_still");
                            _currentMessage = FetchCurrentMessage();
                            break;
                        }

                        // Starts from the beginning of the chain. The status then waits in
                        // Processed for the chain to end.
                        CarrionCorePlayAnimation(movementMessage, 0.0f);
                        _carrionAnimationCoreStatus = CarrionAnimationCoreStatus.Processed;
                        break;
                    // The post-animation pause. When it expires, the finished message becomes
                    // _lastMessage and the next one is fetched in the same frame.
                    case CarrionAnimationCoreStatus.Delayed:
                        _animationDelayRemainTime -= TimeManager.SecondDifference;
                        if (_animationDelayRemainTime <= 0)
                        {
                            _carrionAnimationCoreStatus = CarrionAnimationCoreStatus.Idle;
                            _lastMessage = _currentMessage;
                            _currentMessage = FetchCurrentMessage();
                            
                            // An EndCombo reached through a delay is marked here, and
                            // _currentMessage is left on it. On the next Idle pass the branch
                            // above runs again and advances past it.
                            if (_currentMessage is CarrionMovementMessage && (_currentMessage as CarrionMovementMessage).MovementType == CarrionMovementType.EndCombo)
                            {
                                _endCombo = true;
                                _carrion.SpriteRig.SetPose("Sub_merge_still");
                                break;
                            }
                        }
                        break;
                    // The slot update and completion callback run exactly once, on the frame the
                    // chain cycles. On other frames the optional per-frame callback runs instead.
                    case CarrionAnimationCoreStatus.Processed:
                        if (isAnimationEnd)
                        {                            
                            // With a positive delay, the message stays current through the pause.
                            // With zero or a negative value, the next message is fetched
                            // immediately.
                            if (movementMessage.MovementEndDelayTime > 0)
                            {
                                _carrionAnimationCoreStatus = CarrionAnimationCoreStatus.Delayed;
                                _animationDelayRemainTime = movementMessage.MovementEndDelayTime;
                            }
                            else
                            {
                                _carrionAnimationCoreStatus = CarrionAnimationCoreStatus.Idle;
                                _lastMessage = _currentMessage;
                                _currentMessage = FetchCurrentMessage();
                            }

                            // Uses the local movementMessage, not _currentMessage, because in the
                            // no-delay path _currentMessage may already be the next message.
                            EndAnimationMovementProceed(movementMessage);

                            // Completion callbacks run after the slot update, so a handler that
                            // assigns _moveSlot (as the opening handlers do) replaces the slot
                            // this step just computed.
                            if (movementMessage.onCompleteProcess != null)
                            {
                                movementMessage.onCompleteProcess(_carrion, movementMessage);
                            }



                        }
                        else if(movementMessage.onAnimationPlaying != null)
                        {
                            // Called on every frame the chain is still playing. The trash-emit
                            // handlers use it together with the message's generalFlag to fire once
                            // partway through.
                            movementMessage.onAnimationPlaying(_carrion, movementMessage);
                        }
                        break;
                    default:
                        break;

                }
            }
            else if (_currentMessage is CarrionEffectMessage)
            {
                // Effect messages are handled in a single frame: start callback, timer set, and
                // queue advanced. The early return at the top then holds everything until the time
                // runs out.
                CarrionEffectMessage effectMessage = _currentMessage as CarrionEffectMessage;

                // onStartProcess is called without a null check, so every effect message must
                // carry a start callback.
                effectMessage.onStartProcess(_carrion, effectMessage);
                _isEffectPlaying = true;
                _effectTimeRemain = effectMessage.EffectTime;

                _lastMessage = _currentMessage;
                _currentMessage = FetchCurrentMessage();
            }         
        }
        
        /// <summary>
        /// Maps a world X back to a slot, using a 48-unit window on each side of each slot centre,
        /// with open-ended windows at both edges. Slot windows are 96 wide but slots are 104 apart,
        /// so 8-unit gaps return -1. For example, X 3320 lies between slot 0's limit 3316 and slot
        /// 1's start 3324.
        /// </summary>
        public int GetMoveSlotFromActualPosition(Vector3 position)
        {
            for (int i = 0; i <= _moveSlotLimit; i++)
            {
                Vector3 slotPosition = GetActualPositionFromMoveSlot(i);
                if (i == 0)
                {
                    // Slot 0 accepts everything left of 3268 + 48 = 3316.
                    if (position.X <= (slotPosition.X + 48f))
                    {
                        return i;
                    }
                }
                else if (i == _moveSlotLimit)
                {
                    if (position.X >= (slotPosition.X - 48f))
                    {
                        return i;
                    }
                }
                else
                {
                    if (position.X >= (slotPosition.X - 48f) && position.X <= (slotPosition.X + 48f))
                    {
                        return i;
                    }
                }
            }

            // Reached only for X values in the gaps between slot windows.
            return -1;
        }

        /// <summary>
        /// Linear slot-to-world mapping with no range check. Slot 2 gives 3268 + 208 = 3476, and
        /// negative or over-limit slots simply extend the line.
        /// </summary>
        public Vector3 GetActualPositionFromMoveSlot(int moveSlot)
        {
            Vector3 result = _firstMoveSlotPosition + new Vector3(moveSlot * _moveDistance, 0f, 0f);
            return result;
        }

        /// <summary>
        /// Root sits 52 units to the side the boss faces: slot 2 facing left gives 3424, facing
        /// right 3528. Any other direction value returns the zero vector.
        /// </summary>
        public Vector3 GetCarrionRootPositionFromMoveSlot(int moveSlot, Direction face)
        {
            Vector3 result = new Vector3();
            Vector3 carrionSlotPosition = GetActualPositionFromMoveSlot(moveSlot);
            if (face == Direction.Left)
            {
                result = carrionSlotPosition - new Vector3(52f, 0f, 0f);
            }
            else if (face == Direction.Right)
            {
                result = carrionSlotPosition + new Vector3(52f, 0f, 0f);
            }

            return result;
        }

        /// <summary>
        /// Fires pose-timed attacks for whichever chain is playing: the laser flame and aimed
        /// shots, tail rubbish, tail fire, enemy spawns and the swallow sequence. It then handles
        /// one stage-block removal for movements outside a combo. Most triggers also require
        /// JustChangedPose, so each fires once per pose entry.
        /// </summary>
        private void AttackUpdate()
        {
            Vector3 emitPos;
            if (_carrion.SpriteRig.CurrentChain.Name == "Laser_attack")
            {
                // The flame is attached to the "redball2" joint with a -24 X offset. When facing
                // right, its particles get a -200 X acceleration.
                if (_carrion.SpriteRig.CurrentPose == 5 && _carrion.SpriteRig.JustChangedPose)
                {
                    emitPos = new Vector3(-24f, 0f, 0f);
					_laser = TimedEmitParticlePool.Instance.Summon("flame", _carrion.SpriteRig.Joints.FindByName("redball2"), ref emitPos, 0f, 20, 1f);
                    if (_carrion.FaceDirection == Direction.Right)
                    {
                        _laser.Emitters[0].EmissionSettings.XAcceleration = -200f;
                    }
					AudioManager.PlaySound("miniboss_3_move");
                }

                // Four volleys, each of four TurretBullets aimed from the arm sprites at the
                // player's current position.
                if (_carrion.SpriteRig.CurrentPose == 9 || _carrion.SpriteRig.CurrentPose == 11 || _carrion.SpriteRig.CurrentPose == 13 || _carrion.SpriteRig.CurrentPose == 15)
                {
                    if (_carrion.SpriteRig.JustChangedPose)
                    {
                        AudioManager.PlaySound("energy");
                        CarrionMachineGunShot(_carrion.SpriteRig.BodySprites.FindByName("arm_b2").Position);
                        CarrionMachineGunShot(_carrion.SpriteRig.BodySprites.FindByName("arm_b1").Position);
                        CarrionMachineGunShot(_carrion.SpriteRig.BodySprites.FindByName("arm_b7").Position);
                        CarrionMachineGunShot(_carrion.SpriteRig.BodySprites.FindByName("arm_b8").Position);
                    }
                }
            }

            // The rubbish check has no JustChangedPose test; the _tailTrashEmitted latch stops it
            // from repeating on every frame of pose 4.
            if (_carrion.SpriteRig.CurrentChain.Name == "Tail_attack")
            {
                if (_carrion.SpriteRig.CurrentPose == 4 && !_tailTrashEmitted)
                {
                    emitPos = new Vector3();
                    // Spawn point is 72 units above the "blade_b2" sprite, shifted 32 to the right
                    // when facing left and 32 to the left when facing right.
                    emitPos = _carrion.SpriteRig.BodySprites.FindByName("blade_b2").Position + 72f * Vector3.Up + (_carrion.FaceDirection == Direction.Left ? 32 * Vector3.Right : 32 * Vector3.Left);
					OnceEmitParticlePool.Instance.Emit(ref emitPos, Direction.None, "Boss_goliath_rubbish");
                    _tailTrashEmitted = true;
                }
                // Clearing the latch at pose 6 lets the next tail attack emit again.
                if (_carrion.SpriteRig.CurrentPose == 6)
                {
                    _tailTrashEmitted = false;
                }
            }

            // Three volleys of four CarrionBullets, each fired along its joint's current rotation
            // plus a fixed turn.
            if (_carrion.SpriteRig.CurrentChain.Name == "Tail_follow_fire")
            {
                if (_carrion.SpriteRig.CurrentPose == 5 || _carrion.SpriteRig.CurrentPose == 8 || _carrion.SpriteRig.CurrentPose == 11)
                {
                    if(_carrion.SpriteRig.JustChangedPose)
                    {
                        Sprite[] jointSprites = new Sprite[] {  _carrion.SpriteRig.Joints.FindByName("redball58_e"),
                                                                _carrion.SpriteRig.Joints.FindByName("redball54_e"),
                                                                _carrion.SpriteRig.Joints.FindByName("redball62_e"),
                                                                _carrion.SpriteRig.Joints.FindByName("redball56_e")
                        };

                        AudioManager.PlaySound("energy");
                        // Rotations are joint RotationZ minus 3π/4 for the first and third joints
                        // and minus π/4 for the second and fourth. Facing right adds a further
                        // -π/2 or +π/2 respectively. Facing left with a joint at 0, the first shot
                        // goes at -3π/4.
                        CarrionMachineGunShot(jointSprites[0].Position, jointSprites[0].RotationZ -(float)Math.PI * 3 / 4 - (_carrion.FaceDirection == Direction.Right ? (float)Math.PI / 2f : 0));
                        CarrionMachineGunShot(jointSprites[1].Position, jointSprites[1].RotationZ -(float)Math.PI / 4 + (_carrion.FaceDirection == Direction.Right ? (float)Math.PI / 2f : 0));
                        CarrionMachineGunShot(jointSprites[2].Position, jointSprites[2].RotationZ -(float)Math.PI * 3 / 4 - (_carrion.FaceDirection == Direction.Right ? (float)Math.PI / 2f : 0));
                        CarrionMachineGunShot(jointSprites[3].Position, jointSprites[3].RotationZ -(float)Math.PI / 4 + (_carrion.FaceDirection == Direction.Right ? (float)Math.PI / 2f : 0));
                    }
                }
            }

            // Six enemies per spawn chain, one at each listed pose, all created at the
            // "head_base_b1" sprite and tracked for AutoDestroySpawnEnemy.
            if (_carrion.SpriteRig.CurrentChain.Name == "Spawn_enemy")
            {
                if (_carrion.SpriteRig.CurrentPose == 7 || _carrion.SpriteRig.CurrentPose == 10 || _carrion.SpriteRig.CurrentPose == 13 || _carrion.SpriteRig.CurrentPose == 17 || _carrion.SpriteRig.CurrentPose == 20 || _carrion.SpriteRig.CurrentPose == 23)
                {
                    if (_carrion.SpriteRig.JustChangedPose)
                    {
                        Enemy enemy = EnemyFactory.GetInstance().CreateEnemy("PodShocker", _carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position, Direction.Left);
                        _carrionSpawnEnemy.Add(enemy);
                        // The first three spawns jump toward the facing side at distances 100, 150
                        // and 200, and the last three jump to the opposite side at the same
                        // distances. Facing right mirrors all six.
                        if (_carrion.FaceDirection == Direction.Left)
                        {
                            switch (_carrion.SpriteRig.CurrentPose)
                            {
                                case 7:
                                    enemy.Animate(new JumpOut(Direction.Left, 100f, 2f));
                                    break;
                                case 10:
                                    enemy.Animate(new JumpOut(Direction.Left, 150f, 2f));
                                    break;
                                case 13:
                                    enemy.Animate(new JumpOut(Direction.Left, 200f, 2f));
                                    break;
                                case 17:
                                    enemy.Animate(new JumpOut(Direction.Right, 100f, 2f));
                                    break;
                                case 20:
                                    enemy.Animate(new JumpOut(Direction.Right, 150f, 2f));
                                    break;
                                case 23:
                                    enemy.Animate(new JumpOut(Direction.Right, 200f, 2f));
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            switch (_carrion.SpriteRig.CurrentPose)
                            {
                                case 7:
                                    enemy.Animate(new JumpOut(Direction.Right, 100f, 2f));
                                    break;
                                case 10:
                                    enemy.Animate(new JumpOut(Direction.Right, 150f, 2f));
                                    break;
                                case 13:
                                    enemy.Animate(new JumpOut(Direction.Right, 200f, 2f));
                                    break;
                                case 17:
                                    enemy.Animate(new JumpOut(Direction.Left, 100f, 2f));
                                    break;
                                case 20:
                                    enemy.Animate(new JumpOut(Direction.Left, 150f, 2f));
                                    break;
                                case 23:
                                    enemy.Animate(new JumpOut(Direction.Left, 200f, 2f));
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            // Swallow sequence. Pose 0 shrinks the player's bounding polygon. Poses 2 to 12 keep
            // the hidden player glued to the head. Poses 5, 7 and 9 deal damage. Pose 13 spits the
            // player out with a tween.
            if (_carrion.SpriteRig.CurrentChain.Name == "Swellow")
            {
                if (_carrion.SpriteRig.CurrentPose == 0)
                {
                    CarrionCameraController.GetInstance(this).ToggleSmallPlayerBoundingPolygon(true);
                }

                // Runs every frame in that pose range, so the player follows the head as it moves.
                // Body and weapon sprites stay hidden until pose 13.
                if (_carrion.SpriteRig.CurrentPose > 1 && _carrion.SpriteRig.CurrentPose <= 12)
                {
                    GameSetting.CurrentPlayer.RootSprite.Position = _carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;
                    GameSetting.CurrentPlayer.SpriteRig.BodySprites.Visible = false;
                    if (GameSetting.CurrentPlayer.WeaponSprite != null)
                    {
                        GameSetting.CurrentPlayer.WeaponSprite.Visible = false;
                    }
                }

                // From pose 4 the chain plays at twice normal speed. A later pose sets 1.8.
                if (_carrion.SpriteRig.CurrentPose == 4)
                {
                    _carrion.SpriteRig.AnimationSpeed = 2f;
                }

                if (_carrion.SpriteRig.CurrentPose == 5 || _carrion.SpriteRig.CurrentPose == 7 || _carrion.SpriteRig.CurrentPose == 9)
                {
                    if (_carrion.SpriteRig.JustChangedPose)
                    {
                        // Damage here does not rely on the player's immune state, so all three
                        // hits land even in quick succession, for 30 HP total.
                        GameSetting.CurrentPlayer.ReceivedDamageWOImmortal(_swellowDamage);

                        // Switches to the die state only once, when HP has reached zero and the
                        // player is not already in State_Die.
                        if (GameSetting.CurrentPlayer.HP == 0 && GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Die.GetInstance()) == false)
                        { 
                            GameSetting.CurrentPlayer.FSM.ChangeState(State_Die.GetInstance());
                        }

                        GameSetting.CurrentPlayer.SpriteRig.Cycle = false;
                        GameSetting.CurrentPlayer.SpriteRig.SetPose("damage");
                    }
                }

                if (_carrion.SpriteRig.CurrentPose == _swellowDamage)
                {
                    _carrion.SpriteRig.AnimationSpeed = 1.8f;
                }
                
                // If the player died inside the mouth, the method returns here, so the player
                // stays hidden and untweened and the rest of AttackUpdate is skipped for this
                // frame.
                if (_carrion.SpriteRig.CurrentPose == 13 && _carrion.SpriteRig.JustChangedPose)
                {
                    if (GameSetting.CurrentPlayer.HP == 0)
                    {
                        return;
                    }
                    CarrionCameraController.GetInstance(this).ToggleSmallPlayerBoundingPolygon(false);

                    GameSetting.CurrentPlayer.SpriteRig.BodySprites.Visible = true;
                    if (GameSetting.CurrentPlayer.WeaponSprite != null)
                    {
                        GameSetting.CurrentPlayer.WeaponSprite.Visible = true;
                    }

                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
                    

                    // Spit-out offset from the player's current spot: 68 right and 50.4 down for
                    // SwellowRight with the player turned left, mirrored for SwellowLeft. Other
                    // message types use 64 to the right.
                    Vector3 tweenPositionByPose = new Vector3(64f, 0f, 0f);
                    if ((_currentMessage as CarrionMovementMessage).MovementType == CarrionMovementType.SwellowRight)
                    {
                        tweenPositionByPose = new Vector3(68f, -50.4f, 0f);
                        GameSetting.CurrentPlayer.FaceDirection = Direction.Left;
                    }
                    else if ((_currentMessage as CarrionMovementMessage).MovementType == CarrionMovementType.SwellowLeft)
                    {
                        tweenPositionByPose = new Vector3(-68f, -50.4f, 0f);
                        GameSetting.CurrentPlayer.FaceDirection = Direction.Right;
                    }
                    // Tweens the player's Position to the offset target over 0.4 seconds.
                    // ResetPlayerFSM runs on completion to restore standing and input.
                    _playerTweener.Tween(GameSetting.CurrentPlayer, new string[] { "Position" },
                        new object[] { GameSetting.CurrentPlayer.RootSprite.Position + tweenPositionByPose }, 0f, 0.4f, new TweenCallBack(ResetPlayerFSM));
                        
                }
            }
            
            // Outside a combo (only before the first ProcessComboAction, since each call sets a
            // combo), a MoveRight reaching pose 4 destroys the "BossStageBlock3" level object if
            // it is still registered.
            if(_currentCombo == CarrionComboAction.None)
            {
                CarrionMovementMessage cMsg = (_currentMessage as CarrionMovementMessage);
                if(cMsg != null && cMsg.MovementType == CarrionMovementType.MoveRight)
                {
                    if(_carrion.SpriteRig.CurrentPose == 4 && _carrion.SpriteRig.JustChangedPose)
                    {
                        if (BulletCollisionProcesser.GetInstance().LevelObjectList.ContainsKey("BossStageBlock3"))
                        {
                            BulletCollisionProcesser.GetInstance().LevelObjectList["BossStageBlock3"].DestroyPolygonObject();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tween callback ending the swallow: plays the landing sound, puts the player back in
        /// State_Stand and re-enables input. The arguments are ignored.
        /// </summary>
        private void ResetPlayerFSM(params object[] args)
        {
            AudioManager.PlaySound("crash");

            GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
            GameSetting.CurrentPlayer.CanReceiveInput = true;
        }

        /// <summary>
        /// Destroys spawned enemies that have landed below Y 384, and stops tracking them. Enemies
        /// still airborne or higher up are kept for a later call. An empty list returns at once.
        /// </summary>
        public void AutoDestroySpawnEnemy()
        {
            if (_carrionSpawnEnemy.Count == 0)
            { return; }

            // Two passes: the first only collects matches, so that removing from
            // _carrionSpawnEnemy never happens while foreach is enumerating it.
            _deletedSpawnEnemy.Clear();
            foreach (Enemy enemy in _carrionSpawnEnemy)
            {
                if (enemy.Position.Y < 384 && enemy.IsOnGround)
                {
                    _deletedSpawnEnemy.Add(enemy);
                }
            }

            foreach (Enemy enemy in _deletedSpawnEnemy)
            {
                _carrionSpawnEnemy.Remove(enemy);
                enemy.Destroy();
            }
        }

        /// <summary>
        /// Fires a TurretBullet from position toward the player. The angle comes from acos of the X
        /// component of the unit direction, so it lies in 0..π and the rotation passed is its
        /// negative. A player straight to the left gives π, passed as -π.
        /// </summary>
        private void CarrionMachineGunShot(Vector3 position)
        {
            Vector3 towardPlayer = GameSetting.CurrentPlayer.RootSprite.Position - position;
            towardPlayer.Normalize();
            // The dot product with UnitX is just the X component of the normalised direction.
            float rotateAngle = (float)Math.Acos(Vector3.Dot(Vector3.UnitX, towardPlayer));
            //Emit Bullet
            Weapons.TurretBullet bullet = new Weapons.TurretBullet(position, -rotateAngle);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(bullet);
            ProcessManager.AddProcess(bullet);
        }

        /// <summary>
        /// Fires a CarrionBullet along a given rotation, starting 10 units out from position.
        /// Rotation 0 starts the bullet at position + (10, 0, 0).
        /// </summary>
        private void CarrionMachineGunShot(Vector3 position, float rotation)
        {
            // Rotating UnitX about Vector3.Backward (0, 0, 1) turns rotation into a unit direction
            // in the XY plane.
            Vector3 direction = Vector3.Transform(Vector3.UnitX, Quaternion.CreateFromAxisAngle(Vector3.Backward, rotation));
            float emitRange = 10.0f;
            Weapons.CarrionBullet bullet = new Weapons.CarrionBullet(position + emitRange * direction, rotation);
            BulletCollisionProcesser.GetInstance().AddEnemyBullet(bullet);
            ProcessManager.AddProcess(bullet);
        }

        /// <summary>
        /// Picks the slot whose catch range contains the player's X. The loop does not stop early,
        /// so when ranges touch at a boundary the higher slot wins. For example, X 3340 falls in
        /// slot 0 (X up to 3352) and slot 1 (3320 to 3424), and returns 1.
        /// </summary>
        public int GetProperAttackMoveslot(Vector3 playerPosition)
        {
            int resultMoveSlot= 0;
            for (int i = 0; i <= _moveSlotLimit; i++)
            {
                Vector3 slotPosition = GetActualPositionFromMoveSlot(i);
                if (i == 0)
                {
                    // Slot 0's range reaches 32 units past its half-width: 3268 + 52 + 32 = 3352.
                    if (playerPosition.X <= (slotPosition.X + _moveDistance / 2f + 32f))
                    {
                        resultMoveSlot = i;
                    }
                }
                else if (i == _moveSlotLimit)
                {
                    // Slot 4 takes everything from 3684 - 52 = 3632 upward. A player at exactly
                    // 3632 also matches slot 3 but gets 4.
                    if (playerPosition.X >= (slotPosition.X - _moveDistance / 2f))
                    {
                        resultMoveSlot = i;
                    }
                }
                else
                {
                    if (playerPosition.X >= (slotPosition.X - _moveDistance / 2f) && playerPosition.X <= (slotPosition.X + _moveDistance / 2f))
                    {
                        resultMoveSlot = i;
                    }
                }
            }
            // Returns 0 if nothing matched. The ranges cover the whole line, so in practice every
            // X matches some slot.
            return resultMoveSlot;
        }

        /// <summary>
        /// Chooses the slot a combo should start from, relative to the player's slot and kept
        /// within 0..4. For a player at X 3450 (slot 2), LaserAttack_L gives 4, LaserAttack_R gives
        /// 0 and KamikazeMini_L gives 3. Kamikaze_L, Kamikaze_R and SpawnEnemy_L ignore the player.
        /// </summary>
        public int GetProperAttackMoveSlot(Vector3 playerPosition, CarrionComboAction comboAction)
        {
            // Computed for every action, even those that return a fixed slot below.
            int moveSlot = GetProperAttackMoveslot(playerPosition);

            switch (comboAction)
            {
                case CarrionComboAction.Kamikaze_L:
                    return 4;
                case CarrionComboAction.Kamikaze_R:
                    return 0;
                case CarrionComboAction.KamikazeMini_L:
                    // Steps one slot past the player, but holds at the player's slot rather than
                    // exceed 4.
                    if (moveSlot + 1 <= 4)
                    {
                        return moveSlot + 1;
                    }
                    else
                    {
                        return moveSlot;
                    }
                case CarrionComboAction.KamikazeMini_R:
                    if (moveSlot - 1 >= 0)
                    {
                        return moveSlot - 1;
                    }
                    else
                    {
                        return moveSlot;
                    }
                case CarrionComboAction.LaserAttack_L:
                    // Two slots right of the player, clamped to 4. The tail attack below uses the
                    // same rule.
                    if (moveSlot + 2 <= 4)
                    {
                        return moveSlot + 2;
                    }
                    else
                    {
                        return 4;
                    }
                case CarrionComboAction.LaserAttack_R:
                    if (moveSlot - 2 >= 0)
                    {
                        return moveSlot - 2;
                    }
                    else
                    {
                        return 0;
                    }
                case CarrionComboAction.SpawnEnemy_L:
                    return 2;
                case CarrionComboAction.TailAttack_L:
                    if (moveSlot + 2 <= 4)
                    {
                        return moveSlot + 2;
                    }
                    else
                    {
                        return 4;
                    }
                case CarrionComboAction.TailAttack_R:
                    if (moveSlot - 2 >= 0)
                    {
                        return moveSlot - 2;
                    }
                    else
                    {
                        return 0;
                    }
                default:
                    break;
                    
            }
            // Actions with no case here, such as SpawnEnemy_R, both Swellows, Opening and plain
            // Kamikaze, fall through to slot 0.
            return 0;
        }

        /// <summary>
        /// Tells which side of a slot's centre a position lies on. An X exactly on the centre
        /// counts as Left.
        /// </summary>
        public Direction GetSideRefToMoveSlot(int moveSlot, Vector3 position)
        { 
            Vector3 slotPosition = GetActualPositionFromMoveSlot(moveSlot);
            if (position.X <= slotPosition.X)
            {
                return Direction.Left;
            }
            else 
            {
                return Direction.Right;
            }
        }

        /// <summary>
        /// Sets the collision shape for a movement that is just starting, picked by movement type
        /// and, for Idle and the laser, by facing. Types without points here keep the previous
        /// shape. In every case the polygon is anchored at the rig root.
        /// </summary>
        private void BoundingPolygonOnMoveMessageCall(CarrionMovementMessage msg)
        {
            CarrionMovementType type = msg.MovementType;
            switch (type)
            {
                // Idle is wider on the side away from the facing: -64..88 when facing left and
                // -88..64 when facing right, 112 tall.
                case CarrionMovementType.Idle:
                    if (_carrion.FaceDirection == Direction.Left)
                    {
                        _carrionBoundingPolygon.Points = new Point[] {
                                new Point(-64, 0),
                                new Point(-64, 112),
                                new Point(88, 112),
                                new Point(88, 0),
                                new Point(-64, 0)
                        };
                    }
                    else
                    {
                        _carrionBoundingPolygon.Points = new Point[] {
                                new Point(-88, 0),
                                new Point(-88, 112),
                                new Point(64, 112),
                                new Point(64, 0),
                                new Point(-88, 0)
                        };
                    }

                    break;
                case CarrionMovementType.MoveLeft:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-80, 0),
                            new Point(-80, 72),
                            new Point(72, 72),
                            new Point(72, 0),
                            new Point(-80, 0)
                    };
                    break;
                case CarrionMovementType.MoveRight:
                    _carrionBoundingPolygon.Points = new Point[] {                             
                            new Point(-72, 0),
                            new Point(-72, 72),
                            new Point(80, 72),
                            new Point(80, 0),
                            new Point(-72, 0)
                    };
                    break;
                case CarrionMovementType.SubMergeLeft:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-72, 0),
                            new Point(-72, 128),
                            new Point(88, 128),
                            new Point(88, 0),
                            new Point(-72, 0)
                    };
                    break;
                case CarrionMovementType.SubMergeRight:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-88, 0),
                            new Point(-88, 128),
                            new Point(72, 128),
                            new Point(72, 0),
                            new Point(-88, 0)
                    };
                    break;
                case CarrionMovementType.RiseLeft:
                    // Both rise directions use the same box, from -56 to _moveDistance (104) on X.
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-56, 0),
                            new Point(-56, 112),
                            new Point(_moveDistance, 112),
                            new Point(_moveDistance, 0),
                            new Point(-56, 0)
                    };
                    break;
                case CarrionMovementType.RiseRight:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-56, 0),
                            new Point(-56, 112),
                            new Point(_moveDistance, 112),
                            new Point(_moveDistance, 0),
                            new Point(-56, 0)
                    };
                    break;
                case CarrionMovementType.SpawnEnemy:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-72, 0),
                            new Point(-72, 80),
                            new Point(96, 80),
                            new Point(96, 0),
                            new Point(-72, 0)
                    };
                    break;
                case CarrionMovementType.Laser_attack:
                    if (_carrion.FaceDirection == Direction.Left)
                    {
                        _carrionBoundingPolygon.Points = new Point[] { 
                                new Point(-56, 0),
                                new Point(-56, 120),
                                new Point(96, 120),
                                new Point(96, 0),
                                new Point(-56, 0)
                        };
                    }
                    else
                    {
                        _carrionBoundingPolygon.Points = new Point[] { 
                                new Point(-96, 0),
                                new Point(-96, 120),
                                new Point(56, 120),
                                new Point(56, 0),
                                new Point(-96, 0)
                        };
                    }
                    break;
                case CarrionMovementType.Tail_attack:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-136, 0),
                            new Point(-136, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(-136, 0)
                    };
                    break;
                case CarrionMovementType.Tail_attack_fire:
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-136, 0),
                            new Point(-136, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(-136, 0)
                    };
                    break;
                case CarrionMovementType.Tail_submergeLeft:
                    break;
                case CarrionMovementType.Tail_submergeRight:
                    break;
                case CarrionMovementType.SwellowRight:
                    break;
                case CarrionMovementType.SwellowLeft:
                    break;
                default:
                    break;
            }

            // Runs for every type, including those that kept their old points, so the old shape
            // moves to the new root position.
            _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
        } 

        /// <summary>
        /// Reshapes the collision polygon every frame from the current message, chain and pose. The
        /// blocks run in order, so when several match, the later one wins. The Kamikaze
        /// head-tracking at the end overrides everything before it.
        /// </summary>
        private void BoundingPolygonUpdate()
        {          
            // Only outside a combo: during a left submerge or rise, a 80 by 48 box follows the
            // head sprite.
            if (_currentCombo == CarrionComboAction.None)
            {
                CarrionMovementMessage cMsg = _currentMessage as CarrionMovementMessage;
                if (cMsg != null)
                {
                    if (cMsg.MovementType == CarrionMovementType.SubMergeLeft || cMsg.MovementType == CarrionMovementType.RiseLeft)
                    {
                        // The head position is clamped to X 3252..3796 and Y 360..600 so the box
                        // never leaves the arena area. For example, a head at (3200, 700) yields
                        // (3252, 600).
                        _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;

                        //bounding
                        if (_carrionBoundingPolygonRelLocation.X < 3252f) { _carrionBoundingPolygonRelLocation.X = 3252f; }
                        else if (_carrionBoundingPolygonRelLocation.X > 3796f) { _carrionBoundingPolygonRelLocation.X = 3796f; }
                        if (_carrionBoundingPolygonRelLocation.Y < 360f) { _carrionBoundingPolygonRelLocation.Y = 360f; }
                        else if (_carrionBoundingPolygonRelLocation.Y > 600f) { _carrionBoundingPolygonRelLocation.Y = 600f; }

                        _carrionBoundingPolygon.Points = new Point[] { new Point(-16f, 32f), new Point(64f, 32f), new Point(64f, -16f), new Point(-16f, -16f), new Point(-16f, 32f) };
                    }
                }
            }

            // Tail chains at pose 1 choose a shape from where the player stands relative to the
            // root. A player well behind the tail gets only the narrow tail box, a player well in
            // front gets a low 40-tall box, and anyone in between gets the full box.
            if (_carrion.SpriteRig.CurrentChain.Name == "Tail_attack" || _carrion.SpriteRig.CurrentChain.Name == "Tail_follow_fire")
            {
                if (_carrion.SpriteRig.CurrentPose == 1)
                {
                    _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;

                    Point[] newPoints;
                    // Facing left with the root at 3528, a player at X 3456 or less gets the
                    // -136..-80 box, a player at 3616 or more gets the 0..80 low box, and anyone
                    // else gets -136..80.
                    if (_carrion.FaceDirection == Direction.Left)
                    {
                        //player position
                        if (GameSetting.CurrentPlayer.RootSprite.Position.X <= (_carrion.SpriteRig.Root.Position.X - 72))
                        {
                        newPoints =  new Point[]{
                            new Point(-136, 0),
                            new Point(-136, 112),
                            new Point(-80, 112),
                            new Point(-80, 0),
                            new Point(-136, 0)
                        };
                        }
                        else if (GameSetting.CurrentPlayer.RootSprite.Position.X >= (_carrion.SpriteRig.Root.Position.X + 88))
                        {
                            newPoints = new Point[]{
                            new Point(0, 0),
                            new Point(0, 40),
                            new Point(80, 40),
                            new Point(80, 0),
                            new Point(0, 0)
                        };
                        }
                        else
                        {
                            newPoints = new Point[]{
                            new Point(-136, 0),
                            new Point(-136, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(-136, 0)
                        };
                        }
                    }
                    else
                    {
                        //player position
                        if (GameSetting.CurrentPlayer.RootSprite.Position.X >= (_carrion.SpriteRig.Root.Position.X + 72))
                        {
                            newPoints =  new Point[]{
                            new Point(136, 0),
                            new Point(136, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(136, 0)
                        };
                        }
                        else if (GameSetting.CurrentPlayer.RootSprite.Position.X <= (_carrion.SpriteRig.Root.Position.X - 88))
                        {
                            newPoints = new Point[]{
                            new Point(0, 0),
                            new Point(0, 40),
                            new Point(-80, 40),
                            new Point(-80, 0),
                            new Point(0, 0)
                        };
                        }
                        else
                        {
                            newPoints = new Point[]{
                            new Point(-136, 0),
                            new Point(-136, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(-136, 0)
                        };
                        }
                    }                                                      

                    _carrionBoundingPolygon.Points = newPoints;
                }
            }

            // At pose 3 of the tail-submerge chain, the box widens to 216 units on the side that
            // matches the submerge direction. The anchor is left as it is.
            if (_currentMessage is CarrionMovementMessage && _carrion.SpriteRig.CurrentPose == 3 && _carrion.SpriteRig.CurrentChain.Name == "Tail_submerge")
            {
                if ((_currentMessage as CarrionMovementMessage).MovementType == CarrionMovementType.Tail_submergeLeft)
                {
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-136, 0),
                            new Point(-136, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(-136, 0)
                    };
                }
                if ((_currentMessage as CarrionMovementMessage).MovementType == CarrionMovementType.Tail_submergeRight)
                {
                    _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-80, 0),
                            new Point(-80, 112),
                            new Point(136, 112),
                            new Point(136, 0),
                            new Point(-80, 0)
                    };
                }
            }

            // Swallow chain: the polygon moves between the boss's mouth area and the player's
            // position as the chain progresses.
            if (_carrion.SpriteRig.CurrentChain.Name == "Swellow")
            {
                if (_carrion.SpriteRig.CurrentPose == 0)
                {
                    if (_carrion.FaceDirection == Direction.Left)
                    {
                        _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(16, 0),
                            new Point(16, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(16, 0)
                        };
                    }
                    else
                    {
                        _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-16, 0),
                            new Point(-16, 112),
                            new Point(-80, 112),
                            new Point(-80, 0),
                            new Point(-16, 0)
                        };
                    } 

                    _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
                }

                // On the damage poses the hit box shrinks to a 32 by 32 square centred on the
                // player being held.
                if (_carrion.SpriteRig.CurrentPose == 5 || _carrion.SpriteRig.CurrentPose == 7 || _carrion.SpriteRig.CurrentPose == 9)
                {
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point(-16, 16),
                        new Point(16, 16),
                        new Point(16, -16),
                        new Point(-16, -16),
                        new Point(-16, 16)
                    };

                    // Anchored to the player rather than to the root, so the polygon follows the
                    // swallowed player.
                    _carrionBoundingPolygonRelLocation = GameSetting.CurrentPlayer.RootSprite.Position;
                }

                if (_carrion.SpriteRig.CurrentPose == 6 || _carrion.SpriteRig.CurrentPose == 8 || _carrion.SpriteRig.CurrentPose == 10)
                {
                    if (_carrion.FaceDirection == Direction.Left)
                    {
                        _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(16, 0),
                            new Point(16, 112),
                            new Point(80, 112),
                            new Point(80, 0),
                            new Point(16, 0)
                        };
                    }
                    else
                    {
                        _carrionBoundingPolygon.Points = new Point[] { 
                            new Point(-16, 0),
                            new Point(-16, 112),
                            new Point(-80, 112),
                            new Point(-80, 0),
                            new Point(-16, 0)
                        };
                    }

                    _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
                }

                // From pose 11 on, a 48 by 56 box rides on the player, carried through the
                // spit-out at pose 13 until the chain ends.
                if (_carrion.SpriteRig.CurrentPose >= 11)
                {
                    _carrionBoundingPolygonRelLocation = GameSetting.CurrentPlayer.RootSprite.Position;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point(-24f, 48f),
                        new Point(24f, 48f),
                        new Point(24f, -8f),
                        new Point(-24f, -8f),
                        new Point(-24f, 48f)
                    };
                }
            }

            // Spawn chain: at poses 5 and 18 the box shifts 64 units to one side or the other.
            // Facing left, pose 5 spans (-9 - 8) * 8 = -136 to (12 - 8) * 8 = 32, and pose 18
            // spans -8 to 160. Facing right swaps the two.
            if (_carrion.SpriteRig.CurrentChain.Name == "Spawn_enemy")
            {
                Point[] points;
                // Starts at 12 but is set to 8 in every branch before being used.
                int enemyWidth = 12;

                if (_carrion.FaceDirection == Direction.Left)
                {
                    if (_carrion.SpriteRig.CurrentPose == 5)
                    {
                        enemyWidth = 8;
                        points = new Point[] {                             
                            new Point((-9 - enemyWidth) * 8,   0),
                            new Point((-9 - enemyWidth) * 8,   40 * 2),
                            new Point((12 - enemyWidth) * 8,   40 * 2),
                            new Point((12 - enemyWidth) * 8,   0),
                            new Point((-9 - enemyWidth) * 8,   0)
                        };

                        _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
                        _carrionBoundingPolygon.Points = points;
                    }
                    if (_carrion.SpriteRig.CurrentPose == 18)
                    {
                        enemyWidth = 8;
                        points = new Point[] {                             
                            new Point((-9 + enemyWidth) * 8,   0),
                            new Point((-9 + enemyWidth) * 8,   40 * 2),
                            new Point((12 + enemyWidth) * 8,   40 * 2),
                            new Point((12 + enemyWidth) * 8,   0),
                            new Point((-9 + enemyWidth) * 8,   0)
                        };

                        _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
                        _carrionBoundingPolygon.Points = points;
                    }
                }
                else
                {
                    if (_carrion.SpriteRig.CurrentPose == 5)
                    {
                        enemyWidth = 8;
                        points = new Point[] {                             
                            new Point((-9 + enemyWidth) * 8,   0),
                            new Point((-9 + enemyWidth) * 8,   40 * 2),
                            new Point((12 + enemyWidth) * 8,   40 * 2),
                            new Point((12 + enemyWidth) * 8,   0),
                            new Point((-9 + enemyWidth) * 8,   0)
                        };

                        _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
                        _carrionBoundingPolygon.Points = points;
                    }
                    if (_carrion.SpriteRig.CurrentPose == 18)
                    {
                        enemyWidth = 8;
                        points = new Point[] {                             
                            new Point((-9 - enemyWidth) * 8,   0),
                            new Point((-9 - enemyWidth) * 8,   40 * 2),
                            new Point((12 - enemyWidth) * 8,   40 * 2),
                            new Point((12 - enemyWidth) * 8,   0),
                            new Point((-9 - enemyWidth) * 8,   0)
                        };

                        _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.Root.Position;
                        _carrionBoundingPolygon.Points = points;
                    }
                }
            }           

            // Kamikaze combos track the head every frame whenever a message is current, overriding
            // all shapes set above.
            if (_currentCombo == CarrionComboAction.Kamikaze_R || _currentCombo == CarrionComboAction.Kamikaze_L)
            {
                if (_currentCombo == CarrionComboAction.Kamikaze_R && _currentMessage != null)
                {
                    KamikazeComboFocusPlayerBoundingUpdate(_carrion, _currentMessage);
                }

                if (_currentCombo == CarrionComboAction.Kamikaze_L && _currentMessage != null)
                {
                    KamikazeComboFocusPlayerBoundingUpdate(_carrion, _currentMessage);
                }
            }
        }

        /// <summary>
        /// Places a 32 by 32 box on the "head_base_b1" sprite, clamped to X 3252..3700 and Y
        /// 360..600. Messages that are not movements leave the polygon untouched.
        /// </summary>
        private void KamikazeComboFocusPlayerBoundingUpdate(Carrion carrion, CarrionMessage msg)
        {
            if (msg is CarrionMovementMessage)
            {
                CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;
                Vector3 playerPosition = GameSetting.CurrentPlayer.RootSprite.Position;


                _carrionBoundingPolygonRelLocation = _carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;

                // The upper X limit here is 3700, lower than the 3796 used for non-combo tracking
                // above.
                if (_carrionBoundingPolygonRelLocation.X < 3252f) { _carrionBoundingPolygonRelLocation.X = 3252f; }
                else if (_carrionBoundingPolygonRelLocation.X > 3700f) { _carrionBoundingPolygonRelLocation.X = 3700f; }
                if (_carrionBoundingPolygonRelLocation.Y < 360f) { _carrionBoundingPolygonRelLocation.Y = 360f; }
                else if (_carrionBoundingPolygonRelLocation.Y > 600f) { _carrionBoundingPolygonRelLocation.Y = 600f; }

                _carrionBoundingPolygon.Points = new Point[] { new Point(-16f, 16f), new Point(16f, 16f), new Point(16f, -16f), new Point(-16f, -16f), new Point(-16f, 16f) };
            }
        }

        /// <summary>
        /// Completion callback of the Swellow movement: gives control back to the player,
        /// re-enables body damage and level collision, and clears the boss's PlayerStuckFlag.
        /// </summary>
        private void EndSwellowActionHandler(Carrion carrion, CarrionMessage msg)
        {
            GameSetting.CurrentPlayer.CanReceiveInput = true;

            carrion.EnableBodyDamage = true;
            carrion.PlayerStuckFlag = false;

            GameSetting.CurrentPlayer.EnableFSM = true;
            GameSetting.CurrentPlayer.CollideWithLevel = true;
        }

        /// <summary>
        /// Completion handler for Kamikaze_R, choosing a box from the finished movement's type.
        /// Each box is offset by boundingMove * 8 from a base span. For RiseRight, -8 gives (-15 -
        /// 8) * 8 = -184 to (28 - 8) * 8 = 160. Kamikaze_R attaches it only to its final CrossLeft,
        /// so within this class only that branch is reached.
        /// </summary>
        private void KamikazeRComboHandler(Carrion carrion, CarrionMessage msg)
        {
            if (msg is CarrionMovementMessage)
            {
                CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;

                int boundingMove = 0;
                if (movementMessage.MovementType == CarrionMovementType.RiseRight)
                {
                    boundingMove = -8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((-15 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.SubMergeRight)
                {
                    boundingMove = 4;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((-15 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.CrossRight)
                {
                    // CrossRight uses a narrower, lower box: (1 + 8) * 8 = 72 to (28 + 8) * 8 =
                    // 288, 40 tall.
                    boundingMove = 8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((1 + boundingMove) * 8, 0),
                        new Point((1 + boundingMove) * 8, 20 * 2),
                        new Point((28 + boundingMove) * 8, 20 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((1 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.MoveLeft)
                {
                    boundingMove = -8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((-15 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.CrossLeft)
                {
                    // Sets a -80..184 box, 64 tall, and then calls EndComboHandler, which anchors
                    // the polygon at (3424, 400) and replaces these points with its HP-based
                    // shape.
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point(-40 * 2, 0),
                        new Point(-40 * 2, 32 * 2),
                        new Point(92 * 2, 32 * 2),
                        new Point(92 * 2, 0),
                        new Point(-40 * 2, 0)
                    };
                    EndComboHandler(carrion, msg);
                }
            }
        }

        /// <summary>
        /// Mirror of KamikazeRComboHandler for Kamikaze_L, which attaches it only to its final
        /// CrossRight. That branch is therefore the one reached here, and it ends in
        /// EndComboHandler.
        /// </summary>
        private void KamikazeLComboHandler(Carrion carrion, CarrionMessage msg)
        {
            if (msg is CarrionMovementMessage)
            {
                CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;

                int boundingMove = 0;
                if (movementMessage.MovementType == CarrionMovementType.RiseLeft)
                {
                    boundingMove = 8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((1 + boundingMove) * 8, 0),
                        new Point((1 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.SubMergeLeft)
                {
                    boundingMove = -8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((-15 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.CrossLeft) 
                {
                    boundingMove = -8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((-15 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 20 * 2),
                        new Point((12 + boundingMove) * 8, 20 * 2),
                        new Point((12 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.MoveRight)
                {
                    boundingMove = 8;
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point((-15 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 40 * 2),
                        new Point((28 + boundingMove) * 8, 0),
                        new Point((-15 + boundingMove) * 8, 0)
                    };
                }
                else if (movementMessage.MovementType == CarrionMovementType.CrossRight)
                {
                    _carrionBoundingPolygon.Points = new Point[] { 
                        new Point(-40 * 2, 0),
                        new Point(-40 * 2, 32  * 2),
                        new Point(92 * 2, 32 * 2),
                        new Point(92 * 2, 0),
                        new Point(-40 * 2, 0)
                    };
                    EndComboHandler(carrion, msg);
                }
            }
        } 

        /// <summary>
        /// Common completion handler for combos: parks the collision box at (3424, 400), the root
        /// for slot 2 facing left. Its width depends on the boss's remaining HP.
        /// </summary>
        private void EndComboHandler(Carrion carrion, CarrionMessage msg)
        {
            _carrionBoundingPolygonRelLocation = new Vector3(3424f, 400f, 0f);
            // HP as a percentage of HPMax. For example, 30 of 100 gives 30, above the 20
            // threshold, so the wider -80..184 box is used. At 20 or below, the box is -48..152.
            float damagePercent = ((float)_carrion.HP / (float)_carrion.HPMax) * 100f;
            if (damagePercent > 20f)
            {
                _carrionBoundingPolygon.Points = new Point[] { 
                    new Point(-80, 0),
                    new Point(-80, 64),
                    new Point(184, 64),
                    new Point(184, 0),
                    new Point(-80, 0)
                };
            }
            else
            {
                _carrionBoundingPolygon.Points = new Point[] { 
                    new Point(-48, 0),
                    new Point(-48, 64),
                    new Point(152, 64),
                    new Point(152, 0),
                    new Point(-48, 0)
                };
    
            }
        }

        /// <summary>
        /// Shows the boss status bar for this boss. The message argument is unused, so it matches
        /// the callback signature.
        /// </summary>
        private void ShowUI(Carrion carrion, CarrionMessage msg)
        {
            UI.BossStatusUI.GetInstance().ShowBossStatus(carrion);
        }

        /// <summary>
        /// Callback that only restores player input.
        /// </summary>
        private void EnableControlPlayer(Carrion carrion, CarrionMessage msg)
        {
            GameSetting.CurrentPlayer.CanReceiveInput = true;
        }

        /// <summary>
        /// Start callback of the pre-combo explode effect: plays a sound and shows a hint particle
        /// at the effect's position. The particle lasts 0.2 seconds less than the effect, so 1.8 of
        /// its 2 seconds.
        /// </summary>
        private void TrashExplodeEffect(Carrion carrion, CarrionMessage msg)
        {
            AudioManager.PlaySound("boss_3_roll");

            CarrionEffectMessage effectMessage = msg as CarrionEffectMessage;
            // Position is passed by reference straight from the message, so it must be a
            // CarrionEffectMessage.
            TimedEmitParticlePool.Instance.Summon("Boss_carrion_rubbish_Hint", ref effectMessage.Position, effectMessage.EffectTime - 0.2f);
        }

        /// <summary>
        /// Completion callback of the explode effect: a one-shot rubbish burst at the same position
        /// as the hint.
        /// </summary>
        private void EndingTrashExplodeEffect(Carrion carrion, CarrionMessage msg)
        {
            Vector3 emitPosition = (msg as CarrionEffectMessage).Position;
			OnceEmitParticlePool.Instance.Emit(ref emitPosition, Direction.None, "Boss_carrion_rubbish_onMove");
        }

        /// <summary>
        /// Opening step 1. MoveRight from slot 0 has just stepped to slot 1, and this sets the slot
        /// to 2 so the following right cross starts one slot further on.
        /// </summary>
        private void OpeningEndMoveRight1(Carrion carrion, CarrionMessage msg)
        { 
            _moveSlot = 2;
        }

        /// <summary>
        /// Opening step 2. The cross from slot 2 has just computed slot 5 and placed the root
        /// there. This pins the slot back to 3 and shakes the camera.
        /// </summary>
        private void OpeningEndCrossRight2(Carrion carrion, CarrionMessage msg)
        {
            _moveSlot = 3;
            GameSetting.ActiveCamera.Shake(3, 2f);
        }

        /// <summary>
        /// Opening step 3. Once the boss has risen it becomes damageable, the camera controller
        /// takes control and the boss HP bar appears.
        /// </summary>
        private void OpeningEndRiseLeft(Carrion carrion, CarrionMessage msg)
        {
            _carrion.EnableBodyDamage = true;
            CarrionCameraController.GetInstance(this).TakeControl(true, true);
            ShowUI(_carrion, msg);
        }

        /// <summary>
        /// Final opening step. The submerge has just lowered the slot to 2, and this restores slot
        /// 3, marks the opening as done and applies the end-of-combo collision box.
        /// </summary>
        private void OpeningEndSubmergeLeft(Carrion carrion, CarrionMessage msg)
        {
            _moveSlot = 3;
            _openingSceneEnd = true;
            EndComboHandler(carrion, msg);
        }

        /// <summary>
        /// Per-frame callback for quick jumps. After pose 4, the first frame the head drops below Y
        /// 384 emits one rubbish burst there. generalFlag on the message stops any repeat for the
        /// rest of that movement.
        /// </summary>
        private void EmitTrashWhenCarrionMoveDown_QuickJump(Carrion carrion, CarrionMessage msg)
        {
            CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;
            Vector3 headBonePosition = carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;
            if (_carrion.SpriteRig.CurrentPose > 4 && headBonePosition.Y < 384f && movementMessage.generalFlag == false)
            {                
                // Z is lowered by one before emitting, so the burst is not placed at exactly the
                // head's depth.
                headBonePosition.Z = headBonePosition.Z - 1f;
				OnceEmitParticlePool.Instance.Emit(ref headBonePosition, Direction.None, "Boss_carrion_rubbish_onMove");
                movementMessage.generalFlag = true;
            }
        }

        /// <summary>
        /// Same rule as the quick jump, but it arms after pose 1 to match the earlier dive in the
        /// long-jump chain.
        /// </summary>
        private void EmitTrashWhenCarrionMoveDown_LongJump(Carrion carrion, CarrionMessage msg)
        {
            CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;
            Vector3 headBonePosition = carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;
            if (_carrion.SpriteRig.CurrentPose > 1 && headBonePosition.Y < 384f && movementMessage.generalFlag == false)
            {                
                headBonePosition.Z = headBonePosition.Z - 1f;
				OnceEmitParticlePool.Instance.Emit(ref headBonePosition, Direction.None, "Boss_carrion_rubbish_onMove");
                movementMessage.generalFlag = true;
            }
        }

        /// <summary>
        /// Same rule, armed after pose 9, matching the submerge chain's dive sound at pose 10.
        /// </summary>
        private void EmitTrashWhenCarrionMoveDown_SubMerge(Carrion carrion, CarrionMessage msg)
        {
            CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;
            Vector3 headBonePosition = carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;
            if (_carrion.SpriteRig.CurrentPose > 9 && headBonePosition.Y < 384f && movementMessage.generalFlag == false)
            {                
                headBonePosition.Z = headBonePosition.Z - 1f;
				OnceEmitParticlePool.Instance.Emit(ref headBonePosition, Direction.None, "Boss_carrion_rubbish_onMove");
                movementMessage.generalFlag = true;
            }
        }

        /// <summary>
        /// Same rule, armed after pose 11, matching the tail-submerge dive sound at pose 12.
        /// </summary>
        private void EmitTrashWhenCarrionMoveDown_TailSubMerge(Carrion carrion, CarrionMessage msg)
        {
            CarrionMovementMessage movementMessage = msg as CarrionMovementMessage;
            Vector3 headBonePosition = carrion.SpriteRig.BodySprites.FindByName("head_base_b1").Position;
            if (_carrion.SpriteRig.CurrentPose > 11 && headBonePosition.Y < 384f && movementMessage.generalFlag == false)
            {
                headBonePosition.Z = headBonePosition.Z - 1f;
				OnceEmitParticlePool.Instance.Emit(ref headBonePosition, Direction.None, "Boss_carrion_rubbish_onMove");
                movementMessage.generalFlag = true;
            }
        }
        #endregion
       
        #region Action

        /// <summary>
        /// Starts a combo: it marks the combo as running, queues its movement messages with their
        /// callbacks, appends an EndCombo marker and makes the queue head current. Any effect
        /// message queued beforehand by an overload comes out first. The current message is
        /// replaced outright, so starting a combo while one is running drops the running message.
        /// </summary>
        public void ProcessComboAction(CarrionComboAction action)
        {
            // Cleared here and set back only when the trailing EndCombo marker is reached in
            // AnimationUpdate.
            _endCombo = false;
            _currentCombo = action;

            switch (action)
            {
                #region opening
                // Four-step entrance from slot 0: quick jump right, long cross right, rise left,
                // submerge left. Each step's completion callback corrects the slot or enables the
                // fight, as traced in the Opening* handlers.
                case CarrionComboAction.Opening:
                    {
                        CarrionMovementMessage m = new CarrionMovementMessage(CarrionMovementType.MoveRight, 0f, 0.9f);
                        m.onCompleteProcess = OpeningEndMoveRight1;
						m.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_QuickJump;
                        ReceiveMessage(m);
                    }
                    {
                        CarrionMovementMessage m = new CarrionMovementMessage(CarrionMovementType.CrossRight, 0.1f, 1.5f);
                        m.onCompleteProcess = OpeningEndCrossRight2;
						m.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_LongJump;
                        ReceiveMessage(m);
                    }
                    {
                        CarrionMovementMessage m = new CarrionMovementMessage(CarrionMovementType.RiseLeft, 0f, 1f);
                        m.onCompleteProcess = OpeningEndRiseLeft;
                        ReceiveMessage(m);
                    }
                    {
                        CarrionMovementMessage m = new CarrionMovementMessage(CarrionMovementType.SubMergeLeft, 0f);
                        m.onCompleteProcess = OpeningEndSubmergeLeft;
						m.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        ReceiveMessage(m);
                    }
                    break;
                #endregion
                #region kamikaze
                // Queues messages only when the player is left of the current slot's centre. From
                // slot 3 that gives SubMergeLeft, two MoveLefts, CrossRight, CrossLeft, RiseRight,
                // four MoveRights, four MoveLefts, RiseRight and Idle. With the player on the
                // right, only the EndCombo marker is queued.
                case CarrionComboAction.Kamikaze:
                    {
                        Direction playerSide = Direction.Right;
                        if (GameSetting.CurrentPlayer.RootSprite.Position.X < GetActualPositionFromMoveSlot(_moveSlot).X)
                        {
                            playerSide = Direction.Left;
                        }

                        if (playerSide == Direction.Left)
                        {
                            if (_moveSlot > 0)
                            {
                                ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.SubMergeLeft));
                                for (int i = 1; i <= _moveSlot - 1; i++)
                                {
                                    ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.MoveLeft));
                                }
                                ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.CrossRight));
                            }
                            else if (_moveSlot == 0)
                            {
                                ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.CrossRight));
                            }

                            ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.CrossLeft));
                            ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.RiseRight));
                            for (int i = 1; i <= _moveSlotLimit; i++)
                            {
                                ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.MoveRight));
                            }
                            for (int i = 1; i <= _moveSlotLimit; i++)
                            {
                                ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.MoveLeft));
                            }
                            ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.RiseRight));
                            ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Idle));
                        }
                    }
                    break;
                // Sets an initial collision box anchored at (3424, 400), spanning -24 to 64 + 4 *
                // 48 = 256. It then queues rise, submerge, cross left, quick jump right, and a
                // cross right whose handler applies the end-of-combo box.
                case CarrionComboAction.Kamikaze_L:
                    {
                        _carrionBoundingPolygonRelLocation = new Vector3(3424f, 400f, 0f);
                        _carrionBoundingPolygon.Points = new Point[] { 
                                            new Point(-24, 0),
                                            new Point(-24, 80),
                                            new Point(64 + _moveSlotLimit * 48, 80),
                                            new Point(64 + _moveSlotLimit * 48, 0),
                                            new Point(-24, 0)
                        };

                        CarrionMovementMessage m1 = new CarrionMovementMessage(CarrionMovementType.RiseLeft, 0f, 1f);
                        ReceiveMessage(m1);

                        CarrionMovementMessage m2 = new CarrionMovementMessage(CarrionMovementType.SubMergeLeft, 0f, 1.5f);
						m2.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        ReceiveMessage(m2);

                        CarrionMovementMessage m3 = new CarrionMovementMessage(CarrionMovementType.CrossLeft, 0f, 1.5f);
						m3.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_LongJump;
                        ReceiveMessage(m3);

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.MoveRight);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_QuickJump;
                        ReceiveMessage(m4);

                        CarrionMovementMessage m5 = new CarrionMovementMessage(CarrionMovementType.CrossRight, 1f, 1.5f);
						m5.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_LongJump;
                        m5.onCompleteProcess = KamikazeLComboHandler;
                        ReceiveMessage(m5);
                    }
                    break;
                // Mirror of Kamikaze_L with a fixed -152..128 starting box. The final cross left
                // carries KamikazeRComboHandler.
                case CarrionComboAction.Kamikaze_R:
                    {
                        _carrionBoundingPolygonRelLocation = new Vector3(3424f, 400f, 0f);
                        _carrionBoundingPolygon.Points = new Point[]{ 
                                            new Point(-152, 0),
                                            new Point(-152, 80),
                                            new Point(128, 80),
                                            new Point(128, 0),
                                            new Point(-152, 0)
                        };

                        CarrionMovementMessage m1 = new CarrionMovementMessage(CarrionMovementType.RiseRight, 0f, 1f);
                        ReceiveMessage(m1);

                        CarrionMovementMessage m2 = new CarrionMovementMessage(CarrionMovementType.SubMergeRight, 0f, 1.5f);
						m2.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        ReceiveMessage(m2);

                        CarrionMovementMessage m3 = new CarrionMovementMessage(CarrionMovementType.CrossRight, 0f, 1.5f);
						m3.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_LongJump;
                        ReceiveMessage(m3);

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.MoveLeft);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_QuickJump;
                        ReceiveMessage(m4);

                        CarrionMovementMessage m5 = new CarrionMovementMessage(CarrionMovementType.CrossLeft, 1f, 1.5f);
						m5.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_LongJump;
                        m5.onCompleteProcess = KamikazeRComboHandler;
                        ReceiveMessage(m5);
                    }
                    break;
                // A single quick jump left that ends the combo through EndComboHandler.
                case CarrionComboAction.KamikazeMini_L:
                    {
                        CarrionMovementMessage m1 = new CarrionMovementMessage(CarrionMovementType.MoveLeft, 1f, 1f);
						m1.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_QuickJump;
                        m1.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m1);
                    }
                    break;
                case CarrionComboAction.KamikazeMini_R:
                    {
                        CarrionMovementMessage m1 = new CarrionMovementMessage(CarrionMovementType.MoveRight, 1f, 1f);
						m1.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_QuickJump;
                        m1.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m1);
                    }
                    break;
                #endregion

                #region laser
                // Rise, idle, fire the laser, then submerge. Laser sound and charge come from
                // CarrionCorePlayAnimation, and the flame and shots come from AttackUpdate at the
                // chain's poses.
                case CarrionComboAction.LaserAttack_R:
                    {                        
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.RiseRight));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Idle, 0.0f, 2f));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Laser_attack, 0f, 1.5f));

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.SubMergeRight, 1f, 1f);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                case CarrionComboAction.LaserAttack_L:
                    {
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.RiseLeft));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Idle, 0.0f, 2f));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Laser_attack, 0f, 1.5f));

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.SubMergeLeft, 1f, 1f);
                        m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                #endregion

                #region spawn.enemy
                // The spawn movement itself creates the enemies through AttackUpdate's Spawn_enemy
                // poses. The trailing submerge closes the combo.
                case CarrionComboAction.SpawnEnemy_L:
                    {                        
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.SpawnEnemy));
                        
                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.SubMergeLeft, 1f, 1f);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                case CarrionComboAction.SpawnEnemy_R:
                    {
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.SpawnEnemy));
                       
                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.SubMergeRight, 1f, 1f);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                #endregion

                #region swellow
                // The swallow movement's completion restores the player, before the submerge that
                // closes the combo.
                case CarrionComboAction.Swellow_L:
                    {                        
                        CarrionMovementMessage m5 = new CarrionMovementMessage(CarrionMovementType.SwellowLeft);
                        m5.onCompleteProcess = EndSwellowActionHandler;
                        ReceiveMessage(m5);

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.SubMergeLeft, 1f, 1f);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                case CarrionComboAction.Swellow_R:
                    {                        
                        CarrionMovementMessage m5 = new CarrionMovementMessage(CarrionMovementType.SwellowRight);
                        m5.onCompleteProcess = EndSwellowActionHandler;
                        ReceiveMessage(m5);

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.SubMergeRight, 1f, 1f);
						m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_SubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                #endregion

                #region tail.Attack
                // Rise, tail strike, tail fire, then a tail submerge that moves one slot left and
                // ends the combo.
                case CarrionComboAction.TailAttack_L:
                    {                       
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.RiseLeft));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Tail_attack, 0f, 1.5f));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Tail_attack_fire));
                        
                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.Tail_submergeLeft, 1f, 1f);
                        m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_TailSubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);                        
                    }
                    break;
                case CarrionComboAction.TailAttack_R:
                    {                        
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.RiseRight));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Tail_attack, 0f, 1.5f));
                        ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.Tail_attack_fire));

                        CarrionMovementMessage m4 = new CarrionMovementMessage(CarrionMovementType.Tail_submergeRight, 1f, 1f);
                        m4.onAnimationPlaying = EmitTrashWhenCarrionMoveDown_TailSubMerge;
                        m4.onCompleteProcess = EndComboHandler;
                        ReceiveMessage(m4);
                    }
                    break;
                #endregion

                default:
                    break;
            }

            // Every combo, including an unknown action or a plain Kamikaze with the player on the
            // right, ends with this marker, so EndCombo always becomes true again.
            ReceiveMessage(new CarrionMovementMessage(CarrionMovementType.EndCombo));
            // Pulls the first queued message, which is an explode effect when the effect overload
            // queued one.
            _currentMessage = FetchCurrentMessage();
        }

        /// <summary>
        /// Slot values outside 0..4 are ignored and the current slot is kept. For example, -1
        /// leaves _moveSlot unchanged before the combo starts.
        /// </summary>
        public void ProcessComboAction(CarrionComboAction action, int moveSlot)
        {
            if (moveSlot >= 0 && moveSlot <= 4)
            {
                _moveSlot = moveSlot;
            }

            ProcessComboAction(action);
        }

        /// <summary>
        /// Like the slot overload, but it also sets facing and queues a 2-second explode effect 16
        /// units below the slot's position ahead of the combo. The combo's movements therefore
        /// start only after that effect finishes.
        /// </summary>
        public void ProcessComboAction(CarrionComboAction action, int moveSlot, Direction face)
        {
            if (moveSlot >= 0 && moveSlot <= 4)
            {
                _moveSlot = moveSlot;
            }
            _carrion.Face(face);

            // Both branches queue the same effect, so every action gets the explosion first.
            if(action == CarrionComboAction.TailAttack_L || action == CarrionComboAction.TailAttack_R)
            {
                CarrionEffectMessage explodeItemMessage = new CarrionEffectMessage(TrashExplodeEffect, 2.0f, GetActualPositionFromMoveSlot(_moveSlot) + 16f *Vector3.Down);
                explodeItemMessage.onCompleteProcess = EndingTrashExplodeEffect;
                ReceiveMessage(explodeItemMessage);
            }
            else
            {
                CarrionEffectMessage explodeItemMessage = new CarrionEffectMessage(TrashExplodeEffect, 2.0f, GetActualPositionFromMoveSlot(_moveSlot) + 16f * Vector3.Down);
                explodeItemMessage.onCompleteProcess = EndingTrashExplodeEffect;
                ReceiveMessage(explodeItemMessage);
            }

            // The effect was queued first, so ProcessComboAction's fetch makes it the current
            // message.
            ProcessComboAction(action);
        }

        /// <summary>
        /// Same as the facing overload but without the explode effect, so the first movement starts
        /// on the next update. The constructor uses this for the opening.
        /// </summary>
        public void ProcessComboActionWOEffect(CarrionComboAction action, int moveSlot, Direction face)
        {
            if (moveSlot >= 0 && moveSlot <= 4)
            {
                _moveSlot = moveSlot;
            }
            _carrion.Face(face);

            ProcessComboAction(action);
        }
        #endregion
    }
}

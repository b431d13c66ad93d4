/*
 * Defines message objects that carry an action request together with callbacks. Every message
 * inherits a start handler and a completion handler. A movement message turns a
 * CarrionMovementType into an animation clip name, an animation speed and an end delay. An effect
 * message holds a duration and a world position, and stores its handler as the start handler.
 */
using Microsoft.Xna.Framework;

namespace Trashman.Character
{
    /// <summary>
    /// Both handlers are public fields and stay null until someone assigns them; nothing in this
    /// file invokes them.
    /// </summary>
    public abstract class CarrionMessage
    {
        public CarrionMsgProcessHandler onCompleteProcess;
        public CarrionMsgProcessHandler onStartProcess;
    }

    public class CarrionMovementMessage : CarrionMessage
    {
        /// <summary>
        /// Defaults to 1, so the one- and two-argument constructors give normal playback speed.
        /// </summary>
        private float _animationSpeed = 1f;
        private string _movementAnimName = "";
        /// <summary>
        /// Stays 0 unless the two- or three-argument constructor or the MovementEndDelayTime setter
        /// supplies a value.
        /// </summary>
        private float _movementEndDelayTime;
        private CarrionMovementType _movementType;
        
        //애니메이션 진행 도중이나 후에 호출됨
        //레이저 공격 시 레이저 발사 타이밍을 맞추는 등 사용
        public CarrionMsgProcessHandler onAnimationPlaying;
        /// <summary>
        /// Each constructor resets this to false, so any other value has to be set after
        /// construction.
        /// </summary>
        public bool generalFlag;

        /// <summary>
        /// Unlike the other properties, this one has a setter, so the end delay can change after
        /// the message is built.
        /// </summary>
        public float MovementEndDelayTime
        {
            get { return _movementEndDelayTime; }
            set { _movementEndDelayTime = value; }
        }

        public float AnimationSpeed
        {
            get { return _animationSpeed; }
        }

        public string MovementAnimName
        {
            get { return _movementAnimName; }
        }

        public CarrionMovementType MovementType
        {
            get { return _movementType; }
        }

        /// <summary>
        /// Every constructor calls SetMovementTypeAnimName, and its default branch always assigns a
        /// name, so MovementAnimName is never left as the empty initial string.
        /// </summary>
        public CarrionMovementMessage(CarrionMovementType type)
        {
            generalFlag = false;
            SetMovementTypeAnimName(type);
        }

        public CarrionMovementMessage(CarrionMovementType type, float endDelayTime)
        {
            generalFlag = false;
            SetMovementTypeAnimName(type);
            _movementEndDelayTime = endDelayTime;
        }

        public CarrionMovementMessage(CarrionMovementType type, float endDelayTime, float animSpeed)
        {
            generalFlag = false;
            SetMovementTypeAnimName(type);
            _movementEndDelayTime = endDelayTime;
            _animationSpeed = animSpeed;
        }


        /// <summary>
        /// Left and right variants share one clip; for example, MoveLeft and MoveRight both give
        /// "Quick_jump_D_C". Code that needs the direction must therefore read MovementType, not
        /// the clip name. Any enum value that is not listed falls through to "Idle_C".
        /// </summary>
        private void SetMovementTypeAnimName(CarrionMovementType type)
        {
            _movementType = type;

            switch (type)
            {
                case CarrionMovementType.Idle:
                    _movementAnimName = "Idle_C";
                    break;
                case CarrionMovementType.MoveLeft:
                    _movementAnimName = "Quick_jump_D_C";
                    break;
                case CarrionMovementType.MoveRight:
                    _movementAnimName = "Quick_jump_D_C";
                    break;
                case CarrionMovementType.CrossLeft:
                    _movementAnimName = "Long_jump_A_D";
                    break;
                case CarrionMovementType.CrossRight:
                    _movementAnimName = "Long_jump_A_D";
                    break;
                case CarrionMovementType.RiseLeft:
                    _movementAnimName = "Rise_C";
                    break;
                case CarrionMovementType.RiseRight:
                    _movementAnimName = "Rise_C";
                    break;
                case CarrionMovementType.SubMergeLeft:
                    _movementAnimName = "Sub_merge";
                    break;
                case CarrionMovementType.SubMergeRight:
                    _movementAnimName = "Sub_merge";
                    break;
                case CarrionMovementType.SpawnEnemy:
                    _movementAnimName = "Spawn_enemy";
                    break;
                case CarrionMovementType.Laser_attack: 
                    _movementAnimName = "Laser_attack";
                    break;
                case CarrionMovementType.Tail_attack:
                    _movementAnimName = "Tail_attack";
                    break;
                case CarrionMovementType.Tail_attack_fire:
                    _movementAnimName = "Tail_follow_fire";
                    break;
                case CarrionMovementType.Tail_submergeLeft:
                    _movementAnimName = "Tail_submerge";
                    break;
                case CarrionMovementType.Tail_submergeRight:
                    _movementAnimName = "Tail_submerge";
                    break;
                case CarrionMovementType.SwellowLeft :
                    _movementAnimName = "Swellow";
                    break;
                case CarrionMovementType.SwellowRight :
                    _movementAnimName = "Swellow";
                    break;
                case CarrionMovementType.Die :
                    _movementAnimName = "Die";
                    break;
                // EndCombo does not get a clip of its own name; it reuses the still submerge clip.
                case CarrionMovementType.EndCombo:
                    _movementAnimName = "Sub_merge_still";
                    break;
                default:
                    _movementAnimName = "Idle_C";
                    break;
            }
        }
    }

    public class CarrionEffectMessage : CarrionMessage
    {
        private float _effectTime;

        /// <summary>
        /// A public mutable field, so the position can be changed after construction, while
        /// EffectTime is read-only.
        /// </summary>
        public Vector3 Position;

        public float EffectTime
        {
            get { return _effectTime; }
        }

        /// <summary>
        /// The effect handler goes into onStartProcess, and onCompleteProcess is left null unless a
        /// caller assigns it.
        /// </summary>
        public CarrionEffectMessage(CarrionMsgProcessHandler effectHandler, float effectTime, Vector3 position)
        {
            _effectTime = effectTime;
            Position = position;
            onStartProcess = effectHandler;
        }
    }
}

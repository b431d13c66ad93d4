using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Input;
using X10.FRB;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Items;
using Trashman.ParticleEffects;
using Trashman.UI;
using Trashman.Weapons;

namespace Trashman.Character
{
    /// <summary>
    /// What the player's states share: moves and aim read from TrashmanControl, the weapon,
    /// grenade and repair-kit keys, and the fall to State_Die once HP is gone.
    /// </summary>
    public abstract class PlayerState : State<Player>
    {
        protected const float RunSpeed = 50f;
        /// <summary>
        /// HP one repair kit gives back.
        /// </summary>
        protected const int RepairKitValue = 50;

        protected PlayerState(string name) : base(name)
        {
        }

        protected static bool Pushed(Player player, TrashmanControl control)
        {
            return player.CanReceiveInput && InputControlBinder.KeyPushed(control);
        }

        protected static bool Held(Player player, TrashmanControl control)
        {
            return player.CanReceiveInput && InputControlBinder.KeyHold(control);
        }

        /// <summary>
        /// -1 for left, 1 for right, 0 for neither or both.
        /// </summary>
        protected static int MoveInput(Player player)
        {
            int move = 0;
            if (Held(player, TrashmanControl.Left)) --move;
            if (Held(player, TrashmanControl.Right)) ++move;
            return move;
        }

        protected static void Face(Player player, int move)
        {
            if (move != 0)
                player.FaceDirection = (move < 0) ? Direction.Left : Direction.Right;
        }

        /// <summary>
        /// Jump and roll, shared by the standing and running states.
        /// </summary>
        protected static bool GroundAction(Player player, int move)
        {
            if (Pushed(player, TrashmanControl.Jump))
            {
                Face(player, move);
                player.RootSprite.YVelocity = GameSetting.JumpVelocity;
                player.FSM.ChangeState(State_Jump.GetInstance());
                return true;
            }
            if (Pushed(player, TrashmanControl.Roll))
            {
                Face(player, move);
                player.FSM.ChangeState(State_Roll.GetInstance());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Air control and second jump, shared by the jump and fall states.
        /// </summary>
        protected static bool AirMove(Player player)
        {
            int move = MoveInput(player);
            Face(player, move);
            player.RootSprite.XVelocity = move * RunSpeed;
            if (Pushed(player, TrashmanControl.Jump) && !player.SecondJump)
            {
                player.SecondJump = true;
                player.RootSprite.YVelocity = GameSetting.JumpVelocity;
                player.FSM.ChangeState(State_Jump.GetInstance());
                return true;
            }
            if (Pushed(player, TrashmanControl.Roll) && player.AirDash && !player.Dashed)
            {
                player.FSM.ChangeState(State_Roll.GetInstance());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set once the mouse has moved in play; from then on the mouse aims.
        /// </summary>
        private static bool _mouseAim;

        /// <summary>
        /// Sets FireDirection, in radians from the right. A right stick pushed past half way aims
        /// freely; up and down keys aim in 45-degree steps; otherwise a mouse that has been moved
        /// aims at its pointer, and without one the shot goes the way the player faces. Down aims
        /// only in the air. Returns the aim's horizontal sign.
        /// </summary>
        protected static int Aim(Player player, bool inAir)
        {
            float angle;
            int y = Held(player, TrashmanControl.Up) ? 1 : ((inAir && Held(player, TrashmanControl.Down)) ? -1 : 0);
            if (InputManager.Mouse.XChange != 0 || InputManager.Mouse.YChange != 0)
                _mouseAim = true;
            if (player.CanReceiveInput && InputControlBinder.RightStickMagnitude() > 0.5)
            {
                Vector2 stick = GamePad.GetState(PlayerIndex.One).ThumbSticks.Right;
                angle = (float)Math.Atan2(stick.Y, stick.X);
            }
            else if (y == 0 && _mouseAim && player.CanReceiveInput)
            {
                Vector3 position = player.RootSprite.Position;
                angle = (float)Math.Atan2(InputManager.Mouse.WorldYAt(position.Z) - position.Y,
                    InputManager.Mouse.WorldXAt(position.Z) - position.X);
            }
            else
            {
                int x = MoveInput(player);
                if (y == 0)
                    x = (player.FaceDirection == Direction.Left) ? -1 : 1;
                angle = (float)Math.Atan2(y, x);
            }
            player.FireDirection = angle;
            float cos = (float)Math.Cos(angle);
            return (cos > 0.01f) ? 1 : ((cos < -0.01f) ? -1 : 0);
        }

        /// <summary>
        /// In the air the player turns to the aim unless steered.
        /// </summary>
        protected static void AirAim(Player player)
        {
            int aim = Aim(player, true);
            if (MoveInput(player) == 0)
                Face(player, aim);
        }

        /// <summary>
        /// Death, weapon and grenade switching and repair kits, for the states that allow them.
        /// Returns true when the state has been changed.
        /// </summary>
        protected static bool CommonInput(Player player)
        {
            if (player.HP <= 0)
            {
                player.FSM.ChangeState(State_Die.GetInstance());
                return true;
            }

            if (!player.Destroyer && player.Weapon != null)
            {
                int slot = (int)player.Weapon.WeaponType;
                if (Pushed(player, TrashmanControl.Weapon1)) SwitchWeapon(player, WeaponType.ZytronBlaster);
                else if (Pushed(player, TrashmanControl.Weapon2)) SwitchWeapon(player, WeaponType.LaserSMG);
                else if (Pushed(player, TrashmanControl.Weapon3)) SwitchWeapon(player, WeaponType.WaveEmitter);
                else if (Pushed(player, TrashmanControl.Weapon4)) SwitchWeapon(player, WeaponType.PhotonLauncher);
                else if (Pushed(player, TrashmanControl.CycleWeaponNext)) CycleWeapon(player, slot, 1);
                else if (Pushed(player, TrashmanControl.CycleWeaponPrev)) CycleWeapon(player, slot, -1);
            }

            if (Pushed(player, TrashmanControl.SwitchGrenade))
            {
                player.GrenadeType = (player.GrenadeType == GrenadeType.HE) ? GrenadeType.EMP : GrenadeType.HE;
                StatusUI.GetInstance().UpdateNumber();
            }

            if (Pushed(player, TrashmanControl.RepairKit) && player.HP < player.HPMax &&
                Inventory.GetInstance().GetItemAmount(ItemType.RepairKit) > 0)
            {
                Inventory.GetInstance().AddItem(ItemType.RepairKit, -1);
                player.UseRepairKit(RepairKitValue);
                SoundLibrary.PlaySound(SoundFile.HPRefill);
                StatusUI.GetInstance().UpdateNumber();
            }
            return false;
        }

        /// <summary>
        /// The four hand weapons in slot order; the ArchCannon comes only with the destroyer suit.
        /// </summary>
        private static void CycleWeapon(Player player, int slot, int step)
        {
            for (int i = 1; i < 4; ++i)
            {
                int next = (slot + step * i + 4) % 4;
                if (GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey(next))
                {
                    SwitchWeapon(player, (WeaponType)next);
                    return;
                }
            }
        }

        private static void SwitchWeapon(Player player, WeaponType type)
        {
            if (player.Weapon.WeaponType == type || !GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey((int)type))
                return;
            Weapon weapon = GetWeapon(type);
            player.UnEquipWeapon();
            player.EquipWeapon(weapon);
            StatusUI.GetInstance().WeaponType = type;
            GameSetting.CurrentProfile.EquipedWeapon = type;
            GameMenuUI.GetInstance().SetWeapon(type);
        }

        public static Weapon GetWeapon(WeaponType type)
        {
            switch (type)
            {
                case WeaponType.LaserSMG:
                    return LaserSMG.GetInstance();
                case WeaponType.WaveEmitter:
                    return WaveEmitter.GetInstance();
                case WeaponType.PhotonLauncher:
                    return PhotonLauncher.GetInstance();
                case WeaponType.ArchCannon:
                    return ArchCannon.GetInstance();
                default:
                    return ZytronBlaster.GetInstance();
            }
        }

        /// <summary>
        /// Shows the state's idle pose unless a shot is being aimed, whose pose Player.Update keeps.
        /// </summary>
        protected void SetIdlePose(Player player)
        {
            player.Cycle = true;
            if (player.FireDelay <= 0)
                player.SpriteRig.SetPose(Name + "_idle", 0);
            else
                player.SpriteRig.SetPose(Name + "_fire", 0);
        }
    }

    public class State_Stand : PlayerState
    {
        private static State_Stand _instance;

        private State_Stand() : base("stand")
        {
        }

        public static State_Stand GetInstance()
        {
            if (_instance == null)
                _instance = new State_Stand();
            return _instance;
        }

        public override void Enter(Player player)
        {
            player.SecondJump = false;
            player.Dashed = false;
            SetIdlePose(player);
        }

        public override void Execute(Player player)
        {
            if (CommonInput(player))
                return;
            if (!player.IsOnGround)
            {
                player.FSM.ChangeState(State_Fall.GetInstance());
                return;
            }
            int move = MoveInput(player);
            if (GroundAction(player, move))
                return;
            if (move != 0)
            {
                Face(player, move);
                player.FSM.ChangeState(State_Run.GetInstance());
                return;
            }
            // Standing, a shot behind turns the player round.
            Face(player, Aim(player, false));
        }
    }

    public class State_Run : PlayerState
    {
        private static State_Run _instance;
        private bool _backFire;

        /// <summary>
        /// The player runs one way and shoots the other, in the backward run pose.
        /// </summary>
        public bool BackFire { get { return _backFire; } }

        private State_Run() : base("run")
        {
        }

        public static State_Run GetInstance()
        {
            if (_instance == null)
                _instance = new State_Run();
            return _instance;
        }

        public override void Enter(Player player)
        {
            _backFire = false;
            player.Cycle = true;
            player.SpriteRig.SetPose((player.FireDelay > 0) ? "run" : "run_idle", 0);
        }

        public override void Exit(Player player)
        {
            _backFire = false;
        }

        public override void Execute(Player player)
        {
            if (CommonInput(player))
                return;
            int move = MoveInput(player);
            if (GroundAction(player, move))
                return;
            if (!player.IsOnGround)
            {
                player.FSM.ChangeState(State_Fall.GetInstance());
                return;
            }
            if (move == 0)
            {
                player.FSM.ChangeState(State_Stand.GetInstance());
                return;
            }
            Face(player, move);
            player.RootSprite.XVelocity = move * RunSpeed;

            // Aiming against the run keeps the legs going and turns the shot round.
            int aim = Aim(player, false);
            if (aim != 0 && aim != move && player.FireDelay > 0)
            {
                if (!_backFire)
                {
                    _backFire = true;
                    player.SpriteRig.SetPose("run_back", player.SpriteRig.TimeFromStartOfAnimation);
                }
            }
            else if (_backFire)
            {
                SetFalseBackFire(player);
            }
        }

        /// <summary>
        /// Ends a backward shot. The run pose comes back only if the backward one still shows, so
        /// a pose set by a cutscene is kept.
        /// </summary>
        public void SetFalseBackFire(Player player)
        {
            _backFire = false;
            if (player.SpriteRig.CurrentChain != null && player.SpriteRig.CurrentChain.Name == "run_back")
                player.SpriteRig.SetPose("run", player.SpriteRig.TimeFromStartOfAnimation);
        }

        /// <summary>
        /// A weapon mounted on the run is drawn lowered and pointing forward.
        /// </summary>
        public void ChangeWeapon(Player player)
        {
            SetFalseBackFire(player);
            player.ResetFire();
            player.SpriteRig.SetPose("run_idle", player.SpriteRig.TimeFromStartOfAnimation);
        }
    }

    public class State_Jump : PlayerState
    {
        private static State_Jump _instance;

        private State_Jump() : base("jump")
        {
        }

        public static State_Jump GetInstance()
        {
            if (_instance == null)
                _instance = new State_Jump();
            return _instance;
        }

        /// <summary>
        /// Whoever starts the jump sets the upward speed, so a script can jump the player as high
        /// as it likes.
        /// </summary>
        public override void Enter(Player player)
        {
            player.HoverState = HoverState.Jumping;
            SetIdlePose(player);
        }

        public override void Execute(Player player)
        {
            if (CommonInput(player) || AirMove(player))
                return;
            if (player.RootSprite.YVelocity <= 0)
            {
                player.FSM.ChangeState(State_Fall.GetInstance());
                return;
            }
            AirAim(player);
        }
    }

    public class State_Fall : PlayerState
    {
        private static State_Fall _instance;

        private State_Fall() : base("fall")
        {
        }

        public static State_Fall GetInstance()
        {
            if (_instance == null)
                _instance = new State_Fall();
            return _instance;
        }

        public override void Enter(Player player)
        {
            player.HoverState = HoverState.Falling;
            SetIdlePose(player);
        }

        public override void Execute(Player player)
        {
            if (CommonInput(player))
                return;
            if (player.IsOnGround)
            {
                player.FSM.ChangeState(MoveInput(player) != 0 ? (State<Player>)State_Run.GetInstance() : State_Stand.GetInstance());
                return;
            }
            if (AirMove(player))
                return;
            AirAim(player);
        }
    }

    /// <summary>
    /// A roll on the ground; with the air dash unlocked, also one straight dash per jump.
    /// </summary>
    public class State_Roll : PlayerState
    {
        private const float _rollTime = 0.4f;
        private const float _rollSpeed = 100f;

        private static State_Roll _instance;
        private float _time;
        private int _direction;

        private State_Roll() : base("roll")
        {
        }

        public static State_Roll GetInstance()
        {
            if (_instance == null)
                _instance = new State_Roll();
            return _instance;
        }

        public override void Enter(Player player)
        {
            _time = _rollTime;
            _direction = (player.FaceDirection == Direction.Left) ? -1 : 1;
            if (!player.IsOnGround)
            {
                // Player.Update leaves gravity off for a roll when the air dash is unlocked.
                player.Dashed = true;
                player.RootSprite.YVelocity = 0f;
                player.RootSprite.YAcceleration = 0f;
            }
            player.ResetFire();
            player.Cycle = false;
            player.SpriteRig.SetPose(Name, 0);
            AudioManager.PlaySound("roll");
        }

        public override void Execute(Player player)
        {
            if (player.HP <= 0)
            {
                player.FSM.ChangeState(State_Die.GetInstance());
                return;
            }
            player.RootSprite.XVelocity = _direction * _rollSpeed;
            _time -= TimeManager.SecondDifference;
            if (_time > 0)
                return;
            if (!player.IsOnGround)
                player.FSM.ChangeState(State_Fall.GetInstance());
            else if (MoveInput(player) != 0)
                player.FSM.ChangeState(State_Run.GetInstance());
            else
                player.FSM.ChangeState(State_Stand.GetInstance());
        }
    }

    /// <summary>
    /// Throws one grenade of the chosen type, a charged one when the throw key was held long
    /// enough.
    /// </summary>
    public class State_Grenade : PlayerState
    {
        private const float _throwTime = 0.3f;

        private static State_Grenade _instance;
        private float _time;

        private State_Grenade() : base("grenade")
        {
        }

        public static State_Grenade GetInstance()
        {
            if (_instance == null)
                _instance = new State_Grenade();
            return _instance;
        }

        public override void Enter(Player player)
        {
            _time = _throwTime;
            Inventory.GetInstance().AddItem((ItemType)player.GrenadeType, -1);
            StatusUI.GetInstance().UpdateNumber();

            float direction = (player.FaceDirection == Direction.Left) ? -1f : 1f;
            Vector3 position = player.RootSprite.Position + new Vector3(direction * 3f, 4f, 0f);
            Vector3 velocity = new Vector3(direction * 60f, 80f, 0f);
            new Grenade(player.GrenadeType, ref position, ref velocity, player.ToDash);

            player.Cycle = false;
            player.SpriteRig.SetPose(Name, 0);
        }

        public override void Execute(Player player)
        {
            if (player.HP <= 0)
            {
                player.FSM.ChangeState(State_Die.GetInstance());
                return;
            }
            _time -= TimeManager.SecondDifference;
            if (_time > 0)
                return;
            player.FSM.ChangeState(player.IsOnGround ? (State<Player>)State_Stand.GetInstance() : State_Fall.GetInstance());
        }
    }

    /// <summary>
    /// The special move, run while every other process is paused: the player fires the shoulder
    /// cannon and every enemy in view takes a heavy hit. The pause ends with the move, and
    /// Player.OnResume hands over to standing or falling.
    /// </summary>
    public class State_Valkyl : PlayerState
    {
        private const float _fireTime = 0.8f;
        private const float _endTime = 1.6f;
        private const int _damage = 200;

        private static State_Valkyl _instance;
        private float _time;
        private bool _fired;

        private State_Valkyl() : base("valkyl")
        {
        }

        public static State_Valkyl GetInstance()
        {
            if (_instance == null)
                _instance = new State_Valkyl();
            return _instance;
        }

        public override void Enter(Player player)
        {
            _time = 0;
            _fired = false;
            player.DrainSP();
            player.ResetFire();
            player.RootSprite.Velocity = Vector3.Zero;
            player.RootSprite.Acceleration = Vector3.Zero;
            player.Cycle = false;
            player.SpriteRig.SetPose(Name, 0);
            OnceEmitParticlePool.Instance.Emit(ref player.RootSprite.Position, Direction.None, "ares_valkyl");
            AudioManager.PlaySound("cannon");
        }

        public override void Execute(Player player)
        {
            _time += TimeManager.SecondDifference;
            if (!_fired && _time >= _fireTime)
            {
                _fired = true;
                AudioManager.PlaySound("valkyl_cannon");
                GameSetting.ActiveCamera.Shake(8, _endTime - _fireTime);
                ProcessableCamera camera = GameSetting.ActiveCamera;
                foreach (Enemy enemy in BulletCollisionProcesser.GetInstance().EnemyList.ToArray())
                {
                    Vector3 position = enemy.SpriteRig.Root.Position;
                    if (Math.Abs(position.X - camera.X) <= camera.XViewVolume && Math.Abs(position.Y - camera.Y) <= camera.YViewVolume)
                        enemy.ReceivedDamage(_damage, 0.5f, false);
                }
            }
            if (_time >= _endTime)
                ProcessManager.Resume();
        }
    }

    public class State_Die : PlayerState
    {
        private const float _dieTime = 2f;

        private static State_Die _instance;
        private float _time;

        /// <summary>
        /// The death has played out, so the game-over choice can be offered.
        /// </summary>
        public bool Finished { get { return _time <= 0; } }

        private State_Die() : base("die")
        {
        }

        public static State_Die GetInstance()
        {
            if (_instance == null)
                _instance = new State_Die();
            return _instance;
        }

        public override void Enter(Player player)
        {
            _time = _dieTime;
            player.ResetFire();
            player.CanReceiveInput = false;
            player.RootSprite.Velocity = Vector3.Zero;
            player.Cycle = false;
            player.SpriteRig.SetPose(Name, 0);
            OnceEmitParticlePool.Instance.Emit(ref player.RootSprite.Position, Direction.None, "explosion");
            SoundLibrary.PlaySound(SoundFile.Boom);
            InputControlBinder.Vibrate(1f, 1f, 1f);
        }

        public override void Execute(Player player)
        {
            if (_time > 0)
                _time -= TimeManager.SecondDifference;
        }
    }
}

/*
 * Drives a boss enemy through a state machine that ProceedAI advances once per frame, mostly
 * switching state when the sprite rig finishes a pose. Registration picks one of two starts from
 * the player's height: a scripted opening that takes over the player and leads into an upward
 * climb, or a direct jump to the mounted fight. In the fight, Attack and AfterAttack share
 * _attackCount, _gasFumed and _upOrRight to choose between bomber launches, acid gas and suction,
 * and to decide when to burrow to the other side. Damage cannot take HP below 50 while the boss
 * sits on the side where _upOrRight is false. Destroy sets up explosion points and floor objects,
 * and DeadUpdate then works through them over several seconds.
 */
#region using

using System;
using System.Collections.Generic;
using Trashman.AssetLoader.Prototype;
using Trashman.Animation;
using Trashman.Common;
using Trashman.Collision;
using Trashman.Profile;
using Trashman.ParticleEffects;
using Trashman.UI;
using Trashman.Weapons;
using Microsoft.Xna.Framework;
using FlatRedBall;
using FlatRedBall.Input;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Audio;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
#endregion

namespace Trashman.Character
{
	public class Leviathan : Enemy
	{
        #region Fields

        /// <summary>
        /// Shared by every instance. LoadPrototype fills it, and Init clones it when an instance
        /// has no rig yet, so LoadPrototype must run first.
        /// </summary>
        static SpriteRig _prototype;

        /// <summary>
        /// Opening and ClimbUp belong only to the mid-boss start. The rest form the arena loop:
        /// Mount, then Idle or an attack state, then Unmount and back to Mount.
        /// </summary>
        protected enum LeviathanState
        {
            Opening,
            ClimbUp,
            Idle,
            Mount,
            Unmount,
            Bomber,
            Sucking,
            GasFuming
        }

        protected LeviathanState _state;

        /// <summary>
        /// Countdown in seconds, reused by the opening, the climb and the death sequence. Each
        /// phase sets it and tests the frame on which it crosses a threshold.
        /// </summary>
        protected float _actionTime;
        /// <summary>
        /// Seconds until the next explosion in DeadUpdate.
        /// </summary>
        protected float _bombTime;
        /// <summary>
        /// Level polygons consumed from index 0. It holds the objects named "pod" during the
        /// opening and climb, and the "midBossFloor" objects after Destroy refills it.
        /// </summary>
        protected List<PolygonObject> _pod;

        /// <summary>
        /// True when mounted at (1184, 912) with no rotation, false when mounted at (1240, 856)
        /// turned a quarter. It selects spawn points, gas direction and the 50 HP floor.
        /// </summary>
        protected bool _upOrRight;
        protected bool _sameSideMounted;

        /// <summary>
        /// Set once a gas attack has run since the last mount. While set, it forces Attack into the
        /// bomber or suction branch.
        /// </summary>
        protected bool _gasFumed;
        /// <summary>
        /// Attacks made since the last mount. Attack increments it, and AfterAttack reads it to
        /// decide when to burrow.
        /// </summary>
        protected int _attackCount;
        /// <summary>
        /// Counts bomber-state cycles during a volley. After Destroy it indexes _bombPos instead.
        /// </summary>
        protected int _bomberCount;
        /// <summary>
        /// Launch-angle slots 0 to 3 still unused in the current volley. Each launch removes the
        /// slot it used, so no two bombers share an angle.
        /// </summary>
        protected List<int> _slot;

        /// <summary>
        /// Created on the first entry to Mount and kept across remounts. DeadUpdate destroys it
        /// when the player drops below the arena.
        /// </summary>
        protected LeviathanStageWall _wall;

        /// <summary>
        /// Explosion anchor sprites. Destroy fills entries 0 to 13, matching the wrap in
        /// DeadUpdate.
        /// </summary>
        protected Sprite[] _bombPos;
        #endregion
	
        #region Load

        /// <summary>
        /// Parses the shared rig and registers the particle effects that later Summon calls look up
        /// by name.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_leviathan().ParseSpriteRig("PlayScreen");

            TimedEmitParticlePool.Instance.LoadParticle(
                "acid_charge", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitteracid_charge(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(
                "boss_sentinel_wall", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterboss_sentinel_wall(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(
                "acid_gas", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitteracid_gas(), 1);
            TimedEmitParticlePool.Instance.LoadParticle(
                "sucking", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emittersucking(), 1);
            _prototype.Name = "Leviathan";
            return _prototype;
        }
        
        /// <summary>
        /// Returns a fresh instance rather than a copy; Init supplies its rig from the shared
        /// prototype.
        /// </summary>
        public override object Clone()
        {
            return new Leviathan();
        }

        #endregion

        #region Init

        public override void Init()
        {
            base.Init();
            _hp = 1200;
            _hpMax = 1200;
            if (_spriteRig == null)
            {
                _spriteRig = _prototype.Clone();
            }

            // Parts are reached by position: 0 is the head weak point, and 1 and 2 are the blades.
            // ProceedAI and DeadUpdate use _partList[2] and _partList[0] by index, so this order
            // must stay fixed.
            _partList.Add(new PartDefinition("Body", 24, 16, 10, PartType.WeakPoint));
            _partList.Add(new PartDefinition("LeftBlade", 6, 6, 15, PartType.Guard));
            _partList.Add(new PartDefinition("RightBlade", 6, 6, 15, PartType.Guard));

            _partList[0].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_leviathan_head_b1"), false);
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_leviathan_blade_b1"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("enm_leviathan_blade_b2"), false);

            // The boss flies without level collision and skips the off-camera check.
            _hasDeadAnimation = true;
            _collideWithLevel = false;
            _canFly = true;
            _checkOutOfCamera = false;

            // Extends invulnerability: ReceivedDamage accepts a hit only once _immortalTime has
            // fallen to -0.15 or below.
            _addedImmotalLength = 0.15f;
        }
        
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            _pod = new List<PolygonObject>();
            // Player height picks the variant. Below y 700 the full opening runs; otherwise the
            // boss starts mounted in the final arena.
            if (GameSetting.CurrentPlayer.RootSprite.Position.Y < 700)
            {
                // mid boss version
                _state = LeviathanState.Opening;
                _spriteRig.SetPose("encounter");
                _spriteRig.Animate = false;
                // Four-second countdown for the opening. ProceedAI triggers the roar at 2.5
                // seconds and the slow spin at 0.8 seconds.
                _actionTime = 4;
                // Takes control of the player and walks them left; the opening hands control back
                // once they reach x 934.
                GameSetting.CurrentPlayer.FSM.ChangeState(State_Run.GetInstance());
                GameSetting.CurrentPlayer.EnableFSM = false;
                GameSetting.CurrentPlayer.RootSprite.XVelocity = -50;
                // Pods are later consumed from index 0, so the order in which the level object
                // dictionary enumerates them decides which pod breaks first.
                foreach (string name in BulletCollisionProcesser.GetInstance().LevelObjectList.Keys)
                {
                    if (name.StartsWith("pod"))
                    {
                        _pod.Add((PolygonObject)BulletCollisionProcesser.GetInstance().LevelObjectList[name]);
                    }
                }
            }
            else
            {
                // final version
                _spriteRig.Root.YVelocity = 0;
                // Same placement as the end of ClimbUp, so both variants enter Mount with the rig
                // at the upper position.
                _spriteRig.Root.Position = new Vector3(1184, 912, 0);
                GameSetting.ActiveCamera.Shake(1, 0.5f);
                _upOrRight = true;
                _sameSideMounted = false;
                _spriteRig.SetPose("unberrow");
                _state = LeviathanState.Mount;
                _spriteRig.Cycle = false;
            }
            _AIEnable = true;

        }
        

        public override void OnRemove()
        {
            base.OnRemove();
        }

        #endregion

        #region AI
        
        public override void ProceedAI()
        {
            // Each case runs once per frame. Most transitions wait for the rig's JustCycled flag,
            // so each pose plays out before the next state begins.
            switch (_state)
            {
                #region Opening
                case LeviathanState.Opening:
                    //start
                    if (_actionTime > 0)
                    {
                        // temp keeps the value before this frame's decrement, so each threshold
                        // fires only on the frame the countdown crosses it. For example, 2.52
                        // going to 2.48 triggers the roar once.
                        float temp = _actionTime;
                        _actionTime -= TimeManager.SecondDifference;
                        //start spinning
                        if (_actionTime <= 0)
                        {
                            // At zero the rig plays at full speed and rises at 64 units per
                            // second.
                            _spriteRig.AnimationSpeed = 1;
                            _spriteRig.Root.YVelocity = 64;
                        }
                        //spinning slow down
                        else if (_actionTime <= 0.8f)
                        {
                            if (temp > 0.8f)
                            {
                                _spriteRig.Animate = true;
                                _spriteRig.SetPose("encounter");
                                _spriteRig.Cycle = false;
                                _spriteRig.AnimationSpeed = 0.25f;

                                _spriteRig.Root.YVelocity = 16;
                            }
                        }
                        //roar
                        else if (_actionTime <= 2.5f)
                        {
                            if (temp > 2.5f)
                            {
                                AudioManager.PlaySound(("miniboss_roar"));
                                GameSetting.ActiveCamera.Shake(2, 3f);
                            }
                        }
                        //shield
                        else
                        {
                            // During the first 1.5 seconds, the player is pushed left until they
                            // stand. If they are running in the air they switch to falling; on
                            // landing from a fall they stop, and the camera eases 28 units down.
                            if (!GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Stand.GetInstance()))
                            {
                                GameSetting.CurrentPlayer.RootSprite.XVelocity = -40;

                                if (!GameSetting.CurrentPlayer.IsOnGround &&
                                    GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Run.GetInstance()))
                                {
                                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
                                }
                                else if (GameSetting.CurrentPlayer.IsOnGround &&
                                    GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Fall.GetInstance()))
                                {
                                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
                                    GameSetting.CurrentPlayer.RootSprite.XVelocity = 0;

                                    GameSetting.ActiveCamera.TargetingTransform(GameSetting.ActiveCamera.Position +
                                                                                new Vector3(0, -28, 0), Vector3.Zero, 2,
                                                                                true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // After the countdown, pose indices gate events. Pose 2 stops the rise,
                        // and pose 4 restores normal time after the slowdown set when the blade
                        // hits the pod.
                        if (_spriteRig.JustChangedPose) //pose
                        {
                            if (_spriteRig.CurrentPose == 2)
                            {
                                _spriteRig.Root.YVelocity = 0;
                            }
                            if (_spriteRig.CurrentPose == 4)
                            {
                                TimeManager.TimeFactor = 1;
                            }
                        }
                        else if (_spriteRig.JustCycled)
                        {
                            // When the encounter pose finishes, the boss starts a looping climb at
                            // 30 units per second with a 1.2-second countdown.
                            _spriteRig.SetPose("climb_up");
                            _spriteRig.Cycle = true;

                            _spriteRig.Root.YVelocity = 30;
                            _actionTime = 1.2f;
                            _state = LeviathanState.ClimbUp;
                        }
                        //bake away pod
                        if(_partList[2].Part.CollideAgainst(_pod[0]))
                        {
                            TimeManager.TimeFactor = 0.1f;
                            _pod[0].DestroyPolygonObject();
                            _pod.RemoveAt(0);
                            GameSetting.ActiveCamera.TransformToSideScrollingMode(0.3f);
                            GameSetting.CurrentPlayer.SecondJump = true;
                            GameSetting.CurrentPlayer.SpriteRig.Root.YVelocity = 
                                GameSetting.JumpVelocity;
                            GameSetting.CurrentPlayer.FSM.ChangeState(State_Jump.GetInstance());
                        }
                        //wait for player's collision physics
                        if (GameSetting.CurrentPlayer.FSM.CurrentState.Equals(State_Jump.GetInstance()) && !(InputControlBinder.Enabled))
                        {
                            if (GameSetting.CurrentPlayer.RootSprite.Position.X > 934)
                            {
                                GameSetting.CurrentPlayer.RootSprite.XVelocity = -60;
                            }
                            else
                            {
                                GameSetting.CurrentScreen.SetBGMusic("mini_boss");
                                GameSetting.ActiveCamera.SideScrollingMode = true;
                                GameSetting.CurrentPlayer.EnableFSM = true;
                                InputControlBinder.Enabled = true;
                                GameSetting.ActiveCamera.Freeze = true;
                                GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
                            }
                        }
                    }
                    break;
                #endregion
                #region ClimbUp
                case LeviathanState.ClimbUp:
                    // After 1.2 seconds the camera starts scrolling up, and the boss matches its
                    // speed: 20 in easy mode, 30 otherwise.
                    if (_actionTime > 0)
                    {
                        _actionTime -= TimeManager.SecondDifference;
                        if (_actionTime <= 0)
                        {
                            GameSetting.ActiveCamera.Freeze = false;
                            GameSetting.ActiveCamera.ActivateAutoScroll(Direction.Up, GameSetting.CurrentProfile.EasyMode ? 20 : 30);
                            _spriteRig.Root.YVelocity = (GameSetting.CurrentProfile.EasyMode ? 20 : 30);
                        }
                    }
                    // Any part touching the first remaining pod destroys it. The break means at
                    // most one pod is removed per frame.
                    if (_pod.Count > 0)
                    {
                        //destroy pod after sllding between them
                        foreach(PartDefinition pd in _partList)
                        {
                            if (pd.Part.CollideAgainst(_pod[0]))
                            {
                                _pod[0].DestroyPolygonObject();
                                _pod.RemoveAt(0);
                                break;
                            }
                        }    
                    }
                    else
                    {
                        //woo, arrived
                        if (GameSetting.CurrentPlayer.RootSprite.Position.X >= 1112)
                        {
                            _spriteRig.Root.YVelocity = 0;
                            _spriteRig.Root.Position = new Vector3(1184, 912, 0);
                            GameSetting.ActiveCamera.Shake(1, 0.5f);
                            _upOrRight = true;
                            _sameSideMounted = false;
                            _spriteRig.SetPose("unberrow");
                            _state = LeviathanState.Mount;
                            _spriteRig.Cycle = false;
                        }
                    }
                    break;
                #endregion
                #region Mount
                case LeviathanState.Mount:
                    if(_wall == null)
                    {
                        _wall = new LeviathanStageWall(new Vector3(1248, 856, -2));
                    }
                    // When the burrow-in pose ends, the counters reset. A coin flip either idles
                    // one mounted cycle first or attacks at once.
                    if (_spriteRig.JustCycled)
                    {
                        _gasFumed = false;
                        _attackCount = 0;
                        if (FlatRedBallServices.Random.Next(2) == 0)
                        {
                            _spriteRig.SetPose("mounted");
                            _state = LeviathanState.Idle;
                        }
                        else
                        {
                            Attack();
                        }
                    }
                    break;
                #endregion
                #region Idle
                case LeviathanState.Idle:
                    if(_spriteRig.JustCycled)
                    {
                        Attack();
                    }
                    break;
                #endregion
                #region Unmount
                case LeviathanState.Unmount:
                    // Switches sides after burrowing out. From the upper spot it goes to the
                    // rotated lower spot unless HP is 50 or less; from the lower spot it always
                    // returns to the upper one.
                    if (_spriteRig.JustCycled)
                    {
                        if (_hp > 50 && _upOrRight)
                        {
                            _upOrRight = false;
                            _spriteRig.Root.Position.X = 1240;
                            _spriteRig.Root.Position.Y = 856;
                            _spriteRig.Root.Position.Z = 0;
                            _spriteRig.Root.RotationZ = -MathHelper.Pi / 2;
                        }
                        else
                        {
                            _upOrRight = true;
                            _spriteRig.Root.Position.X = 1184;
                            _spriteRig.Root.Position.Y = 912;
                            _spriteRig.Root.Position.Z = 0;
                            _spriteRig.Root.RotationZ = 0;
                        }
                        _spriteRig.SetPose("unberrow");
                        _state = LeviathanState.Mount;
                    }
                    break;
                #endregion
                #region Bomber
                case LeviathanState.Bomber:
                    // _bomberCount walks the volley. Cycles 0 to 3 fire and launch one bomber
                    // each, cycle 4 fires without launching, 5 plays the unset pose, and 6 ends
                    // the attack through AfterAttack.
                    if (_spriteRig.JustCycled)
                    {
                        if (_bomberCount < 5)
                        {
                            _spriteRig.SetPose("bomb_attack_fire");
                            if (_bomberCount != 4)
                            {
                                // Picks one unused slot; four launches use up all four.
                                int selection = FlatRedBallServices.Random.Next(_slot.Count);
                                if (_upOrRight)
                                {
                                    Vector3 position = new Vector3(1184, 888, 0);
                                    AudioManager.PlaySound("crash");
                                    Bomber b = (Bomber)EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left);
                                    // The angle is 225 degrees plus 30 per slot, so slots 0 to 3
                                    // give 225, 255, 285 and 315 degrees, a downward fan. Each
                                    // bomber faces the opposite way and moves 24 units along the
                                    // angle in 0.3 seconds.
                                    float angle = MathHelper.PiOver4 * 5 + MathHelper.Pi / 6 * _slot[selection];
                                    b.SpriteRig.Root.RotationZ = angle + MathHelper.Pi;
                                    Vector3 destination = position + Vector3.Transform(Vector3.Right,
                                        Quaternion.CreateFromAxisAngle(Vector3.Backward, angle)) * 24;
                                    b.Animate(new MoveTo(destination.X, destination.Y, 0, 0.3f));
                                    b.Sight = 128;
                                }
                                else
                                {
                                    Vector3 position = new Vector3(1216, 856, 0);
                                    AudioManager.PlaySound("crash");
                                    Bomber b = (Bomber)EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left);
                                    // The lower-side fan starts at 135 degrees, giving 135, 165,
                                    // 195 and 225, which points left.
                                    float angle = MathHelper.PiOver4 * 3 + MathHelper.Pi / 6 * _slot[selection];
                                    b.SpriteRig.Root.RotationZ = angle + MathHelper.Pi;
                                    Vector3 destination = position + Vector3.Transform(Vector3.Right,
                                        Quaternion.CreateFromAxisAngle(Vector3.Backward, angle)) * 24;
                                    b.Animate(new MoveTo(destination.X, destination.Y, 0, 0.3f));
                                    b.Sight = 128;
                                }
                                _slot.RemoveAt(selection);
                            }
                        }
                        else
                        {
                            if (_bomberCount == 5)
                            {
                                _spriteRig.SetPose("bomb_attack_unset");
                            }
                            else
                            {
                                AfterAttack();
                            }
                        }
                        _bomberCount++;
                    }
                    break;
                #endregion
                #region Gas Fuming
                case LeviathanState.GasFuming:
                    // Gas is released as pose 5 begins. It points down (3π/2) from the upper spot
                    // or left (π) from the lower one.
                    if (_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 5)
                    {
                        Vector3 position = Vector3.Zero;
                        if (_upOrRight)
                        {
                            position.X = 1184;
                            position.Y = 888;
                            AudioManager.PlaySound("boss_3_roar");
                            TimedEmitParticlePool.Instance.Summon("acid_gas", ref position, MathHelper.PiOver2 * 3, 20);
                        }
                        else
                        {
                            position.X = 1216;
                            position.Y = 856;
                            AudioManager.PlaySound("boss_3_roar");
                            TimedEmitParticlePool.Instance.Summon("acid_gas", ref position, MathHelper.Pi, 20);
                        }
                    }
                    if (_spriteRig.JustCycled)
                    {
                        AfterAttack();
                    }
                    break;
                #endregion
                #region Sucking
                case LeviathanState.Sucking:
                    // Pose 3 starts the suction effect and a 3.1-second rumble.
                    if (_spriteRig.JustChangedPose && _spriteRig.CurrentPose == 3)
                    {
                        Vector3 position = new Vector3(1152, 856, -1);
                        AudioManager.PlaySound("miniboss_3_suck");
                        TimedEmitParticlePool.Instance.Summon("sucking", ref position, 3.1f);
                        InputControlBinder.Vibrate(0.2f, 0.2f, 3.1f);
                    }
                    // During poses 3 to 6 the player's x velocity grows by 70 every frame, pulling
                    // them to the right.
                    if (_spriteRig.CurrentPose >= 3 && _spriteRig.CurrentPose <= 6 )
                    {
                        GameSetting.CurrentPlayer.RootSprite.XVelocity += 70;
                    }
                    if (_spriteRig.JustCycled)
                    {
                        AfterAttack();
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Bombers or suction are chosen on a coin flip only for the first attack of a mount, and
        /// always once gas has been used; otherwise gas is used. Suction replaces bombers only on
        /// the lower side at 900 HP or less.
        /// </summary>
        private void Attack()
        {
            if ((FlatRedBallServices.Random.Next(2) == 0 && _attackCount < 1) || _gasFumed)
            {
                if (_hp > 900 || _upOrRight)
                {
                    _spriteRig.SetPose("bomb_attack_set");
                    _state = LeviathanState.Bomber;
                    _slot = new List<int>();
                    for (int i = 0; i < 4; i++)
                    {
                        _slot.Add(i);
                    }
                    _bomberCount = 0;
                }
                else
                {
                    _spriteRig.SetPose("sucking");
                    _state = LeviathanState.Sucking;
                }
            }
            else
            {
                _spriteRig.SetPose("gas_attack");
                _state = LeviathanState.GasFuming;
                _gasFumed = true;
                // The charge effect is attached to the head sprite at an offset 16 above it.
                Vector3 buildUpSplitterPosition = new Vector3(0, 16, 0.5f);
                AudioManager.PlaySound("boss_3_areslift");
                TimedEmitParticlePool.Instance.Summon("acid_charge", _spriteRig.BodySprites.FindByName("enm_leviathan_head_b1"), 
                    ref buildUpSplitterPosition, 2);
            }
            _attackCount++;
        }

        /// <summary>
        /// On the upper side at 50 HP or less, the boss keeps attacking without burrowing. On the
        /// lower side at that HP it always burrows. Otherwise it burrows after the third attack or
        /// when Random.Next(_attackCount) returns 1. After two attacks that happens half the time;
        /// after one attack Next(1) is always 0.
        /// </summary>
        private void AfterAttack()
        {
            if (_hp <= 50 && _upOrRight)
            {
                Attack();
                return;
            }
            if ((_hp <= 50 && !_upOrRight) ||
                (FlatRedBallServices.Random.Next(_attackCount) == 1 || _attackCount == 3))
            {
                _spriteRig.SetPose("berrow");
                _state = LeviathanState.Unmount;
                _attackCount = 0;
                _gasFumed = false;
            }
            else
            {
                Attack();
            }
        }
        #endregion

        #region Receiving Damage

        public override bool ReceivedDamage(int damage, float immortalTime, bool hitCount)
        {
            // Every hit is ignored during the climb.
            if (_state == LeviathanState.ClimbUp)
            {
                return false;
            }
            if (_immortalTime <= -_addedImmotalLength && !_destroyed && ! _invulnerable)
            {
                if (hitCount)
                {
                    ComboCounter.GetInstance().Hit();
                }

                // SCTotalDamage ends up counting only HP actually lost. At 60 HP a 30 hit adds 30,
                // then the floor adjustment adds 30 - 50 = -20, for a net 10.
                _hp -= damage;
                _spriteRig.Animate = true;
                GameSetting.SCTotalDamage += damage;

                if ((_hp <= 50 && !_upOrRight))
                {
                    GameSetting.SCTotalDamage += (_hp - 50);
                    _hp = 50;
                }

                // The same correction applies at zero: a 40 hit at 25 HP adds 40, then -15.
                if (_hp <= 0)
                {
                    GameSetting.SCTotalDamage += _hp; // if _hp is 0. the value is unchanged. 
                    _hp = 0;
                    Destroy();
                    return true;
                }

                // Starts a new invulnerability window and a blink, tinting every body sprite
                // additively by 0.8.
                _immortalTime = immortalTime;
                _immortalSwapTime = 0.05f;
                _immortalBlink = true;
                foreach (Sprite sp in _spriteRig.BodySprites)
                {
                    sp.Red = 0.8f;
                    sp.Blue = 0.8f;
                    sp.Green = 0.8f;
                    sp.ColorOperation = ColorOperation.Add;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the same 50 HP floor and death rule as ReceivedDamage, but skips
        /// invulnerability, the combo, the damage tally and the flash.
        /// </summary>
        public override void ReceiveDirectDamage(int damage)
        {
            _hp -= damage;
            if (_hp <= 50 && !_upOrRight)
            {
                _hp = 50;
            }
            if (_hp <= 0)
            {
                _hp = 0;
                Destroy();
            }
        }

        public override void Shock(float lastingTime)
        {
            //nope 
        }

        #endregion
        #region Destroy

        /// <summary>
        /// Enters the death sequence: removes the boss from bullet collision, refills _pod with the
        /// "midBossFloor" objects, and restarts _bomberCount as the index into _bombPos.
        /// </summary>
        public override void Destroy()
        {
            _destroyed = true;
            _spriteRig.SetPose("die_1");
            _spriteRig.Cycle = true;
            _dieTime = 4;

            BulletCollisionProcesser.GetInstance().RemoveEnemy(this);

            _pod.Clear();
            foreach (string name in BulletCollisionProcesser.GetInstance().LevelObjectList.Keys)
            {
                if (name.StartsWith("midBossFloor"))
                {
                    _pod.Add((PolygonObject)BulletCollisionProcesser.GetInstance().LevelObjectList[name]);
                }
            }

            _bombTime = 0;
            _bomberCount = 0;
            GameSetting.CurrentScreen.FadeOffMusic();

            // Fourteen explosion anchors, first joints and then body sprites. DeadUpdate cycles
            // through indices 0 to 13.
            _bombPos = new Sprite[21];
            _bombPos[0] = _spriteRig.Joints.FindByName("redball15");
            _bombPos[1] = _spriteRig.Joints.FindByName("redball23");
            _bombPos[2] = _spriteRig.Joints.FindByName("redball1");
            _bombPos[3] = _spriteRig.Joints.FindByName("redball25");
            _bombPos[4] = _spriteRig.Joints.FindByName("redball14");
            _bombPos[5] = _spriteRig.Joints.FindByName("redball16");
            _bombPos[6] = _spriteRig.Joints.FindByName("redball4");
            _bombPos[7] = _spriteRig.Joints.FindByName("redball24");
            _bombPos[8] = _spriteRig.Joints.FindByName("redball5");
            _bombPos[9] = _spriteRig.Joints.FindByName("redball3");
            _bombPos[10] = _spriteRig.Joints.FindByName("redball2");
            _bombPos[11] = _spriteRig.BodySprites.FindByName("enm_leviathan_arm_b2");
            _bombPos[12] = _spriteRig.BodySprites.FindByName("enm_leviathan_upperarm_b1");
            _bombPos[13] = _spriteRig.BodySprites.FindByName("enm_leviathan_head_b1");

            // Notifies achievement 13 only while its count is below 1000.
            if (Achievement.Data[13].CurrentCount < 1000)
            {
                Trashman.Profile.Achievement.Notify(13, 1);
            }
        }

        public override void DeadUpdate()
        {
            // For the first four seconds, the pose changes at 2 seconds and at 0 seconds left.
            // Meanwhile an explosion fires every 0.2 seconds, starting at once because _bombTime
            // is 0, which gives about 20 explosions spread over the 14 anchors.
            if (_dieTime > 0)
            {
                float temp = _dieTime;
                _dieTime -= TimeManager.SecondDifference;
                if (_dieTime <= 0)
                {
                    _spriteRig.SetPose("falling");
                    _spriteRig.Cycle = false;
                }
                else if (_dieTime <= 2 && temp > 2)
                {
                    _spriteRig.SetPose("die_2");
                }
                _bombTime -= TimeManager.SecondDifference;
                if (_bombTime <= 0)
                {
                    Vector3 position = new Vector3(_bombPos[_bomberCount].X, _bombPos[_bomberCount].Y, 1);
                    
                    OnceEmitParticlePool.Instance.Emit(ref position, Direction.None, "explosion");
                    AudioManager.PlaySound("boom");

                    _bomberCount++;
                    if (_bomberCount > 13)
                    {
                        _bomberCount = 0;
                    }
                    _bombTime = 0.2f;
                }
            }
            else
            {
                // Once the falling pose ends, the struggle loop starts; the name check keeps it
                // from being set again on each cycle.
                if (_spriteRig.JustCycled && _spriteRig.CurrentChain.Name != "struggle")
                {
                    _spriteRig.SetPose("struggle");
                    _spriteRig.Cycle = true;
                }
                if (_pod.Count > 0)
                {
                    //destroy pod after sllding between them
                    if (_partList[0].Part.CollideAgainst(_pod[0]))
                    {
                        _pod[0].DestroyPolygonObject();
                        _pod[1].DestroyPolygonObject();
                        _pod.Clear();
                        _spriteRig.Root.YVelocity = -60;
                        _spriteRig.Root.ZVelocity = -20;

                        _actionTime = 0;
                    }
                }
                else
                {
                    // The fall stops at y 840. After that, the process is removed once the player
                    // passes x 1260.
                    if (_spriteRig.Root.YVelocity < 0 && _spriteRig.Root.Y <= 840)
                    {
                        _spriteRig.Root.Y = 840;
                        _spriteRig.Root.YVelocity = 0;
                        _spriteRig.Root.ZVelocity = 0;
                    }
                    else if (GameSetting.CurrentPlayer.RootSprite.Position.X > 1260)
                    {
                        ProcessManager.RemoveProcess(this);
                    }
                    // active last vaccume
                    if (GameSetting.CurrentPlayer.RootSprite.Position.Y < 97 * 8 && _wall != null)
                    {
                        _wall.Destroy();
                        _wall = null;
                        GameSetting.CurrentScreen.SetBGMusic("level_3");
                        AxisAlignedRectangle aar = new AxisAlignedRectangle(40, 8);
                        aar.Position = new Vector3(1184, 800, 0);
                        CollisionData.AddRectangle(aar);
                        // if has't been destroyed
                        if (GameSetting.CurrentProfile.ArmorLevel == 1)
                        {
                            Vector3 pos = new Vector3(1184, 692, -10);
                            TimedEmitParticle temp = TimedEmitParticlePool.Instance.Summon("acid_gas", ref pos, MathHelper.PiOver2, 1);
                            foreach (Emitter e in temp.Emitters)
                            {
                                e.EmissionSettings.ZVelocity = 15;
                            }
                            _actionTime = 1.5f;
                        }
                    }
                    // With 0.75 seconds left, the player is dealt HP minus 2 damage and input is
                    // disabled; at zero, input returns and a dialog is shown.
                    if (_actionTime > 0)
                    {
                        float tempTime = _actionTime;
                        _actionTime -= TimeManager.SecondDifference;
                        if (_actionTime <= 0)
                        {
                            InputControlBinder.Enabled = true;
                            DialogBoxUI.GetInstance().Show("ArmorDamaged");
                        }
                        else if (_actionTime <= 0.75f && tempTime > 0.75f)
                        {
                            GameSetting.CurrentPlayer.ReceivedDamage(GameSetting.CurrentPlayer.HP - 2);
                            GameSetting.CurrentPlayer.EventCriticalDamage();
                            InputControlBinder.Enabled = false;
                            ProcessManager.DoNotPause();
                        }
                    }
                }
            }
            // Advances the rig on every call, in both the countdown and the later phase.
            _spriteRig.Manage();
		}

        #endregion
	}
}

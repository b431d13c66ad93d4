/*
 * Runs a game enemy as a registered process that drives a sprite rig, hit polygons, HP, EMP stun,
 * a post-hit flash and a death phase, with a Boss variant. OnRegister must run first: it puts the
 * part polygons into ShapeManager and records each body sprite's tint in _savedColor, which
 * OnPause, Update, ReceivedDamage and OnRemove all read back. Each frame Update either drains HP
 * under shock or checks level collision. It then either runs the death countdown, or runs
 * animators, AI, the flash timer and touch damage against the player. OnRemove takes everything
 * back out of the managers and returns the rig to EnemyFactory for reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using FlatRedBall.ManagedSpriteGroups;
using X10.FRB;
using Microsoft.Xna.Framework;
using Trashman.Common;
using Trashman.ParticleEffects;
using Trashman.Collision;

namespace Trashman.Character
{
    public class Enemy : SpriteRigObject, ICloneable
    {
        #region variable

        /// <summary>
        /// Queued by Animate; Update runs every unfinished animator once per frame and drops
        /// finished ones.
        /// </summary>
        protected List<global::Trashman.Animation.Animator> _animators = new List<global::Trashman.Animation.Animator>();
        /// <summary>
        /// Hit polygons, kept hidden in ShapeManager between OnRegister and OnRemove; Update tests
        /// each one against the player's root sprite.
        /// </summary>
        protected List<PartDefinition> _partList = new List<PartDefinition>();
        /// <summary>
        /// When true and the root sits at Z 0, the first part the player overlaps gets its OnHit
        /// called.
        /// </summary>
        protected bool _playerTouchDamage = true;

        /// <summary>
        /// True when at least one animator ran this frame; AI is then skipped unless
        /// _AIHandleAnimating is set.
        /// </summary>
        private bool _JustAnimating = false;
        private bool _AIHandleAnimating = false;

        public bool JustAnimating { get { return _JustAnimating; } }
        protected bool AIHandleAnimating { get { return _AIHandleAnimating; } set { _AIHandleAnimating = value; } }

        protected int _hpMax;
        /// <summary>
        /// Float so the shock drain of 20 per second can remove fractional amounts; HP truncates
        /// it.
        /// </summary>
        protected float _hp;
        protected float _moveSpeed;
        protected float _sight;
        protected float _patrolRange;
        protected bool _canFly;

        /// <summary>
        /// Extra lockout below zero: _immortalTime counts down to -_addedImmotalLength, and damage
        /// is refused until it gets there. Example: immortalTime 1.0 with this at 0.2 blocks hits
        /// for 1.2 seconds.
        /// </summary>
        protected float _addedImmotalLength;
        protected bool _invulnerable;

        protected bool _ignoreCollisionWhenAnimate;

        /// <summary>
        /// Particles summoned by Shock on "socket" sprites, ended by Destroy and cleared when the
        /// stun runs out.
        /// </summary>
        protected List<TimedEmitParticle> _shockEffect = new List<TimedEmitParticle>();
        /// <summary>
        /// Seconds of stun left; while positive, animators and AI are halted and HP drains.
        /// </summary>
        protected float _shockTime;

        protected float _immortalTime;
        /// <summary>
        /// Counted down by DeadUpdate, which removes the process once it is at or below zero.
        /// </summary>
        protected float _dieTime;
        /// <summary>
        /// Seconds until the next flash toggle, reloaded to 0.05.
        /// </summary>
        protected float _immortalSwapTime;
        /// <summary>
        /// True while body sprites show the additive 0.8 flash instead of their saved tint.
        /// </summary>
        protected bool _immortalBlink;

        protected bool _destroyed;
        protected bool _hasDeadAnimation;
        protected bool _AIEnable;
        protected bool _checkOutOfCamera;
        protected bool _getHitWhenZNotZero = false;
        /// <summary>
        /// Set once after destruction so the saved tint is restored only on the first dead frame.
        /// </summary>
        protected bool _colorReseted;
        /// <summary>
        /// Lets PausedUpdate keep running AI, or the death countdown, while the game is paused.
        /// </summary>
        protected bool _proceedAIWhenPause;

        /// <summary>
        /// Root motion stored by OnPause and put back by OnResume.
        /// </summary>
        protected Vector3 _savedVelo;
        protected Vector3 _savedAcc;

        /// <summary>
        /// Keyed by body sprite; every restore indexes it directly, so a body sprite that was
        /// absent at OnRegister throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<Sprite, ColorSave> _savedColor;

        #endregion

        #region properties

        public List<PartDefinition> Parts { get { return _partList; } }

        public int HPMax { get { return _hpMax; } }

        /// <summary>
        /// Truncates, so 0.9 HP reads as 0.
        /// </summary>
        public int HP { get { return (int)_hp; } }

        public Direction FaceDirection { get { return _faceDirection; } set { _faceDirection = value; } }

        protected EnemySpawnDescription _spawnDescription;
        public EnemySpawnDescription SpawnDescription
        {
            get { return _spawnDescription; }
            set { _spawnDescription = value; }
        }

        public float MoveSpeed { get { return _moveSpeed; } }

        public bool Destroyed { get { return _destroyed; } }

        public bool AIEnable { get { return _AIEnable; } set { _AIEnable = value; } }

        public bool CheckOutOfCamera { get { return _checkOutOfCamera; } set { _checkOutOfCamera = value; } }

        /// <summary>
        /// Positive time only; during the _addedImmotalLength tail this reads false although
        /// ReceivedDamage still refuses hits.
        /// </summary>
        public bool Immortal { get { return _immortalTime > 0; } }

        public bool IgnoreCollisionWhenAniamte
        {
            get { return _ignoreCollisionWhenAnimate; }
            set { _ignoreCollisionWhenAnimate = value; }
        }

        public bool Invulnerable
        {
            get { return _invulnerable; }
            set { _invulnerable = value; }
        }

        public bool GetHitWhenZNotZero { get { return _getHitWhenZNotZero; } }

        #endregion

        #region structure

        /// <summary>
        /// Per-sprite snapshot of tint channels and blend mode, restored after flashes and on
        /// removal.
        /// </summary>
        public struct ColorSave
        {
            public float Red;
            public float Blue;
            public float Green;
            public ColorOperation Operation;
        }

        #endregion

        #region interface
        
        /// <summary>
        /// Hidden polygons still collide because Update tests them directly.
        /// </summary>
        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            for (int i = 0; i < _partList.Count; ++i)
            {
                FlatRedBall.Math.Geometry.ShapeManager.AddPolygon(_partList[i].Part);
                _partList[i].Part.Visible = false;
            }

            _savedColor = new Dictionary<Sprite, ColorSave>();
            ColorSave cs;
            foreach(Sprite obj in _spriteRig.BodySprites)
            {
                cs.Red = obj.Red;
                cs.Blue = obj.Blue;
                cs.Green = obj.Green;
                cs.Operation = obj.ColorOperation;
                _savedColor.Add(obj, cs);
            }

            _AIEnable = true;
            _AIHandleAnimating = false;
            // Starting at the floor makes the first hit acceptable and keeps Update's flash block
            // inactive.
            _immortalTime = -_addedImmotalLength;
            
        }

        /// <summary>
        /// Restores tints so a paused enemy is not frozen mid-flash; with the blink flag cleared,
        /// the next toggle after resuming applies the flash again.
        /// </summary>
        public override void OnPause()
        {
            _spriteRig.Animate = false;
            _savedVelo = _spriteRig.Root.Velocity;
            _savedAcc = _spriteRig.Root.Acceleration;
            _spriteRig.Root.Velocity = Vector3.Zero;
            _spriteRig.Root.Acceleration = Vector3.Zero;

            foreach(Sprite obj in _spriteRig.BodySprites)
            {
                obj.Red = _savedColor[obj].Red;
                obj.Blue = _savedColor[obj].Blue;
                obj.Green = _savedColor[obj].Green;
                obj.ColorOperation = _savedColor[obj].Operation;
            }
            _immortalBlink = false;
            
            base.OnPause();
        }

        public override void OnResume()
        {
            _spriteRig.Animate = true;
            // A destroyed enemy keeps zero motion after resuming rather than resuming its stored
            // motion.
            if (!_destroyed)
            {
                _spriteRig.Root.Velocity = _savedVelo;
                _spriteRig.Root.Acceleration = _savedAcc;
            }
            base.OnResume();
        }

        /// <summary>
        /// Removes polygons, updates the spawn record and releases the rig.
        /// </summary>
        public override void OnRemove()
        {
            foreach(PartDefinition p in Parts)
            {
                ShapeManager.Remove(p.Part);
            }

            if (_spawnDescription != null)
            {
                // do not count one-time spawn Enemy as dead, or we cannot exit the level
                if (!_spawnDescription.SpawnOnce || !_destroyed)
                    _spawnDescription.IsAlive = false;
            }

            if (_spriteRig != null)
            {
                // Tints are restored after removal because StoreEnemyRig keeps the rig for reuse,
                // and the next enemy using it should not inherit a flash.
                foreach (Sprite s in _spriteRig.BodySprites)
                {
                    SpriteManager.RemoveSpriteOneWay(s);
                    s.Red = _savedColor[s].Red;
                    s.Blue = _savedColor[s].Blue;
                    s.Green = _savedColor[s].Green;
                    s.ColorOperation = _savedColor[s].Operation;
                }
                foreach (Sprite s in _spriteRig.Joints)
                    SpriteManager.RemoveSpriteOneWay(s);

                _immortalBlink = false;

                if (_spriteRig.Root.CollisionAxisAlignedRectangle != null)
                    ShapeManager.Remove(_spriteRig.Root.CollisionAxisAlignedRectangle);
                SpriteManager.RemoveSpriteOneWay(_spriteRig.Root);

                EnemyFactory.GetInstance().StoreEnemyRig(_spriteRig);
            }

            // Marks the process removed once every manager has let go of its objects.
            _status = ProcessStatus.REMOVED;
        }

        public override void Update()
        {
            // If this enemy is affected by EMP, do not proceed next AI
            if (_shockTime > 0)
            {
                // Drain is 20 HP per second of stun. Example: a 2 second shock removes 40 HP.
                _shockTime -= TimeManager.SecondDifference;
                _hp -= TimeManager.SecondDifference * 20;
                // Death by shock calls Manage before returning, so DeadUpdate first runs on the
                // next frame.
                if ((int)_hp <= 0 && !_destroyed)
                {
                    if (Trashman.Profile.Achievement.Data[21].CurrentCount < 20)
                        Trashman.Profile.Achievement.Notify(21, 1);
                    _shockTime = 0;
                    _hp = 0;
                    Destroy();
                    _spriteRig.Manage();
                    return;
                }
                else if (_shockTime <= 0)
                {
                    // Stun ran out without a kill; the emitters have the same lifetime, so only
                    // the list is cleared.
                    UnShock();
                    _shockEffect.Clear();
                }
            }
            else if (!_ignoreCollisionWhenAnimate || _animators.Count <= 0)
            {
                if (CheckLevelCollision())
                {
                    _isCollide = true;
                    _hoverState = HoverState.None;
                }
                else
                {
                    _isCollide = false;
                    // Gravity is reapplied on each airborne frame because Shock zeroes
                    // acceleration.
                    if (!_canFly) _spriteRig.Root.YAcceleration = GameSetting.GlobalGravity;
                    _hoverState = HoverState.Falling;
                }
            }

            if (_destroyed)
            {
                if (!_colorReseted) // HitFlash still mixed color when enemy destroyed, this fix the problem
                {
                    foreach (Sprite obj in _spriteRig.BodySprites)
                    {
                        obj.Red = _savedColor[obj].Red;
                        obj.Blue = _savedColor[obj].Blue;
                        obj.Green = _savedColor[obj].Green;
                        obj.ColorOperation = _savedColor[obj].Operation;
                    }
                    _colorReseted = true;
                }
                // The death phase owns Manage for destroyed enemies.
                DeadUpdate();
            }
            else
            {
                _spriteRig.Manage();
                if (_shockTime <= 0)
                {
                    // handle animators
                    _JustAnimating = false;
                    if (_animators.Count > 0)
                    {
                        // Walks backwards so RemoveAt does not shift an unvisited animator into an
                        // index already passed.
                        for (int i = _animators.Count; (--i) >= 0; )
                        {
                            if (_animators[i].IsFinished)
                                _animators.RemoveAt(i);
                            else
                            {
                                _animators[i].Animate(this);
                                _JustAnimating = true;
                            }
                        }
                    }
                    // Equivalent to not animating or AI handles animating.
                    if (!_JustAnimating || (_JustAnimating && _AIHandleAnimating))
                    {
                        if (_AIEnable) ProceedAI();
                    }
                }

                // Runs from a hit until _immortalTime reaches -_addedImmotalLength, toggling the
                // flash every 0.05 seconds. Example: 0.3 s immortality gives about six toggles.
                if (_immortalTime > -_addedImmotalLength)
                {
                    _immortalTime -= TimeManager.SecondDifference;
                    _immortalSwapTime -= TimeManager.SecondDifference;

                    if (_immortalSwapTime <= 0)
                    {
                        _immortalSwapTime = 0.05f;
                        if (_immortalBlink)
                        {
                            foreach (Sprite s in _spriteRig.BodySprites)
                            {
                                s.Red = _savedColor[s].Red;
                                s.Blue = _savedColor[s].Blue;
                                s.Green = _savedColor[s].Green;
                                s.ColorOperation = _savedColor[s].Operation;
                            }
                        }
                        else
                        {
                            foreach (Sprite s in _spriteRig.BodySprites)
                            {
                                s.Red = 0.8f;
                                s.Green = 0.8f;
                                s.Blue = 0.8f;
                                s.ColorOperation = ColorOperation.Add;
                            }
                        }
                        _immortalBlink = !_immortalBlink;
                    }

                    // End of the full window: the tint is forced back so the enemy never ends in
                    // the flash colour.
                    if (_immortalTime + _addedImmotalLength <= 0)
                    {
                        foreach (Sprite s in _spriteRig.BodySprites)
                        {
                            s.Red = _savedColor[s].Red;
                            s.Blue = _savedColor[s].Blue;
                            s.Green = _savedColor[s].Green;
                            s.ColorOperation = _savedColor[s].Operation;
                        }
                        _immortalBlink = false;
                    }
                }

                // Only at Z 0, so rig offsets in depth do not hurt the player.
                if (_playerTouchDamage && _spriteRig.Root.Z == 0)
                    foreach (PartDefinition part in _partList)
                    {
                        if (GameSetting.CurrentPlayer.RootSprite.CollideAgainst(part.Part))
                        {
                            // Player left of the enemy gives Right, otherwise Left. Example:
                            // player X 3, enemy X 5 gives -2 < 0, so Right.
                            part.OnHit((Direction)((GameSetting.CurrentPlayer.RootSprite.Position.X - Position.X < 0) ? Direction.Right : Direction.Left));
                            break;
                        }
                    }
            }
        }

        /// <summary>
        /// Takes effect on the next Update, where it also suppresses AI unless AIHandleAnimating is
        /// set.
        /// </summary>
        public void Animate(Trashman.Animation.Animator animator) { _animators.Add(animator); }

        /// <summary>
        /// Looks the animator up by name in AnimatorFactory and queues it.
        /// </summary>
        public void Animate(String animatorName) { Animate(Trashman.Animation.AnimatorFactory.GetNewAnimator(animatorName)); }

        /// <summary>
        /// Manage runs every paused frame, so the rig keeps its sprite positions even when no AI
        /// runs.
        /// </summary>
        public override void PausedUpdate()
        {
            if (_proceedAIWhenPause)
            {
                if (_destroyed)
                    DeadUpdate();
                else
                    ProceedAI();
            }
            _spriteRig.Manage();
        }

        /// <summary>
        /// Base returns null; subclasses supply their rig.
        /// </summary>
        public virtual SpriteRig LoadPrototype() { return null; }

        public virtual object Clone()
        {
            // Returns a fresh base Enemy with no state copied.
            return new Enemy();
        }

        /// <summary>
        /// Resets per-spawn state for reuse; sight and patrol range come from the spawn description
        /// only if one is set.
        /// </summary>
        public virtual void Init()
        {
            _destroyed = false;
            _collideWithLevel = true;
            _faceDirection = Direction.Left;
            _checkOutOfCamera = true;
            if (_spawnDescription != null)
            {
                _sight = _spawnDescription.Sight;
                _patrolRange = _spawnDescription.PatrolRange;
            }
        }

        /// <summary>
        /// Empty in the base; called from Update and PausedUpdate.
        /// </summary>
        public virtual void ProceedAI()
        {
        }

        public virtual void DeadUpdate()
        {
            _spriteRig.Animate = true;
            _dieTime -= TimeManager.SecondDifference;
            // Removal needs the timer expired and either a death animation loop just finished or
            // no such animation. With an animation, an expired timer still waits for the next
            // cycle end.
            if (_spriteRig.JustCycled || !_hasDeadAnimation)
            {
                if (_dieTime <= 0)
                {
                    ProcessManager.RemoveProcess(this);
                    BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
                }
            }
            _spriteRig.Manage();
        }

        /// <summary>
        /// Any direction other than Left or Right leaves XVelocity unchanged.
        /// </summary>
        public virtual void Move()
        {
            if (_faceDirection == Direction.Left)
                _spriteRig.Root.XVelocity = -MoveSpeed;
            else if (_faceDirection == Direction.Right)
                _spriteRig.Root.XVelocity = MoveSpeed;
        }

        /// <summary>
        /// Turning is a half rotation about Y plus an InvertZ toggle, so repeated calls with the
        /// same direction do nothing.
        /// </summary>
        public virtual void Face(Direction direction)
        {
            if (_faceDirection != direction)
            {
                _faceDirection = direction;
                _spriteRig.InvertZ = !_spriteRig.InvertZ;
                _spriteRig.Root.RotationY += (float)Math.PI;
            }
        }

        //check if player is within the enemy's range
        private Vector3 _distanceFromPlayer;
        /// <summary>
        /// Euclidean 3D distance to the player against _sight. Example: offsets 3, 4, 0 give 5, in
        /// range when _sight is at least 5.
        /// </summary>
        public virtual bool CheckPlayerInRange()
        {
            _distanceFromPlayer.X = GameSetting.CurrentPlayer.RootSprite.Position.X - _spriteRig.Root.Position.X;
            _distanceFromPlayer.Y = GameSetting.CurrentPlayer.RootSprite.Position.Y - _spriteRig.Root.Position.Y;
            _distanceFromPlayer.Z = GameSetting.CurrentPlayer.RootSprite.Position.Z - _spriteRig.Root.Position.Z;
            
            float length = _distanceFromPlayer.Length();
            
            return (Math.Abs(length) <= _sight);
        }

        public virtual void Stop()
        {
            _spriteRig.Root.XVelocity = 0;
        }

        /// <summary>
        /// Restores idle pose and gravity; velocity stays at the zero Shock set.
        /// </summary>
        public virtual void UnShock()
        {
            _spriteRig.SetPose("idle");
            if (!_canFly) _spriteRig.Root.YAcceleration = GameSetting.GlobalGravity;
        }

        /// <summary>
        /// A first shock freezes motion, sets the stun pose and spawns particles on socket sprites.
        /// A repeat shock only resets the remaining time to lastingTime, not adding to it. Example:
        /// 1 s left then Shock(3) leaves 3 s.
        /// </summary>
        public virtual void Shock(float lastingTime)
        {
            if (_destroyed)
                return;
            if (_shockTime <= 0)
            {
                if (Trashman.Profile.Achievement.Data[17].CurrentCount < 10)
                    Trashman.Profile.Achievement.Notify(17, 1);
                _shockTime = lastingTime;
                _spriteRig.Root.Acceleration = Vector3.Zero;
                _spriteRig.Root.Velocity = Vector3.Zero;
                _spriteRig.SetPose("emp_stun");
                _spriteRig.Animate = true;

                // add shock effect
                _shockEffect.Clear();
                foreach (Sprite s in _spriteRig.BodySprites)
                {
                    if (s.Name.StartsWith("socket"))
                    {
                        TimedEmitParticle p = TimedEmitParticlePool.Instance.Summon("emp_shock", s, lastingTime);
                        foreach (FlatRedBall.Graphics.Particle.Emitter e in p.Emitters)
                        {
                            // Scales each effect by its socket. Example: a socket with ScaleX 2
                            // doubles the emitted ScaleX and its range.
                            e.EmissionSettings.ScaleX *= s.ScaleX;
                            e.EmissionSettings.ScaleY *= s.ScaleY;
                            e.EmissionSettings.ScaleXRange *= s.ScaleX;
                            e.EmissionSettings.ScaleYRange *= s.ScaleY;
                        }
                        _shockEffect.Add(p);
                    }
                }
                foreach (Sprite s in _spriteRig.Joints)
                {
                    if (s.Name.StartsWith("socket"))
                    {
                        TimedEmitParticle p = TimedEmitParticlePool.Instance.Summon("emp_shock", s, lastingTime);
                        foreach (FlatRedBall.Graphics.Particle.Emitter e in p.Emitters)
                        {
                            e.EmissionSettings.ScaleX *= s.ScaleX;
                            e.EmissionSettings.ScaleY *= s.ScaleY;
                            e.EmissionSettings.ScaleXRange *= s.ScaleX;
                            e.EmissionSettings.ScaleYRange *= s.ScaleY;
                        }
                        _shockEffect.Add(p);
                    }
                }
            }
            else
            {
                _shockTime = lastingTime;
                foreach (TimedEmitParticle p in _shockEffect)
                    p.LifeTime = lastingTime;
            }
        }

        /// <summary>
        /// Counts toward the combo by default.
        /// </summary>
        public virtual bool ReceivedDamage(int damage, float immortalTime)
        {
            return ReceivedDamage(damage, immortalTime, true);
        }

        public virtual bool ReceivedDamage(int damage, float immortalTime, bool hitCount)
        {
            // Hits land only after the full lockout, and never on destroyed or invulnerable
            // enemies; the result is true only for the killing hit.
            if (_immortalTime <= -_addedImmotalLength && !_destroyed && !_invulnerable)
            {
                if (hitCount)
                    UI.ComboCounter.GetInstance().Hit();
                _hp -= damage;
                GameSetting.SCTotalDamage += damage;
                if (_hp <= 0)
                {
                    // Adding the negative remainder counts only the HP actually removed. Example:
                    // 3 HP hit for 10 adds 10 then -7, net 3.
                    GameSetting.SCTotalDamage += _hp;
                    _hp = 0;
                    Destroy();
                    return true;
                }
                // Starts the lockout with the flash already on, so the first toggle 0.05 s later
                // restores the tint.
                _immortalTime = immortalTime;
                _immortalSwapTime = 0.05f;
                _immortalBlink = true;
                foreach (Sprite s in _spriteRig.BodySprites)
                {
                    s.Red = 0.8f;
                    s.Green = 0.8f;
                    s.Blue = 0.8f;
                    s.ColorOperation = ColorOperation.Add;
                }
            }
            return false;
        }

        /// <summary>
        /// fromBomber is ignored in the base and forwarded as a normal hit.
        /// </summary>
        public virtual bool ReceivedDamage(int damage, float immortalTime, bool hitCount, bool fromBomber)
        {
            return ReceivedDamage(damage, immortalTime, hitCount);
        }

        /// <summary>
        /// Bypasses lockout, invulnerability, combo and damage totals; repeated kills are absorbed
        /// by Destroy's guard.
        /// </summary>
        public virtual void ReceiveDirectDamage(int damage)
        {
            _hp -= damage;
            if (_hp <= 0)
            {
                _hp = 0;
                Destroy();
            }
        }

        public override void Destroy()
        {
            // Guarded so explosion, drop and achievement happen at most once per life.
            if (!_destroyed)
            {
                _destroyed = true;
                _spriteRig.SetPose("die");
                _spriteRig.Animate = true;
                _spriteRig.Cycle = true;
                // Explosion, sound, drop and achievement happen only when HP reached zero; a
                // Destroy call at positive HP just plays the death pose.
                if (_hp <= 0)
                {
                    OnceEmitParticlePool.Instance.Emit(ref _spriteRig.Root.Position, Direction.None, "explosion");
                    SoundLibrary.PlaySound(SoundFile.Boom);
                    // Drops need a spawn description.
                    if (_spawnDescription != null)
                        DropItem();
                    if (Trashman.Profile.Achievement.Data[13].CurrentCount < 1000)
                        Trashman.Profile.Achievement.Notify(13, 1);
                }
                // Ends stun effects early so particles do not outlive the enemy.
                foreach (TimedEmitParticle p in _shockEffect)
                    p.Destroy();
                _shockEffect.Clear();
                _shockTime = 0;
            }
        }

        /// <summary>
        /// Empty hook called from Destroy on a lethal kill.
        /// </summary>
        public virtual void DropItem()
        {

        }

        #endregion
    }

    /// <summary>
    /// Enemy variant whose death switches EnemyFactory back to normal spawning.
    /// </summary>
    public class Boss : Enemy
    {
        #region variable

        protected Sprite _weakPoint;

        #endregion

        #region properties

        public Sprite WeakPoint { get { return _weakPoint; } }

        #endregion

        #region interface

        /// <summary>
        /// Replaces the part list with an empty one and sets a 0.2 s lockout tail; sight, patrol
        /// range and out-of-camera checks are left untouched.
        /// </summary>
        public override void Init()
        {
            _destroyed = false;

            _partList = new List<PartDefinition>();

            _faceDirection = Direction.Left;

            _collideWithLevel = true;

            _addedImmotalLength = 0.2f;
        }

        /// <summary>
        /// Skips explosion, sound, drop, achievement and shock cleanup, and does not set Animate or
        /// Cycle on the die pose.
        /// </summary>
        public override void Destroy()
        {
            if (!_destroyed)
            {
                _destroyed = true;
                _spriteRig.SetPose("die");

                EnemyFactory.GetInstance().ReturnToNormalEnemySpawn();
            }
        }
        #endregion
    }
}

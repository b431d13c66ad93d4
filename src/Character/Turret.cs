/*
 * Turret enemies that wait for the player, swing a gun toward them and fire bullets, all built on
 * one shared pooled sprite rig. Each frame ProceedAI advances a state machine whose moves depend
 * on range checks, the rig's animation cycle flags and elapsed seconds. Turret360 turns freely;
 * Turret adds a separate base sprite and caps its swing at about 1.5 radians either way from where
 * it became alert; GoliathTurret is a double-size variant that stays invulnerable until Activate
 * and shoots once per Fire call. LoadPrototype must run before Init, because Init reads the static
 * rig and body textures, and OnRegister resets pose and state so pooled instances restart from
 * Idle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall;
using FlatRedBall.ManagedSpriteGroups;
using X10.FRB;
using Trashman.Common;
using Trashman.Items;
using Trashman.Weapons;
using Trashman.Collision;
using Point = FlatRedBall.Math.Geometry.Point;

namespace Trashman.Character
{
    public class Turret360 : Enemy
    {
        /// <summary>
        /// Idle waits for the player to come in range, Alert plays the alert animation once,
        /// Targeting turns a frozen rig toward the player, Attack plays the shot animation and
        /// pause, and CalmDown plays the return before going back to Idle.
        /// </summary>
        protected enum TurretState
        {
            Idle,
            Alert,
            Targeting,
            CalmDown,
            Attack,
        }

        /// <summary>
        /// Static, so every turret instance clones its rig from the same prototype.
        /// </summary>
        protected static SpriteRig _prototype;
        /// <summary>
        /// Static body textures chosen per stage in Init; entry 1 is the prototype's own texture
        /// and entry 0 an alternate.
        /// </summary>
        protected static Texture2D[] _body;
        protected TurretState _state;
        /// <summary>
        /// Seconds left in the pause after a shot animation; 0 means the shot animation is still
        /// running.
        /// </summary>
        protected float _fireDelay;

        #region PoolObject (Load, Clone)

        /// <summary>
        /// Fills the static prototype and both body textures shared by all turret classes here, and
        /// returns the prototype for the pool.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = (new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_turret()).ParseSpriteRig("PlayScreen");
            _prototype.Name = "Turret";
            _body = new Texture2D[2];
            _body[0] = FlatRedBallServices.Load<Texture2D>(@"Content/SPR/RIG/ENM/turret_02", "PlayScreen");
            _body[1] = _prototype.BodySprites[0].Texture;
            return _prototype;
        }

        public override object Clone()
        {
            // Returns a bare instance; the rig is attached only when Init runs.
            return new Turret360();
        }

        #endregion

        #region Initialize

        public override void Init()
        {
            base.Init();

            _hp = 40f;
            _hpMax = 40;

            // Pooled instances keep their rig across reuse, so the prototype is cloned only the
            // first time.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();

            _partList.Add(new PartDefinition("Gun", 2.5f, 2.5f, 10, PartType.WeakPoint));
            // Index 0 is the Gun part just added, which holds only while the list is empty after
            // base.Init.
            _spriteRig.Root.SetCollision(_partList[0].Part);

            _collideWithLevel = false;
            // Stage 1 uses the alternate texture in _body[0]; every other stage keeps the rig's
            // own texture.
            foreach (var s in _spriteRig.BodySprites)
                s.Texture = _body[GameSetting.CurrentProfile.CurrentStage == 1 ? 0 : 1];

            _hasDeadAnimation = true;
            _canFly = true;
        }

        /// <summary>
        /// Runs on each registration, so a reused turret starts idle and is not left mid-attack
        /// from a previous use.
        /// </summary>
        public override void OnRegister( int processID )
        {
            base.OnRegister( processID );

            _spriteRig.SetPose("idle");
            _state = TurretState.Idle;
        }

        public override void OnRemove()
        {
            base.OnRemove();
        }

        #endregion

        #region AI

        /// <summary>
        /// Called once per frame; each case either waits on a condition or switches pose and state
        /// together, so the pose always matches the new state.
        /// </summary>
        public override void ProceedAI()
        {
            switch (_state)
            {
            case TurretState.Idle:
                if (CheckPlayerInRange())
                {
                    _spriteRig.SetPose("alert");
                    _state = TurretState.Alert;
                }
                break;
            case TurretState.Alert:
                // Stays in Alert until the alert animation has played through once.
                if( _spriteRig.JustCycled )
                {
                    // Freezes the rig on the alert pose at 0.25, the still frame that Targeting
                    // holds while turning.
                    _spriteRig.SetPose("alert", 0.25d);
                    _spriteRig.Animate = false;
                    _state = TurretState.Targeting;
                }
                break;
            case TurretState.Targeting:
                _spriteRig.Animate = false;
                if (!CheckPlayerInRange())
                {
                    _spriteRig.SetPose("alert_back");
                    _spriteRig.Animate = true;
                    _state = TurretState.CalmDown;
                }
                else
                {
                    // Heading to the player in radians over 0 to 2π: acos of the dot with Right
                    // gives 0 to π, the Up dot picks the sign, and negatives get 2π added. A
                    // player straight below gives acos(0) = π/2, negated to −π/2, then 3π/2.
                    var direction = GameSetting.CurrentPlayer.RootSprite.Position - _spriteRig.Root.Position;
                    direction.Normalize();
                    var angle = (float)Math.Acos(Vector3.Dot(direction, Vector3.Right)) * (Vector3.Dot(direction, Vector3.Up) > 0 ? 1 : -1);
                    if (angle < 0) angle += MathHelper.TwoPi;
                    var angleDiff = Math.Abs(angle - _spriteRig.Root.RotationZ);
                    // Counts as aimed within 0.1 rad either way, including across the 0/2π seam,
                    // e.g. target 6.25 and rotation 0.02 differ by 6.23, above 2π − 0.1.
                    if (angleDiff < 0.1f || angleDiff > MathHelper.TwoPi - 0.1f)
                    {
                        _spriteRig.Animate = true;
                        _spriteRig.SetPose("attack_1");
                        _state = TurretState.Attack;
                        _fireDelay = 0;
                    }
                    else
                    {
                        // Turns at 1 rad per second the shorter way round: with target 5.0 and
                        // rotation 0.5 the gap 4.5 exceeds π, so rotation decreases.
                        if (angle > _spriteRig.Root.RotationZ)
                            _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (angle - _spriteRig.Root.RotationZ > MathHelper.Pi ? -1 : 1);
                        else
                            _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (_spriteRig.Root.RotationZ - angle > MathHelper.Pi ? 1 : -1);
                    }
                }
                break;
            case TurretState.CalmDown:
                // Animate is true only once alert_back was set above, so this waits for that
                // animation to finish before going idle.
                if (_spriteRig.Animate && _spriteRig.JustCycled)
                {
                    _spriteRig.SetPose("idle");
                    _state = TurretState.Idle;
                }
                break;
            case TurretState.Attack:
                // Checked first, so no bullet spawns and no cycle is counted while the pause runs.
                if (_fireDelay > 0)
                {
                    _fireDelay -= TimeManager.SecondDifference;
                    if (_fireDelay <= 0)
                    {
                        _spriteRig.SetPose("alert", 0.25d);
                        _state = TurretState.Targeting;
                    }
                }
                else if (_spriteRig.CurrentPose == 2 && _spriteRig.JustChangedPose)
                {
                    // A bullet spawns only on the frame the rig enters pose 2, so one bullet per
                    // pass through that pose, starting at the rig root with its heading.
                    TurretBullet bullet = new TurretBullet(_spriteRig.Root.Position, _spriteRig.Root.RotationZ);
                    BulletCollisionProcesser.GetInstance().AddEnemyBullet(bullet);
                    ProcessManager.AddProcess(bullet);
                }
                else if (_spriteRig.JustCycled)
                {
                    // Once the shot animation cycles, the rig freezes and a 1 second pause starts
                    // before Targeting resumes.
                    _spriteRig.Animate = false;
                    _fireDelay = 1;
                }
                break;
            }
        }

        #endregion

        public override void Face(Direction direction)
        {
            // Each Direction step is 45 degrees, e.g. a value of 2 gives π/2.
            _spriteRig.Root.RotationZ = (int)direction * MathHelper.PiOver4;
        }

        /// <summary>
        /// Skips Idle and Alert and resumes aiming from the frozen alert frame whatever the prior
        /// state.
        /// </summary>
        public override void UnShock()
        {
            _spriteRig.SetPose("alert", 0.25d);
            _spriteRig.Animate = false;
            _state = TurretState.Targeting;
        }

        /// <summary>
        /// Fans five small materials out from the turret: x velocities −40, −20, 0, 20, 40 with
        /// upward speeds 60, 70, 100, 70, 60. The one velocity local is refilled before each Drop
        /// because it is passed by ref.
        /// </summary>
        public override void DropItem()
        {
            Vector3 velocity = Vector3.Zero;
            velocity.X = -40;
            velocity.Y = 60;
            velocity.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10);
            velocity.X = -20;
            velocity.Y = 70;
            velocity.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10);
            velocity.X = 0;
            velocity.Y = 100;
            velocity.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10);
            velocity.X = 20;
            velocity.Y = 70;
            velocity.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10);
            velocity.X = 40;
            velocity.Y = 60;
            velocity.Z = 0;
            Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 10);
        }
    }

    public class Turret : Turret360
    {
        /// <summary>
        /// A separate sprite outside the rig, so it must be added to and removed from SpriteManager
        /// by hand.
        /// </summary>
        protected Sprite _baseSprite;
        protected Texture2D _baseTexture;
        /// <summary>
        /// Net rotation in radians since the last Alert; positive is counter-clockwise and it is
        /// kept near ±1.5.
        /// </summary>
        protected float _rotatedValue;

        #region PoolObject (Load, Clone)

        public override object Clone()
        {
            return new Turret();
        }

        #endregion

        #region Initialize

        public override void Init()
        {
            base.Init();

            _baseSprite = new Sprite();
            // Uses the same stage texture as the body but only a sub-rectangle of it, scaled to
            // fit the base.
            _baseSprite.Texture = _body[GameSetting.CurrentProfile.CurrentStage == 1 ? 0 : 1];
            _baseSprite.TopTextureCoordinate = 0.015625f;
            _baseSprite.BottomTextureCoordinate = 0.41210938f;
            _baseSprite.LeftTextureCoordinate = 0.033203114f;
            _baseSprite.RightTextureCoordinate = 0.74804676f;
            _baseSprite.ScaleX = 3.66f;
            _baseSprite.ScaleY = 2.03f;

            // Index 1 is valid because Turret360.Init has added the Gun part at index 0.
            _partList.Add(new PartDefinition("Base", 3f, 4.3f, 5, PartType.WeakPoint));
            // Closed rectangle, the first point repeated at the end, wider than it is tall around
            // the base.
            _partList[1].Part.Points = new Point[]
            {
                new Point(-3.5f, 1.8f),
                new Point( 3.5f, 1.8f),
                new Point( 3.5f,-1.5f),
                new Point(-3.5f,-1.5f),
                new Point(-3.5f, 1.8f)
            };
            _baseSprite.SetCollision(_partList[1].Part);
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            // The base sprite is shown only while the turret is registered.
            SpriteManager.AddSprite(_baseSprite);
        }

        public override void OnRemove()
        {
            // The base sprite is removed before the base class releases the rest of the turret.
            SpriteManager.RemoveSprite(_baseSprite);
            base.OnRemove();
        }

        #endregion

        #region AI

        public override void ProceedAI()
        {
            switch( _state )
            {
            case TurretState.Idle:
                if( CheckPlayerInRange() )
                {
                    _spriteRig.SetPose( "alert" );
                    _state = TurretState.Alert;
                }
                break;
            case TurretState.Alert:
                if( _spriteRig.JustCycled )
                {
                    _spriteRig.SetPose( "alert", 0.25d );
                    _spriteRig.Animate = false;
                    _state = TurretState.Targeting;
                    // Starts a fresh swing budget each time the turret becomes alert; Attack
                    // returning to Targeting does not reset it.
                    _rotatedValue = 0;
                }
                break;
            case TurretState.Targeting:
                _spriteRig.Animate = false;
                if( !CheckPlayerInRange() )
                {
                    // Does not play alert_back yet; CalmDown first turns the gun back by the swing
                    // recorded in _rotatedValue.
                    _state = TurretState.CalmDown;
                }
                else
                {
                    var direction = GameSetting.CurrentPlayer.RootSprite.Position - _spriteRig.Root.Position;
                    direction.Normalize();
                    var angle = (float)Math.Acos( Vector3.Dot( direction, Vector3.Right ) ) * (Vector3.Dot( direction, Vector3.Up ) > 0 ? 1 : -1);
                    if( angle < 0 ) angle += MathHelper.TwoPi;
                    var angleDiff = Math.Abs( angle - _spriteRig.Root.RotationZ );

                    if( angleDiff < 0.1f || angleDiff > MathHelper.TwoPi - 0.1f )
                    {
                        _spriteRig.Animate = true;
                        _spriteRig.SetPose( "attack_1" );
                        _state = TurretState.Attack;
                        _fireDelay = 0;
                    }
                    else
                    {
                        float rotate;
                        if (angle > _spriteRig.Root.RotationZ)
                            rotate = TimeManager.SecondDifference * (angle - _spriteRig.Root.RotationZ > MathHelper.Pi ? -1 : 1);
                        else
                            rotate = TimeManager.SecondDifference * (_spriteRig.Root.RotationZ - angle > MathHelper.Pi ? 1 : -1);

                        // Turns only while the swing stays under the cap in that direction, e.g.
                        // at 1.49 a +0.016 step is allowed to 1.506, after which further positive
                        // steps are refused.
                        if ((_rotatedValue < 1.5f && rotate > 0) || (_rotatedValue > -1.5f && rotate < 0))
                        {
                            _spriteRig.Root.RotationZ += rotate;
                            _rotatedValue += rotate;
                        }
                        else
                        {
                            // With the swing used up the turret fires along its current heading
                            // even though it is not aimed at the player.
                            _spriteRig.Animate = true;
                            _spriteRig.SetPose("attack_1");
                            _state = TurretState.Attack;
                            _fireDelay = 0;
                        }
                    }
                }
                break;
            case TurretState.CalmDown:
                // Animate is still false on arrival from Targeting, so the swing is undone first;
                // alert_back sets Animate true, and then this waits for it to cycle.
                if (_spriteRig.Animate)
                {
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.SetPose("idle");
                        _state = TurretState.Idle;
                    }
                }
                else
                {
                    // Turns back at 1 rad per second and removes any overshoot on the last frame,
                    // e.g. from −0.01 a 0.016 step reaches 0.006, and subtracting that leaves a
                    // net turn of exactly 0.01.
                    if(_rotatedValue < 0)
                    {
                        _rotatedValue += TimeManager.SecondDifference;
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference;
                        if(_rotatedValue >= 0)
                        {
                            // Here _rotatedValue is zero or positive, so subtracting it pulls the
                            // rotation back by the overshoot.
                            _spriteRig.Root.RotationZ -= _rotatedValue;
                            _spriteRig.SetPose("alert_back");
                            _spriteRig.Animate = true;
                            _rotatedValue = 0;
                        }
                    }
                    else
                    {
                        _rotatedValue -= TimeManager.SecondDifference;
                        _spriteRig.Root.RotationZ -= TimeManager.SecondDifference;
                        if( _rotatedValue <= 0 )
                        {
                            // Here _rotatedValue is zero or negative, so subtracting it adds back
                            // the overshoot.
                            _spriteRig.Root.RotationZ -= _rotatedValue;
                            _spriteRig.SetPose( "alert_back" );
                            _spriteRig.Animate = true;
                            _rotatedValue = 0;
                        }
                    }
                }
                break;
            case TurretState.Attack:
                if( _fireDelay > 0 )
                {
                    _fireDelay -= TimeManager.SecondDifference;
                    if( _fireDelay <= 0 )
                    {
                        _spriteRig.SetPose( "alert", 0.25d );
                        _state = TurretState.Targeting;
                    }
                }
                else if( _spriteRig.CurrentPose == 2 && _spriteRig.JustChangedPose )
                {
                    TurretBullet bullet = new TurretBullet( _spriteRig.Root.Position, _spriteRig.Root.RotationZ );
                    BulletCollisionProcesser.GetInstance().AddEnemyBullet( bullet );
                    ProcessManager.AddProcess( bullet );
                }
                else if( _spriteRig.JustCycled )
                {
                    _spriteRig.Animate = false;
                    _fireDelay = 1;
                }
                break;
            }
        }

        #endregion

        public override void Face(Direction direction)
        {
            base.Face(direction);
            // After the base class sets the heading, the rig root is moved 3.926 units along that
            // heading; Vector3.Backward is the Z axis, so this is a rotation in the screen plane.
            _spriteRig.Root.Position += Vector3.Transform(new Vector3(3.926f, 0, 0), Quaternion.CreateFromAxisAngle(Vector3.Backward, _spriteRig.Root.RotationZ));

            _baseSprite.Position = _spriteRig.Root.Position;
            // Places the base 2.2673201 units behind the rig root along its heading and 0.3 lower
            // in Z.
            _baseSprite.Position += Vector3.Transform(new Vector3(-2.2673201f, 0 , -0.3f), Quaternion.CreateFromAxisAngle(Vector3.Backward, _spriteRig.Root.RotationZ));
            // The base sprite art is turned a quarter turn from the gun heading.
            _baseSprite.RotationZ = _spriteRig.Root.RotationZ + MathHelper.PiOver2;
        }
    }

    public class GoliathTurret : Turret360
    {
        #region PoolObject (Load, Clone)

        public override object Clone()
        {
            return new GoliathTurret();
        }

        #endregion

        #region Initialize

        public override void Init()
        {
            base.Init();

            // Replaces the root collision outline with a closed 10 by 10 square centred on the
            // root.
            _spriteRig.Root.CollisionPolygon.Points = new Point[]
            {
                new Point(-5f, 5f),
                new Point( 5f, 5f),
                new Point( 5f,-5f),
                new Point(-5f,-5f),
                new Point(-5f, 5f)
            };
            _checkOutOfCamera = false;
        }

        /// <summary>
        /// Restores the root's saved velocity and acceleration and marks the process active, but
        /// restarts animation only if Activate has already made the turret vulnerable.
        /// </summary>
        public override void OnResume()
        {
            if (!_invulnerable)
                _spriteRig.Animate = true;
            _spriteRig.Root.Velocity = _savedVelo;
            _spriteRig.Root.Acceleration = _savedAcc;
            _status = ProcessStatus.Active;
        }

        public override void OnRegister(int processID)
        {
            base.OnRegister(processID);
            // Doubles the rig size for this variant; OnRemove halves it again.
            _spriteRig.ScaleBy(2, false);
            _spriteRig.Animate = false;

            // Cannot be hurt and does not animate until Activate is called.
            _invulnerable = true;
        }

        public override void OnRemove()
        {
            // The rig goes back to the shared turret pool at its original size, so a later turret
            // that takes it is not scaled twice.
            _spriteRig.ScaleBy(0.5f, false);
            base.OnRemove();
        }

        /// <summary>
        /// Turns animation on and makes the turret vulnerable, letting Idle advance on its next
        /// animation cycle.
        /// </summary>
        public void Activate()
        {
            _spriteRig.Animate = true;
            _invulnerable = false;
        }

        #endregion

        public override void ProceedAI()
        {
            switch (_state)
            {
            case TurretState.Idle:
                // Unlike the other turrets, Idle waits on an animation cycle rather than player
                // range.
                if (_spriteRig.JustCycled)
                {
                    _spriteRig.SetPose("alert");
                    _state = TurretState.Alert;
                }
                break;
            case TurretState.Alert:
                if (_spriteRig.JustCycled)
                {
                    _spriteRig.SetPose("alert", 0.25d);
                    _spriteRig.Animate = false;
                    // Parks in CalmDown with the alert frame frozen; only Fire moves it on from
                    // there.
                    _state = TurretState.CalmDown;
                }
                break;
            case TurretState.Targeting:
                _spriteRig.Animate = false;
                // No range check here: once Fire is called the turret keeps turning toward the
                // player until aimed.
                var direction = GameSetting.CurrentPlayer.RootSprite.Position - _spriteRig.Root.Position;
                direction.Normalize();
                var angle = (float)Math.Acos(Vector3.Dot(direction, Vector3.Right)) * (Vector3.Dot(direction, Vector3.Up) > 0 ? 1 : -1);
                if (angle < 0) angle += MathHelper.TwoPi;
                var angleDiff = Math.Abs(angle - _spriteRig.Root.RotationZ);
                if (angleDiff < 0.1f || angleDiff > MathHelper.TwoPi - 0.1f)
                {
                    _spriteRig.Animate = true;
                    _spriteRig.SetPose("attack_1");
                    _state = TurretState.Attack;
                    _fireDelay = 0;
                }
                else
                {
                    if (angle > _spriteRig.Root.RotationZ)
                    {
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (angle - _spriteRig.Root.RotationZ > MathHelper.Pi ? -1 : 1);
                        // The same 1 rad per second step is also added to the root's relative
                        // rotation, with its sign worked out again after RotationZ has moved.
                        _spriteRig.Root.RelativeRotationZ += TimeManager.SecondDifference * (angle - _spriteRig.Root.RotationZ > MathHelper.Pi ? -1 : 1);
                    }
                    else
                    {
                        _spriteRig.Root.RotationZ += TimeManager.SecondDifference * (_spriteRig.Root.RotationZ - angle > MathHelper.Pi ? 1 : -1);
                        _spriteRig.Root.RelativeRotationZ += TimeManager.SecondDifference * (_spriteRig.Root.RotationZ - angle > MathHelper.Pi ? 1 : -1);
                    }
                }
                break;
            case TurretState.Attack:
                if (_spriteRig.CurrentPose == 2 && _spriteRig.JustChangedPose)
                {
                    TurretBullet bullet = new TurretBullet(_spriteRig.Root.Position, _spriteRig.Root.RotationZ);
                    BulletCollisionProcesser.GetInstance().AddEnemyBullet(bullet);
                    ProcessManager.AddProcess(bullet);
                }
                else if (_spriteRig.JustCycled)
                {
                    // After one shot animation the turret freezes on the alert frame and goes back
                    // to waiting for Fire.
                    _spriteRig.Animate = false;
                    _spriteRig.SetPose("alert", 0.25d);
                    _state = TurretState.CalmDown;
                }
                break;
            case TurretState.CalmDown:
                // Holds the frozen frame each frame until Fire is called.
                _spriteRig.Animate = false;
                break;
            }
        }

        public void Fire()
        {
            // Ignored in every other state, so a call during aiming or attacking does not queue a
            // second shot.
            if( _state == TurretState.CalmDown )
            {
                _state = TurretState.Targeting;
            }
        }

        /// <summary>
        /// This variant drops no materials.
        /// </summary>
        public override void DropItem()
        {
        }
    }
}

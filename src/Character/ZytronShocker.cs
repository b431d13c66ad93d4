/*
 * Drives a patrolling enemy that builds up a shock charge and fires it at the player.
 * LoadPrototype loads a static prototype rig and texture once; Init clones and textures them per
 * instance, and OnRegister resets the AI and fixes patrol bounds around the spawn X. Each
 * ProceedAI call runs a three-state machine. Idle and Walk advance the charge through Charge, and
 * once it has run past two seconds with the player in range, Attack aims and switches state. The
 * Attack state fires after a short delay and then returns to Idle. _chargeTime, _chargeShock and
 * _shockBall are shared by Charge, Attack and the Attack state, and Destroy releases the last two.
 */
namespace Trashman.Character
{
	public class ZytronShocker : Enemy
	{


        public static bool save = false;

        protected enum ZytronShockerState
        {
            Idle,
            Walk,
            Attack
        }

		/// <summary>
		/// Shared by every instance; Init clones this rig and applies this texture, so
		/// LoadPrototype must run before any Init.
		/// </summary>
		static FlatRedBall.ManagedSpriteGroups.SpriteRig _prototype;
		static Microsoft.Xna.Framework.Graphics.Texture2D _texture;

        protected ZytronShockerState _state;
        /// <summary>
        /// _minPatrol and _maxPatrol bound the walk. _lastX and _hitWallTime detect being blocked.
        /// _chargeTime counts seconds charged, _attackTime counts down to the shot, and _targetRot
        /// is the shot angle in radians.
        /// </summary>
        float _minPatrol, _maxPatrol, _lastX, _hitWallTime, _chargeTime, _attackTime, _targetRot;
        /// <summary>
        /// Set when the walker turns at the matching bound or turns after being blocked; both must
        /// be set before Walk can settle back into Idle.
        /// </summary>
        bool _reachMinPatrol, _reachMaxPatrol;
        /// <summary>
        /// Charging effect summoned by Charge and destroyed when an attack begins.
        /// </summary>
        Trashman.ParticleEffects.TimedEmitParticle _chargeShock;
        /// <summary>
        /// Created by Charge once the charge passes two seconds, then fired in the Attack state.
        /// </summary>
        Trashman.Weapons.ZytronShockBall _shockBall;

		public override FlatRedBall.ManagedSpriteGroups.SpriteRig LoadPrototype()
		{
            Trashman.AssetLoader.Prototype.SpriteRigLoader loader = new X10.Trashman.AssetLoader.Content.SPR.RIG.ENM.SpriteENM_zytron_smg();
            _prototype = loader.ParseSpriteRig("PlayScreen");

            _texture = FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(@"Content/SPR/RIG/ENM/zytron_g", "PlayScreen");

            // load effects
            Trashman.ParticleEffects.OnceEmitParticlePool.Instance.LoadParticle("zytron_shock_blast", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterzytron_shock_blast());
            // Registers pooled particle effects by name so Charge can later summon
            // "zytron_shock_charge".
            Trashman.ParticleEffects.TimedEmitParticlePool.Instance.LoadParticle("zytron_shock_shot", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterzytron_shock_shot(), 4);
            Trashman.ParticleEffects.TimedEmitParticlePool.Instance.LoadParticle("zytron_shock_charge", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterzytron_shock_charge(), 4);

            _prototype.Name = "ZytronShocker";
            return _prototype;
		}

        public override object Clone()
        {
            // Returns a fresh instance rather than a copy of this one's state; it shares the
            // static prototype and texture.
            return new ZytronShocker();
        }

        public override void Init()
        {
            base.Init();

            // Ai
            _hp = 180f;
            _hpMax = 180;
            // An existing rig is reused; a new clone is taken from the prototype only when there
            // is none yet.
            if (_spriteRig == null)
                _spriteRig = _prototype.Clone();

            foreach (FlatRedBall.Sprite sprite in _spriteRig.BodySprites)
            {
                sprite.Texture = _texture;
            }

            _partList.Add(new Trashman.PartDefinition("Body", 6, 12, 10, PartType.WeakPoint));
            // The last point repeats the first so the body outline is a closed quad.
            _partList[0].Part.Points = new FlatRedBall.Math.Geometry.Point[]{
                new FlatRedBall.Math.Geometry.Point(-5.9f, 12f),
                new FlatRedBall.Math.Geometry.Point(5.9f, 12f),
                new FlatRedBall.Math.Geometry.Point(6, -11.8f),
                new FlatRedBall.Math.Geometry.Point(-6f, -11.8f),
                new FlatRedBall.Math.Geometry.Point(-5.9f, 12f),
            };
            _partList.Add(new Trashman.PartDefinition("FootF", 5.2f, 1.7f, 15, PartType.WeakPoint));
            _partList.Add(new Trashman.PartDefinition("FootB", 5.2f, 1.7f, 15, PartType.WeakPoint));

            _spriteRig.Root.SetCollision(new FlatRedBall.Math.Geometry.AxisAlignedRectangle(5.95f, 11.9f));
            _spriteRig.Root.CollisionAxisAlignedRectangle.RelativePosition = new Microsoft.Xna.Framework.Vector3(0.05f, -0.1f, 0);

            _partList[0].Part.AttachTo(_spriteRig.Root, false);
            // The feet attach to the named sprites "foot_b" and "foot_b1", so they follow those
            // sprites as the animation moves them.
            _partList[1].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b"), false);
            _partList[2].Part.AttachTo(_spriteRig.BodySprites.FindByName("foot_b1"), false);

            _moveSpeed = 30f;

            _hasDeadAnimation = true;
        }

		public override void OnRegister(int processID)
		{
			base.OnRegister (processID);

            _spriteRig.SetPose("idle");
            _state = ZytronShockerState.Idle;
            _AIEnable = true;
            _reachMinPatrol = _reachMaxPatrol = false;
            _hitWallTime = 0f;
            // A zero sight falls back to 64 units; any other value is kept.
            if (_sight == 0f)
                _sight = 64f;
            // Bounds are centred on the position at registration, e.g. X 100 with range 20 gives
            // 80 to 120.
            _minPatrol = _spriteRig.Root.X - _patrolRange;
            _maxPatrol = _spriteRig.Root.X + _patrolRange;
            _chargeTime = 0f;

		}

        public override void OnRemove()
        {
            base.OnRemove();
        }

        public override void ProceedAI()
        {
            switch (_state)
            {
                case ZytronShockerState.Idle:
                    // Charging continues while idle, so the enemy can attack straight from Idle.
                    Charge();
                    _moveSpeed = 30f;
                    // Decisions are made only when the idle animation finishes a cycle. Entry into
                    // Idle sets speed 2, so the first cycle runs at double speed and later cycles
                    // at normal speed.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.AnimationSpeed = 1;
                        // A charge over two seconds guarantees Charge has already created
                        // _shockBall.
                        if (CheckPlayerInRange() && _chargeTime > 2f)
                        {
                            Attack();
                            return;
                        }
                        else if (_patrolRange > 0f)
                        {
                            _spriteRig.SetPose("walk");
                            _state = ZytronShockerState.Walk;
                            _reachMaxPatrol = _reachMinPatrol = false;
                            _hitWallTime = 0f;
                        }
                    }
                    break;
                case ZytronShockerState.Walk:
                    Charge();
                    if (CheckPlayerInRange() && _chargeTime > 2f)
                    {
                        Attack();
                        return;
                    }
                    else
                    {
                        // An unchanged X since the last frame counts as blocked time; after one
                        // second the walker turns around and marks the bound on the side it was
                        // heading.
                        if (_spriteRig.Root.X == _lastX)
                            _hitWallTime += FlatRedBall.TimeManager.SecondDifference;
                        if (_hitWallTime >= 1f)
                        {
                            _hitWallTime = 0f;
                            if (_faceDirection == Common.Direction.Left)
                            {
                                Face(Common.Direction.Right);
                                _reachMinPatrol = true;
                            }
                            else
                            {
                                Face(Common.Direction.Left);
                                _reachMaxPatrol = true;
                            }
                        }
                        // Reaching or passing a bound turns the walker back and records that side
                        // as reached.
                        if (_spriteRig.Root.X <= _minPatrol)
                        {
                            Face(Common.Direction.Right);
                            _reachMinPatrol = true;
                        }
                        else if (_spriteRig.Root.X >= _maxPatrol)
                        {
                            Face(Common.Direction.Left);
                            _reachMaxPatrol = true;
                        }
                        else if (_reachMinPatrol && _reachMaxPatrol && ((_spriteRig.Root.X - _minPatrol) > 15f) && ((_maxPatrol - _spriteRig.Root.X) > 15f))
                        {
                            Stop();
                            _spriteRig.SetPose("idle");
                            _state = ZytronShockerState.Idle;
                            _spriteRig.AnimationSpeed = 2;
                            return;
                        }
                        Move();
                        // Saved for the blocked-movement check on the next frame.
                        _lastX = _spriteRig.Root.X;
                    }
                    break;
                // Charge is not called in this state, so _chargeTime does not grow during an
                // attack.
                case ZytronShockerState.Attack:
                    if (_attackTime > 0f)
                    {
                        _attackTime -= FlatRedBall.TimeManager.SecondDifference;
                        // The shot fires once, on the frame the 0.25 second delay runs out.
                        // Resetting the charge makes the next Charge call summon a new charge
                        // effect.
                        if (_attackTime <= 0f)
                        {
                            _shockBall.Shot(_targetRot);
                            _chargeTime = 0f;
                        }
                    }
                    // The state returns to Idle when the attack animation completes, whether or
                    // not the shot has fired yet.
                    if (_spriteRig.JustCycled)
                    {
                        _spriteRig.SetPose("idle");
                        _state = ZytronShockerState.Idle;
                        _spriteRig.AnimationSpeed = 2;
                    }
                    break;
            }
        }

        void Attack()
        {
            Stop();
            // Turns toward the player before the attack pose so the animation plays in the
            // player's direction.
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X < _spriteRig.Root.X ? Common.Direction.Left : Common.Direction.Right);
            _spriteRig.SetPose("attack_bolt");
            _state = ZytronShockerState.Attack;
            _attackTime = 0.25f;

            // The aim is measured from the charge effect's first emitter, not from the body.
            Microsoft.Xna.Framework.Vector3 dir = GameSetting.CurrentPlayer.RootSprite.Position - _chargeShock.Emitters[0].Position;
            dir.Normalize();
            // Acos of the dot with Right gives an angle from 0 to π, and the sign of the Up
            // component chooses the half-plane. For a direction of (-0.707, -0.707) this gives
            // 2.356, which becomes -2.356 and then 3.927 after wrapping, so the angle ends up in
            // the range 0 to 2π.
            _targetRot = (float)(System.Math.Acos((double)Microsoft.Xna.Framework.Vector3.Dot(dir, Microsoft.Xna.Framework.Vector3.Right)) * (Microsoft.Xna.Framework.Vector3.Dot(dir, Microsoft.Xna.Framework.Vector3.Up) > 0 ? 1 : -1));
            if (_targetRot < 0f)
                _targetRot += Microsoft.Xna.Framework.MathHelper.TwoPi;
            _chargeShock.Destroy();
        }

        void Charge()
        {
            Microsoft.Xna.Framework.Vector3 pos;
            // A zero charge, as after a shot or at registration, starts a new charge. It summons
            // the charge effect 8 units below "arm_b" and counts the first frame's time.
            if (_chargeTime <= 0f)
            {
                _chargeTime = 0f;
                _chargeTime += FlatRedBall.TimeManager.SecondDifference;
                pos = Microsoft.Xna.Framework.Vector3.Zero;
                pos.Y = -8f;
                _chargeShock = Trashman.ParticleEffects.TimedEmitParticlePool.Instance.Summon("zytron_shock_charge", _spriteRig.BodySprites.FindByName("arm_b"), ref pos, -1f);
                return;
            }
            else
            {
                float originchargetime = _chargeTime;
                _chargeTime += FlatRedBall.TimeManager.SecondDifference;
                // The shock ball is created only on the frame the charge crosses two seconds, so
                // it is created once per charge.
                if (_chargeTime >= 2f && originchargetime < 2f)
                {
                    _shockBall = new Weapons.ZytronShockBall(_spriteRig.BodySprites.FindByName("arm_b"));
                }
            }
        }

        public override void UnShock()
        {
            // Recovering from a shock faces the player, returns to Idle with a double-speed first
            // cycle, and restores gravity on the root.
            Face(GameSetting.CurrentPlayer.RootSprite.Position.X > _spriteRig.Root.X ? Common.Direction.Right : Common.Direction.Left);
            _spriteRig.SetPose("idle");
            _state = ZytronShockerState.Idle;
            _spriteRig.AnimationSpeed = 2;
            _spriteRig.Root.YAcceleration = GameSetting.GlobalGravity;
        }

        public override void Destroy()
        {
            // Either object may not exist yet, because they are created lazily by Charge.
            if (_chargeShock != null)
                _chargeShock.Destroy();
            if (_shockBall != null)
                _shockBall.Destroy();
            base.Destroy();
        }

        public override void DropItem()
        {
            Microsoft.Xna.Framework.Vector3 v = new Microsoft.Xna.Framework.Vector3();
            v.X = -15f;
            v.Y = 150f;
            v.Z = 0f;
            // Eight pooled materials spawn at the root with different launch velocities that
            // spread left, right and upward. The same vector is reused and rewritten before each
            // drop; two drops share (-15, 150).
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Medium, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = -30f;
            v.Y = 100f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Mechanical, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = -45f;
            v.Y = 50f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Shard, Items.MaterialSize.Medium, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = 45f;
            v.Y = 50f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = 30f;
            v.Y = 100f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Mechanical, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = 0f;
            v.Y = 50f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = -15f;
            v.Y = 150f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Mechanical, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref v, 20f, false);
            v.X = 0f;
            v.Y = 100f;
            v.Z = 0f;
            Items.Material.GetPooledItem().Drop(Items.MaterialType.Energy, Items.MaterialSize.Small, ref _spriteRig.Root.Position, ref v, 20f, false);
        }
	}
}

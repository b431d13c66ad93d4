/*
 * Drives a stationary core-guarding turret enemy whose gun sprite hangs on a rotating joint above
 * a base sprite. LoadPrototype fills static textures and particle pools, Init builds the sprites
 * and a weak-point part, and OnRegister positions them from the rig root. Each attack cycle starts
 * with SetMode, which picks the attack, tints the charge particles, shows a mode sign and starts a
 * two-second countdown. ProceedAI spends that countdown aiming and fires once when it crosses
 * zero. Damage taken by the turret is capped while the linked core is in its Turret state and is
 * also forwarded to the core, which is never brought below 1 HP this way.
 */
namespace Trashman.Character
{
    using System;
    using FlatRedBall;
    using FlatRedBall.Audio;
    using FlatRedBall.Graphics.Particle;
    using FlatRedBall.ManagedSpriteGroups;
    using FlatRedBall.Math;
    using FlatRedBall.Math.Geometry;
    using Point = FlatRedBall.Math.Geometry.Point;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Trashman.Collision;
    using Trashman.Common;
    using Trashman.ParticleEffects;
    using Trashman.UI;
    using Trashman.Weapons;
    using X10.FRB;
    using X10.Trashman.AssetLoader.Content.EMX.TMD;

    /// <summary>
    /// コアを守る砲台
    /// </summary>
    public class CoreTurret : Enemy
    {
        /// <summary>
        /// 台座のテクスチャ
        /// </summary>
        private static Texture2D _baseTexture;

        /// <summary>
        /// 砲台のテクスチャ
        /// </summary>
        private static Texture2D _gunTexture;

        /// <summary>
        /// サインのテクスチャ
        /// </summary>
        private static Texture2D[] _signTexture;

        /// <summary>
        /// 台座。
        /// </summary>
        protected Sprite _base;

        /// <summary>
        /// 関節
        /// </summary>
        protected Sprite _joint;

        /// <summary>
        /// 銃口
        /// </summary>
        protected Sprite _gun;

        /// <summary>
        /// 表明のモードサイン
        /// </summary>
        protected Sprite _sign;

        /// <summary>
        /// core
        /// </summary>
        protected TheCore _core;

        /// <summary>
        /// 砲台の初期向き
        /// </summary>
        protected float _originRot;

        /// <summary>
        /// 砲台の発射までの時間。
        /// </summary>
        protected float _fireTime;

        /// <summary>
        /// 現在の砲台のステート
        /// </summary>
        protected CoreTurretState _state;

        /// <summary>
        /// レーザーのパーティクル
        /// </summary>
        protected TimedEmitParticle _laser;

        /// <summary>
        /// レーザーの攻撃予測パーティクル
        /// </summary>
        protected TimedEmitParticle _targeting;

        /// <summary>
        /// 爆発時の煙パーティクル
        /// </summary>
        protected TimedEmitParticle _crash;

        /// <summary>
        /// この砲台がこのターンにもう攻撃を行ったかのフラグ。
        /// </summary>
        protected bool _shotThisTurn;

        /// <summary>
        /// 砲台のチャージパーティクル
        /// </summary>
        protected EmitterList _charge;

        /// <summary>
        /// コア設定
        /// </summary>
        public TheCore Core
        {
            // Must be set before the turret takes any damage, because both damage methods read and
            // forward to _core.
            set
            {
                this._core = value;
            }
        }

        /// <summary>
        /// シュートフラグ
        /// </summary>
        public bool ShotThisTurn
        {
            // Set to true by SetMode for the Laser, Gas and Energy modes; Missile mode leaves it
            // unchanged.
            get
            {
                return this._shotThisTurn;
            }

            set
            {
                this._shotThisTurn = value;
            }
        }

        /// <summary>
        /// プロトタイプの読み込み
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            // Fills static fields shared by every instance; it has to run before Init, which reads
            // _baseTexture, _gunTexture and _signTexture[0]. Returns null, so no prototype rig is
            // built here.
            _baseTexture = FlatRedBallServices.Load<Texture2D>("Content/SPR/RIG/ENM/lv5_coreTurret_base", "PlayScreen");
            _gunTexture = FlatRedBallServices.Load<Texture2D>("Content/SPR/RIG/ENM/lv5_coreTurret_gun", "PlayScreen");
            _signTexture = new Texture2D[4];
            // Four sign textures, stored at indexes 0 to 3 from file suffixes 1 to 4; SetMode uses
            // index 0 for Gas, 1 for Laser, 2 for Missile and 3 for Energy.
            for (int i = 0; i < 4; ++i)
            {
                _signTexture[i] = FlatRedBallServices.Load<Texture2D>("Content/LVL/GRP/lv5_turret_sign_" + (i + 1), "PlayScreen");
            }

            TimedEmitParticlePool.Instance.LoadParticle("laser_targeting_long", new Emitterlaser_targeting_long(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("laser_beam_long", new Emitterlaser_beam_long(), 1);

            TimedEmitParticlePool.Instance.LoadParticle("core_shot", new Emittercore_shot(), 1);
            TimedEmitParticlePool.Instance.LoadParticle("acid_gas_med", new Emitteracid_gas_med(), 1);
            // turret_crash is the only particle loaded with a count of 3 instead of 1.
            TimedEmitParticlePool.Instance.LoadParticle("turret_crash", new Emitterturret_crash(), 3);
            return null;
        }

        /// <summary>
        /// クローンを作る
        /// </summary>
        public override object Clone()
        {
            return new CoreTurret();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            // The base call runs first so the HP values set next replace whatever it assigns.
            base.Init();

            // SetHalfHP later sets this to exactly half of the 800 maximum.
            this._hp = 800.0f;
            this._hpMax = 800;

            this._base = new Sprite();
            this._base.Texture = _baseTexture;
            this._base.ScaleX = 14.0f;
            this._base.ScaleY = 8.0f;

            // The root sprite has no texture; it only carries the spawn position that OnRegister
            // copies to the base, and it is hidden after registration.
            this._spriteRig = new SpriteRig();
            this._spriteRig.Root = new Sprite();

            this._gun = new Sprite();
            this._gun.Texture = _gunTexture;
            this._gun.ScaleX = 9.0f;
            this._gun.ScaleY = 11.0f;

            this._joint = new Sprite();

            this._sign = new Sprite();
            this._sign.Texture = _signTexture[0];
            this._sign.ScaleX = 10.0f;
            this._sign.ScaleY = 10.0f;

            this._addedImmotalLength = 0.1f;

            this._charge = new Emittercore_turret_charge().GetEmitterList("PlayScreen");

            // The weak point is attached to the gun, not the base, so its hitbox follows the gun
            // as the joint turns.
            this._partList.Add(new PartDefinition("Body", 8.0f, 10.0f, 25, PartType.WeakPoint));
            this._partList[0].Part.AttachTo(this._gun, false);
            this._canFly = true;
            this._collideWithLevel = false;
            this._hasDeadAnimation = false;
        }

        /// <summary>
        /// 登録
        /// </summary>
        public override void OnRegister(int processID)
        {
            // Relies on the root position being set before registration, since every other sprite
            // is placed relative to it.
            this._base.Position = this._spriteRig.Root.Position;

            // The 4.5-unit offset above the base is rotated by the joint's current RotationZ,
            // which Face may already have set; rotating about the Z axis leaves the 0.1 depth
            // offset unchanged.
            this._joint.Position = this._base.Position
                + Vector3.Transform(new Vector3(0.0f, 4.5f, 0.1f), Quaternion.CreateFromAxisAngle(Vector3.Backward, this._joint.RotationZ));
            // The gun hangs 4.9 units along the joint's local Y, so turning the joint swings the
            // gun around the pivot. This is also why firing directions are built from Vector3.Up
            // rotated by RotationZ.
            this._gun.AttachTo(this._joint, false);
            this._gun.RelativeY = 4.9f;

            // The sign sits on the joint slightly in front, spins at 1 radian per second and
            // starts fully transparent until SetMode fades it in.
            this._sign.Position = this._joint.Position + new Vector3(0.0f, 0.0f, 0.1f);
            this._sign.RotationZVelocity = 1.0f;
            this._sign.Alpha = 0.0f;

            this._spriteRig.BodySprites.Add(this._base);
            this._spriteRig.BodySprites.Add(this._gun);
            this._spriteRig.BodySprites.Add(this._sign);

            this._spriteRig.Joints.Add(this._joint);
            // Captured after Face has had its chance to set the joint, so RotateBack returns to
            // the facing the turret had at registration.
            this._originRot = this._joint.RotationZ;
            // Charge emitters are placed once here; they do not follow later joint rotation.
            foreach (var emitter in _charge)
            {
                emitter.Position = _joint.Position + new Vector3(0.0f, 0.0f, 0.2f);
            }

            base.OnRegister(processID);

            // The joint and root are bare helper sprites, so they are hidden once registration is
            // done.
            this._joint.Visible = false;
            this._spriteRig.Root.Visible = false;
        }

        /// <summary>
        /// 耐久力を半分に設定
        /// </summary>
        public void SetHalfHP()
        {
            // Only the current HP changes; _hpMax stays at 800.
            this._hp = 400.0f;
        }

        /// <summary>
        /// 煙を止める
        /// </summary>
        public void RemoveSmoke()
        {
            if (this._crash != null)
            {
                this._crash.Destroy();
            }
        }

        /// <summary>
        /// モードを設定する。
        /// </summary>
        public void SetMode(CoreTurretState mode)
        {
            // Restarts the countdown at 2 seconds whatever the previous state was. A state not
            // listed below leaves the charge black and keeps the current sign texture.
            _state = mode;
            _fireTime = 2.0f;
            float r = 0.0f;
            float g = 0.0f;
            float b = 0.0f;

            switch (_state)
            {
                case CoreTurretState.Missile:
                    r = 1.0f;
                    _sign.Texture = _signTexture[2];
                    break;
                case CoreTurretState.Laser:
                    // The targeting particle lasts 2 seconds, the same as the countdown, so it
                    // ends as the beam fires.
                    _targeting = TimedEmitParticlePool.Instance.Summon("laser_targeting_long", _gun, 2.0f);
                    // Charge colours: Missile red, Laser cyan, Gas green, Energy yellow.
                    b = 1.0f;
                    g = 1.0f;
                    _shotThisTurn = true;
                    _sign.Texture = _signTexture[1];
                    break;
                case CoreTurretState.Gas:
                    g = 1.0f;
                    _shotThisTurn = true;
                    _sign.Texture = _signTexture[0];
                    break;
                case CoreTurretState.Energy:
                    r = 1.0f;
                    g = 1.0f;
                    _shotThisTurn = true;
                    _sign.Texture = _signTexture[3];
                    break;
            }

            foreach (var emitter in _charge)
            {
                emitter.EmissionSettings.Red = r;
                emitter.EmissionSettings.Green = g;
                emitter.EmissionSettings.Blue = b;
            }

            // Fades the sign in at 1 alpha per second; each firing branch in ProceedAI then sets a
            // negative rate to fade it out.
            this._sign.AlphaRate = 1.0f;
            this._charge.Emit();
        }

        /// <summary>
        /// AI動作
        /// </summary>
        public override void ProceedAI()
        {
            // The firing branches run on exactly one frame, the one where the countdown crosses
            // zero, because the check is made before subtracting. For example, 0.01 left minus a
            // 0.016-second frame gives -0.006: the turret fires that frame, and on the next frame
            // the outer check fails.
            if (_fireTime > 0.0f)
            {
                _fireTime -= TimeManager.SecondDifference;
                switch (_state)
                {
                    default:
                        break;

                    case CoreTurretState.Missile:
                        if (_fireTime <= 0.0f)
                        {
                            // The missile spawns 10 units out along the gun's facing. Its heading
                            // is RotationZ minus a quarter turn because the gun points along local
                            // +Y.
                            new CoreMissile(_gun.Position + Vector3.Transform(new Vector3(0.0f, 10.0f, 0.0f),
                                Quaternion.CreateFromAxisAngle(Vector3.Backward, _joint.RotationZ)), _joint.RotationZ - MathHelper.PiOver2);
                            this._sign.AlphaRate = -1.0f;
                        }

                        // A missile turret does not track the player while charging; it swings
                        // back toward its starting facing instead.
                        this.RotateBack();
                        break;
                    case CoreTurretState.Laser:
                        if (_fireTime <= 0.0f)
                        {
                            var laser = new GoliathLaser(_gun.Position, _gun);
                            // The closed polygon is a strip 8 units wide and 300 units long
                            // running out from the gun along local +Y.
                            laser.Sprite.CollisionPolygon.Points = new Point[] { new Point(-4.0f, 0.0f), new Point(4.0f, 0.0f), new Point(4.0f, 300.0f), new Point(-4.0f, 300.0f), new Point(-4.0f, 0.0f) };
                            BulletCollisionProcesser.GetInstance().AddEnemyBullet(laser);
                            ProcessManager.AddProcess(laser);

                            _laser = TimedEmitParticlePool.Instance.Summon("laser_beam_long", _gun, 1.0f);
                            _sign.AlphaRate = -0.8f;
                            AudioManager.PlaySound("laser_turret");
                        }
                        else if (_fireTime > 0.5f)
                        {
                            Targeting();
                        }

                        break;
                    case CoreTurretState.Gas:
                        if (_fireTime <= 0.0f)
                        {
                            TimedEmitParticlePool.Instance.Summon("acid_gas_med", ref _gun.Position, _joint.RotationZ + MathHelper.PiOver2, 20, 1.0f);
                            this._sign.AlphaRate = -1.0f;
                            AudioManager.PlaySound("gas");
                        }
                        else
                        {
                            Targeting();
                        }

                        break;
                    case CoreTurretState.Energy:
                        if (_fireTime <= 0.0f)
                        {
                            // Up rotated by RotationZ is the gun's facing, matching the +Y offset
                            // used to hang the gun on the joint.
                            Vector3 dir = Vector3.Transform(Vector3.Up, Quaternion.CreateFromAxisAngle(Vector3.Backward, _joint.RotationZ));
                            // The shock field starts 10 units ahead of the muzzle and is then
                            // given a speed of 100 along the same direction.
                            ShockField field = new ShockField(_gun.Position + (dir * 10.0f), "core_shot", 3.0f, 25, 16.0f);
                            field.Sprite.Velocity = dir * 100.0f;
                            this._sign.AlphaRate = -1.0f;
                            AudioManager.PlaySound("photon_launcher");
                        }
                        else
                        {
                            Targeting();
                        }

                        break;
                }
            }
            else
            {
                // Idle tracking only resumes once the fade-out has brought the sign fully to Alpha
                // 0, and it continues until the next SetMode.
                if (_sign.Alpha == 0.0f)
                {
                    Targeting();
                }
            }
        }

        /// <summary>
        /// 初期向きに戻る
        /// </summary>
        private void RotateBack()
        {
            if (this._joint.RotationZ != this._originRot)
            {
                // Turns at 1 radian per second along the shorter arc. When the difference is under
                // 0.1 or above 6.1832, the joint snaps to the starting facing instead. For
                // example, a start of 0.05 and a current 6.25 give a difference of 6.2, so it
                // snaps.
                var diff = Math.Abs(this._originRot - this._joint.RotationZ);
                if (diff < 0.1f || diff > 6.1832f)
                {
                    this._joint.RotationZ = this._originRot;
                }
                else if (this._originRot > this._joint.RotationZ)
                {
                    // If the gap measured upward is more than pi, turning the other way is
                    // shorter, so the sign flips.
                    this._joint.RotationZ += TimeManager.SecondDifference * ((this._originRot - this._joint.RotationZ > MathHelper.Pi) ? -1 : 1) * 1.0f;
                }
                else
                {
                    this._joint.RotationZ += TimeManager.SecondDifference * ((this._joint.RotationZ - this._originRot > MathHelper.Pi) ? 1 : -1) * 1.0f;
                }
            }
        }

        /// <summary>
        /// ターゲットに向き続ける
        /// </summary>
        private void Targeting()
        {
            // Player position minus the joint position gives the direction the gun needs to face.
            Vector3 dir = Vector3.Subtract(GameSetting.CurrentPlayer.RootSprite.Position, this._joint.Position);
            dir.Normalize();
            // acos of the dot with Right gives 0 to pi; the Up component's sign makes it signed,
            // and an exactly zero Up component counts as negative.
            float angle = (float)Math.Acos((double)Vector3.Dot(dir, Vector3.Right)) * (Vector3.Dot(dir, Vector3.Up) > 0 ? 1 : -1);
            // Subtracting a quarter turn makes 0 mean straight up, matching the gun's +Y offset.
            // Negatives are then wrapped into 0 to 2 pi. For example, a player directly above
            // gives pi/2 - pi/2 = 0, and a player directly right gives 0 - pi/2, which wraps to
            // 3pi/2.
            angle -= MathHelper.PiOver2;
            if (angle < 0.0f)
            {
                angle += MathHelper.TwoPi;
            }

            var diff = Math.Abs(angle - this._joint.RotationZ);
            // A dead band of 0.05 radians, including across the wrap near 2 pi, stops the gun from
            // jittering once it is on target.
            if (diff < 0.05f || diff > 6.2332f)
            {
                return;
            }

            if (angle > this._joint.RotationZ)
            {
                this._joint.RotationZ += TimeManager.SecondDifference * ((angle - this._joint.RotationZ > MathHelper.Pi) ? -1 : 1) * 1.0f;
            }
            else
            {
                this._joint.RotationZ += TimeManager.SecondDifference * ((this._joint.RotationZ - angle > MathHelper.Pi) ? 1 : -1) * 1.0f;
            }
        }

        /// <summary>
        /// 向き設定
        /// </summary>
        public override void Face(Direction direction)
        {
            // Each step of the Direction value adds an eighth of a turn, offset by a quarter turn.
            // For example, value 2 gives pi/2 - pi/2 = 0. The joint copies the base so the gun
            // starts aligned with it.
            this._base.RotationZ = (int)direction * MathHelper.Pi / 4.0f - MathHelper.PiOver2;
            this._joint.RotationZ = this._base.RotationZ;
        }

        /// <summary>
        /// 直接攻撃を受けた
        /// </summary>
        public override void ReceiveDirectDamage(int damage)
        {
            if (_invulnerable || _destroyed)
            {
                return;
            }

            // Integer division halves direct hits, so a 1-point hit becomes 0. Each direct hit
            // still counts toward the combo.
            damage /= 2;
            ComboCounter.GetInstance().Hit();

            // While the core is in Turret state the turret cannot die: damage is capped at HP - 1,
            // the turret turns invulnerable and starts crash smoke. For example, HP 300 and a 900
            // hit give 450, which is capped to 299, leaving 1 HP.
            if (_core.State == TheCoreState.Turret)
            {
                if (damage > this._hp - 1)
                {
                    damage = (int)this._hp - 1;
                    _invulnerable = true;
                    // A duration of -1 is passed here instead of a positive time; the smoke is
                    // ended by RemoveSmoke or Destroy.
                    _crash = TimedEmitParticlePool.Instance.Summon("turret_crash", ref this._joint.Position, -1.0f);
                }
            }
            else
            {
                // Outside Turret state the damage is capped at the remaining HP, so HP lands on
                // exactly 0 and Destroy runs.
                if (damage > this._hp)
                {
                    damage = (int)this._hp;
                }
            }

            this._hp -= damage;
            if (this._hp <= 0)
            {
                this._hp = 0.0f;
                this.Destroy();
            }

            // The damage after halving and capping is passed on to the core, capped so the core
            // keeps at least 1 HP.
            if (damage >= this._core.HP)
            {
                damage = this._core.HP - 1;
            }

            _core.ReceiveDirectDamage(damage);
        }

        /// <summary>
        /// ダメージを受けた
        /// </summary>
        /// <param name="damage">ダメージ</param>
        /// <param name="immortalTime">無敵時間</param>
        /// <returns>ヒットストップ可能なダメージか</returns>
        public override bool ReceivedDamage(int damage, float immortalTime)
        {
            // Hits are refused while _immortalTime is above the negative of _addedImmotalLength,
            // set to 0.1 in Init. A refused hit reaches neither the turret nor the core.
            if (this._invulnerable || this._immortalTime > -this._addedImmotalLength || this._destroyed)
            {
                return false;
            }

            bool stopCollide = false;

            if (_core.State == TheCoreState.Turret)
            {
                if (damage > this._hp - 1)
                {
                    damage = (int)this._hp - 1;
                    // The capped damage goes through the base class first, and only then is the
                    // turret made invulnerable, so this finishing hit still lands.
                    stopCollide = base.ReceivedDamage(damage, immortalTime);
                    _invulnerable = true;
                    _crash = TimedEmitParticlePool.Instance.Summon("turret_crash", ref this._joint.Position, -1.0f);
                }
                else
                {
                    stopCollide = base.ReceivedDamage(damage, immortalTime);
                }
            }
            else
            {
                if (damage > this._hp)
                {
                    damage = (int)this._hp;
                }

                stopCollide = base.ReceivedDamage(damage, immortalTime);
            }

            // Unlike ReceiveDirectDamage, this damage is not halved before it reaches the core,
            // and no combo hit is counted.
            if (damage >= this._core.HP)
            {
                damage = this._core.HP - 1;
            }

            _core.ReceiveDirectDamage(damage);

            return stopCollide;
        }

        /// <summary>
        /// 破壊処理
        /// </summary>
        public override void Destroy()
        {
            // The guard makes repeated calls do nothing after the first.
            if (!_destroyed)
            {
                _destroyed = true;
                // The explosion and sound play only when HP reached 0; a destroy called with HP
                // left removes the particles silently.
                if (_hp <= 0)
                {
                    OnceEmitParticlePool.Instance.Emit(ref this._spriteRig.Root.Position, Direction.None, "explosion");
                    SoundLibrary.PlaySound(SoundFile.Boom);
                }

                if (_laser != null)
                {
                    _laser.Destroy();
                }

                if (_targeting != null)
                {
                    _targeting.Destroy();
                }

                if (_crash != null)
                {
                    _crash.Destroy();
                }
            }
        }

        /// <summary>
        /// ショックを受けた
        /// </summary>
        public override void Shock(float lastingTime)
        {
        }
    }
}

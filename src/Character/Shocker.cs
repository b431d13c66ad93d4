/*
 * Drives a flying enemy that chases the player near its spawn point, alternates between an
 * electric shield phase and an open phase, and draws its own 3D model. LoadPrototype loads the
 * shared model and particle emitter. Init then builds the part list and draw effect. OnRegister
 * puts the base collision part into the ShapeManager and registers the object as a drawable batch,
 * so these calls must run in that order before ProceedAI. ProceedAI runs the shield timer, can
 * lock the player in place while shielded, steers the base part, and sets the alpha and lighting
 * values that Draw reads. The body's position and velocity live on _partList[0].Part, and the code
 * treats index 1 as the shield part.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FlatRedBall;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.ManagedSpriteGroups;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using FlatRedBall.Input;

using X10.FRB;

using Trashman;
using Trashman.Common;
using Trashman.Collision;
using Trashman.ParticleEffects;
using Trashman.Items;
using Trashman.Profile;

namespace Trashman.Character
{
    public class Shocker : Enemy, IDrawableBatch
    {
        /// <summary>
        /// AI movement states: Idle waits until the player comes within _sight, Move chases the
        /// player, and MoveBack heads toward _originPos after leaving the patrol range.
        /// </summary>
        protected enum ShockerState
        {
            Idle = 0,
            Move,
            MoveBack
        }

        /// <summary>
        /// Shared by all instances; LoadPrototype sets it and Init reads it, so LoadPrototype must
        /// run before any Shocker is initialised.
        /// </summary>
        private static Model _prototype;

        private ShockerState _state;

        private PositionedModel _body;

        private TimedEmitParticle _eField;

        /// <summary>
        /// True during the shield phase, when part 1 is a Guard polygon and the electric field has
        /// been summoned.
        /// </summary>
        private bool _shielded;

        /// <summary>
        /// True while this enemy has taken over the player's FSM, level collision and camera mode;
        /// both the end of the shield phase and OnRemove check it to hand control back.
        /// </summary>
        private bool _playerStuck;

        /// <summary>
        /// Counts down in seconds and flips the shield phase when it reaches zero; because it
        /// starts at 0, the first ProceedAI raises the shield at once.
        /// </summary>
        private float _shieldTime;

        /// <summary>
        /// Spawn position captured in OnRegister; the patrol range and the return trip are both
        /// measured from it.
        /// </summary>
        private Vector3 _originPos;

        /// <summary>
        /// Sprites of the summoned electric field; it starts as an empty list, so the loop at the
        /// end of ProceedAI and the removal in OnRemove have a list to work on before the first
        /// shield.
        /// </summary>
        private SpriteList _eSprite;

        private bool _updateEveryFrame;

        private BasicEffect _basicEffect;
        private Texture2D _diffuseTexture;

        /// <summary>
        /// Set on each ProceedAI from the immortal-blink flag and applied to the effect in
        /// DrawPositionedModel.
        /// </summary>
        private float _alpha;
        private float _specularPower;

        private bool _lightEnable;

        /// <summary>
        /// Returns null because Init builds its own SpriteRig; the visuals come from the model and
        /// the particle emitter loaded here.
        /// </summary>
        public override SpriteRig LoadPrototype()
        {
            _prototype = FlatRedBallServices.Load<Model>
                ("Content/LVL/GRP/Model/enm_shocker", "PlayScreen");

            TimedEmitParticlePool.Instance.LoadParticle("electric_field",
                new X10.Trashman.AssetLoader.Content.EMX.TMD.EmitterElectric_field(), 5);

            return null;
        }

        public override object Clone()
        {
            return new Shocker();
        }

        /// <summary>
        /// Builds one collision part, Base, which becomes index 0 of _partList; InitialEffect must
        /// come after the XnaModel assignment because it reads a texture from _body.
        /// </summary>
        public override void Init()
        {
            _updateEveryFrame = false;

            base.Init();

            _hp = 110;
            _hpMax = 110;

            _spriteRig = new SpriteRig();
            _spriteRig.Root = new Sprite();
            _spriteRig.Root.SetCollision(new AxisAlignedRectangle(4, 4));

            _partList.Add(new PartDefinition("Base", 4, 4, 10, PartType.WeakPoint));

            _body = new PositionedModel();
            _body.XnaModel = _prototype;

            InitialEffect();

            _addedImmotalLength = 0.1f;

            _hasDeadAnimation = false;

            _collideWithLevel = true;
            _playerTouchDamage = true;
            _canFly = true;

            _eSprite = new SpriteList();

            _moveSpeed = 15f;
        }

        /// <summary>
        /// Places the base part at the current Position, hides it, registers the draw batch and
        /// attaches the model to the part so the model follows it.
        /// </summary>
        public override void OnRegister(int processID)
        {
            _processID = processID;

            _status = ProcessStatus.Register;

            ShapeManager.AddPolygon(_partList[0].Part);
            _partList[0].Part.Position = Position;

            _partList[0].Part.Visible = false;

            SpriteManager.AddDrawableBatch(this);

            _body.AttachTo(_partList[0].Part, false);
            
            // Init AI value
            _AIEnable = true;

            _state = ShockerState.Idle;

            _shielded = false;

            _playerStuck = false;

            _shieldTime = 0;

            // Recorded at registration, so the patrol origin is wherever the enemy was placed, not
            // where it later drifts.
            _originPos = Position;

            _sight = 36;
            _patrolRange = 36;
        }

        public override void OnPause()
        {
            base.OnPause();

            // The velocity is stored and zeroed so the part stops during the pause; OnResume puts
            // it back.
            _savedVelo = _partList[0].Part.Velocity;
            _partList[0].Part.Velocity = Vector3.Zero;
            
        }

        public override void OnResume()
        {
            base.OnResume();

            _partList[0].Part.Velocity = _savedVelo;
        }

        public override void OnRemove()
        {
            SpriteManager.RemoveDrawableBatch(this);

            // If removal happens while the player is trapped, this runs the same release as the
            // end of the shield phase; without it the player would stay frozen, with level
            // collision and side-scrolling turned off.
            if (_playerStuck)
            {
                GameSetting.CurrentPlayer.EnableFSM = true;
                GameSetting.CurrentPlayer.CollideWithLevel = true;

                GameSetting.ActiveCamera.SideScrollingMode = true;

                if (GameSetting.CurrentPlayer.IsOnGround)
                {
                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
                }
                else
                {
                    GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
                }

                // Gravity is restored explicitly because the trap zeroed the player's
                // acceleration.
                GameSetting.CurrentPlayer.RootSprite.YAcceleration = GameSetting.GlobalGravity;
            }

            if (_eSprite != null)
            {
                SpriteManager.RemoveSpriteList(_eSprite as IList<Sprite>);
            }

            base.OnRemove();
        }

        public override void ProceedAI()
        {
            // Syncs the enemy's Position from the collision part, since velocity moves the part
            // and not Position.
            Position = _partList[0].Part.Position;

            // While blinking after a hit, the model is drawn at 0.8 alpha with default lighting
            // on, which gives a visible flash; otherwise it is opaque and unlit.
            if (_immortalBlink)
            {
                _specularPower = 0.8f;
                _alpha = 0.8f;
                _lightEnable = true;
            }
            else
            {
                _alpha = 1.0f;
                _specularPower = 1.0f;
                _lightEnable = false;
            }

            _shieldTime -= TimeManager.SecondDifference;

            // The length is taken before normalising, so dist holds the real distance and distVect
            // becomes a unit direction that Move scales by _moveSpeed.
            Vector3 distVect = GameSetting.CurrentPlayer.RootSprite.Position - _partList[0].Part.Position;
            float dist = distVect.Length();
            distVect.Normalize();

            if (_shielded)
            {
                // A player within 20 units who is not blinking gets trapped: FSM and level
                // collision are turned off, motion is zeroed, the damage pose loops, firing is
                // reset and the camera leaves side-scrolling mode. _playerStuck keeps this from
                // repeating on every call.
                if (!_playerStuck && dist <= 20 && !GameSetting.CurrentPlayer.ImmotalBlink)
                {
                    GameSetting.CurrentPlayer.EnableFSM = false;
                    GameSetting.CurrentPlayer.CollideWithLevel = false;

                    GameSetting.CurrentPlayer.RootSprite.Acceleration = Vector3.Zero;
                    GameSetting.CurrentPlayer.RootSprite.Velocity = Vector3.Zero;

                    GameSetting.CurrentPlayer.SpriteRig.SetPose("damage", 0);
                    GameSetting.CurrentPlayer.ResetFire();
                    GameSetting.CurrentPlayer.SpriteRig.Cycle = true;

                    GameSetting.ActiveCamera.SideScrollingMode = false;

                    _playerStuck = true;
                }

                // End of the shield phase: the open phase lasts 2.5 seconds, and a trapped player
                // is released into stand or fall depending on ground contact. The shield part is
                // then detached, removed from the ShapeManager and dropped from index 1.
                if (_shieldTime <= 0)
                {
                    _shieldTime = 2.5f;
                    _shielded = false;

                    if (_playerStuck)
                    {
                        GameSetting.CurrentPlayer.EnableFSM = true;
                        GameSetting.CurrentPlayer.CollideWithLevel = true;

                        GameSetting.ActiveCamera.SideScrollingMode = true;

                        if (GameSetting.CurrentPlayer.IsOnGround)
                        {
                            GameSetting.CurrentPlayer.FSM.ChangeState(State_Stand.GetInstance());
                        }
                        else
                        {
                            GameSetting.CurrentPlayer.FSM.ChangeState(State_Fall.GetInstance());
                        }

                        GameSetting.CurrentPlayer.RootSprite.YAcceleration = GameSetting.GlobalGravity;

                        _playerStuck = false;
                    }

                    _partList[1].Part.Detach();
                    ShapeManager.Remove(_partList[1].Part);
                    _partList.RemoveAt(1);
                }
            }
            else
            {
                // Start of the shield phase, 3 seconds long. After the first raise, phases
                // alternate between 3 s shielded and 2.5 s open.
                if (_shieldTime <= 0)
                {
                    _shieldTime = 3f;
                    _shielded = true;

                    // The shield is a Guard part built from Polygon.CreateEquilateral(8, 20, 0)
                    // and attached to the base so it follows it. It has to land at index 1 because
                    // the end-of-shield code removes index 1.
                    _partList.Add(new PartDefinition("shield", Polygon.CreateEquilateral(8, 20, 0), 0, PartType.Guard));
                    ShapeManager.AddPolygon(_partList[1].Part);
                    _partList[1].Part.Visible = false;
                    _partList[1].Part.AttachTo(_partList[0].Part, false);

                    // The field receives the base part and the freshly set _shieldTime of 3.
                    _eField = TimedEmitParticlePool.Instance.Summon("electric_field", _partList[0].Part, _shieldTime);

                    _eSprite = _eField.ParticleSprite;
                }
            }

            // Spins the model at pi/4 radians per second, one full turn every 8 seconds.
            _body.RelativeRotationY += MathHelper.PiOver4 * TimeManager.SecondDifference;

            switch(_state)
            {
                case ShockerState.Idle:
                    if (dist <= _sight)
                    {
                        _state = ShockerState.Move;
                    }
                    break;
                case ShockerState.Move:
                    // Leaving the patrol range switches to MoveBack, and the last chase velocity
                    // stays until MoveBack runs on the next call. Example: with the origin at
                    // (0,0) and the part at (37,0), 37 > 36 triggers the switch.
                    if ((_partList[0].Part.Position - _originPos).Length() > _patrolRange)
                    {
                        _state = ShockerState.MoveBack;
                    }
                    else
                    {
                        _partList[0].Part.Velocity = distVect * _moveSpeed;
                    }
                    break;
                case ShockerState.MoveBack:
                    Vector3 deltaVect = _originPos - _partList[0].Part.Position;
                    float deltaLength = deltaVect.Length();
                    deltaVect.Normalize();
                    // Within 4 units of the origin the body stops and idles. Between 4 and 12
                    // units it resumes the chase if the player is within sight. Farther out it
                    // keeps heading home at _moveSpeed.
                    if (deltaLength <= 4)
                    {
                        _partList[0].Part.Velocity = Vector3.Zero;
                        _state = ShockerState.Idle;
                    }
                    else if (deltaLength <= 12 && dist <= _sight)
                    {
                        _state = ShockerState.Move;
                    }
                    else
                    {
                        _partList[0].Part.Velocity = deltaVect * _moveSpeed;
                    }
                    break;
            }

            // The field sprites get the body's velocity so the electric field travels with the
            // enemy.
            foreach (var sprite in _eSprite as AttachableList<Sprite>)
            {
                sprite.Velocity = _partList[0].Part.Velocity;
            }
        }

        /// <summary>
        /// Any shock kills outright, whatever lastingTime is.
        /// </summary>
        public override void Shock(float lastingTime)
        {
            _hp = 0;
            Destroy();
        }

        public override void Destroy()
        {
            // The _destroyed flag turns repeated calls into no-ops, so Shock followed by another
            // Destroy cannot explode or drop items twice.
            if(_destroyed == false)
            {
                _destroyed = true;

                // The explosion, sound, drops and achievement count happen only when HP is gone; a
                // destroy with HP left just removes the enemy.
                if (_hp <= 0)
                {
                    OnceEmitParticlePool.Instance.Emit(ref _partList[0].Part.Position,
                    Direction.None, "explosion");
                    SoundLibrary.PlaySound(SoundFile.Boom);

                    if (_spawnDescription != null)
                    {
                        DropItem();
                    }

                    // Notifies only while the stored count of achievement 13 is below 1000.
                    if (Achievement.Data[13].CurrentCount < 1000)
                    {
                        Achievement.Notify(13, 1);
                    }
                }


                if (_eField != null) //In case destroyed before field is summoned
                {
                    _eField.Destroy();
                }

                ProcessManager.RemoveProcess(this);
                BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
            }
        }

        public override void DropItem()
        {
            // The same struct is reused for every drop. Assigning X, Y and Z makes it definitely
            // assigned before it is first passed by ref.
            Vector3 t_speed;

            t_speed.X = -15.0f;
            t_speed.Y = 150.0f;
            t_speed.Z = 0f;
            // Six drops in all. Three medium pieces (Energy, Mechanical, Shard) go leftward with
            // decreasing height, then three small Energy pieces follow, and the last one reuses
            // the first drop's (-15, 150) vector.
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Medium,
                ref _spriteRig.Root.Position, ref t_speed, 20.0f, false);

            t_speed.X = -30.0f;
            t_speed.Y = 100.0f;
            t_speed.Z = 0f;
            Material.GetPooledItem().Drop(MaterialType.Mechanical, MaterialSize.Medium,
                ref _spriteRig.Root.Position, ref t_speed, 20.0f, false);

            t_speed.X = -45.0f;
            t_speed.Y = 50.0f;
            t_speed.Z = 0f;
            Material.GetPooledItem().Drop(MaterialType.Shard, MaterialSize.Medium,
                ref _spriteRig.Root.Position, ref t_speed, 20.0f, false);

            t_speed.X = 45.0f;
            t_speed.Y = 50.0f;
            t_speed.Z = 0f;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small,
                ref _spriteRig.Root.Position, ref t_speed, 20.0f, false);

            t_speed.X = 30.0f;
            t_speed.Y = 100.0f;
            t_speed.Z = 0f;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small,
                ref _spriteRig.Root.Position, ref t_speed, 20.0f, false);

            t_speed.X = -15.0f;
            t_speed.Y = 150.0f;
            t_speed.Z = 0f;
            Material.GetPooledItem().Drop(MaterialType.Energy, MaterialSize.Small,
                ref _spriteRig.Root.Position, ref t_speed, 20.0f, false);

            return;
        }

        #region IDrawableBatch implementation

        public float X
        {
            get
            { return _partList[0].Part.X; }
            set
            { _partList[0].Part.X = value; }
        }

        public float Y
        {
            get
            { return _partList[0].Part.Y; }
            set
            { _partList[0].Part.Y = value; }
        }

        /// <summary>
        /// Depth is fixed at -11 and writes are ignored, so the batch depth does not follow the
        /// model.
        /// </summary>
        public float Z
        {
            get
            { return -11; }
            set
            { }
        }

        /// <summary>
        /// False, as set at the start of Init.
        /// </summary>
        public bool UpdateEveryFrame
        {
            get { return _updateEveryFrame; }
        }

        /// <summary>
        /// Takes the texture from the body model and creates the one effect reused for every draw,
        /// so _body.XnaModel must already be set.
        /// </summary>
        public void InitialEffect()
        {
            _diffuseTexture = _body.GetATexture();

            _basicEffect = new BasicEffect(FlatRedBallServices.GraphicsDevice);
        }

        public void Draw(Camera camera)
        {
            // Device states are saved here and restored after the draw, so the culling,
            // non-premultiplied blend and Less depth test do not carry over into other drawing.
            RasterizerState oldRasterizerState = FlatRedBallServices.GraphicsDevice.RasterizerState;
            BlendState oldBlendState = FlatRedBallServices.GraphicsDevice.BlendState;
            DepthStencilState oldDepthStencilState = FlatRedBallServices.GraphicsDevice.DepthStencilState;

            FlatRedBallServices.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            FlatRedBallServices.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            FlatRedBallServices.GraphicsDevice.DepthStencilState = new DepthStencilState { DepthBufferFunction = CompareFunction.Less };

            DrawPositionedModel(_body, camera, _basicEffect, _diffuseTexture);

            FlatRedBallServices.GraphicsDevice.RasterizerState = oldRasterizerState;
            FlatRedBallServices.GraphicsDevice.BlendState = oldBlendState;
            FlatRedBallServices.GraphicsDevice.DepthStencilState = oldDepthStencilState;
        }

        void DrawPositionedModel(PositionedModel model, FlatRedBall.Camera camera, BasicEffect bEffect, Texture2D texture)
        {
            Matrix[] Transforms = new Matrix[model.XnaModel.Bones.Count];
            model.XnaModel.CopyAbsoluteBoneTransformsTo(Transforms);

            Matrix worldMatrix;
            // World transform: a uniform scale from ScaleX, then rotations about X, Y and Z using
            // parent plus relative angle per axis, then translation to the parent position plus
            // the relative offset. The spin from ProceedAI enters through RelativeRotationY.
            worldMatrix = Matrix.CreateScale(model.ScaleX)
                * Matrix.CreateRotationX(model.Parent.RotationX + model.RelativeRotationX)
                * Matrix.CreateRotationY(model.Parent.RotationY + model.RelativeRotationY)
                * Matrix.CreateRotationZ(model.Parent.RotationZ + model.RelativeRotationZ)
                * Matrix.CreateTranslation(model.Parent.Position + model.RelativePosition);

            FlatRedBallServices.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            foreach (ModelMesh mesh in model.XnaModel.Meshes)
            {
                // Each mesh's bone transform is combined with the world matrix; view and
                // projection come from the camera passed to Draw.
                _basicEffect.World = Matrix.Multiply(Transforms[mesh.ParentBone.Index], worldMatrix);
                _basicEffect.View = camera.View;
                _basicEffect.Projection = camera.Projection;

                _basicEffect.Alpha = _alpha;

                _basicEffect.TextureEnabled = true;
                _basicEffect.Texture = texture;

                // Lighting follows the blink flag set in ProceedAI.
                if(_lightEnable)
                {
                    _basicEffect.LightingEnabled = true;
                    _basicEffect.EnableDefaultLighting();
                }
                else
                {
                    _basicEffect.LightingEnabled = false;
                }

                _basicEffect.SpecularPower = _specularPower;

                // The shared effect is assigned to every mesh part on each draw, so mesh.Draw uses
                // the settings just made.
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    meshPart.Effect = _basicEffect;
                }

                mesh.Draw();
            }
        }

        #endregion
    }
}

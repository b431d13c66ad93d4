/*
 * A stationary enemy that carries six Bomber enemies on a movable rack and sends them out when the
 * player comes in range. Init builds two collision polygons (base and rack), two 3D models and the
 * six bombers. OnRegister adds the polygons to ShapeManager, hangs the bombers and models on them,
 * and registers the hive as a drawable batch, so Init must run first. ProceedAI runs a Sealed,
 * Deploy, Active state machine that moves the rack polygon by velocity, turns the rack model,
 * activates the bombers, then raises the rack and refills it when the bomber list is empty. Draw
 * renders both models through one BasicEffect whose alpha, lighting and specular values ProceedAI
 * sets from the immortal-blink flag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FlatRedBall;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;

using Trashman.Common;
using Trashman.Profile;
using Trashman.ParticleEffects;
using Trashman.Collision;
using Trashman.Items;

namespace Trashman.Character
{
    /// <summary>
    /// Draws itself as a drawable batch rather than through the sprite rig, which only holds an
    /// empty root sprite.
    /// </summary>
    public class BomberHive : Enemy, IDrawableBatch
    {
        /// <summary>
        /// Sealed waits for the player, Deploy moves the rack down and releases bombers, Active
        /// waits and then raises the rack and restocks it.
        /// </summary>
        protected enum BomberHiveState { Sealed, Deploy, Active };

        /// <summary>
        /// Shared by every instance and filled by LoadPrototype; Init copies these into each hive's
        /// models, so LoadPrototype has to run before any Init.
        /// </summary>
        private static Model _prototypeBase;
        private static Model _prototypeRack;

        private BomberHiveState _state;
        private PositionedModel _base;
        private PositionedModel _rack;
        
        /// <summary>
        /// Index order matters: entries 0 to 2 are the left column and 3 to 5 the right, and
        /// ProceedAI activates them by index with matching offsets.
        /// </summary>
        private List <Bomber> _bomber;

        /// <summary>
        /// Sub-step inside Deploy: 0 lowering, 1 pausing, 2 turning the rack model, 3 or higher the
        /// final drop.
        /// </summary>
        private int _deployState;
        /// <summary>
        /// Reused as a countdown: 0.3 seconds in Deploy step 1, 2 seconds before the rack rises in
        /// Active.
        /// </summary>
        private float _delayTime;

        private bool _updateEveryFrame;

        private BasicEffect _basicEffect;

        private Texture2D _baseDiffuseTexture;
        private Texture2D _rackDiffuseTexture;

        /// <summary>
        /// These three are rewritten every ProceedAI call and read by DrawPositionedModel for each
        /// mesh.
        /// </summary>
        private float _alpha;

        private float _specularPower;
        private bool _lightEnable;

        public override FlatRedBall.ManagedSpriteGroups.SpriteRig LoadPrototype()
        {
            // Only the two models are loaded; the null return means no shared rig, and Init builds
            // a bare one per instance.
            _prototypeBase = FlatRedBallServices.Load <Model>("Content/LVL/GRP/Model/lv_bomber_hive");
            _prototypeRack = FlatRedBallServices.Load<Model>("Content/LVL/GRP/Model/lv_bomber_hive_rack");

            return null;
        }


        public override object Clone()
        {
            // Returns a blank hive; the caller still has to run Init and OnRegister before it can
            // act or draw.
            return new BomberHive();
        }

        public List <Bomber> Bomber
        {
            get { return _bomber; }
        }

        public override void Init()
        {
            base.Init();

            _updateEveryFrame = false;

            _hp = 180.0f;
            _hpMax = 180;

            _spriteRig = new FlatRedBall.ManagedSpriteGroups.SpriteRig();
            _spriteRig.Root = new FlatRedBall.Sprite();

            // Part 0 is the base and part 1 the rack; the rest of the class reaches them only by
            // these indices.
            _partList.Add(new PartDefinition("Base", 10.8f, 2.4f));
            _partList.Add(new PartDefinition("Rack", 9.6f, 12.0f));

            // Inverted-T outline: a 19.2-wide, 3-tall strip from y -12 to -9, with a 6.4-wide
            // column rising to y 12; the last point repeats the first to close it.
            _partList[1].Part.Points = new Point[] { new Point(-9.6f, -12.0f), 
                                                    new Point(-9.6f, -9.0f),
                                                    new Point(-3.2f, -9.0f),
                                                    new Point(-3.2f, 12.0f),
                                                    new Point(3.2f, 12.0f),
                                                    new Point(3.2f, -9.0f),
                                                    new Point(9.6f, -9.0f),
                                                    new Point(9.6f, -12.0f),
                                                    new Point(-9.6f, -12.0f)
                                                    };

            _base = new PositionedModel();
            _base.XnaModel = _prototypeBase;

            _rack = new PositionedModel();
            _rack.XnaModel = _prototypeRack;

            // Needs both models' XnaModel set above, since it pulls their textures.
            InitialEffect();

            _bomber = new List <Bomber>(6);

            // Bombers start 7 units left or right of the spawn point, at heights +12, +6.8 and
            // +1.6 and 10 units back; the left column faces Left, the right faces Right.
            Vector3 position = new Vector3();

            position.X = _spawnDescription.Position.X - 7.0f;
            position.Y = _spawnDescription.Position.Y + 12.0f;
            position.Z = _spawnDescription.Position.Z - 10.0f; 

            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left, false) as Bomber);

            position.Y = _spawnDescription.Position.Y + 6.8f;

            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left, false) as Bomber);

            position.Y = _spawnDescription.Position.Y + 1.6f;

            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left, false) as Bomber);

            position.Y = _spawnDescription.Position.Y + 12.0f;
            position.X = _spawnDescription.Position.X + 7.0f;
            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Right, false) as Bomber);

            position.Y = _spawnDescription.Position.Y + 6.8f;

            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Right, false) as Bomber);

            position.Y = _spawnDescription.Position.Y + 1.6f;

            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Right, false) as Bomber);

            _addedImmotalLength = 0.1f;

            _hasDeadAnimation = false;
            _collideWithLevel = false;
            _playerTouchDamage = false;
        }
        public override void OnRegister(int processID)
        {
            _processID = processID;
            _status = X10.FRB.ProcessStatus.InUse;

            ShapeManager.AddPolygon(_partList[0].Part);
            // Both parts start from the root position; with the root at Y 0 the base sits at -2.4
            // and the rack at 6.0, so the rack starts 8.4 above the base.
            _partList[0].Part.Position = _spriteRig.Root.Position;
            _partList[0].Part.Y -= 2.4f;
            _partList[0].Part.Visible = false;

            ShapeManager.AddPolygon(_partList[1].Part);
            _partList[1].Part.Position = _spriteRig.Root.Position;
            _partList[1].Part.Y += 6.0f;
            _partList[1].Part.Visible = false;

            SpriteManager.AddDrawableBatch(this);

            // Attached to the rack polygon so the bombers ride along as it is lowered and raised;
            // the true argument keeps their current world positions.
            foreach (Bomber bomber in _bomber)
            {
                bomber.RootSprite.AttachTo(_partList[1].Part, true);
                bomber.Hive = this;
            }

            _rack.ScaleX = 0.6f;
            _rack.ScaleY = 0.6f;
            _rack.ScaleZ = 0.6f;
            // Attached with false so the relative rotation and position below set the model's
            // place; DrawPositionedModel builds its world matrix from the parent plus these
            // values.
            _rack.AttachTo(_partList[1].Part, false);
            _rack.RelativeRotationY = (float)Math.PI / 4.0f;
            _rack.RelativePosition = new Vector3(0.0f, 18.0f, -11.0f);

            _base.ScaleX = 0.6f;
            _base.ScaleY = 0.6f;
            _base.ScaleZ = 0.6f;
            _base.AttachTo(_partList[0].Part, false);
            // The -11 depth matches the fixed Z reported by the Z property.
            _base.RelativePosition = new Vector3(0.0f, 2.4f, -11.0f);

            _AIEnable = true;

            _state = BomberHiveState.Sealed;

            // A zero sight means none was configured, so 64 is used for the range check.
            if (_sight == 0.0f)
            {
                _sight = 64.0f;
            }


        }
        public override void OnPause()
        {
            base.OnPause();
            // The rack moves only through its velocity, so it is saved and zeroed here and put
            // back in OnResume.
            _savedVelo = _partList[1].Part.Velocity;
            _partList[1].Part.Velocity = Vector3.Zero;
        }
        public override void OnResume()
        {
            base.OnResume();
            _partList[1].Part.Velocity = _savedVelo;
        }
        public override void OnRemove()
        {
            // Unregistered before the base removal so the batch is no longer drawn once the hive
            // is gone.
            SpriteManager.RemoveDrawableBatch(this);

            base.OnRemove();
        }

        public override void ProceedAI()
        {
            // Blink while immortal

            if (_immortalBlink)
            {
                // While blinking the models draw at 0.8 alpha with default lighting on; otherwise
                // they are opaque and unlit.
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

            switch (_state)
            {
                case BomberHiveState.Sealed:
                    if (CheckPlayerInRange())
                    {
                        _state = BomberHiveState.Deploy;
                        // Lowers the rack at 10 units per second; from 8.4 above the base to the
                        // 6.4 stop is 2 units, about 0.2 seconds.
                        _partList[1].Part.YVelocity = -10.0f;
                        _deployState = 0;
                    }
                    break;
                case BomberHiveState.Deploy:
                    if (_deployState == 0)
                    {
                        if (_partList[1].Part.Y <= _partList[0].Part.Y + 6.4f)
                        {
                            // Snapping to the stop removes any overshoot from the last velocity
                            // step.
                            _partList[1].Part.Y = _partList[0].Part.Y + 6.4f;
                            _partList[1].Part.YVelocity = 0.0f;
                            _deployState = 1;
                            _delayTime = 0.3f;
                        }
                    }
                    else if (_deployState == 1)
                    {
                        _delayTime -= TimeManager.SecondDifference;
                        if (_delayTime <= 0.0f)
                        {
                            _deployState = 2;
                        }
                    }
                    else if (_deployState == 2)
                    {
                        // Step 2 turns the rack model by one radian per second of elapsed time;
                        // once the rotation check passes, the rotation is zeroed and the rack
                        // drops at 20 units per second for step 3.
                        _rack.RelativeRotationY -= TimeManager.SecondDifference;
                        if (_rack.RelativeRotationY > Math.PI)
                        {
                            _rack.RelativeRotationY = 0.0f;
                            _partList[1].Part.YVelocity = -20.0f;
                            _deployState = 3;
                        }
                                                
                    }
                    else if (_partList[1].Part.Y <= _partList[0].Part.Y - 15.6f)
                    {
                        _partList[1].Part.Y = _partList[0].Part.Y - 15.6f;
                        _partList[1].Part.YVelocity = 0.0f;
                        _state = BomberHiveState.Active;

                        Vector3 relativePosition = Vector3.Zero;

                        // Offsets mirror the rack layout: x -5 for the left column and +5 for the
                        // right, y 4, 0 and -4 from top to bottom, all with z 20.
                        Helper.AssignVector3(ref relativePosition , -5.0f, 4.0f, 20.0f);
                        _bomber[0].Activate(relativePosition);

                        Helper.AssignVector3(ref relativePosition, -5.0f, 0.0f, 20.0f);
                        _bomber[1].Activate(relativePosition);

                        Helper.AssignVector3(ref relativePosition, -5.0f, -4.0f, 20.0f);
                        _bomber[2].Activate(relativePosition);

                        Helper.AssignVector3(ref relativePosition, 5.0f, 4.0f, 20.0f);
                        _bomber[3].Activate(relativePosition);

                        Helper.AssignVector3(ref relativePosition, 5.0f, 0.0f, 20.0f);
                        _bomber[4].Activate(relativePosition);

                        Helper.AssignVector3(ref relativePosition, 5.0f, -4.0f, 20.0f);
                        _bomber[5].Activate(relativePosition);

                        // Starts the 2-second wait that Active counts down before raising the
                        // rack.
                        _delayTime = 2.0f;
                    }
                    break;
                case BomberHiveState.Active:
                    if (_delayTime > 0.0f)
                    {
                        _delayTime -= TimeManager.SecondDifference;
                        if (_delayTime <= 0.0f)
                        {
                            // Raising at 20 units per second covers the 22 units back to the rest
                            // point in about 1.1 seconds.
                            _partList[1].Part.YVelocity = 20.0f;
                        }
                    }
                    else if (_partList[1].Part.YVelocity > 0.0f)
                    {
                        if (_partList[1].Part.Y >= _partList[0].Part.Y + 6.4f)
                        {
                            _partList[1].Part.Y = _partList[0].Part.Y + 6.4f;
                            _partList[1].Part.YVelocity = 0.0f;
                        }
                    }
                    else
                    {
                        // Reached only once the wait is over and the rack has stopped, and only
                        // when the bomber list has emptied.
                        if (_bomber.Count == 0)
                        {
                            // New bombers are placed from the spawn description rather than from
                            // the rack's current position, using the same offsets as Init.
                            Vector3 position = new Vector3();

                            position.X = _spawnDescription.Position.X - 7.0f;
                            position.Y = _spawnDescription.Position.Y + 12.0f;
                            position.Z = _spawnDescription.Position.Z - 10.0f;
                            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left, false) as Bomber);

                            position.Y = _spawnDescription.Position.Y + 6.8f;

                            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left, false) as Bomber);

                            position.Y = _spawnDescription.Position.Y + 1.6f;

                            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Left, false) as Bomber);

                            position.Y = _spawnDescription.Position.Y + 12.0f;
                            position.X = _spawnDescription.Position.X + 7.0f;
                            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Right, false) as Bomber);

                            position.Y = _spawnDescription.Position.Y + 6.8f;

                            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Right, false) as Bomber);

                            position.Y = _spawnDescription.Position.Y + 1.6f;

                            _bomber.Add(EnemyFactory.GetInstance().CreateEnemy("Bomber", ref position, Direction.Right, false) as Bomber);

                            foreach (Bomber bomber in _bomber)
                            {
                                bomber.RootSprite.AttachTo(_partList[1].Part, true);
                                bomber.Hive = this;
                            }
                            _partList[1].Part.YVelocity = -20.0f;
                            // _deployState is left at 3 from the earlier run, so Deploy goes
                            // straight to the final drop and activates the new bombers at the 15.6
                            // stop.
                            _state = BomberHiveState.Deploy;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Empty override: the hive ignores shock.
        /// </summary>
        public override void Shock(float lastingTime)
        {
        }

        public override void Destroy()
        {
            // The flag makes repeat calls do nothing.
            if (!_destroyed)
            {
                _destroyed = true;
                // Explosion, sound, loot and the achievement count happen only when health ran
                // out, not on any other removal.
                if (_hp <= 0.0f)
                {
                    OnceEmitParticlePool.Instance.Emit(ref _partList[1].Part.Position, Direction.None, "explosion");
                    SoundLibrary.PlaySound(SoundFile.Boom);  
                    if (_spawnDescription != null)
                    {
                        DropItem();
                    }

                    // Hunter progress is only reported while its count is under 1000.
                    if (Achievement.Data[(int)Achievement.AchievementType.Hunter].CurrentCount < 1000)
                    {
                        Achievement.Notify(Achievement.AchievementType.Hunter, 1);
                    }

                }

                // Bombers still sitting on the rack die with the hive; activated ones are left
                // alone.
                foreach (Bomber bomber in _bomber)
                {
                    if (!bomber.Activated)
                    {
                        bomber.Destroy();
                    }
                }
                // Taken out of both the process list and bullet collision so it is neither updated
                // nor hit again.
                X10.FRB.ProcessManager.RemoveProcess(this);
                BulletCollisionProcesser.GetInstance().RemoveEnemy(this);
            }
        }

        public override void DropItem()
        {
            // Five materials leave the root position in a fan: x from -45 to 45 and y from 50 to
            // 150, higher pieces thrown more steeply.
            Vector3 velocity = new Vector3();
            velocity.X = -15.0f;
            velocity.Y = 150.0f;
            velocity.Z = 0.0f;
            Material
               .GetPooledItem()
               .Drop(MaterialType.Energy, MaterialSize.Large, ref _spriteRig.Root.Position, ref velocity, 20.0f, false);

            velocity.X = -30.0f;
            velocity.Y = 100.0f;
            velocity.Z = 0.0f;
            Material
               .GetPooledItem()
               .Drop(MaterialType.Mechanical, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity, 20.0f, false);

            velocity.X = -45.0f;
            velocity.Y = 50.0f;
            velocity.Z = 0.0f;
            Material
               .GetPooledItem()
               .Drop(MaterialType.Shard, MaterialSize.Medium, ref _spriteRig.Root.Position, ref velocity, 20.0f, false);

            velocity.X = 45.0f;
            velocity.Y = 50.0f;
            velocity.Z = 0.0f;
            Material
               .GetPooledItem()
               .Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20.0f, false);

            velocity.X = 30.0f;
            velocity.Y = 100.0f;
            velocity.Z = 0.0f;
            Material
               .GetPooledItem()
               .Drop(MaterialType.Mechanical, MaterialSize.Small, ref _spriteRig.Root.Position, ref velocity, 20.0f, false);
        }

        #region Drawable
        /// <summary>
        /// X and Y read and write the base polygon, which the models follow through their parents.
        /// </summary>
        public float X
        {
            get
            {
                return _partList[0].Part.X;
            }
            set
            {
                _partList[0].Part.X = value;
            }
        }

        public float Y
        {
            get
            {
                return _partList[0].Part.Y;
            }
            set
            {
                _partList[0].Part.Y = value;
            }
        }

        /// <summary>
        /// Fixed at -11 to match the models' relative depth; the setter discards its value.
        /// </summary>
        public float Z
        {
            get
            {
                return -11.0f; 
            }
            set
            {
            }
        }
        
        /// <summary>
        /// Always false, as set in Init.
        /// </summary>
        public bool UpdateEveryFrame
        {
            get { return _updateEveryFrame; }
        }



        public void InitialEffect()
        {
            // Each model is drawn with this single texture on all of its meshes.
            _rackDiffuseTexture = _rack.GetATexture();
            _baseDiffuseTexture = _base.GetATexture();

            // One effect serves both models; its settings are rewritten for every mesh.
            _basicEffect = new BasicEffect(FlatRedBallServices.GraphicsDevice);

        }

        public void Draw(Camera camera)
        {
            // Device states are saved and restored after drawing so other batches see the states
            // they expect.
            RasterizerState oldRasterizerState = FlatRedBallServices.GraphicsDevice.RasterizerState;
            BlendState oldBlendState = FlatRedBallServices.GraphicsDevice.BlendState;
            DepthStencilState oldDepthStencilState = FlatRedBallServices.GraphicsDevice.DepthStencilState;



            FlatRedBallServices.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            // Non-premultiplied blending lets the 0.8 blink alpha show through.
            FlatRedBallServices.GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            FlatRedBallServices.GraphicsDevice.DepthStencilState = new DepthStencilState { DepthBufferFunction = CompareFunction.Less };



            DrawPositionedModel(_base, camera, _basicEffect, _baseDiffuseTexture);
            DrawPositionedModel(_rack, camera, _basicEffect, _rackDiffuseTexture);

           
            FlatRedBallServices.GraphicsDevice.RasterizerState = oldRasterizerState;
            FlatRedBallServices.GraphicsDevice.BlendState = oldBlendState;
            FlatRedBallServices.GraphicsDevice.DepthStencilState = oldDepthStencilState;


        }

        private void DrawPositionedModel(PositionedModel model, Camera camera, BasicEffect bEffect, Texture2D texture)
        {
            // Bone transforms place each mesh within the model before the model's own matrix is
            // applied.
            Matrix[] boneMatrices = new Matrix[model.XnaModel.Bones.Count];
            model.XnaModel.CopyAbsoluteBoneTransformsTo(boneMatrices);


            // Scale uses ScaleX alone, which works because all three axes are set to 0.6;
            // rotations add parent and relative angles per axis, and the relative offset is added
            // to the parent position without being turned by the parent's rotation.
            Matrix matrix = Matrix.CreateScale(model.ScaleX) *
               Matrix.CreateRotationX(model.Parent.RotationX + model.RelativeRotationX) *
               Matrix.CreateRotationY(model.Parent.RotationY + model.RelativeRotationY) *
               Matrix.CreateRotationZ(model.Parent.RotationZ + model.RelativeRotationZ) *

               Matrix.CreateTranslation(model.Parent.Position + model.RelativePosition);


            // Wrap addressing lets texture coordinates outside 0 to 1 repeat.
            FlatRedBallServices.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            for (int i = 0; i < model.XnaModel.Meshes.Count; i++)
            {
                ModelMesh mesh = model.XnaModel.Meshes[i];
                //create our world matrix and send it to the effect

                _basicEffect.World = Matrix.Multiply(
                   boneMatrices[mesh.ParentBone.Index],
                   matrix);

                _basicEffect.View = camera.View;
                _basicEffect.Projection = camera.Projection;
                _basicEffect.Alpha = _alpha;

                _basicEffect.TextureEnabled = true;
                _basicEffect.Texture = texture;

                // Lighting is toggled on each mesh so the blink state applies to both models in
                // the same frame.
                if (_lightEnable)
                {
                    _basicEffect.LightingEnabled = true;
                    _basicEffect.EnableDefaultLighting();
                }
                else
                {
                    _basicEffect.LightingEnabled = false;
                }
                _basicEffect.SpecularPower = _specularPower;

                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Every mesh part is pointed at the shared effect before drawing, so the
                    // values set above are the ones used.
                    part.Effect = _basicEffect;
                }

                mesh.Draw();
            }
        }


        #endregion
    }
}

using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Graphics.Model;
using FlatRedBall.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Trashman.Character;
using Trashman.Cinematic;
using Trashman.Collision;
using Trashman.Common;
using Trashman.Event;
using Trashman.Items;
using Trashman.Level;
using Trashman.ParticleEffects;
using Trashman.UI;
using Trashman.Weapons;
using Trashman.Xml;
using X10.FRB;

namespace Trashman.Screens
{
    /// <summary>
    /// Plays the profile's current stage: builds the player, loads the stage, registers the
    /// camera, HUD and enemy factory, and takes them all down again when the stage is left.
    /// </summary>
    public class PlayScreen : Screen
    {
        public new const string ContentManagerName = PLAY;

        /// <summary>
        /// Camera distance from the player at the start of a stage.
        /// </summary>
        const float StartZOffset = 100f;

        /// <summary>
        /// Scene models spun about Z each frame, by their speed in radians per second.
        /// </summary>
        private Dictionary<PositionedModel, float> _rotateModelList;

        public Dictionary<PositionedModel, float> RotateModelList
        {
            get { return _rotateModelList; }
        }

        public PlayScreen() : base(string.Empty, ContentManagerName)
        {
            _rotateModelList = new Dictionary<PositionedModel, float>();
            // The screen manager names its new screen current only once it is built, but the
            // stage's objects add their shapes to the current screen while it loads.
            GameSetting.CurrentScreen = this;
            // The weapons, bullets and HUD load their art into this content manager once, when the
            // game starts, so it outlives each stage.
            mUnloadContentWhenDestroy = false;
            int stage = GameSetting.CurrentProfile.CurrentStage;
            LevelSave levelSave = (LevelSave)FileManager.XmlDeserialize(
                Helper.GetXmlSerializer(typeof(LevelSave)), "Content/LVL/LV" + stage + "/level.xml");

            // The rig and armour textures are static on Player, so they are in place before the
            // constructor clones the rig.
            Player.PrototypeRig = new X10.Trashman.AssetLoader.Content.SPR.RIG.ARS.SpriteARS_ares().ParseSpriteRig(ContentManagerName);
            Player.ArmorTexture = new Texture2D[7];
            for (int i = 0; i < Player.ArmorTexture.Length; i++)
            {
                Player.ArmorTexture[i] = FlatRedBallServices.Load<Texture2D>("Content/SPR/RIG/ARS/ares_armor" + i, ContentManagerName);
            }
            Player player = new Player(GameSetting.CurrentProfile);
            GameSetting.CurrentPlayer = player;
            player.EquipWeapon(PlayerState.GetWeapon(GameSetting.CurrentProfile.EquipedWeapon));

            Material.PreloadMaterial();
            OnceEmitParticlePool.Instance.LoadParticle("explosion", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterexplosion());
            OnceEmitParticlePool.Instance.LoadParticle("ares_material_get", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterares_material_get());
            OnceEmitParticlePool.Instance.LoadParticle("ares_valkyl_ready", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterares_valkyl_ready());
            OnceEmitParticlePool.Instance.LoadParticle("ares_valkyl", new X10.Trashman.AssetLoader.Content.EMX.ONC.Emitterares_valkyl());
            TimedEmitParticlePool.Instance.LoadParticle("emp_shock", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitteremp_shock(), 10);
            TimedEmitParticlePool.Instance.LoadParticle("yellow_wink", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitteryellow_wink(), 2);
            TimedEmitParticlePool.Instance.LoadParticle("zytron", new X10.Trashman.AssetLoader.Content.EMX.TMD.Emitterzytron(), 5);

            LevelLoader.Instance.LoadLevel(levelSave, this);

            // A checkpoint reached on this stage brings the player back there, in its room and
            // state; otherwise the stage starts at its drop point.
            ProcessableCamera camera = GameSetting.ActiveCamera;
            camera.SetFocusObject(player);
            camera.SetBoundingBox(levelSave.BoundingRectangle.ToRectangle());
            float zOffset = StartZOffset;
            if (GameSetting.LastCheckPoint != Vector3.Zero)
            {
                player.RootSprite.Position = GameSetting.LastCheckPoint;
                zOffset = GameSetting.CheckPointPlayerZOffset;
                camera.LockCamera(GameSetting.CheckPointRoom, GameSetting.CheckPointRoomCreateLeftWall,
                    GameSetting.CheckPointRoomCreateRightWall, 0, zOffset);
            }
            else
            {
                player.RootSprite.Position = levelSave.PlayerDropPoint.ToVector3();
            }
            camera.CurrentZOffsetFromPlayer = zOffset;
            camera.Position = player.RootSprite.Position + new Vector3(0, GameSetting.YCameraOffsetFromPlayer, zOffset);
            camera.SideScrollingMode = true;

            ProcessManager.AddProcess(player);
            ProcessManager.AddProcess(camera);
            ProcessManager.AddProcess(EnemyFactory.GetInstance());
            ProcessManager.AddProcess(StatusUI.GetInstance());
            ProcessManager.AddProcess(ResourceUI.GetInstance());
            ProcessManager.AddProcess(Director.GetInstance());

            if (GameSetting.LastCheckPoint != Vector3.Zero)
            {
                if (GameSetting.CheckPointPlayerFaceLeft)
                {
                    player.FaceDirection = Direction.Left;
                }
                if (GameSetting.CheckPointLightOut)
                {
                    player.EventLightOut(this);
                }
                if (GameSetting.CheckPointCriticalDamaged)
                {
                    player.EventCriticalDamage();
                }
            }

            SoundLibrary.LoadMusic("level_" + stage, ContentManagerName);
            SoundLibrary.LoadMusic("mini_boss", ContentManagerName);
            SoundLibrary.LoadMusic("boss_3_4", ContentManagerName);
            SetBGMusic("level_" + stage);
        }

        public override void Activity()
        {
            foreach (KeyValuePair<PositionedModel, float> pair in _rotateModelList)
            {
                pair.Key.RotationZ += pair.Value * TimeManager.SecondDifference;
            }
            EventDispatcher.GetInstance().Notify();
            base.Activity();
        }

        /// <summary>
        /// A checkpoint is kept only when this same stage is played again next.
        /// </summary>
        public override void Destroy()
        {
            if (NextScreen != "Trashman.Screens.PlayScreen" ||
                GameSetting.CurrentProfile.CurrentStage != LevelLoader.Instance.CurrentStageNumber)
            {
                GameSetting.LastCheckPoint = Vector3.Zero;
            }

            PositionTriggerLoader.GetInstance().Clear();
            CollisionData.Clear();
            ProcessManager.RemoveProcess(Director.GetInstance());
            Director.DeleteInstance();
            ProcessManager.RemoveProcess(StatusUI.GetInstance());
            StatusUI.DeleteInstance();
            ProcessManager.RemoveProcess(ResourceUI.GetInstance());
            ResourceUI.DeleteInstance();
            ProcessManager.RemoveProcess(EnemyFactory.GetInstance());
            EnemyFactory.GetInstance().Clear();
            ProcessManager.RemoveProcess(GameSetting.ActiveCamera);
            ProcessManager.RemoveProcess(GameSetting.CurrentPlayer);
            // The stage's enemies and named level objects leave with the collision processor.
            foreach (Enemy enemy in BulletCollisionProcesser.GetInstance().EnemyList.ToArray())
            {
                ProcessManager.RemoveProcess(enemy);
            }
            foreach (PolygonObject levelObject in new List<PolygonObject>(BulletCollisionProcesser.GetInstance().LevelObjectList.Values))
            {
                ProcessManager.RemoveProcess(levelObject);
            }
            BulletCollisionProcesser.DeleteInstance();
            Inventory.DeleteInstance();
            if (LevelLoader.Instance.CurrentStageNumber == 5)
            {
                ProcessManager.RemoveProcess(LV5EventController.GetInstance());
                LV5EventController.DeleteInstance();
            }
            GameSetting.ActiveCamera.SideScrollingMode = false;
            _rotateModelList.Clear();

            base.Destroy();
        }
    }
}

using FlatRedBall;
using FlatRedBall.IO;
using FlatRedBall.Math;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using Trashman.AssetLoader.Prototype;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Event;
using Trashman.Screens;
using Trashman.UI;
using Trashman.Xml;

namespace Trashman.Level
{
    /// <summary>
    /// The loading half of LevelLoader: reads one stage from its LevelSave into the screen, and
    /// holds the crane and conveyor callbacks that LoadLevelObject hands to the stage 2 cranes.
    /// </summary>
    public partial class LevelLoader
    {
        /// <summary>
        /// Loads the scene file that a LevelSave names.
        /// </summary>
        private class StageSceneLoader : SpriteEditorSceneLoader
        {
            public StageSceneLoader(string fileName) : base(fileName) { }
        }

        private static LevelLoader _instance;
        private Screen _currentScreen;
        private int _currentStageNumber;

        public static LevelLoader Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LevelLoader();
                }
                return _instance;
            }
        }

        public int CurrentStageNumber
        {
            get { return _currentStageNumber; }
        }

        /// <summary>
        /// The order matters: LoadLevelObject reads the loaded scene and fills the screen's lists
        /// before the scene goes to the engine, and loading the spawn list clears the enemy pools
        /// that LoadLevelObject then pre-clones into. The player and camera must exist already,
        /// since objects and events refer to them.
        /// </summary>
        public void LoadLevel(LevelSave levelSave, Screen currentScreen)
        {
            _currentScreen = currentScreen;
            _currentStageNumber = levelSave.StageNumber;

            _currentScreen.LoadScene(new StageSceneLoader(levelSave.SceneFile));
            PositionedObjectList<AxisAlignedRectangle> levelCollision = _currentScreen.LoadPolygonList(levelSave.PolygonFile, false, false);
            EnemyFactory.GetInstance().LoadEnemySpawnList(levelSave.EnemyFile);
            LoadLevelObject(_currentStageNumber);
            // Objects made solid by LoadLevelObject join the screen's list, so it goes to
            // CollisionData only after them.
            CollisionData.SetStaticRectangle(levelCollision, Axis.X);
            _currentScreen.AddLoadedSceneToEngine(_currentScreen.Layer);

            PositionTriggerLoader.GetInstance().LoadTrigger(levelSave.TriggerFile);
            PositionTriggerLoader.GetInstance().LoadEvent(levelSave.EventFile, _currentScreen);
            DialogBoxUI.GetInstance().LoadScript((ScriptSave)FileManager.XmlDeserialize(
                Helper.GetXmlSerializer(typeof(ScriptSave)), levelSave.DialogFile));
        }

        #region Crane callbacks
        /// <summary>
        /// At its start point the crane lowers a new pod body and draws it up. A body left from
        /// the last round, one the crane never let go of, is removed first.
        /// </summary>
        private void StartDrawPodBody(Crane crane)
        {
            if (crane.DrewObject != null)
            {
                foreach (PositionedObject body in crane.DrewObject)
                {
                    SpriteManager.RemoveSprite(body as Sprite);
                }
            }
            Sprite podBody = SpriteManager.AddSprite("Content/LVL/GRP/pod_body", "PlayScreen");
            podBody.ScaleX = 4;
            podBody.ScaleY = 4;
            podBody.AttachTo(crane.Model, false);
            podBody.RelativePosition = new Vector3(0, -16, 0);
            podBody.RelativeYVelocity = 64;
            crane.DrewObject = new PositionedObject[] { podBody };
            crane.HitReceiver = false;
        }

        /// <summary>
        /// Called every frame of the pause at the start point: the body stops under the claw.
        /// </summary>
        private void DrawPodBody(Crane crane)
        {
            foreach (PositionedObject body in crane.DrewObject)
            {
                if (body.RelativePosition.Y >= -8)
                {
                    body.RelativePosition.Y = -8;
                    body.RelativeYVelocity = 0;
                }
            }
        }

        /// <summary>
        /// Over the conveyor the claw lets the body fall, spinning.
        /// </summary>
        private void StartDropPodBody(Crane crane)
        {
            foreach (PositionedObject body in crane.DrewObject)
            {
                body.RelativeYVelocity = -120;
                body.RelativeRotationZVelocity = 2;
            }
        }

        /// <summary>
        /// Called every frame of the pause at the end point: a body that reaches the belt is
        /// handed to the conveyor, which carries it off and calls PodBodyDisappear.
        /// </summary>
        private void DropPodBody(Crane crane)
        {
            if (crane.HitReceiver)
            {
                return;
            }
            float beltY = crane.Receiver.Model.Y + 4;
            foreach (PositionedObject body in crane.DrewObject)
            {
                if (body.Y <= beltY)
                {
                    crane.HitReceiver = true;
                    body.Detach();
                    body.Velocity = Vector3.Zero;
                    body.RotationZVelocity = 0;
                    body.Y = beltY;
                    crane.Receiver.AddShiftedObject(body);
                }
            }
            if (crane.HitReceiver)
            {
                crane.DrewObject = null;
            }
        }

        private void PodBodyDisappear(PositionedObject body)
        {
            SpriteManager.RemoveSprite(body as Sprite);
        }
        #endregion
    }
}

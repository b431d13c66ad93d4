using Trashman.AssetLoader.Prototype;

namespace Trashman.Screens
{
  using System.Collections.Generic;
  using System.IO;
  using Trashman.Collision;
  using Trashman.Items;
  using Trashman.Level;
  using Trashman.Profile;
  using Trashman.UI;
  using FlatRedBall;
  using FlatRedBall.Audio;
  using FlatRedBall.Content.Math.Geometry;
  using FlatRedBall.Graphics;
  using FlatRedBall.Graphics.Model;
  using FlatRedBall.Graphics.Particle;
  using FlatRedBall.ManagedSpriteGroups;
  using FlatRedBall.Math;
  using FlatRedBall.Math.Geometry;
  using System.Diagnostics;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Media;
  using FlatRedBall.IO;

  #region Screen
  public class Screen
  {
    #region Fields

    protected Camera mCamera;
    protected Layer mLayer;
    protected List<Screen> mPopups;
    private string mContentManagerName;
    protected SpriteList mSprites;
    protected List<SpriteGrid> mSpriteGrids;
    protected PositionedObjectList<SpriteFrame> mSpriteFrames;
    protected PositionedObjectList<FlatRedBall.Graphics.Text> mTexts;
    protected PositionedObjectList<Polygon> mPolygons;
    protected PositionedObjectList<AxisAlignedRectangle> mAxisAlignedRectangles;
    protected PositionedObjectList<Circle> mCircles;
    protected PositionedModelList mPositionedModels;
    protected PositionedObjectList<PositionedSound> mPositionedSounds;
    protected EmitterList mEmitter;
    protected EmitterList mAddedEmitter;
    protected List<Layer> mLayers;
    protected List<IDrawableBatch> mDrawableBatches;

    protected Scene mLastLoadedScene;

    private bool mIsActivityFinished;

    private string mNextScreen;
    protected Screen _nextScreen;
    private object[] mNextScreenArgs;

    protected Song _bgMusic;
    protected bool _fadingOffMusic;

    #region XML Docs
    /// <summary>
    /// Determines whether sprite (from attached SpriteGrids) mangement occurs.
    /// </summary>
    /// <remarks>
    /// SpriteGrid management involves creating/removing new Sprites. This is
    /// used to allow internal physics engine objects to drive tile animations.
    /// The system is only used for a few games, so it's disabled by default.
    /// </remarks>
    #endregion
    private bool mManageSpriteGrids;

    protected bool mUnloadContentWhenDestroy = true;

    public const string PLAY = "PlayScreen";

    public string ContentManagerName
    {
      get { return mContentManagerName; }
    }

    #region XmlDocs
    /// <summary>
    /// * Returns whether this Screen has finished its activity (is ready to move onto the next screen)
    /// * Set by its subclasses. Example Screens you can check out: GameScreen, CutscreneScreen 
    /// </summary>
    /// <seealso cref="GameScreen.Activity"/>
    #endregion
    public bool IsActivityFinished
    {
      get { return mIsActivityFinished; }
      set { mIsActivityFinished = value; }
    }

    /// <summary>
    /// The master list of Sprites which belong to this screen.
    /// Use this to access Sprites from the screen.
    /// </summary>
    #region XML Docs
    /// <summary>
    /// The list of sprites that are in the Sprite Editor Scene (.scnx) belonging to the Screen.
    /// </summary>
    public SpriteList SpriteList
    {
      get { return mSprites; }
    }
    #endregion

    #region XML Docs
    /// <summary>
    /// List of sprite Frames that belong to this Screen
    /// </summary>
    #endregion
    public FlatRedBall.Math.PositionedObjectList<SpriteFrame> SpriteFrameList
    {
      get { return mSpriteFrames; }
    }

    #region XML Docs
    /// <summary>
    /// The list of axis aligned rectangles who belong to this Screen
    /// </summary>
    #endregion
    public PositionedObjectList<AxisAlignedRectangle> AxisAlignedRectangleList
    {
      get { return mAxisAlignedRectangles; }
    }

    #region XML Docs
    /// <summary>
    /// The list of positioned sounds belonging to this Screen. 
    /// </summary>
    #endregion
    public PositionedObjectList<PositionedSound> SoundList
    {
      get { return mPositionedSounds; }
    }

    public PositionedModelList ModelList
    {
      get { return mPositionedModels; }
    }

    /// <summary>
    /// The list of IDrawableBatches that belong to this Screen.
    /// </summary>
    public List<IDrawableBatch> DrawableBatchList
    {
      get { return mDrawableBatches; }
    }

    /// <summary>
    /// The SceneClass that is loaded by this Screen.
    /// </summary>
    public Scene LastLoadedScene
    {
      get { return mLastLoadedScene; }
    }

    #region XML Docs
    /// <summary>
    /// <para>Emitters that are within this list are taken care of by the engine, such as</para>
    /// <para> updating and removing emitters from the list that have expired.</para>
    /// <para>Use this emittre list to emit system wide particles such as emitters that are</para>
    /// <para> independent of a screen, such as emitters that were loaded from a SceneClass</para>
    /// <para> and are not stored in a screen.</para>
    /// </summary>
    #endregion
    public EmitterList ToAddEmitterList
    {
      get { return mAddedEmitter; }
    }

    /// <summary>
    /// The master list of emitters for this screen.
    /// </summary>
    public EmitterList EmitterList
    {
      get { return mEmitter; }
    }

    public Layer Layer
    {
      get { return mLayer; }
    }

    #region XML Docs
    /// <summary>
    /// Determines whether sprite (from attached SpriteGrids) mangement occurs.
    /// </summary>
    /// <remarks>
    /// SpriteGrid management involves creating/removing new Sprites. This is
    /// used to allow internal physics engine objects to drive tile animations.
    /// The system is only used for a few games, so it's disabled by default.
    /// </remarks>
    #endregion
    public bool ManageSpriteGrids
    {
      get { return mManageSpriteGrids; }
      set { mManageSpriteGrids = value; }
    }

    public bool UnLoadContentWhenDestroy
    {
      get { return mUnloadContentWhenDestroy; }
      set { mUnloadContentWhenDestroy = value; }
    }

    public string NextScreen
    {
      get { return mNextScreen; }
      set { mNextScreen = value; }
    }

    public Screen NextScreenInstance
    {
      get { return _nextScreen; }
    }

    public object[] NextScreenArgs
    {
      get { return mNextScreenArgs; }
      set { mNextScreenArgs = value; }
    }


    /// <summary>
    /// Whether Fixed Time Step sets the game to a fixed 30 and 60 fps, respectively. On Xbox set to false to have a 
    /// game which can vary its fps, possibly thereby achieving higher fps. PC/CE platforms ignore false and always
    /// use the 30 and 60 effective values. Set this to true if you are including state fields that use hash functions   
    /// (Entity.GetHashCode) to determine parameters of the game,   
    /// </summary>
    #region XML Docs
    /// <summary>
    /// Whether to turn fixed time steps off during the load - which causes content to be loaded faster on the 360.
    /// </summary>
    /// <remarks>
    /// This does not affect the operation of the SpriteEditorScreen, but when building the full game the Screen will
    /// attempt to turn off fixed time steps during Screen loading. This causes load times to be faster on the 360, but
    /// can have adverse affects with some logic. Therefore it is recommended that you try the game with and without
    /// this setting during Screen loads.
    /// </remarks>
    #endregion
    public bool TurnOffFixedFrameRateDuringLoading
    {
      get { return mTurnOffFixedFrameRateDuringLoading; }
      set { mTurnOffFixedFrameRateDuringLoading = value; }
    }
    protected bool mTurnOffFixedFrameRateDuringLoading;

    #endregion

    #region Methods

    public Screen(string scnFileName, string contentManagerName)
    {
      mContentManagerName = contentManagerName;
      mManageSpriteGrids = true;
      this.IsActivityFinished = false;
      
      mSprites = new SpriteList();
      mSpriteGrids = new List<SpriteGrid>();
      mSpriteFrames = new PositionedObjectList<SpriteFrame>();
      mTexts = new PositionedObjectList<FlatRedBall.Graphics.Text>();
      mPolygons = new PositionedObjectList<Polygon>();
      mAxisAlignedRectangles = new PositionedObjectList<AxisAlignedRectangle>();
      mCircles = new PositionedObjectList<Circle>();
      mPositionedModels = new PositionedModelList();
      mPositionedSounds = new PositionedObjectList<PositionedSound>();
      mEmitter = new EmitterList();
      mAddedEmitter = new EmitterList();
      mPopups = new System.Collections.Generic.List<Screen>();
      mLayers = new List<Layer>();
      mDrawableBatches = new List<IDrawableBatch>();

      mLayer = ScreenManager.NextScreenLayer;
    }

    public virtual void Activity()
    {
      if (mManageSpriteGrids)
      {
        foreach (SpriteGrid spriteGrid in mSpriteGrids)
        {
          spriteGrid.Manage();
        }
      }

      // Iterate backwards so RemoveAt(i) never skips a popup. A popup loaded here is appended past
      // index i, so it first runs next frame.
      for (int i = mPopups.Count - 1; i > -1; i--)
      {
        mPopups[i].Activity();

        if (mPopups[i].IsActivityFinished)
        {
          string tempNextScreen = mPopups[i].NextScreen;
          mPopups[i].Destroy();
          mPopups.RemoveAt(i);

          // A finished popup with a null or empty NextScreen closes with no follow-up popup;
          // otherwise its successor goes on the shared layer (useNewLayer false).
          if (tempNextScreen != string.Empty && tempNextScreen != null)
            LoadPopup(tempNextScreen, false);
        }
      }
      // Emitters queued in ToAddEmitterList are moved into the master list before emitting, so
      // mEmitter is not added to while TimedEmit runs over it.
      foreach (Emitter emitter in mAddedEmitter)
      {
        mEmitter.Add(emitter);
      }
      mAddedEmitter.Clear();
      for (int i = 0; i < mEmitter.Count; i++)
      {
        Emitter emitter = mEmitter[i];
        emitter.TimedEmit();      
      }
      
      #region 起/淡關閉電梯背景音樂
      // SetBGMusic starts at MaxBMGVolume / 400, and this drops the same amount per second, so a
      // fade always takes about one second. With MaxBMGVolume 200, volume goes from 0.5 down by
      // 0.5 per second, about 0.0083 per frame at 60 fps.
      if (_fadingOffMusic)
      {
        MediaPlayer.Volume -= TimeManager.SecondDifference * 1.0F * GameSetting.MaxBMGVolume / 400f;
        // Once volume reaches zero, the fade flag is cleared and playback stops, so a later
        // SetBGMusic starts from a stopped player.
        if (MediaPlayer.Volume <= 0.0)
        {
          _fadingOffMusic = false;
          MediaPlayer.Stop();
        }
      }
      #endregion
    }

    /// <summary>
    /// Teardown order: scene and popups first, then every engine object this screen tracks, and
    /// only then the content manager and layers those objects used.
    /// </summary>
    public virtual void Destroy()
    {
      if (mLastLoadedScene != null)
        mLastLoadedScene.Clear();

      foreach (Screen popup in mPopups)
      {
        popup.Destroy();
      }

      SpriteManager.RemoveSpriteList(mSprites);
      // No screen is passed, so every particle sprite in the SpriteManager is removed, not only
      // those from this screen's emitters.
      SpriteManager.RemoveAllParticleSprites();

      foreach (SpriteGrid spriteGrid in mSpriteGrids)
      {
        spriteGrid.Destroy();
      }

      mSpriteGrids.Clear();

      // Each while loop ends only if the remove call also takes the object out of this list; a
      // call that leaves it in place would loop forever.
      while (mSpriteFrames.Count != 0)
        SpriteManager.RemoveSpriteFrame(mSpriteFrames[0]);

      TextManager.RemoveText(mTexts);

      while (mPolygons.Count != 0)
        ShapeManager.Remove(mPolygons[0]);

      while (mAxisAlignedRectangles.Count != 0)
        ShapeManager.Remove(mAxisAlignedRectangles[0]);

      while (mCircles.Count != 0)
        ShapeManager.Remove(mCircles[0]);

      while (mPositionedModels.Count != 0)
        ModelManager.RemoveModel(mPositionedModels[0]);

      while (mEmitter.Count != 0)
        SpriteManager.RemoveEmitter(mEmitter[0]);

      while (mPositionedSounds.Count != 0)
      {
        // Sounds are stopped before removal so none keeps playing after the screen is gone.
        mPositionedSounds[0].Stop();
        AudioManager.RemovePositionedSound(mPositionedSounds[0]);
      }

      // Leave this off when another screen still uses the same content manager, or its assets are
      // unloaded under it.
      if (mUnloadContentWhenDestroy)
        FlatRedBallServices.Unload(mContentManagerName);


      if (mLayer != null)
      {
        SpriteManager.RemoveLayer(mLayer);
      }

      for (int i = 0; i < mLayers.Count; i++)
      {
        SpriteManager.RemoveLayer(mLayers[i]);
      }

      for (int i = 0; i < mDrawableBatches.Count; i++)
      {
        SpriteManager.RemoveDrawableBatch(mDrawableBatches[i]);
      }

      // Music always stops here, even if a fade is still running; the next screen must call
      // SetBGMusic to have music.
      MediaPlayer.Stop();

      _nextScreen = null;
      

    }

    #region XML Docs
    /// <summary>
    /// Loads a SpriteEditorScene and returns it.
    /// </summary>
    /// <param name="loader">Loader of the Scene file (.scnx).</param>
    /// <returns>A loaded Scene instance.</returns>
    #endregion
    public Scene LoadScene(SpriteEditorSceneLoader loader)
    {
      // The scene loads into this screen's content manager, so Destroy's Unload frees it.
      mLastLoadedScene = loader.GetScene(mContentManagerName);

      return mLastLoadedScene;
    }

    /// <summary>
    /// Does nothing until LoadScene has run. Objects already in the lists are added to managers
    /// first, and the scene's own objects are appended afterwards. AddToManagers registers the
    /// scene's objects, so they are not added twice.
    /// </summary>
    public void AddLoadedSceneToEngine(Layer layer)
    {
      if (mLastLoadedScene != null)
      {
        foreach (PositionedModel modelInstance in mPositionedModels)
        {
          ModelManager.AddModel(modelInstance);
        }

        foreach (IDrawableBatch drawableBatch in mDrawableBatches)
        {
          SpriteManager.AddDrawableBatch(drawableBatch);
        }

        foreach (Sprite sprite in mSprites)
        {
          SpriteManager.AddSprite(sprite);
        }

        foreach (PositionedSound instance in mPositionedSounds)
        {
          instance.Play();
        }

        mLastLoadedScene.AddToManagers(layer);

        // Copying the scene's objects into the screen lists lets Destroy and Shift reach them.
        mSprites.AddRange(mLastLoadedScene.Sprites);

        mSpriteGrids.AddRange(mLastLoadedScene.SpriteGrids);
        mSpriteFrames.AddRange(mLastLoadedScene.SpriteFrames);
        mPositionedModels.AddRange(mLastLoadedScene.PositionedModels);
        mTexts.AddRange(mLastLoadedScene.Texts);

        // Sorting happens once, after every scene sprite is in the manager.
        SpriteManager.SortTexturesSecondary();
      }
    }

    #region XML Docs
    /// <summary>
    /// Loads a .shcx file used by the collision engine and adds all polygons in the file to this screen.
    /// </summary>
    /// <param name="name">Name of the .shcx file to load. Do not include the file extension.</param>
    /// <param name="addToShapeManager">Whether to add the loaded polygons to the ShapeManager. Typically you would not need to pass "yes" because the Screen class already calls ShapeManager.Activity and Destroy on the polygons.</param>
    /// <param name="makeVisible">Whether the loaded polygons should be made visible. Typically used in debugging.</param>
    #endregion
    public PositionedObjectList<AxisAlignedRectangle> LoadPolygonList(string name, bool addToShapeManager, bool makeVisible)
    {
      ShapeCollection temp;

      temp = ShapeCollectionSave.FromFile(name).ToShapeCollection();

      // The tracked rectangle list is replaced, not appended to. Destroy and Shift then cover only
      // the rectangles from this file.
      this.mAxisAlignedRectangles = temp.AxisAlignedRectangles;

      FlatRedBallServices.Unload(temp, mContentManagerName);


      // When false, the rectangles are kept on the screen but not handed to the ShapeManager.
      if (addToShapeManager)
      {
        ShapeManager.AddAxisAlignedRectangleList(mAxisAlignedRectangles);
      }

      foreach (AxisAlignedRectangle rectangle in mAxisAlignedRectangles)
      {
        rectangle.Visible = makeVisible;
      }

      return mAxisAlignedRectangles;
    }

    public void LoadEmitterList(EmitterListLoader loader)
    {
      this.mEmitter.AddRange(loader.GetEmitterList(this.mContentManagerName));
    }

    #region XML Docs
    /// <summary>
    /// Causes whatever screen is created next to replace this screen.
    /// </summary>
    /// <param name="screenClass">The name of the screen to create.</param>
    #endregion
    public void MoveToScreen(string screenClass)
    {
      // Only flags the switch; the screen keeps running until its owner sees IsActivityFinished.
      this.IsActivityFinished = true;
      this.NextScreen = screenClass;
    }

    #region Shift

    public void Shift(float x, float y, float z)
    {
      mSprites.Shift(x, y, z);

      foreach (SpriteGrid spriteGrid in mSpriteGrids)
      {
        spriteGrid.Shift(x, y, z);
      }

      mSpriteFrames.Shift(x, y, z);
      mTexts.Shift(x, y, z);

      mPolygons.Shift(x, y, z);
      mAxisAlignedRectangles.Shift(x, y, z);
      mCircles.Shift(x, y, z);
    }

    #endregion

    #region 起/淡關閉電梯背景音樂
    public void FadeOffMusic()
    {
      _fadingOffMusic = true; // 淡關閉電梯背景音樂
    }
    #endregion
    #region 背景音樂
    public void SetBGMusic(string soundName)
    {
      if (AudioManager.IsInitialized)
      {
        try
        {
          // Repeat is set before Play so the track loops from its first playback.
          MediaPlayer.IsRepeating = true;
          _bgMusic = SoundLibrary.GetMusic(soundName);
          if (_bgMusic != null)
            MediaPlayer.Play(_bgMusic);

          // Volume maps MaxBMGVolume onto 0..1 by dividing by 400; 400 gives full volume. It is
          // set even when no song was found.
          MediaPlayer.Volume = (GameSetting.MaxBMGVolume / 400F);

          // Starting new music cancels any fade still in progress, so it is not faded out at once.
          _fadingOffMusic = false; // 起/淡關閉電梯背景音樂 設定 false
        }
        catch
        {
          // Any playback failure is appended, with a timestamp, to ARES\error.log under the user's
          // Personal folder. The folder is created if missing.
          string msg = "Cannot find Window Media Player";

          var directories = new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)).GetDirectories("ARES");
          if (directories.Length == 0)
            directories = new[] { System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/ARES") };
          var files = directories[0].GetFiles("error.log");

          StreamWriter file = new StreamWriter(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/ARES/error.log", true);
          file.WriteLine(msg);
          file.WriteLine(System.DateTime.Now.ToString());
          file.WriteLine();
          file.Close();
        }
      }
    }
    #endregion

    protected Screen LoadPopup(string popupToLoad, Layer layerToLoadPopupOn)
    {
      // Popups added here are run by Activity and destroyed with this screen.
      Screen popup = ScreenManager.LoadScreen(popupToLoad, layerToLoadPopupOn);
      mPopups.Add(popup);

      return popup;
    }

    protected Screen LoadPopup(string popupToLoad, bool useNewLayer)
    {
      Screen popup = ScreenManager.LoadScreen(popupToLoad, useNewLayer);
      mPopups.Add(popup);

      return popup;
    }

    public void EventStageClear(object sender, params object[] args)
    {
      ScoreUI.GetInstance().Show();
    }

    /// <summary>
    /// Expected args: [0] Vector3 checkpoint position, [1] Rectangle room, [2] and [3] bool
    /// left/right wall, [4] float player Z offset, [5] bool facing left. An optional [6] string may
    /// be "LightOut" or "CriticalDamaged". Wrong types throw InvalidCastException.
    /// </summary>
    public void EventCheckPointReach(object sender, params object[] args)
    {
      // Reaching the checkpoint already stored saves nothing and shows no UI.
      if (GameSetting.LastCheckPoint != (Vector3)args[0])
      {
        GameSetting.LastCheckPoint = (Vector3)args[0];
        GameSetting.CheckPointRoom = (Rectangle)args[1];
        GameSetting.CheckPointRoomCreateLeftWall = (bool)args[2];
        GameSetting.CheckPointRoomCreateRightWall = (bool)args[3];
        GameSetting.CheckPointPlayerZOffset = (float)args[4];
        // Both state flags are reset before the optional argument, so one checkpoint's state never
        // carries over to the next.
        GameSetting.CheckPointLightOut = false;
        GameSetting.CheckPointCriticalDamaged = false;
        GameSetting.CheckPointPlayerFaceLeft = (bool)args[5];

        if (args.Length > 6)
        {
          if ((string)args[6] == "LightOut")
            GameSetting.CheckPointLightOut = true;
          else if ((string)args[6] == "CriticalDamaged")
            GameSetting.CheckPointCriticalDamaged = true;
        }

        // Inventory is snapshotted before the profile is written, so the saved profile includes
        // it.
        Inventory.GetInstance().SaveCheckPoint();
        ProfileManager.SaveProfile(GameSetting.CurrentProfile);
        CheckPointUI.GetInstance().Show();
      }
    }

    /// <summary>
    /// args[0] must be the key of a CrushingWall in LevelObjectList. Any other object type makes
    /// the cast null and the call throws.
    /// </summary>
    public void EventInvokeCrushingWall(object sender, params object[] args)
    {
      ((BulletCollisionProcesser.GetInstance().LevelObjectList[(string)args[0]] as CrushingWall)).Invoke();
    }

    #endregion
  }
  #endregion
}

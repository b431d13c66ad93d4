/*
 * Spawns and recycles enemies as a registered process. Loading a level fills two spawn tables
 * keyed by a packed integer position and loads each enemy type's prototype, pooling the rig it
 * returns. CreateEnemy clones a prototype, gives it a pooled rig, and registers it with
 * ProcessManager and BulletCollisionProcesser. In Normal mode, each Update scans an 8-unit grid
 * just past the camera edge in the player's move direction and creates any entry not yet alive; it
 * also fires touch spawns the player stands on. In Ambush mode, Update hands control to
 * EnemyAmbushSpawnControl until ReturnToNormalEnemySpawn is called.
 */
namespace Trashman.Character
{
    using System;
    using System.Collections.Generic;
    using Trashman.Animation;
    using Trashman.Collision;
    using Trashman.Common;
    using Trashman.Input;
    using Trashman.Level;
    using Trashman.UI;
    using Trashman.Xml;
    using Microsoft.Xna.Framework;
    using FlatRedBall;
    using FlatRedBall.Input;
    using FlatRedBall.Graphics;
    using FlatRedBall.IO;
    using FlatRedBall.ManagedSpriteGroups;
    using Math = System.Math;
    using X10.FRB;


    public class EnemyFactory : IProcessable
    {
        /// <summary>
        /// Normal runs the edge scans and touch spawns in Update. Ambush forwards to
        /// EnemyAmbushSpawnControl. None makes Update spawn nothing.
        /// </summary>
        public enum EnemySpawnAreaType
        {
            Normal,
            Ambush,
            None
        }

        /// <summary>
        /// Prototypes keyed by type name. They are cloned for each spawn and never handed out
        /// themselves.
        /// </summary>
        Dictionary<string, Enemy> _enemyDictionary;
        Dictionary<string, Animator> _animatorDictionary;
        /// <summary>
        /// Key is (int)X * 10000 + (int)Y. For example, (1072, 64) gives 10720064, and Update
        /// recovers X by key / 10000 and Y by key % 10000. Decoding holds only while Y stays in
        /// 0..9999.
        /// </summary>
        Dictionary<int, EnemySpawnDescription> _enemySpawnList;
        /// <summary>
        /// Spawns that trigger when the player reaches the point, keyed the same way as
        /// _enemySpawnList.
        /// </summary>
        Dictionary<int, EnemySpawnDescription> _playerTouchEnemySpawnList;

        /// <summary>
        /// Reusable rigs queued by rig Name. GetNewEnemy looks up every Turret variant under the
        /// single key "Turret".
        /// </summary>
        Dictionary<string, Queue<SpriteRig>> _unusedEnemyPool;

        int _processID;
        ProcessStatus _status;

        EnemySpawnAreaType _currentAreaType;

#region singleton

        /// <summary>
        /// Created lazily by the first GetInstance call and shared by every caller afterward.
        /// </summary>
        static EnemyFactory _instance;
        private EnemyFactory()
        {
            _enemyDictionary = new Dictionary<string, Enemy>();
            _enemySpawnList = new Dictionary<int, EnemySpawnDescription>();
            _playerTouchEnemySpawnList = new Dictionary<int, EnemySpawnDescription>();

            _currentAreaType = EnemySpawnAreaType.Normal;
            _unusedEnemyPool = new Dictionary<string, Queue<SpriteRig>>();
        }

        public static EnemyFactory GetInstance()
        {
            if(_instance == null)
            {
                _instance = new EnemyFactory();
            }
            return _instance;
        }

#endregion

        /// <summary>
        /// Counts loaded prototype types, not living enemies.
        /// </summary>
        public int Count { get { return _enemyDictionary.Count; } }

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        public EnemySpawnAreaType SpawnType 
        {
            get { return _currentAreaType; }
            set { _currentAreaType = value; }
        }

        /// <summary>
        /// Resets velocity, rotation and Z inversion and detaches the root, so a rig taken from the
        /// pool starts clean. Rigs with a null Name are ignored, because the name is the pool key.
        /// </summary>
        public void StoreEnemyRig(SpriteRig enemyRig)
        {
            if(enemyRig != null && enemyRig.Name != null)
            {
                string enemyName = enemyRig.Name;
                enemyRig.Root.Velocity = Vector3.Zero;
                enemyRig.Root.RotationMatrix = Matrix.Identity;
                enemyRig.InvertZ = false;
                enemyRig.Root.Detach();

                if (!_unusedEnemyPool.ContainsKey(enemyName))
                {
                    _unusedEnemyPool[enemyName] = new Queue<SpriteRig>();
                }
                _unusedEnemyPool[enemyName].Enqueue(enemyRig);
            }
        }

        /// <summary>
        /// Fills the pool ahead of time by cloning the rig at the front of the queue amountToClone
        /// times. Types with no pool entry are skipped. An existing but empty queue makes Peek
        /// throw.
        /// </summary>
        public void PreCloneEnemy(string enemyType, int amountToClone)
        {
            if(_unusedEnemyPool.ContainsKey(enemyType))
            {
                SpriteRig spriteRig = _unusedEnemyPool[enemyType].Peek();
                for(int i=0; i<amountToClone; i++)
                {
                    _unusedEnemyPool[enemyType].Enqueue(spriteRig.Clone());
                }
            }
        }

        public void AddEnemySpawn(Vector2 spawnPosition, EnemySpawnDescription spawnDescription)
        {
            // The int cast binds before the multiply. Two spawns that truncate to the same point
            // make Dictionary.Add throw. Each type's prototype is loaded only once.
            _enemySpawnList.Add((int)spawnPosition.X * 10000 + (int)spawnPosition.Y, spawnDescription);
            if(!_enemyDictionary.ContainsKey(spawnDescription.Type))
            {
                LoadEnemy(spawnDescription.Type);
            }
        }
        
        public void AddPlayerTouchEnemySpawn(Vector2 spawnPosition, EnemySpawnDescription spawnDescription)
        {
            _playerTouchEnemySpawnList.Add((int)spawnPosition.X * 10000 + (int)spawnPosition.Y, spawnDescription);
            // Clears JustDead so the first time the player touches this spawn, it can fire.
            spawnDescription.JustDead = false;
            if(!_enemyDictionary.ContainsKey(spawnDescription.Type))
            {
                LoadEnemy(spawnDescription.Type);
            }
        }

        public void LoadEnemySpawnList(string filename)
        {
            // Clears the pool, prototypes and both spawn tables first, so each load replaces the
            // previous level's enemies.
            Clear();
            EnemySpawnSaveList spawnSaveList = (EnemySpawnSaveList)FileManager.XmlDeserialize(Helper.GetXmlSerializer(typeof(EnemySpawnSaveList)), filename);
            foreach (EnemySpawnSave spawnSave in spawnSaveList.EnemySpawnSaves)
            {
                Vector2 spawnPosition = new Vector2(spawnSave.X, spawnSave.Y);
                // Parsing is case-sensitive and throws on a name that is not a Direction member.
                Direction enemyDirection = 
                    (Direction)System.Enum.Parse(typeof(Direction), spawnSave.Direction, false);
                EnemySpawnDescription description = new EnemySpawnDescription(spawnSave.Type, 
                    spawnSave.Position, spawnSave.Sight, spawnSave.PatrolRange,enemyDirection);
                if(spawnSave.OnSpawnMove)
                {
                    description.HaveMoveTo = true;


                    // The Z of MoveTo carries the move time. CreateEnemy treats a time of 0 as
                    // moving at the enemy's own speed.
                    description.MoveToX = spawnSave.MoveTo.X;
                	description.MoveToY = spawnSave.MoveTo.Y;
                    description.MoveTime = spawnSave.MoveTo.Z;
                }

                description.SpawnOnce = spawnSave.SpawnOnce;
                
                if (spawnSave.PlayerTouchSpawn)
                {
                    AddPlayerTouchEnemySpawn(spawnPosition, description);
                }
                else
                {
                    AddEnemySpawn(spawnPosition, description);
                }
            }
        }

        public void LoadEnemy(string enemyType)
        {
            // The type must resolve from this namespace-qualified name. Otherwise the null type
            // makes CreateInstance throw.
            Type type = Type.GetType("Trashman.Character." + enemyType);

            Enemy enemyPrototype = Activator.CreateInstance(type) as Enemy;
            // LoadPrototype is called by reflection with no arguments. If it returns a SpriteRig,
            // that rig seeds the pool under its own Name.
            object prototypeFromCe = type.GetMethod("LoadPrototype").Invoke(enemyPrototype, null);
            if(prototypeFromCe != null)
            {
                StoreEnemyRig(prototypeFromCe as SpriteRig);
            }

            // The rig is pooled even when the prototype already exists, so repeated calls add more
            // rigs but only one prototype.
            if(!_enemyDictionary.ContainsKey(enemyType))
            {
                _enemyDictionary.Add(enemyType, enemyPrototype);
            }
        }

        private Enemy GetNewEnemy(string enemyType)
        {
            // Throws KeyNotFoundException if the type was never loaded through LoadEnemy.
            Enemy enemy = _enemyDictionary[enemyType].Clone() as Enemy;

            if(enemyType.StartsWith("Turret"))
            {
                enemyType = "Turret";
            }
            // If no rig is pooled, the enemy keeps whatever rig its Clone produced.
            if(_unusedEnemyPool.ContainsKey(enemyType))
            {
                if(_unusedEnemyPool[enemyType].Count > 0)
                {
                    enemy.SpriteRig = _unusedEnemyPool[enemyType].Dequeue();
                }
            }
            return enemy;

        }

        private Animator GetNewAnimator(string animatorType)
        {
            return AnimatorFactory.GetNewAnimator(animatorType);
        }

        public Enemy CreateEnemy(EnemySpawnDescription spawnDescription, Direction faceDirection)
        {
            // The spawn description is attached before Init and the enemy is registered before
            // positioning, which keeps the same order as the other CreateEnemy overloads.
            Enemy enemy = GetNewEnemy(spawnDescription.Type);

            enemy.SpawnDescription = spawnDescription;

            enemy.Init();

            ProcessManager.AddProcess(enemy);
            enemy.RootSprite.Position = spawnDescription.Position;
            // Marks the entry as alive, which is what stops Update from spawning it again while
            // this enemy exists.
            spawnDescription.IsAlive = true;
            // A RotationDirection of None means the caller's facing applies. Update passes a
            // facing that points toward the player.
            enemy.Face(
                spawnDescription.RotationDirection == Direction.None ?
                faceDirection :
                spawnDescription.RotationDirection);

            BulletCollisionProcesser.GetInstance().AddEnemy(enemy);

            if (spawnDescription.HaveMoveTo)
            {
                // A zero time derives duration from speed. For example, a start at (100,50,0) with
                // target (160,130) is a distance of 100; with MoveSpeed 50 the move lasts 2. The
                // target Z is 0, so a nonzero start Z adds to the distance.
                if (spawnDescription.MoveTime == 0)
                {
                    enemy.Animate(new MoveTo(
                        spawnDescription.MoveToX, spawnDescription.MoveToY,
                        0f,
                        (new Vector3(spawnDescription.MoveToX, spawnDescription.MoveToY, 0) - spawnDescription.Position).Length() / enemy.MoveSpeed));
                }
                else
                {
                    enemy.Animate(new MoveTo(
                        spawnDescription.MoveToX, spawnDescription.MoveToY, 0f, spawnDescription.MoveTime));
                    // Scales the rig animation by natural travel time over the given time. With
                    // distance 100, MoveSpeed 50 and MoveTime 4, the speed becomes 100/50/4 = 0.5.
                    enemy.SpriteRig.AnimationSpeed = (new Vector3(spawnDescription.MoveToX, spawnDescription.MoveToY, 0) - spawnDescription.Position).Length() / enemy.MoveSpeed / spawnDescription.MoveTime;
                }
                // Overrides the earlier facing so the enemy looks toward its move target.
                enemy.Face(spawnDescription.MoveToX < spawnDescription.Position.X ? Direction.Left : Direction.Right);
            }

            return enemy;
        }
#region CreateEnemy
	/// <summary>
	/// Builds an enemy with no spawn description. It is added to bullet collision only when
	/// addToCombat is true, and its IsAlive flag is never touched.
	/// </summary>
	public Enemy CreateEnemy(string enemyType, ref Vector3 position, Direction faceDirection, bool addToCombat)
	{
            Enemy enemy = GetNewEnemy(enemyType);
            enemy.Init();

            ProcessManager.AddProcess(enemy);
            enemy.RootSprite.Position = position;
            enemy.Face(faceDirection);

            if(addToCombat)
            {
                BulletCollisionProcesser.GetInstance().AddEnemy(enemy);
            }
            return enemy;
	}

        /// <summary>
        /// Forwards to the ref overload by passing its own by-value copy of position.
        /// </summary>
        [System.Obsolete("use ref version instead")]
        public Enemy CreateEnemy(string enemyType, Vector3 position, Direction faceDirection, bool addToCombat)
        {
            return CreateEnemy(enemyType, ref position, faceDirection, addToCombat);
        }

	/// <summary>
	/// Like the addToCombat overload but always adds the enemy to bullet collision.
	/// </summary>
	public Enemy CreateEnemy(string enemyType, ref Vector3 position, Direction faceDirection)
	{
            Enemy enemy = GetNewEnemy(enemyType);
            enemy.Init();

            ProcessManager.AddProcess(enemy);
            enemy.RootSprite.Position = position;
            enemy.Face(faceDirection);
            BulletCollisionProcesser.GetInstance().AddEnemy(enemy);
            return enemy;
	}

        [System.Obsolete("use ref version instead")]
        public Enemy CreateEnemy(string enemyType, Vector3 position, Direction faceDirection)
        {
            return CreateEnemy(enemyType, ref position, faceDirection);
        }

	public Enemy CreateEnemy(string enemyType, ref Vector3 position, Direction faceDirection, string spawnAnimatorType)
	{
            Enemy enemy = GetNewEnemy(enemyType);
            enemy.Init();

            ProcessManager.AddProcess(enemy);
            // The spawn animator starts before the position and facing are set.
            enemy.Animate(spawnAnimatorType);
            enemy.RootSprite.Position = position;
            enemy.Face(faceDirection);
            BulletCollisionProcesser.GetInstance().AddEnemy(enemy);
            return enemy;
	}

        [System.Obsolete("use ref version instead")]
        public Enemy CreateEnemy(string enemyType, Vector3 position, Direction faceDirection, string spawnAnimatorType)
        {
            return CreateEnemy(enemyType, ref position, faceDirection, spawnAnimatorType);
        }

#endregion

        /// <summary>
        /// Pooled rigs are only dropped from the queues here, not detached or removed from anything
        /// else.
        /// </summary>
        public void Clear()
        {
            _unusedEnemyPool.Clear();

            _enemyDictionary.Clear();
            _enemySpawnList.Clear();
            _playerTouchEnemySpawnList.Clear();
        }

        /// <summary>
        /// Each registration returns spawning to Normal mode.
        /// </summary>
        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.Active;
            _currentAreaType = EnemySpawnAreaType.Normal;
        }

        public void OnPause()
        {
            _status = ProcessStatus.Paused;
        }

        public void OnResume()
        {
            _status = ProcessStatus.Active;
        }

        public void OnRemove()
        {
            _status = ProcessStatus.Removed;
        }

        public void Update()
        {
            // All spawn checks below read GameSetting.CurrentPlayer and the cameras, so Update
            // relies on both being set.
            switch(_currentAreaType)
            {
                case EnemySpawnAreaType.Normal:
                    int searchX = 0;
                    // Four separate switches are used so that a diagonal direction runs both a
                    // horizontal and a vertical scan in the same frame.
                    switch (GameSetting.CurrentPlayer.MoveDirection)
                    {
                        case Direction.Right:
                        case Direction.DownRight:
                        case Direction.UpRight:
                            // The scan snaps to the 8-unit grid just past the right edge. With an
                            // edge of 300.4: floor is 300, 300 % 8 = 4, so searchX is 300 + 56 − 4
                            // = 352. The bound ceil(356.4) = 357 means only column 352 is checked.
                            searchX = (int)Math.Floor(GameSetting.ActiveCamera.X + GameSetting.ActiveCamera.XViewVolume);
                            searchX = searchX + 56 - searchX % 8;
                            for (int i = searchX; i < (int)Math.Ceiling(SpriteManager.Camera.X + GameSetting.ActiveCamera.XViewVolume + 56f); i += 8)
                            {
                                foreach (int key in _enemySpawnList.Keys)
                                {
                                    // A match needs X exactly on the scanned column and Y within
                                    // the view height plus 48, so only grid-aligned spawn X values
                                    // are ever reached.
                                    if (key / 10000 == i && key % 10000 <= SpriteManager.Camera.Y + GameSetting.ActiveCamera.YViewVolume + 48f
                                        && key % 10000 >= SpriteManager.Camera.Y - GameSetting.ActiveCamera.YViewVolume - 48f
                                        && !_enemySpawnList[key].IsAlive)
                                    {
                                        // Enemies entering from the right face Left, toward the
                                        // player.
                                        CreateEnemy(_enemySpawnList[key], Direction.Left);
                                    }
                                }
                            }

                            break;
                    }
                    switch (GameSetting.CurrentPlayer.MoveDirection)
                    {
                        case Direction.Left:
                        case Direction.DownLeft:
                        case Direction.UpLeft:
                            // With a left edge of 99.6: ceil is 100, 100 % 8 = 4, so searchX is
                            // 100 − 48 − 4 = 48. The bound floor(43.6) = 43 checks only column 48.
                            searchX = (int)Math.Ceiling(GameSetting.ActiveCamera.X - GameSetting.ActiveCamera.XViewVolume);
                            // The return leaves Update entirely, so the vertical scans and touch
                            // spawns are also skipped for this frame.
                            if (searchX < 32) return;   //小於32會超出地圖
                            searchX = searchX - 48 - searchX % 8;
                            for (int i = searchX; i > (int)Math.Floor(SpriteManager.Camera.X - GameSetting.ActiveCamera.XViewVolume - 56f); i -= 8)
                            {
                                foreach (int key in _enemySpawnList.Keys)
                                {
                                    if (key / 10000 == i && key % 10000 <= SpriteManager.Camera.Y + GameSetting.ActiveCamera.YViewVolume + 48f
                                        && key % 10000 >= SpriteManager.Camera.Y - GameSetting.ActiveCamera.YViewVolume - 48f
                                        && !_enemySpawnList[key].IsAlive)
                                    {
                                        CreateEnemy(_enemySpawnList[key], Direction.Right);
                                    }
                                }
                            }
                            break;
                    }


                    switch (GameSetting.CurrentPlayer.MoveDirection)
                    {
                        case Direction.UpLeft:
                        case Direction.UpRight:
                            int searchY = 0;
                            // The vertical scan uses the same grid snap as the horizontal one,
                            // with rows in place of columns.
                            searchY = (int)Math.Floor(GameSetting.ActiveCamera.Y + GameSetting.ActiveCamera.YViewVolume);
                            searchY = searchY + 56 - searchY % 8;
                            for (int i = searchY; i < (int)Math.Ceiling(SpriteManager.Camera.Y + GameSetting.ActiveCamera.YViewVolume + 56f); i += 8)
                            {
                                foreach (int key in _enemySpawnList.Keys)
                                {
                                    if (key % 10000 == i && key / 10000 <= SpriteManager.Camera.X + GameSetting.ActiveCamera.XViewVolume + 48f
                                        && key / 10000 >= SpriteManager.Camera.X - GameSetting.ActiveCamera.XViewVolume - 48f
                                        && !_enemySpawnList[key].IsAlive)
                                    {
                                        // Enemies at or left of the player face Right, and the
                                        // rest face Left, so each faces the player.
                                        if (key / 10000 <= GameSetting.CurrentPlayer.RootSprite.Position.X)
                                        {
                                            CreateEnemy(_enemySpawnList[key], Direction.Right);
                                        }
                                        else
                                        {
                                            CreateEnemy(_enemySpawnList[key], Direction.Left);
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    switch (GameSetting.CurrentPlayer.MoveDirection)
                    {
                        case Direction.DownLeft:
                        case Direction.DownRight:
                            int searchY = 0;
                            searchY = (int)Math.Ceiling(GameSetting.ActiveCamera.Y - GameSetting.ActiveCamera.YViewVolume);
                            // As with the left scan, the return ends the whole Update for this
                            // frame.
                            if (searchY < 32) return;
                            searchY = searchY - 48 - searchY % 8;
                            for (int i = searchY; i > (int)Math.Floor(SpriteManager.Camera.Y - GameSetting.ActiveCamera.YViewVolume - 56f); i -= 8)
                            {
                                foreach (int key in _enemySpawnList.Keys)
                                {
                                    if (key % 10000 == i && key / 10000 <= SpriteManager.Camera.X + GameSetting.ActiveCamera.XViewVolume
                                        && key / 10000 >= SpriteManager.Camera.X - GameSetting.ActiveCamera.XViewVolume
                                        && !_enemySpawnList[key].IsAlive)
                                    {
                                        if (key / 10000 <= GameSetting.CurrentPlayer.RootSprite.Position.X)
                                        {
                                            CreateEnemy(_enemySpawnList[key], Direction.Right);
                                        }
                                        else
                                        {
                                            CreateEnemy(_enemySpawnList[key], Direction.Left);
                                        }
                                    }
                                }
                            }
                            break;
                    }


                    // Touch spawns are checked every Normal frame, whatever the move direction.
                    foreach (int key in _playerTouchEnemySpawnList.Keys)
                    {
                        // JustDead is cleared only once the player is at least 80 units away on
                        // either axis, so a touch spawn cannot fire again until the player leaves
                        // and returns.
                        if (_playerTouchEnemySpawnList[key].JustDead)
                        {
                            if (Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.X - key / 10000) >= 80 ||
                                Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.Y - key % 10000) >= 80)
                            {
                                _playerTouchEnemySpawnList[key].JustDead = false;
                            }
                        }

                        // The spawn fires when the player is within 8 units on both axes and the
                        // entry is neither alive nor JustDead.
                        if (Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.X - key / 10000) <= 8 &&
                            Math.Abs(GameSetting.CurrentPlayer.RootSprite.Position.Y - key % 10000) <= 8
                            && !_playerTouchEnemySpawnList[key].IsAlive
                            && !_playerTouchEnemySpawnList[key].JustDead)
                        {
                            if (key / 10000 <= GameSetting.CurrentPlayer.RootSprite.Position.X)
                            {
                                CreateEnemy(_playerTouchEnemySpawnList[key], Direction.Right);
                            }
                            else
                            {
                                CreateEnemy(_playerTouchEnemySpawnList[key], Direction.Left);
                            }
                            // Set right after spawning to hold back a retrigger until the 80-unit
                            // condition clears it.
                            _playerTouchEnemySpawnList[key].JustDead = true;
                        }

                    }
                    break;
                case EnemySpawnAreaType.Ambush:
                    // Ambush spawning runs until ReturnToNormalEnemySpawn switches back.
                    EnemyAmbushSpawnControl.Update();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing, so no spawning happens while the process is paused.
        /// </summary>
        public void PausedUpdate()
        {
        }

        /// <summary>
        /// args is positional: a Vector3, an int, a List&lt;object&gt;, a bool, a string, a
        /// Vector3, then an int. Each is cast directly, so a wrong type throws
        /// InvalidCastException.
        /// </summary>
        public void StartAmbushEvent(object sender, params object[] args)
        {
            // On stage 5, the event is skipped once LV5UnlockedEvent[1] is set.
            if (LevelLoader.Instance.CurrentStageNumber == 5 &&
                GameSetting.LV5UnlockedEvent[1] == true)
                    return;
            // On stage 1, the trigger at X 1072 is skipped while the player has PrototypeSuit.
            if (LevelLoader.Instance.CurrentStageNumber == 1 &&
                ((Vector3)args[0]).X == 1072)
            {
                    if (GameSetting.CurrentPlayer.PrototypeSuit)
                        return;

            }

            // The mode is switched before the details are handed over, so the next Update runs the
            // ambush control.
            _currentAreaType = EnemySpawnAreaType.Ambush;
            EnemyAmbushSpawnControl.SetSpawnDetail((Vector3)args[0],
                (int)args[1],
                (List<object>)args[2],
                (bool)args[3],
                (string)args[4],
                (Vector3)args[5],
                (int)args[6]);
        }

        /// <summary>
        /// Resumes the edge scans and touch spawns on the next Update.
        /// </summary>
        public void ReturnToNormalEnemySpawn()
        {
            _currentAreaType = EnemySpawnAreaType.Normal;
        }
    }
}

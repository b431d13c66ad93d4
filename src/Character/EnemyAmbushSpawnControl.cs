/*
 * Runs a wave-based enemy ambush. SetSpawnDetail stores groups of enemy entries, with every
 * position shifted by a base position, plus a group count, the exit object and the reward kind.
 * Update is then called each frame: it loads groups in turn, spawns enemies over time and moves on
 * once a group is cleared. Each entry has a life (spawns from its own budget), seats (how many may
 * be alive at once) and a bundle (free seats needed before it spawns again), and the group's spare
 * life pays for extra spawns. All state is static, so the class holds one ambush at a time and
 * SetSpawnDetail must come before Update.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FlatRedBall;
using X10.FRB;

using Trashman.Common;
using Trashman.Level;
using Trashman.Cinematic;
using Trashman.Collision;
using Trashman.Items;
using Trashman.Animation;
using Trashman.Character;
using Trashman.ParticleEffects;

namespace Trashman.Character
{
    public static class EnemyAmbushSpawnControl
    {
        /// <summary>
        /// Per-entry spawn bookkeeping; a fresh copy is built each time its group is loaded, so a
        /// replayed group starts with full counts.
        /// </summary>
        class EnemyDescription
        {
            public string Name;
            /// <summary>
            /// Spawns left from this entry's own budget; once it reaches 0, spawns draw on the
            /// group's SpareLife instead.
            /// </summary>
            public long Life;
            /// <summary>
            /// Free slots for live enemies of this entry: it drops on spawn and is given back when
            /// that enemy is destroyed.
            /// </summary>
            public long Seat;
            /// <summary>
            /// Free seats that must be available before an entry that filled all its seats may
            /// spawn again.
            /// </summary>
            public long Bundle;
            public Vector3 SpawnPosition;
            public Direction FaceDirection;
            public Dictionary<string, object> EnterAnimatorDescription;
            /// <summary>
            /// False after the entry used up its seats, and true again once Seat reaches Bundle.
            /// </summary>
            public bool IsSelling;
            /// <summary>
            /// Spawn count used to spread spawns evenly across entries.
            /// </summary>
            public long TotalSpawn;
        }

        class GroupDescription
        {
            public Dictionary<string, object> NextGroupTriggerDescription;

            public string NextGroupTriggerName;
            
            /// <summary>
            /// Seconds to wait between spawns in this group.
            /// </summary>
            public float SpawnGap;
            
            /// <summary>
            /// Shared spawn budget used by any entry whose own Life is spent; the group cannot
            /// clear while it is above 0.
            /// </summary>
            public int SpareLife;

            public List<EnemyDescription> Enemies = new List<EnemyDescription>();
        }

        /// <summary>
        /// Parsed group data with absolute positions, cycled through in order as groups are loaded.
        /// </summary>
        static List<object> _rawGroups = new List<object>();
        /// <summary>
        /// Counts group loads, not passes over the list: with 3 groups and a count of 5, groups 0,
        /// 1, 2, 0, 1 are played.
        /// </summary>
        static int _loopLeft = 0;
        static int _nextGroupId = 0;
        static int _rewardType;

        static GroupDescription _currentGroup;
        static float _spawnTime;

        /// <summary>
        /// Live enemies spawned by this control that have not yet been seen as destroyed.
        /// </summary>
        static List<Enemy> _enemyLeft = new List<Enemy>();
        /// <summary>
        /// Maps an enemy ID to the entry that spawned it, so its seat can be returned when it is
        /// destroyed.
        /// </summary>
        static Dictionary<ulong, EnemyDescription> _descriptions = new Dictionary<ulong, EnemyDescription>();

        static Vector3 _rewardPosition;
        static Vector3 _basePosition;
        /// <summary>
        /// Counts platform explosions already played in the finishing sequence.
        /// </summary>
        private static int _bombNum;

        private static bool _doorOrPlatform;
        private static FloatingPlatform _platform;
        private static BlastDoor _exitDoor;

        /// <summary>
        /// Returns the entry cast to T, or defaultValue when the key is absent; T is inferred from
        /// the default, so a stored value must be of exactly that boxed type.
        /// </summary>
        private static T getOr<T>(Dictionary<string, object> description, string name, T defaultValue)
        {
            if (!description.ContainsKey(name))
                return defaultValue;
            return (T) description[name];
        }

        [System.Obsolete("USing overload for each parameter type")]
        public static Vector3 AbsolutizePosition(Vector3 o)
        {
            // Turns an offset relative to the ambush base into a world position.
            return Vector3.Add(_basePosition, o);
        }

        /// <summary>
        /// Builds a new list in which every Vector3 at any depth is offset by the base position;
        /// other values are copied over as they are.
        /// </summary>
        public static List<object> AbsolutizePosition(List<object> o)
        {
            var result = new List<object>();
            foreach (var node in o)
            {
                if (node is Vector3)
                {
                    result.Add(AbsolutizePosition((Vector3)node));
                }
                else if (node is List<object>)
                {
                    result.Add(AbsolutizePosition((List<object>)node));
                }
                else if (node is Dictionary<string, object>)
                {
                    result.Add(AbsolutizePosition((Dictionary<string, object>)node));
                }
                else
                {
                    result.Add(node);
                }
            }
            return result;
        }

        /// <summary>
        /// Same walk as the list overload, but over dictionary values. Nested animator descriptions
        /// are shifted too, so any Vector3 in them is read as relative to the base.
        /// </summary>
        public static Dictionary<string, object> AbsolutizePosition(Dictionary<string, object> o)
        {
            var result = new Dictionary<string, object>();
            foreach (var pair in o)
            {
                if (pair.Value is Vector3)
                {
                    result[pair.Key] = AbsolutizePosition((Vector3)pair.Value);
                }
                else if (pair.Value is List<object>)
                {
                    result[pair.Key] = AbsolutizePosition((List<object>)pair.Value);
                }
                else if (pair.Value is Dictionary<string, object>)
                {
                    result[pair.Key] = AbsolutizePosition((Dictionary<string, object>)pair.Value);
                }
                else
                {
                    result[pair.Key] = pair.Value;
                }
            }
            return result;
        }

        public static void SetSpawnDetail(Vector3 basePosition, int loopCount, List<object> groups, bool doorOrPlatform,
            string exitDoorOrPlatform, Vector3 rewardPosition, int rewardType)
        {
            // Resets all ambush progress, so calling it again starts a new ambush from the first
            // group.
            _rewardType = rewardType;
            _basePosition = basePosition;

            _rawGroups.Clear();
            _loopLeft = loopCount;
            _nextGroupId = 0;
            _currentGroup = null;
            _spawnTime = 0;

            _doorOrPlatform = doorOrPlatform;

            // Group data is stored already converted to absolute positions, so LoadGroup can use
            // positions as they are.
            _rawGroups = AbsolutizePosition(groups);
            _rewardPosition = AbsolutizePosition(rewardPosition);
            
            _exitDoor = null;
            // Looks up the exit object by name and casts it to a door or a platform according to
            // the flag; an object of the other type makes the cast throw.
            if (_doorOrPlatform) // door
                _exitDoor = (BlastDoor) BulletCollisionProcesser.GetInstance().LevelObjectList[exitDoorOrPlatform];
            else
                _platform = (FloatingPlatform)BulletCollisionProcesser.GetInstance().LevelObjectList[exitDoorOrPlatform];

            _enemyLeft.Clear();
        }
        
        public static void Reward()
        {
            // Stage 5 ends through the director and grants none of the reward types below.
            if (LevelLoader.Instance.CurrentStageNumber == 5)
            {
                Director.GetInstance().LV5SurvivalClear();
            }
            else
            {
                // Reward types without a case give nothing.
                switch (_rewardType)
                {
                    default:
                        break;
                    // Drops small items along a 16-unit horizontal line centred on the reward
                    // point.
                    case 0:
                        Dictionary<int, int> itemType = new Dictionary<int, int>();
                        itemType.Add(0, 10);
                        itemType.Add(1, 10);
                        itemType.Add(2, 10);
                        ItemDropper.GetInstance().SetDroppingParameter(_rewardPosition.X - 8, _rewardPosition.X + 8, _rewardPosition.Y, _rewardPosition.Y, 0.1f, MaterialSize.Small, itemType);
                        ProcessManager.AddProcess(ItemDropper.GetInstance());
                        break;
                    // Drops small items along an 8-unit vertical line at the reward X.
                    case 1:
                        Dictionary<int, int> itemType1 = new Dictionary<int, int>();
                        itemType1.Add(0, 10);
                        itemType1.Add(1, 10);
                        itemType1.Add(2, 10);
                        ItemDropper.GetInstance().SetDroppingParameter(_rewardPosition.X, _rewardPosition.X, _rewardPosition.Y - 4f, _rewardPosition.Y + 4f, 0.1f, MaterialSize.Small, itemType1, 60);
                        ProcessManager.AddProcess(ItemDropper.GetInstance());
                        break;
                    // Creates a 12 by 12 destroyable reward box at the reward point, named after
                    // that position, and launches it upward.
                    case 2:
                        Vector2 size = new Vector2(12, 12);
                        RewardBox newItemBox = new RewardBox(ref size, "reward" + _rewardPosition.ToString());
                        newItemBox.Create(ref _rewardPosition, 40, false);
                        newItemBox.AttachModel("Content/LVL/GRP/Model/SM_LV2_box_destroyable");
                        SpriteManager.AddDrawableBatch(newItemBox);
                        newItemBox.ZVelocity = 20f;
                        break;
                    case 3:
                        // If the profile's datacube flag is set, moves the stored reward position
                        // itself by -44 on X and +18 on Y, then drops items there; otherwise the
                        // datacube is granted.
                        if (GameSetting.CurrentProfile.TutorialDatacube)
                        {
                            _rewardPosition.X -= 44;
                            _rewardPosition.Y += 18;

                            Dictionary<int, int> itemType3 = new Dictionary<int, int>();
                            itemType3.Add(0, 10);
                            itemType3.Add(1, 10);
                            itemType3.Add(2, 10);
                            ItemDropper.GetInstance().SetDroppingParameter(_rewardPosition.X, _rewardPosition.X, _rewardPosition.Y - 4f, _rewardPosition.Y + 4f, 0.1f, MaterialSize.Small, itemType3, 60);
                            ProcessManager.AddProcess(ItemDropper.GetInstance());
                        }
                        else
                        {
                            Director.GetInstance().AcquireDatacube1();
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Parses one raw group. The keys "nextGroupTrigger", "enemies" and each enemy's
        /// "enterAnimator" are read with the indexer, so a group missing any of them throws; the
        /// other keys fall back to defaults.
        /// </summary>
        private static GroupDescription LoadGroup(object rawGroup)
        {
            var groupDict = rawGroup as Dictionary<string, object>;
            var result = new GroupDescription();

            result.NextGroupTriggerDescription = groupDict["nextGroupTrigger"] as Dictionary<string, object>;
            // The trigger name defaults to "DieAll"; clearing is always checked through
            // DieAllTrigger.
            result.NextGroupTriggerName = getOr(result.NextGroupTriggerDescription, "name", "DieAll");
            result.SpawnGap = getOr(groupDict, "spawnGap", 0f);
            result.SpareLife = getOr(groupDict, "spareLife", 0);

            var enemiesArray = groupDict["enemies"] as List<object>;
            foreach (var _enemyDict in enemiesArray)
            {
                var enemyDict = _enemyDict as Dictionary<string, object>;
                var enemyDescription = new EnemyDescription();

                enemyDescription.Name = getOr(enemyDict, "name", "PodShocker");
                enemyDescription.Life = getOr(enemyDict, "life", 1);
                enemyDescription.Seat = getOr(enemyDict, "seat", 1);
                enemyDescription.Bundle = getOr(enemyDict, "bundle", 1);
                // Every entry starts out spawnable with no spawns counted, whatever a previous
                // load of this group reached.
                enemyDescription.IsSelling = true;
                enemyDescription.TotalSpawn = 0;
                enemyDescription.SpawnPosition = getOr(enemyDict, "spawnPosition", new Vector3());
                enemyDescription.FaceDirection = getOr(enemyDict, "faceDirection", Direction.Right);
                enemyDescription.EnterAnimatorDescription = enemyDict["enterAnimator"] as Dictionary<string, object>;

                result.Enemies.Add(enemyDescription);
            }

            return result;
        }

        /// <summary>
        /// Takes one spawn from the entry's own life if it has any, else from the group's spare
        /// life. For example, life 2 with spare life 1 gives three spawns.
        /// </summary>
        private static void SpawnEnemy(EnemyDescription enemyDescription)
        {
            if (enemyDescription.Life > 0)
                --enemyDescription.Life;
            else
                --_currentGroup.SpareLife;

            var enemy = EnemyFactory.GetInstance().CreateEnemy(enemyDescription.Name,
                ref enemyDescription.SpawnPosition, enemyDescription.FaceDirection);
            // Keeps the spawned enemy active even off screen.
            enemy.CheckOutOfCamera = false;
            // Recorded before the enemy can be destroyed, so RemoveDestroyedEnemies can always
            // find its entry.
            _descriptions[enemy.ID] = enemyDescription;
            _enemyLeft.Add(enemy);

            --enemyDescription.Seat;
            ++enemyDescription.TotalSpawn;
            // Starts the entry's enter animation, built from its description, on the new enemy.
            enemy.Animate(AnimatorFactory.GetNewAnimator(enemyDescription.EnterAnimatorDescription));
        }

        /// <summary>
        /// The group is cleared only when no tracked enemy is alive, spare life is used up and
        /// every entry's own life is 0.
        /// </summary>
        private static bool DieAllTrigger()
        {
            if (_enemyLeft.Count > 0 || _currentGroup.SpareLife > 0)
            {
                return false;
            }

            if (_enemyLeft.Count > 0)
            {
                return false;
            }
            
            foreach (var enemy in _currentGroup.Enemies)
            {
                if (enemy.Life > 0)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool PlayerHasWonCurrentGroup()
        {
            return DieAllTrigger();
        }

        /// <summary>
        /// Loops over a copy so removing from _enemyLeft does not disturb the loop; each destroyed
        /// enemy gives its seat back and is dropped from both collections.
        /// </summary>
        private static void RemoveDestroyedEnemies()
        {
            var all_enemies = _enemyLeft.ToArray();
            
            for (int i = 0; i < all_enemies.Length; ++i)
            {
                if (all_enemies[i].Destroyed)
                {
                    _descriptions[all_enemies[i].ID].Seat++;
                    _descriptions.Remove(all_enemies[i].ID);
                    _enemyLeft.Remove(all_enemies[i]);
                }
            }
        }

        /// <summary>
        /// Seat control with a delay before refilling: with Seat 3 and Bundle 2, three spawns bring
        /// Seat to 0 and stop the entry; one death (Seat 1) is not enough, and the second death
        /// (Seat 2) lets it spawn again, so enemies return in bundles.
        /// </summary>
        private static void UpdateSellingStatus()
        {
            foreach (var node in _currentGroup.Enemies)
            {
                if (node.Seat == 0)
                {
                    node.IsSelling = false;
                }
                else if (!node.IsSelling)
                {
                    if (node.Seat >= node.Bundle)
                    {
                        node.IsSelling = true;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the spawnable entry with the fewest spawns so far; a strict comparison means ties
        /// go to the earliest entry. Returns null when no entry has a free seat, is spawning and
        /// has life or spare life left.
        /// </summary>
        private static EnemyDescription GetEnemyToSpawn()
        {
            var enemy_id = -1;
            var minSpawned = long.MaxValue;
            var i = 0;
            foreach (var node in _currentGroup.Enemies)
            {
                if (node.Seat > 0 && node.IsSelling)
                {
                    if (node.Life > 0 || _currentGroup.SpareLife > 0)
                    {
                        if (minSpawned > node.TotalSpawn)
                        {
                            minSpawned = node.TotalSpawn;
                            enemy_id = i;
                        }
                    }
                }
                ++i;
            }
            if (enemy_id >= 0)
                return _currentGroup.Enemies[enemy_id];
            else
                return null;
        }

        public static void Update()
        {
            
            // Keeps the exit door shut every frame; the end-of-ambush branch below opens it again
            // in the same frame once all groups are done.
            if (_exitDoor!=null)
            {
                _exitDoor.Activate = false;
            }

            // A new group is loaded only on the frame after the previous one cleared, and only
            // while loads remain.
            if (_currentGroup == null && _loopLeft > 0)
            {
                _currentGroup = LoadGroup(_rawGroups[_nextGroupId]);
                _nextGroupId = (_nextGroupId + 1) % _rawGroups.Count;
                _loopLeft--;
            }

            if (_currentGroup != null)
            {
                UpdateSellingStatus();

                // The timer keeps running across groups. When it is at or below 0 and nothing can
                // spawn, it stays there, so the next possible spawn happens at once.
                if (_spawnTime <= 0)
                {
                    var enemyDescription = GetEnemyToSpawn();
                    if (enemyDescription != null)
                    {
                        SpawnEnemy(enemyDescription);
                        _spawnTime = _currentGroup.SpawnGap;
                    }
                }
                else
                {
                    _spawnTime -= TimeManager.SecondDifference;
                }
            }

            // Runs before the clear check so enemies destroyed this frame count toward clearing
            // the group.
            RemoveDestroyedEnemies();

            if (_currentGroup != null && PlayerHasWonCurrentGroup())
            {
                _currentGroup = null;
            }

            // Runs once every group load is used up and the last group is cleared.
            if (_currentGroup == null && _loopLeft <= 0)
            {
                if (_doorOrPlatform) // door
                {
                    _exitDoor.Activate = true;
                    Reward();
                    EnemyFactory.GetInstance().ReturnToNormalEnemySpawn();
                }
                else
                {
                    
                    
                    // Plays one explosion per frame for four frames, at platform X -24, -9, 6 and
                    // 21, before the platform starts.
                    if (_bombNum<4) // bomb surronding
                    {
                        Vector3 _effectPosition = new Vector3(_platform.X - 24 + _bombNum * 15, _platform.Y, 16);
                        OnceEmitParticlePool.Instance.Emit(ref _effectPosition, Direction.None, "explosion");
                        SoundLibrary.PlaySound(SoundFile.Boom);
                        ++_bombNum;
                    }
                    else
                    {
                        // Resets the counter so a later ambush plays the full explosion sequence
                        // again.
                        _bombNum = 0;
                        _platform.Start();
                        Reward();
                        EnemyFactory.GetInstance().ReturnToNormalEnemySpawn();
                    }
                }
            }
        }
    }
}

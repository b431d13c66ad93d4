using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Math.Geometry;
using X10.FRB;
using Trashman.Character;
using Trashman.Common;
using Trashman.Level;
using Trashman.Weapons;

namespace Trashman.Collision
{
    /// <summary>
    /// Resolves every bullet hit once a frame: player bullets against enemy parts, enemy bullets
    /// and level shapes, and enemy bullets against the player and level shapes. It also keeps the
    /// level's polygon objects by name. It joins the process loop when first asked for, and leaves
    /// it with everything it holds through DeleteInstance.
    /// </summary>
    public class BulletCollisionProcesser : IProcessable
    {
        private static BulletCollisionProcesser _instance;

        private int _processID;
        private ProcessStatus _status;

        private List<Enemy> _enemies = new List<Enemy>();
        private List<Bullet> _playerBullets = new List<Bullet>();
        private List<Bullet> _enemyBullets = new List<Bullet>();
        private List<PolygonObject> _polygonObjects = new List<PolygonObject>();
        private Dictionary<string, PolygonObject> _levelObjectList = new Dictionary<string, PolygonObject>();

        /// <summary>
        /// Copies that the loops walk, since a hit may destroy bullets and enemies.
        /// </summary>
        private List<Bullet> _bulletBuffer = new List<Bullet>();
        private List<Bullet> _enemyBulletBuffer = new List<Bullet>();
        private List<Enemy> _enemyBuffer = new List<Enemy>();
        private List<AxisAlignedRectangle> _levelBuffer = new List<AxisAlignedRectangle>();

        public int ProcessID { get { return _processID; } }
        public ProcessStatus Status { get { return _status; } }

        /// <summary>
        /// The level's polygon objects by name; a later object of the same name replaces the
        /// earlier one.
        /// </summary>
        public Dictionary<string, PolygonObject> LevelObjectList { get { return _levelObjectList; } }

        /// <summary>
        /// The enemies bullets can hit now.
        /// </summary>
        public List<Enemy> EnemyList { get { return _enemies; } }

        private BulletCollisionProcesser()
        {
            _status = ProcessStatus.INACTIVE;
        }

        public static BulletCollisionProcesser GetInstance()
        {
            if (_instance == null)
            {
                _instance = new BulletCollisionProcesser();
                ProcessManager.AddProcess(_instance);
            }
            return _instance;
        }

        /// <summary>
        /// Drops the instance with everything it holds, for the next stage to start empty.
        /// </summary>
        public static void DeleteInstance()
        {
            if (_instance != null)
                ProcessManager.RemoveProcess(_instance);
            _instance = null;
        }

        #region Registration
        public void AddEnemy(Enemy enemy)
        {
            if (!_enemies.Contains(enemy))
                _enemies.Add(enemy);
        }

        public void RemoveEnemy(Enemy enemy)
        {
            _enemies.Remove(enemy);
        }

        public void AddPlayerBullet(Bullet bullet)
        {
            if (!_playerBullets.Contains(bullet))
                _playerBullets.Add(bullet);
        }

        public void AddEnemyBullet(Bullet bullet)
        {
            if (!_enemyBullets.Contains(bullet))
                _enemyBullets.Add(bullet);
        }

        /// <summary>
        /// Called from Bullet.Destroy, for either kind of bullet.
        /// </summary>
        public void RemoveBullet(Bullet bullet)
        {
            _playerBullets.Remove(bullet);
            _enemyBullets.Remove(bullet);
        }

        public void AddPolygonObject(PolygonObject polygonObject)
        {
            _polygonObjects.Add(polygonObject);
            if (polygonObject.Name != null)
                _levelObjectList[polygonObject.Name] = polygonObject;
        }

        public void RemovePolygonObject(PolygonObject polygonObject)
        {
            _polygonObjects.Remove(polygonObject);
            PolygonObject named;
            if (polygonObject.Name != null && _levelObjectList.TryGetValue(polygonObject.Name, out named) && named == polygonObject)
                _levelObjectList.Remove(polygonObject.Name);
        }
        #endregion

        #region IProcessable
        public void OnRegister(int processID)
        {
            _processID = processID;
            _status = ProcessStatus.RUNNING;
        }

        public void OnPause()
        {
            _status = ProcessStatus.PAUSE;
        }

        public void OnResume()
        {
            _status = ProcessStatus.RUNNING;
        }

        public void OnRemove()
        {
            _status = ProcessStatus.INACTIVE;
        }

        public void Update()
        {
            _bulletBuffer.Clear();
            _bulletBuffer.AddRange(_playerBullets);
            foreach (Bullet bullet in _bulletBuffer)
            {
                // An earlier hit this frame may have destroyed it already.
                if (!_playerBullets.Contains(bullet) || bullet.Sprite == null)
                    continue;
                // Player bullets are pooled by their weapon, so one that leaves the view is spent.
                if (OutOfView(bullet.Sprite))
                {
                    bullet.Destroy();
                    continue;
                }
                if (HitEnemies(bullet) || HitEnemyBullets(bullet))
                    continue;
                HitLevel(bullet, _playerBullets);
            }

            _bulletBuffer.Clear();
            _bulletBuffer.AddRange(_enemyBullets);
            Player player = GameSetting.CurrentPlayer;
            foreach (Bullet bullet in _bulletBuffer)
            {
                if (!_enemyBullets.Contains(bullet) || bullet.Sprite == null)
                    continue;
                if (player != null && player.RootSprite.CollisionAxisAlignedRectangle != null &&
                    Collide(bullet.Sprite, player.RootSprite.CollisionAxisAlignedRectangle))
                {
                    if (bullet.HitObject(player, 0, null))
                    {
                        bullet.Destroy();
                        continue;
                    }
                }
                HitLevel(bullet, _enemyBullets);
            }
        }

        public void PausedUpdate()
        {
        }
        #endregion

        #region Hit Tests
        /// <summary>
        /// Tests the bullet against every part of every living enemy; a hit the bullet reports as
        /// spent destroys it.
        /// </summary>
        private bool HitEnemies(Bullet bullet)
        {
            _enemyBuffer.Clear();
            _enemyBuffer.AddRange(_enemies);
            foreach (Enemy enemy in _enemyBuffer)
            {
                // Foes moved off the play plane, such as those still flying in, cannot be shot.
                if (enemy.Destroyed || (enemy.SpriteRig.Root.Z != 0 && !enemy.GetHitWhenZNotZero))
                    continue;
                foreach (PartDefinition part in enemy.Parts)
                {
                    if (Collide(bullet.Sprite, part.Part) && bullet.HitObject(enemy, part.Type, part.Part))
                    {
                        bullet.Destroy();
                        return true;
                    }
                }
            }
            return false;
        }

        private bool HitEnemyBullets(Bullet bullet)
        {
            _enemyBulletBuffer.Clear();
            _enemyBulletBuffer.AddRange(_enemyBullets);
            foreach (Bullet enemyBullet in _enemyBulletBuffer)
            {
                Sprite s = enemyBullet.Sprite;
                if (s == null || !_enemyBullets.Contains(enemyBullet))
                    continue;
                bool hit = (s.CollisionPolygon != null) ? Collide(bullet.Sprite, s.CollisionPolygon) :
                    (s.CollisionAxisAlignedRectangle != null && Collide(bullet.Sprite, s.CollisionAxisAlignedRectangle));
                if (hit && bullet.HitObject(enemyBullet, 0, s.CollisionPolygon))
                {
                    bullet.Destroy();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests the bullet against the level's walls and platforms, and against the breakable
        /// polygon objects that are not among them.
        /// </summary>
        private void HitLevel(Bullet bullet, List<Bullet> owner)
        {
            if (!bullet.CollideWithLevel)
                return;
            Sprite s = bullet.Sprite;
            CollisionData.LastCollisionAxisAlignedRectangles.Clear();
            if (s.CollisionPolygon != null)
                CollisionData.CollideAgainst(s.CollisionPolygon);
            else if (s.CollisionAxisAlignedRectangle != null)
                CollisionData.CollideAgainst(s.CollisionAxisAlignedRectangle);
            else
                return;
            _levelBuffer.Clear();
            _levelBuffer.AddRange(CollisionData.LastCollisionAxisAlignedRectangles);
            CollisionData.LastCollisionAxisAlignedRectangles.Clear();
            foreach (PolygonObject polygonObject in _polygonObjects)
            {
                if ((polygonObject is IBreakable || polygonObject is GrenadeDestroyableObject) && !polygonObject.Destroyed &&
                    !_levelBuffer.Contains(polygonObject) && Collide(s, polygonObject))
                    _levelBuffer.Add(polygonObject);
            }
            foreach (AxisAlignedRectangle rectangle in _levelBuffer)
            {
                if (!owner.Contains(bullet))
                    return;
                if (bullet.HitLevel(rectangle))
                {
                    bullet.Destroy();
                    return;
                }
            }
        }

        private static bool OutOfView(Sprite sprite)
        {
            ProcessableCamera camera = GameSetting.ActiveCamera;
            return sprite.X < camera.X - camera.XViewVolume || sprite.X > camera.X + camera.XViewVolume ||
                sprite.Y < camera.Y - camera.YViewVolume || sprite.Y > camera.Y + camera.YViewVolume;
        }

        private static bool Collide(Sprite sprite, Polygon target)
        {
            if (sprite.CollisionPolygon != null)
                return target.CollideAgainst(sprite.CollisionPolygon);
            if (sprite.CollisionAxisAlignedRectangle != null)
                return target.CollideAgainst(sprite.CollisionAxisAlignedRectangle);
            return false;
        }

        private static bool Collide(Sprite sprite, AxisAlignedRectangle target)
        {
            if (sprite.CollisionPolygon != null)
                return sprite.CollisionPolygon.CollideAgainst(target);
            if (sprite.CollisionAxisAlignedRectangle != null)
                return sprite.CollisionAxisAlignedRectangle.CollideAgainst(target);
            return false;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Trashman.Weapons
{
    /// <summary>
    /// What the player's five weapons share: a sprite held in the hand, the shot delay counted
    /// down while mounted, and bullets fired from the muzzle, each taken from the pool of spent
    /// ones before a new one is made.
    /// </summary>
    public abstract class PlayerWeapon : Weapon
    {
        private string _textureName;
        private string _fireSound;

        /// <param name="textureName">The weapon's image, without the "_lv" level suffix.</param>
        protected PlayerWeapon(WeaponType type, string textureName, string fireSound, float shootDelay, int maxBulletInScreen)
        {
            _type = type;
            _textureName = textureName;
            _fireSound = fireSound;
            _shootDelay = shootDelay;
            _fireActionDelay = 0.6f;
            _maxBulletInScreen = maxBulletInScreen;
            _weaponLengthOffset = new Vector3(4f, 0f, 0f);
            _bulletCollection = new List<Bullet>();
            _bulletPool = new Queue<Bullet>();
            _sprite = new Sprite();
            _sprite.ScaleX = 3f;
            _sprite.ScaleY = 1.5f;
        }

        /// <summary>
        /// A new bullet of this weapon, made when the pool is empty.
        /// </summary>
        protected abstract Bullet CreateBullet();

        /// <summary>
        /// The weapon's level in the profile, from 1 to 3.
        /// </summary>
        protected int Level
        {
            get
            {
                int level;
                return GameSetting.CurrentProfile.AcquiredWeapon.TryGetValue((int)_type, out level) ? level : 1;
            }
        }

        protected static void LoadTextures(string textureName)
        {
            for (int level = 1; level <= 3; ++level)
                FlatRedBallServices.Load<Texture2D>(textureName + "_lv" + level, "Global");
        }

        public override bool Fire(float angle)
        {
            if (!Ready || _bulletCollection.Count >= _maxBulletInScreen)
                return false;
            Bullet bullet = (_bulletPool.Count > 0) ? _bulletPool.Dequeue() : CreateBullet();
            Vector3 direction = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0f);
            Vector3 position = _sprite.Position + direction * _weaponLengthOffset.X;
            _bulletCollection.Add(bullet);
            bullet.Fire(ref position, angle, ref direction);
            _shootDelayTime = _shootDelay;
            AudioManager.PlaySound(_fireSound);
            return true;
        }

        /// <summary>
        /// The image of the current level goes into the hand, and the shot delay starts over.
        /// </summary>
        public override void Mount(Sprite handSprite)
        {
            _sprite.Texture = FlatRedBallServices.Load<Texture2D>(_textureName + "_lv" + Level, "Global");
            SpriteManager.AddSprite(_sprite);
            _shootDelayTime = 0f;
            base.Mount(handSprite);
        }

        public override void Update()
        {
            if (_shootDelayTime > 0f)
                _shootDelayTime -= TimeManager.SecondDifference;
        }
    }
}

/*
 * Implements the photon weapon's two player bullets. Photon carries one of three prototype emitter
 * sets, chosen by the weapon level in the profile. It flies at speed 120 without dealing damage
 * and spawns a PhotonBlast where it touches any object or level geometry. PhotonBlast is a
 * stationary, invisible polygon that lives 0.3 seconds. It hurts each enemy weak point and each
 * breakable level rectangle at most once, destroys bullets it touches, and returns false from its
 * hit handlers where Photon returns true. PreloadAsset and LoadAsset must run before either class
 * is created.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Audio;
using FlatRedBall.Graphics.Particle;
using X10.FRB;
using Microsoft.Xna.Framework;
using FlatRedBall.Math.Geometry;
using Trashman.Character;
using Trashman.Collision;
using Trashman.AssetLoader.Prototype;
using X10.Trashman.AssetLoader.Content.EMX.TMD;
using X10.Trashman.AssetLoader.Content.EMX.ONC;
using Trashman.ParticleEffects;
using Trashman.Level;

namespace Trashman.Weapons
{
    #region _ Photon
    public class Photon : Bullet
    {
        #region _ Fields and Properties

        /// <summary>
        /// Per-instance clones of the three emitter sets; only the set for _level is added, emitted
        /// and removed.
        /// </summary>
        EmitterList[] _photonEmitter;

        /// <summary>
        /// Weapon level read in Fire and used as a 1-based index, so it must be 1 to 3.
        /// </summary>
        int _level;
        #endregion

        #region _ Ctor
        static EmitterList[] _photonPrototype;

        /// <summary>
        /// Preload bullet assets
        /// </summary>
        /// 
        public static void PreloadAsset()
        {
            // Indexes 0 to 2 hold the level 1 to 3 emitter sets. The constructor clones them, so
            // this must run first.
            _photonPrototype = new EmitterList[3];
            _photonPrototype[0] = new Emitterphoton1().GetEmitterList("PlayScreen");
            _photonPrototype[1] = new Emitterphoton2().GetEmitterList("PlayScreen");
            _photonPrototype[2] = new Emitterphoton3().GetEmitterList("PlayScreen");
        }

        /// <summary>
        /// photon
        /// </summary>
        public Photon(Weapon ownWeapon)
            : base(ownWeapon)
        {
            // Hidden carrier sprite with a 6 by 6 collision rectangle that the emitters attach to.
            _sprite = new Sprite();
            _sprite.SetCollision(Polygon.CreateRectangle(6, 6));

            _photonEmitter = new EmitterList[3];
            _photonEmitter[0] = _photonPrototype[0].Clone();
            _photonEmitter[1] = _photonPrototype[1].Clone();
            _photonEmitter[2] = _photonPrototype[2].Clone();

            _speed = 120;
        }
        #endregion

        public override void Fire(ref Vector3 startPosition, float angle, ref Vector3 direction)
        {
            _destroyed = false;
            SpriteManager.AddSprite(_sprite);
            _sprite.Visible = false;
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            // Fire the emitter listed according to level
            _level = GameSetting.CurrentProfile.AcquiredWeapon[3];
            // The photon itself deals no damage; all of it comes from the PhotonBlast it spawns.
            _damage = 0;
            foreach (var e in _photonEmitter[_level - 1])
            {
                SpriteManager.AddEmitter(e);
                e.AttachTo(_sprite, false);
            }

            _sprite.RotationZ = angle;
            _sprite.Position = startPosition;
            // The direction is stored so OnResume can restore the velocity that OnPause zeroes.
            _bulletVelocity = direction;
            _sprite.Velocity = _bulletVelocity * _speed;
            _collideWithLevel = true;

            BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
            ProcessManager.AddProcess(this);
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Any object hit is handled like a level hit: spawn a blast, play the sound and return
            // true.
            return this.HitLevel(null);
        }

        public override bool HitLevel(AxisAlignedRectangle polygon)
        {
            new PhotonBlast(_sprite.Position);

            AudioManager.PlaySound("deadly_steam");
            
            return true;
        }

        public override void OnPause()
        {
            base.OnPause();
            _sprite.Velocity = Vector3.Zero;
        }

        public override void OnResume()
        {
            base.OnResume();
            _sprite.Velocity = _speed * _bulletVelocity;
        }

        #region _ Update Methods

        /// <summary>
        /// 子彈不會超出畫面，因此不需要做螢幕外取消的判定。
        /// </summary>
        public override void Update()
        {
            // The emitters are driven by hand each frame. PausedUpdate does the same, so the trail
            // keeps emitting while OnPause holds velocity at zero.
            foreach (var e in _photonEmitter[_level - 1])
            {
                e.TimedEmit();
            }
        }

        /// <summary>
        /// 同 Regular 行為
        /// </summary>
        public override void PausedUpdate()
        {
            this.Update();
        }
        #endregion

        #region _ Destory methods

        public override void Destroy()
        {
            // Removes the same set Fire added, which relies on _level being unchanged since Fire.
            foreach (var e in _photonEmitter[_level - 1])
            {
                SpriteManager.RemoveEmitterOneWay(e);
                e.Detach();
            }

            base.Destroy();
        }
        #endregion

    }
    #endregion

    public class PhotonBlast : Bullet
    {
        #region _ Field

        private float _lifeTime; 

        private List<Enemy> _hitEnemies;
        private List<AxisAlignedRectangle> _hitLevel;
        #endregion

        #region _ Asset
	    public static void LoadAsset()
	    {
            OnceEmitParticlePool.Instance.LoadParticle("photon_recoil", new Emitterphoton_recoil());

            TimedEmitParticlePool.Instance.LoadParticle("photon_blast1", new Emitterphoton_blast1(), 3);
            TimedEmitParticlePool.Instance.LoadParticle("photon_blast2", new Emitterphoton_blast2(), 3);
            TimedEmitParticlePool.Instance.LoadParticle("photon_blast3", new Emitterphoton_blast3(), 3);
	    } 
        #endregion

        /// <summary>
        /// Has no owning weapon and registers itself as a player bullet and a process on
        /// construction. Level 1 gives a 16-sided polygon of radius 14 and damage 60; level 3 gives
        /// radius 18 and damage 100.
        /// </summary>
        public PhotonBlast(Vector3 position) : base(null)
        {
            _lifeTime = 0.3f;

            CreateSprite();
            _sprite.Position = position;
            _sprite.Visible = false;

            _sprite.SetCollision(Polygon.CreateEquilateral(16, 12 + 2*GameSetting.CurrentProfile.AcquiredWeapon[3], 0));
            ShapeManager.AddPolygon(_sprite.CollisionPolygon);
            _sprite.CollisionPolygon.Visible = false;

            _collideWithLevel = true;

            // Damage base 40, +20/per bonus
            _damage = 40+20*GameSetting.CurrentProfile.AcquiredWeapon[3];

            // The particle name is photon_blast followed by the level, matching the three names
            // loaded in LoadAsset.
            _bulletParticleEffect = TimedEmitParticlePool.Instance.Summon("photon_blast" + GameSetting.CurrentProfile.AcquiredWeapon[3].ToString(), _sprite, -1f);

            BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);

            _hitEnemies = new List<Enemy>();
            _hitLevel = new List<AxisAlignedRectangle>();

            ProcessManager.AddProcess(this);
        }

        /// <summary>
        /// 破壞可破壞的地形
        /// </summary>
        public override bool HitLevel(AxisAlignedRectangle hitPolygon)
        {
            // Only breakable rectangles take damage, and each only once per blast. Returning false
            // keeps the blast going after the hit.
            if (hitPolygon is IBreakable && !_hitLevel.Contains(hitPolygon))
            {
                _hitLevel.Add(hitPolygon);

                (hitPolygon as IBreakable).ReceivedDamage(_damage);
            }

            return false;
        }

        public override bool HitObject(SimObject hitObject, PartType partType, Polygon hitPolygon)
        {
            // Enemies are hurt only through weak-point parts and only once, even when several
            // parts overlap. Any contact with a Boss or CoreTurret weak point sets the achievement
            // flag, including repeat contacts.
            if (hitObject is Enemy && partType == PartType.WeakPoint)
            {
                Enemy enemy = hitObject as Enemy;
                if (!_hitEnemies.Contains(enemy))
                {
                    enemy.ReceivedDamage(_damage, 0.2f);

                    _hitEnemies.Add(enemy);
                }

                if (hitObject is Boss || hitObject is CoreTurret)
                {
                    GameSetting.AchNotBlasterBossOnly = true;
                }
            }

            // 抵消子彈
            if (hitObject is Bullet)
            {
                hitObject.Destroy();
            }
            return false;
        }

        public override void Update()
        {
            // Counts down 0.3 seconds of unpaused time. PausedUpdate is empty, so the lifetime
            // freezes during a pause.
            _lifeTime -= TimeManager.SecondDifference;

            if (_lifeTime <= 0)
            {
                Destroy();
            }
        }

        public override void PausedUpdate()
        {
        }
    }
}

/*
 * Base for weapons held in a sprite's hand. It keeps the bullets now in flight and a queue of
 * spent bullets that can be fired again. When a bullet is destroyed, it calls RemoveBullet, which
 * moves it from the active list to the pool. Mount attaches the weapon sprite to the hand and
 * registers the weapon as a process; UnMount removes the sprite and the process again. Firing is
 * left to subclasses, which use the shoot-delay fields to time shots.
 */
using System.Collections.Generic;
using X10.FRB;
using FlatRedBall;
using Microsoft.Xna.Framework;
using Trashman.Common;

namespace Trashman.Weapons
{
    public class Weapon : SpriteObject, IProcessable
    {
        protected List<Bullet> _bulletCollection;
        /// <summary>
        /// Number of bullets now in flight, not the number waiting in the pool.
        /// </summary>
        public int BulletNumber { get { return _bulletCollection.Count; } }
        protected Vector3 _weaponLengthOffset;

        protected float _shootDelay;
        protected float _shootDelayTime;
        protected float _fireActionDelay;
        protected int _maxBulletInScreen;
        protected int _apCost;
        protected WeaponType _type;

        protected Queue<Bullet> _bulletPool;

        public float ShootDelay { get { return _shootDelay; } }
        /// <summary>
        /// True once the countdown has reached zero or below; ResetShootDelay makes the weapon
        /// ready at once.
        /// </summary>
        public bool Ready { get { return _shootDelayTime <= 0f; } }
        public int MaxBulletInScreen { get { return _maxBulletInScreen; } }
        public float FireActionDelay { get { return _fireActionDelay; } }
        public WeaponType WeaponType { get { return _type; } }
        public int APCost { get { return _apCost; } }

        protected Weapon()
        {
            _status = ProcessStatus.INACTIVE;
        }

        public virtual bool Fire(Direction fireDirection)//manual operation
        {            

            return true;
        }
        public virtual bool Fire(float angle)//auto operation
        {
            return true;
        }
        public void ResetShootDelay()
        {
            _shootDelayTime = 0f;
        }

        /// <summary>
        /// Called from Bullet.Destroy. It moves the bullet from the active list back into the pool,
        /// from which a later Fire can take it.
        /// </summary>
        public virtual void RemoveBullet(Bullet removeBullet)//when bullet destroyed
        {
            _bulletCollection.Remove(removeBullet);
            _bulletPool.Enqueue(removeBullet);            
        }
        public override void OnRemove()
        {
            _status = ProcessStatus.INACTIVE;
        }
        /// <summary>
        /// Places the weapon sprite on the hand and attaches it, so it follows the hand. If the
        /// current player is running, the run state is told about the weapon change.
        /// </summary>
        public virtual void Mount(Sprite handSprite)//mounts weapon onto hand
        {
            _sprite.Position = handSprite.Position;
            _sprite.AttachTo(handSprite, false);
            _sprite.RelativeRotationZ = 5.14f;
            _sprite.ColorOperation = FlatRedBall.Graphics.ColorOperation.Add;
            
            if (GameSetting.CurrentPlayer.FSM.CurrentState is Character.State_Run)
            {
                (GameSetting.CurrentPlayer.FSM.CurrentState as Character.State_Run).ChangeWeapon(GameSetting.CurrentPlayer);
            }

            ProcessManager.AddProcess(this);
        }
        public virtual void UnMount()
        {
            SpriteManager.RemoveSprite(_sprite);
            ProcessManager.RemoveProcess(this);
        }
    }
}

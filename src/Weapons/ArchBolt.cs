/*
 * A delayed player projectile: Fire places an invisible moving sprite, starts launch and trail
 * particle effects, and registers the bolt as a process; Update waits 0.1 seconds, then enlarges
 * the hit shape and hands the bolt to the bullet collision processor. HitObject and HitLevel
 * remember what they struck so each target is damaged once per firing, and Destroy forgets them.
 */
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using Point = FlatRedBall.Math.Geometry.Point;
using Microsoft.Xna.Framework;
using X10.Evveria.AssetLoader.Content.EMX.TMD;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Level;
using Trashman.ParticleEffects;

namespace Trashman.Weapons {
	public class ArchBolt : Bullet {
		/// <summary>
		/// Seconds left before the bolt becomes able to hit; set to 0.1 by Fire and only counted
		/// down while still positive.
		/// </summary>
		private float _lifeTime;
		//Hit enemy
		private List<Enemy>			_hitEnemies;

		//Hit boxes
		private List<IBreakable>	_hitBoxes;
		/// <summary>
		/// Weapon level; effects are preloaded only for levels 1 to 3.
		/// </summary>
		private int                 _level;

		public static void PreloadAsset() {
			TimedEmitParticlePool.Instance.LoadParticle("solar_forge_1", new Emittersolar_forge_1(), 3);
			TimedEmitParticlePool.Instance.LoadParticle("solar_forge_2", new Emittersolar_forge_2(), 3);
			TimedEmitParticlePool.Instance.LoadParticle("solar_forge_3", new Emittersolar_forge_3(), 3);

			TimedEmitParticlePool.Instance.LoadParticle("solar_spear_1", new Emittersolar_spear_1(), 3);
			TimedEmitParticlePool.Instance.LoadParticle("solar_spear_2", new Emittersolar_spear_2(), 3);
			TimedEmitParticlePool.Instance.LoadParticle("solar_spear_3", new Emittersolar_spear_3(), 3);
		}

		public ArchBolt(Weapon ownWeapon)
			: base(ownWeapon) {
			_hitEnemies = new List<Enemy>(5);
			_hitBoxes = new List<IBreakable>();

			_sprite = new Sprite();
			_sprite.SetCollision(Polygon.CreateRectangle(4, 12));
			_speed = 150;
		}

		public override void Fire(ref Vector3 startPosition, float angle, ref Vector3 direction) {
			_destroyed = false;
			SpriteManager.AddSprite(_sprite);
			_sprite.Visible = false;
			
			_lifeTime = 0.1f;
			
			_level = GameSetting.CurrentProfile.AcquiredWeapon[4];
			// Damage grows with level: level 2 gives 40 + 20*2 = 80.
			_damage = 40 + 20*_level;
			_sprite.RotationZ = angle;
			// The sprite starts 20 units back along the direction of travel and moves at 150 units
			// per second.
			_sprite.Position = startPosition - 20*direction;
			_bulletVelocity = direction;
			_sprite.Velocity = _bulletVelocity*_speed;
			_collideWithLevel = true;
			// Effect names are built from the level, so level 2 summons solar_forge_2 and
			// solar_spear_2.
			var singleEmit = TimedEmitParticlePool.Instance.Summon("solar_forge_" + _level, ref startPosition, 0.4f);
			foreach (Emitter emit in singleEmit.Emitters) {
				emit.LayerToEmitOn = GameSetting.UILayer;
			}
			_bulletParticleEffect = TimedEmitParticlePool.Instance.Summon("solar_spear_" + _level, _sprite, -1);
			foreach (var emit in _bulletParticleEffect.Emitters) {
				emit.LayerToEmitOn = GameSetting.UILayer;
			}
			FlatRedBall.Audio.AudioManager.PlaySound("solar");
			X10.FRB.ProcessManager.AddProcess(this);
		}

		public override bool HitObject(X10.FRB.SimObject hitObject, PartType partType, Polygon hitPolygon) {
			if (hitObject is Enemy && partType == PartType.WeakPoint) {
				var enemy = hitObject as Enemy;
				// Only weak-point hits count, and an enemy already in the list takes no further
				// damage; true is returned once five distinct enemies have been hit, false
				// otherwise.
				if (!_hitEnemies.Contains(enemy)) {
					FlatRedBall.Audio.AudioManager.PlaySound("deadly_steam");
					
					enemy.ReceivedDamage(_damage, 0.1f);
					_hitEnemies.Add(enemy);
					if (_hitEnemies.Count == 5) {
						return true;
					}
				}
				// This flag is set on every weak-point hit on these types, including repeat hits
				// on the same enemy.
				if (hitObject is Boss || hitObject is CoreTurret) {
					GameSetting.AchNotBlasterBossOnly = true;
				}
			}
			if (hitObject is Bullet) {
				hitObject.Destroy();
			}
			return false;
		}

		public override bool HitLevel(AxisAlignedRectangle hitPolygon) {
			if (hitPolygon is IBreakable) {	           
				var box = hitPolygon as IBreakable;
				if (!_hitBoxes.Contains(box)) {
					box.ReceivedDamage(_damage);
					_hitBoxes.Add(box);
				}
			}
			return false;
		}

		public override void OnPause() {
			base.OnPause();
			_sprite.Velocity = Vector3.Zero;
		}

		public override void OnResume() {
			base.OnResume();
			_sprite.Velocity = _speed*_bulletVelocity;
		}

		public override void Update() {
			if (_lifeTime > 0) {
				_lifeTime -= TimeManager.SecondDifference;
				if (_lifeTime <= 0) {
					ShapeManager.AddPolygon(_sprite.CollisionPolygon);
					_sprite.CollisionPolygon.Visible = false;
					// The new shape spans x from -12 to 4 and y within plus or minus 3 + 2*level,
					// so level 3 gives a 16 by 18 box.
					_sprite.CollisionPolygon.Points = new [] {
						new Point(-12, 3 + 2*_level),
						new Point(4, 3 + 2*_level),
						new Point(4, -3 - 2*_level),
						new Point(-12, -3 - 2*_level),
						new Point(-12, 3 + 2*_level)
					};
					BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
				}
			}
		}

		public override void PausedUpdate() {
		}

		public override void Destroy() {
			_hitBoxes.Clear();
			_hitEnemies.Clear();
			base.Destroy();
		}
	}
}

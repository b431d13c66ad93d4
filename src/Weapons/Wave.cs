/*
 * A short-lived player projectile that carries a particle wave. PreloadAsset builds three shared
 * emitter prototypes, one per weapon level, and must run before any constructor, which clones all
 * three. Fire registers the sprite and its collision shape straight away, attaches the clone for
 * the current level and adds the wave to the collision processor; Update counts LifeTime down and
 * destroys the wave when it runs out. Hits are recorded so each enemy and breakable is damaged at
 * most once per firing.
 */
using System.Collections.Generic;
using FlatRedBall;
using FlatRedBall.Graphics.Particle;
using FlatRedBall.Math.Geometry;
using Microsoft.Xna.Framework;
using X10.Evveria.AssetLoader.Content.EMX.TMD;
using Trashman.AssetLoader.Prototype;
using Trashman.Character;
using Trashman.Collision;
using Trashman.Level;

namespace Trashman.Weapons {

	public class Wave : Bullet {

		public float		LifeTime;

		//Hit enemy
		private List<Enemy>			_hitEnemies;

		//Hit boxes
		private List<IBreakable>	_hitBoxes;
		private EmitterList[]	_waveEmitter;
		private int                 _level;
		private static EmitterList[] _wavePrototype;

		public static void PreloadAsset(){
			_wavePrototype = new EmitterList[3];
			_wavePrototype[0] = new Emitterwave_1().GetEmitterList("PlayScreen");
			_wavePrototype[1] = new Emitterwave_2().GetEmitterList("PlayScreen");
			_wavePrototype[2] = new Emitterwave_3().GetEmitterList("PlayScreen");	
		}
		public Wave(Weapon ownWeapon) : base(ownWeapon) {
			_hitEnemies = new List<Enemy>(5);
			_hitBoxes   = new List<IBreakable>();

			_sprite = new Sprite();
			_sprite.SetCollision(Polygon.CreateRectangle(8, 12));

			_waveEmitter = new EmitterList[3];
			_waveEmitter[0] = _wavePrototype[0].Clone();
			_waveEmitter[1] = _wavePrototype[1].Clone();
			_waveEmitter[2] = _wavePrototype[2].Clone();
			_speed = 150;
		}

		public override void Fire(ref Vector3 startPosition, float angle, ref Vector3 direction) {
			_destroyed = false;
			SpriteManager.AddSprite(_sprite);
			_sprite.Visible = false;
			ShapeManager.AddPolygon(_sprite.CollisionPolygon);
			_sprite.CollisionPolygon.Visible = false;
			// Without an entry for weapon 2 the wave fires at level 1.
			if (GameSetting.CurrentProfile.AcquiredWeapon.ContainsKey(2)) {
				_level = GameSetting.CurrentProfile.AcquiredWeapon[2];
			} else {
				_level = 1;
			}
			// Level 3 gives damage 8 + 7*3 = 29 and a life of 0.18 + 0.1*3 = 0.48 seconds.
			_damage = 8 + 7*_level;
			LifeTime = 0.18f + 0.1f*_level;
			// The level indexes the per-level emitter arrays, so it must be 1 to 3.
			foreach (Emitter emit in _waveEmitter[_level - 1]) {
				SpriteManager.AddEmitter(emit);
				emit.AttachTo(_sprite, false);
			}
			_sprite.RotationZ = angle;
			_sprite.Position = startPosition;
			_bulletVelocity = direction;
			_sprite.Velocity = _bulletVelocity*_speed;
			_collideWithLevel = true;
			BulletCollisionProcesser.GetInstance().AddPlayerBullet(this);
			X10.FRB.ProcessManager.AddProcess(this);
		}

		public override bool HitObject(X10.FRB.SimObject hitObject, PartType partType, Polygon hitPolygon) {
			if (hitObject is Enemy && partType == PartType.WeakPoint) {
				var enemy = hitObject as Enemy;
				if (!_hitEnemies.Contains(enemy)) {
					FlatRedBall.Audio.AudioManager.PlaySound("deadly_steam");
					
					enemy.ReceivedDamage(_damage, 0.1f);
					_hitEnemies.Add(enemy);
					// Returns true once five distinct enemies have been hit; later hits on an
					// enemy already listed deal no damage.
					if (_hitEnemies.Count == 5) {
						return true;
					}
				}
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
			LifeTime -= TimeManager.SecondDifference;
			if (LifeTime <= 0) {
				Destroy();
			}
			PausedUpdate();
		}

		public override void PausedUpdate() {
			// Update calls this too, so the current level's emitters run their timed emission both
			// in Update and in PausedUpdate.
			foreach (Emitter emit in _waveEmitter[_level - 1]) {
				emit.TimedEmit();
			}
		}

		public override void Destroy() {
			// Emitters are removed from the sprite manager and detached so the same clones can be
			// attached again on the next Fire.
			foreach (Emitter emit in _waveEmitter[_level - 1]) {
				SpriteManager.RemoveEmitterOneWay(emit);
				emit.Detach();
			}
			_hitBoxes.Clear();
			_hitEnemies.Clear();
			base.Destroy();
		}
	}
}

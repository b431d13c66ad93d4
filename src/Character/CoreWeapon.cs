/*
 * Drives one boss turret that is attached to a parent sprite. It turns toward the current player,
 * shows a coloured charge effect, and fires one of six projectile kinds chosen by its type.
 * LoadPrototype must run first, because every constructor clones the shared rig and reads textures
 * from the shared table. SetFire starts the aim and the charge, and Update fires once the turret
 * is close enough to its target angle. Update also times the Scatter burst and the Laser sweep
 * through _delayTime and _shotCount. Stop and Destroy tear down whatever projectile or charge
 * effect is still alive.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using FlatRedBall;
using FlatRedBall.Math;
using FlatRedBall.Graphics;

using X10.FRB;
using X10.Trashman.AssetLoader.Content.SPR.RIG.ENM;
using X10.Trashman.AssetLoader.Content.EMX.TMD;

using Trashman.ParticleEffects;
using Trashman.Collision;
using Trashman.Weapons;
using Trashman.Common;
using Trashman.AssetLoader.Prototype;

namespace Trashman.Character
{
	public class CoreWeapon : SpriteRigObject
	{
		/// <summary>
		/// Shared rig template; each instance works on a clone of it, so the prototype itself is
		/// never posed or moved.
		/// </summary>
		private static FlatRedBall.ManagedSpriteGroups.SpriteRig _prototype;
		/// <summary>
		/// Keyed by weapon type; index 0 of each array (the _gun path) goes to BodySprites[0] and
		/// index 1 (the _base path) goes to BodySprites[1].
		/// </summary>
		private static Dictionary<CoreWeaponType, Microsoft.Xna.Framework.Graphics.Texture2D[]> _texture;

		/// <summary>
		/// Must be called before any CoreWeapon is constructed, since the constructor reads both
		/// statics without checks; calling it twice throws, because Dictionary.Add rejects a
		/// duplicate key.
		/// </summary>
		public static void LoadPrototype()
		{
			_prototype =
				( new SpriteLV5_Core_turret() ).ParseSpriteRig( "PlayScreen" );
			_texture = new Dictionary<CoreWeaponType, Microsoft.Xna.Framework.Graphics.Texture2D[]>();

			_texture.Add(
				CoreWeaponType.Missile,
				new Microsoft.Xna.Framework.Graphics.Texture2D[] {
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_bodyTurret_gun" ),
					FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_bodyTurret_base", "PlayScreen" ), } );

			_texture.Add(
				CoreWeaponType.Scatter,
				new Microsoft.Xna.Framework.Graphics.Texture2D[] {
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret4_gun" ),
					FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret4_base", "PlayScreen" ), } );

			_texture.Add(
				CoreWeaponType.Wave,
				new Microsoft.Xna.Framework.Graphics.Texture2D[] {
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_bodyTurret2_gun" ),
					FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_bodyTurret2_base", "PlayScreen" ), } );

			_texture.Add(
				CoreWeaponType.Magnet,
				new Microsoft.Xna.Framework.Graphics.Texture2D[] {
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret5_gun" ),
					FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret5_base", "PlayScreen" ), } );
			_texture.Add(
				CoreWeaponType.Ray,
				new Microsoft.Xna.Framework.Graphics.Texture2D[] {
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret6_gun" ),
					FlatRedBall.FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret6_base", "PlayScreen" ), } );
			_texture.Add(
				CoreWeaponType.Laser,
				new Microsoft.Xna.Framework.Graphics.Texture2D[] {
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret3_gun" ),
					FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(
						"Content/SPR/RIG/ENM/LV5_boss_bodyTurret3_base", "PlayScreen" ), } );

			// Registers the particle effects that SetFire summons ("emp_charge") and that the
			// projectiles may use, under the names given here.
			TimedEmitParticlePool.Instance.LoadParticle(
				"ray",
				new Emitterray(),
				1 );
			TimedEmitParticlePool.Instance.LoadParticle(
				"core_wave",
				new Emittercore_wave(),
				3 );
			TimedEmitParticlePool.Instance.LoadParticle(
				"prime_efield",
				new Emitterprime_efield(),
				2 );
			TimedEmitParticlePool.Instance.LoadParticle(
				"emp_charge",
				new Emitteremp_charge(),
				4 );
		}


		CoreWeaponType _type;

		/// <summary>
		/// Set by SetFire and by the Scatter re-aim; while it is true, Update fires as soon as the
		/// rotation reaches _targetRot.
		/// </summary>
		bool _targeting;
		/// <summary>
		/// Seconds left until the next Scatter shot, or until a Laser sweep stops turning; zero or
		/// less means no timer is pending.
		/// </summary>
		float _delayTime;

		// 現在SpriteRigが0°でどの角度を向いているか
		float _zeroRelRotZ;

		// 目標角度
		float _targetRot;

		/// <summary>
		/// Holds the rotation speed across a pause so that OnResume can restore it.
		/// </summary>
		float _savedZRotVelo;

		// 予約された発射回数
		int _shotCount;

		/// <summary>
		/// Looping charge effect started by SetFire; Fire destroys it, so Fire depends on SetFire
		/// having set it.
		/// </summary>
		TimedEmitParticle _charge;

		CoreMissile _missile;
		CoreRay _ray;
		CoreLaser _laser;
		ShockerBall _shockBall;

		/// <summary>
		/// Clones the prototype rig only when the base has none yet, places the root at relativePos
		/// on the parent, and skins both body sprites from the type's texture pair; Scatter and
		/// Wave turrets are scaled to 60%.
		/// </summary>
		public CoreWeapon( CoreWeaponType type, Sprite parent, Microsoft.Xna.Framework.Vector3 relativePos )
		{
			if( _spriteRig == null )
				_spriteRig = _prototype.Clone();
			_spriteRig.Root.AttachTo( parent, false );
			_spriteRig.Root.RelativePosition = relativePos;

			this._type = type;

			_spriteRig.BodySprites[0].Texture = _texture[_type][0];
			_spriteRig.BodySprites[1].Texture = _texture[_type][1];

			if( _type == CoreWeaponType.Scatter ||
				_type == CoreWeaponType.Wave )
				_spriteRig.ScaleBy( 0.6f, false );
		}

		/// <summary>
		/// Starts the fade-in: OnRegister left alpha at 0, so a rate of 0.5 reaches full alpha in
		/// about two seconds, with additive blending tinting the body in the weapon's colour
		/// meanwhile.
		/// </summary>
		public void Appear()
		{
			foreach( var body in _spriteRig.BodySprites )
			{
				body.BlendOperation = BlendOperation.Add;
				body.ColorOperation = ColorOperation.Add;
				body.AlphaRate = 0.5f;

				// Per-type colour, the same one used for the charge effect: Missile red, Laser
				// green, Magnet green+blue, Ray red+blue, Scatter red+green, Wave all three.
				if( _type == CoreWeaponType.Ray ||
					_type == CoreWeaponType.Scatter ||
					_type == CoreWeaponType.Wave ||
					_type == CoreWeaponType.Missile )
					body.RedRate = 0.5f;
				if( _type == CoreWeaponType.Scatter ||
					_type == CoreWeaponType.Wave ||
					_type == CoreWeaponType.Magnet ||
					_type == CoreWeaponType.Laser )
					body.GreenRate = 0.5f;
				if( _type == CoreWeaponType.Ray ||
					_type == CoreWeaponType.Wave ||
					_type == CoreWeaponType.Magnet )
					body.BlueRate = 0.5f;
			}
		}

		/// <summary>
		/// Destroys any live projectile and the charge effect, halts rotation, and cancels a
		/// pending aim or timer.
		/// </summary>
		public void Stop()
		{
			if( _missile != null ) _missile.Destroy();
			if( _ray != null ) _ray.Destroy();
			if( _laser != null ) _laser.Destroy();
			if( _shockBall != null ) _shockBall.Destroy();
			if( _charge != null ) _charge.Destroy();

			_spriteRig.Root.RelativeRotationZVelocity = 0f;
			_targeting = false;
			_delayTime = 0f;
		}

		/// <summary>
		/// Starts an attack: sets the target angle, picks the shorter turning direction, and
		/// summons a charge effect tinted in the weapon's colour. Update calls Fire once the turret
		/// is aimed.
		/// </summary>
		public void SetFire()
		{
			_targeting = true;

			var relativeRot =
				GameSetting.CurrentPlayer.RootSprite.Position -
				_spriteRig.Root.Position;
			relativeRot.Normalize();

			// Acos of the dot with +X gives 0..π, and the sign from the dot with +Y makes this a
			// signed world angle in -π..π; for example, a player straight below gives acos(0)=π/2
			// times -1, which is -π/2.
			_targetRot =
				( float )Math.Acos( Microsoft.Xna.Framework.Vector3.Dot( relativeRot, Microsoft.Xna.Framework.Vector3.Right ) ) *   // 回転差分の絶対値
				//多角形の射影をしているので、ベクトルの下と上で回転方向が変わる
				( Microsoft.Xna.Framework.Vector3.Dot( relativeRot, Microsoft.Xna.Framework.Vector3.Up ) > 0f ? 1 : -1 );
			// Converts the world angle into the rig's relative rotation space and wraps negatives
			// into 0..2π. With _zeroRelRotZ = -π/2, the player below ends up at -π/2+π/2 = 0.
			_targetRot -= _zeroRelRotZ;

			if( _targetRot < 0f )
				_targetRot += Microsoft.Xna.Framework.MathHelper.TwoPi;

			// Turns at 1 radian per second the shorter way round; for example, current 0.2 and
			// target 5.0 differ by 4.8 > π, so the velocity is -1.
			if( _targetRot > _spriteRig.Root.RelativeRotationZ )
				_spriteRig.Root.RelativeRotationZVelocity =
				( _targetRot - _spriteRig.Root.RelativeRotationZ > Microsoft.Xna.Framework.MathHelper.Pi ? -1 : 1 );
			else
				_spriteRig.Root.RelativeRotationZVelocity =
				( _spriteRig.Root.RelativeRotationZ - _targetRot > Microsoft.Xna.Framework.MathHelper.Pi ? 1 : -1 );

			// A lifetime of -1 is passed, and the effect is only removed by Fire, Stop or Destroy.
			_charge =
				TimedEmitParticlePool.Instance.Summon( "emp_charge", ref _spriteRig.Root.Position, -1f );

			foreach( var emitter in _charge.Emitters )
			{
				emitter.EmissionSettings.Red =
					emitter.EmissionSettings.Green =
					emitter.EmissionSettings.Blue =
					0f;

				if( _type == CoreWeaponType.Ray ||
					_type == CoreWeaponType.Scatter ||
					_type == CoreWeaponType.Wave ||
					_type == CoreWeaponType.Missile )
					emitter.EmissionSettings.Red = 1f;
				if( _type == CoreWeaponType.Scatter ||
					_type == CoreWeaponType.Wave ||
					_type == CoreWeaponType.Magnet ||
					_type == CoreWeaponType.Laser )
					emitter.EmissionSettings.Green = 1f;
				if( _type == CoreWeaponType.Ray ||
					_type == CoreWeaponType.Wave ||
					_type == CoreWeaponType.Magnet )
					emitter.EmissionSettings.Blue = 1f;
			}
		}

		/// <summary>
		/// Launches the type's projectile along the barrel, which points at RotationZ - π/2.
		/// Missile, Ray, Wave and Magnet stop turning here, while Scatter and Laser keep turning
		/// and rely on _delayTime in Update.
		/// </summary>
		void Fire()
		{
			_charge.Destroy();

			switch( _type )
			{
				case CoreWeaponType.Missile:
					_spriteRig.Root.RelativeRotationZVelocity = 0f;
					// The spawn point is 6 units along the barrel's local -Y, rotated by the
					// root's Z angle, so the missile leaves from the muzzle and not from the
					// pivot.
					_missile = new CoreMissile(
						_spriteRig.Root.Position +
						Microsoft.Xna.Framework.Vector3.Transform(
							new Microsoft.Xna.Framework.Vector3( 0f, -6f, 0f ),
							Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(
								Microsoft.Xna.Framework.Vector3.Backward,
								_spriteRig.Root.RotationZ ) ),
						_spriteRig.Root.RotationZ + ( float )Math.PI / 2 );

					_spriteRig.SetPose( "Shot", 0d );
					_spriteRig.AnimationSpeed = 2f;

					FlatRedBall.Audio.AudioManager.PlaySound( "wave_emitter" );
					break;

				case CoreWeaponType.Ray:
					_spriteRig.Root.RelativeRotationZVelocity = 0f;
					_ray = new CoreRay(
						_spriteRig.Root.Position + new Microsoft.Xna.Framework.Vector3( 0f, 0f, -0.1f ),
						_spriteRig.Root.RotationZ - MathHelper.PiOver2 );

					FlatRedBall.Audio.AudioManager.PlaySound( "gas" );
					break;

				// First shot of the Scatter burst; the remaining shots and the re-aim are paced by
				// the 0.1 s timer in Update.
				case CoreWeaponType.Scatter:
					var bullet = new CarrionBullet(
						_spriteRig.Root.Position,
						_spriteRig.Root.RotationZ - MathHelper.PiOver2 );
					BulletCollisionProcesser.GetInstance().AddEnemyBullet( bullet );
					ProcessManager.AddProcess( bullet );

					_spriteRig.Animate = true;
					_spriteRig.SetPose( "Shot", 0d );
					_spriteRig.AnimationSpeed = 9f;
					_delayTime = 0.1f;

					FlatRedBall.Audio.AudioManager.PlaySound( "energy" );
					break;
				// The laser receives the current turning speed, and the turret keeps turning for
				// the 1 s delay, so the beam sweeps; Update then zeroes the velocity.
				case CoreWeaponType.Laser:
					_laser = new CoreLaser(
						_spriteRig.Root.Position + new Microsoft.Xna.Framework.Vector3( 0f, 0f, -0.5f ),
						_spriteRig.Root.RotationZ - MathHelper.PiOver2,
						_spriteRig.Root.RelativeRotationZVelocity );

					_spriteRig.SetPose( "Shot", 0d );
					_spriteRig.AnimationSpeed = 0.6f;
					_delayTime = 1f;

					FlatRedBall.Audio.AudioManager.PlaySound( "boss_1_laser" );
					break;
				case CoreWeaponType.Wave:
					_spriteRig.Root.RelativeRotationZVelocity = 0f;

					// Three waves at -45°, 0° and +45° around the barrel direction.
					for( int i = -1; i < 2; i++ )
						new CoreWave(
							_spriteRig.Root.Position,
							_spriteRig.Root.RotationZ - MathHelper.PiOver2 + MathHelper.PiOver4 * i );

					_spriteRig.SetPose( "Shot", 0d );
					_spriteRig.AnimationSpeed = 3f;

					FlatRedBall.Audio.AudioManager.PlaySound( "photon_launcher" );
					break;
				case CoreWeaponType.Magnet:
					_spriteRig.Root.RelativeRotationZVelocity = 0f;

					// Speed 30 along the barrel direction, which is the vector (30,0,0) rotated by
					// RotationZ - π/2.
					_shockBall = new ShockerBall( _spriteRig.Root.Position, 6f );
					_shockBall.Sprite.Velocity = Microsoft.Xna.Framework.Vector3.Transform(
						new Microsoft.Xna.Framework.Vector3( 30f, 0f, 0f ),
						Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(
							Microsoft.Xna.Framework.Vector3.Backward,
							_spriteRig.Root.RotationZ - MathHelper.PiOver2 ) );

					FlatRedBall.Audio.AudioManager.PlaySound( "boss_3_gatherenergy" );
					_spriteRig.SetPose( "Shot", 0d );
					_spriteRig.AnimationSpeed = 3f;
					break;
			}
		}

		/* IProcessableRemovable Members */
		public override void OnRegister( int processID )
		{
			base.OnRegister( processID );
			_spriteRig.SetPose( "idle", 0d );
			_spriteRig.BodySprites.Alpha = 0f;

			// Records the rig's rest orientation so that SetFire can map world angles onto
			// RelativeRotationZ; the π/2 shift matches the barrel pointing at rotation - π/2.
			_zeroRelRotZ = _spriteRig.Root.RelativeRotationZ - MathHelper.PiOver2;
		}
		public override void OnPause()
		{
			base.OnPause();

			// Rotation velocity is not frozen by the base pause, so it is saved and zeroed here
			// and restored by OnResume.
			_savedZRotVelo = _spriteRig.Root.RelativeRotationZVelocity;
			_spriteRig.Root.RelativeRotationZVelocity = 0f;
		}
		public override void OnResume()
		{
			base.OnResume();

			_spriteRig.Root.RelativeRotationZVelocity = _savedZRotVelo;
		}
		public override void OnRemove()
		{
			base.OnRemove();
		}

		/* IProcessable Members */
		public override void Update()
		{
			// End of the fade-in started by Appear: switch to normal blending and run each raised
			// colour channel back down at the same rate.
			if( _spriteRig.BodySprites[0].AlphaRate > 0f &&
				_spriteRig.BodySprites[0].Alpha == 1f )
			{
				foreach( var body in _spriteRig.BodySprites )
				{
					body.BlendOperation = BlendOperation.Regular;

					body.AlphaRate = 0f;
					if( body.RedRate > 0f ) body.RedRate = -0.5f;
					if( body.GreenRate > 0f ) body.GreenRate = -0.5f;
					if( body.BlueRate > 0f ) body.BlueRate = -0.5f;
				}
			}

			// End of the colour fade. The check allows for half a frame of decrease so the colour
			// operation is dropped on the frame the channels reach zero; after that, neither block
			// matches again.
			if( _spriteRig.BodySprites[0].AlphaRate == 0f &&
				_spriteRig.BodySprites[0].Alpha == 1f &&
				// フレームに依存するので減らされた分を足しておく
				_spriteRig.BodySprites[0].Blue - TimeManager.SecondDifference / 2 <= 0f &&
				_spriteRig.BodySprites[0].Green - TimeManager.SecondDifference / 2 <= 0f )
			{
				foreach( var body in _spriteRig.BodySprites )
				{
					body.ColorOperation = ColorOperation.None;

					body.RedRate = body.GreenRate = body.BlueRate = 0f;
				}
			}

			if( _targeting )
			{
				float left =
					Math.Abs( _targetRot - _spriteRig.Root.RelativeRotationZ );
				// 6.2332 is 2π - 0.05, so the 0.05 rad tolerance also holds across the 0/2π wrap.
				if( left < 0.05f || left > 6.2332f )
				{
					Fire();
					_targeting = false;

					// Returning here skips Manage for this frame.
					return;
				}
			}

			// Once the timer runs out, Laser only stops turning; Scatter advances its burst by
			// _shotCount.
			if( _delayTime > 0f )
			{
				_delayTime -= TimeManager.SecondDifference;

				if( _delayTime <= 0f )
				{
					// 連射攻撃なので予約を入れる
					if( _type == CoreWeaponType.Scatter )
					{
						// With the count reset to 1, a burst runs: Fire's shot, timed shots at
						// counts 1 and 2, a re-aim at 3, Fire's shot again, timed shots at 4 and
						// 5, and a stop at 6. The very first burst starts at 0 and so gets one
						// more timed shot.
						if( _shotCount == 6 )
						{
							_spriteRig.Root.RelativeRotationZVelocity = 0f;
							_spriteRig.SetPose( "idle", 0d );
							_spriteRig.AnimationSpeed = 1f;
							_shotCount = 1;
						}
						else
							if( _shotCount == 3 )
							{
								_spriteRig.Animate = false;

								// Same aim computation as SetFire, without a new charge effect;
								// _delayTime stays expired until Fire sets it again.
								_targeting = true;
								var relativeRot =
									GameSetting.CurrentPlayer.RootSprite.Position -
									_spriteRig.Root.Position;
								relativeRot.Normalize();

								_targetRot =
									( float )Math.Acos( Microsoft.Xna.Framework.Vector3.Dot( relativeRot, Microsoft.Xna.Framework.Vector3.Right ) ) *   // 回転差分の絶対値
									//多角形の射影をしているので、ベクトルの下と上で回転方向が変わる
									( Microsoft.Xna.Framework.Vector3.Dot( relativeRot, Microsoft.Xna.Framework.Vector3.Up ) > 0f ? 1 : -1 );
								_targetRot -= _zeroRelRotZ;

								if( _targetRot < 0f )
									_targetRot += Microsoft.Xna.Framework.MathHelper.TwoPi;

								if( _targetRot > _spriteRig.Root.RelativeRotationZ )
									_spriteRig.Root.RelativeRotationZVelocity =
									( _targetRot - _spriteRig.Root.RelativeRotationZ > Microsoft.Xna.Framework.MathHelper.Pi ? -1 : 1 );
								else
									_spriteRig.Root.RelativeRotationZVelocity =
									( _spriteRig.Root.RelativeRotationZ - _targetRot > Microsoft.Xna.Framework.MathHelper.Pi ? 1 : -1 );

								_shotCount++;
							}
							else
							{
								// One timed burst shot, registered both for collision against the
								// player and for per-frame processing.
								var bullet = new CarrionBullet(
									_spriteRig.Root.Position,
									_spriteRig.Root.RotationZ - MathHelper.PiOver2 );
								BulletCollisionProcesser.GetInstance().AddEnemyBullet( bullet );
								ProcessManager.AddProcess( bullet );

								_delayTime = 0.1f;
								_shotCount++;
								_spriteRig.SetPose( "Shot", 0d );
								_spriteRig.AnimationSpeed = 9f;

								FlatRedBall.Audio.AudioManager.PlaySound( "energy" );
							}
					}
					else
						_spriteRig.Root.RelativeRotationZVelocity = 0f;
				}
			}
			else
				if( _spriteRig.JustCycled && _spriteRig.CurrentChain.Name != "idle" )
				{
					// Only when no timer is pending: once a non-idle animation has finished a
					// cycle, the rig returns to idle at normal speed.
					_spriteRig.SetPose( "idle", 0d );
					_spriteRig.AnimationSpeed = 1f;
				}

			// Advances the rig's animation and pose each frame.
			_spriteRig.Manage();
		}
		public override void Destroy()
		{
			// Leaves an explosion and hides the body; projectiles already fired are not destroyed
			// here, only the charge effect.
			base.Destroy();

			OnceEmitParticlePool.Instance.Emit( ref _spriteRig.Root.Position, Direction.None, "explosion" );
			FlatRedBall.Audio.AudioManager.PlaySound( "boom" );

			_spriteRig.BodySprites.Visible = false;

			if( _charge != null ) _charge.Destroy();
		}
	}
}

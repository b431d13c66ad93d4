/*
 * A targeting marker drifts sideways for 2.7 seconds and then calls down a lightning bolt above
 * where it stopped. The constructor registers the marker with the process manager, which then
 * calls Update. Update counts the time down and reverses the marker's direction once. Unleash
 * spawns the bolt, shakes the camera, plays thunder and unregisters the marker. If input is
 * disabled, the marker is torn down at once without striking. Destroy also frees the particle
 * emitter that follows the sprite.
 */
namespace Trashman.Character
{
	public class LigthningBoltTargeting : Common.SpriteObject
	{
		/// <summary>
		/// Shared by every marker and loaded by the first constructor that finds it null; Unleash
		/// plays it only when it is not already playing, so overlapping strikes do not restart it.
		/// </summary>
		private static FlatRedBall.Audio.Sound _sound;

		#region 구조자
		public LigthningBoltTargeting( Microsoft.Xna.Framework.Vector3 position )
		{
			if ( _sound == null )
			{ _sound = FlatRedBall.Audio.AudioManager.GetSound( "thunder_close" ); }
			CreateSprite();
			_sprite.Visible = false;
			_sprite.Position = position;
			_particle = ParticleEffects.TimedEmitParticlePool.Instance.Summon( "prime_targeting", _sprite, -1f );
			_turned = false;
			// Starts moving at 30 units per second, left or right with equal chance.
			_sprite.XVelocity = FlatRedBall.FlatRedBallServices.Random.Next( 2 ) == 0 ? -30 : 30;
			// Must match the 2.7 in Update, which subtracts _timeLeft from it to get elapsed time.
			_timeLeft = 2.7f;
			// One time in three, _uTurnTime is -1, which disables the timed turn, so only
			// the X bounds can trigger the turn.
			if(FlatRedBall.FlatRedBallServices.Random.Next(3) == 0)
			{ _uTurnTime = -1f; }
			else { _uTurnTime = FlatRedBall.FlatRedBallServices.Random.Next( 2 ) + (float)FlatRedBall.FlatRedBallServices.Random.NextDouble(); }
			X10.FRB.ProcessManager.AddProcess( this );
		}
		#endregion

		private void Unleash()
		{
			// The bolt appears 64 units above the marker.
			new Weapons.LightningBolt( _sprite.Position + new Microsoft.Xna.Framework.Vector3( 0f, 64f, 0f ) );
			GameSetting.ActiveCamera.Shake( 2, .8f );
			Destroy();
			X10.FRB.ProcessManager.RemoveProcess( this );
			if ( !_sound.IsPlaying )
			{ _sound.Play(); }
		}


		private ParticleEffects.TimedEmitParticle _particle;
		private float _timeLeft;
		private float _uTurnTime;
		private bool _turned;
		public override void Update()
		{
			if ( !InputControlBinder.Enabled )
			{
				Destroy();
				X10.FRB.ProcessManager.RemoveProcess( this );
				return;
			}
			_timeLeft -= FlatRedBall.TimeManager.SecondDifference;
			if ( _timeLeft <= 0f )
			{
				Unleash();
				return;
			}
			if ( _turned == false )
			{
				// The turn happens once: either when elapsed time reaches _uTurnTime or when X
				// leaves the 2472 to 2616 band.
				if ( ( _uTurnTime >= 0f && (2.7f - _timeLeft) >= _uTurnTime )
					|| _sprite.X <= 2472f || _sprite.X >= 2616f )
				{
					_turned = true;
					// At 30 units per second this gives -60, so the velocity crosses -30 after
					// about one second. The clamp below then fixes it at -30 and stops the
					// acceleration, making the marker reverse at its starting speed.
					_sprite.XAcceleration = -_sprite.XVelocity * 2;
				}
			}
			else { if ( _sprite.XAcceleration != 0 )
				{
					if ( _sprite.XVelocity < -30 )
					{
						_sprite.XVelocity = -30f;
						_sprite.XAcceleration = 0;
					}
					else if ( _sprite.XVelocity > 30 )
					{
						_sprite.XVelocity = 30f;
						_sprite.XAcceleration = 0;
					}
				} }
			PausedUpdate();
		}
		public override void PausedUpdate()
		{
		}
		public override void Destroy()
		{
			_particle.Destroy();
			base.Destroy();
		}
	}
}

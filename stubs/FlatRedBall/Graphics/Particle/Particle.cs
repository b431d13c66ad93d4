// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using Microsoft.Xna.Framework;
using FlatRedBall.Math;

namespace FlatRedBall.Graphics.Particle
{
	public enum RangeType { Uniform, Component, Wedge, Cone }

	/// <summary>How each particle starts: its speed, pull, size, turn and colour, each with a random range.</summary>
	public class EmissionSettings
	{
		public RangeType VelocityRangeType = RangeType.Component;
		public float XVelocity, YVelocity, ZVelocity, XVelocityRange, YVelocityRange;
		public float XAcceleration, YAcceleration, XAccelerationRange, YAccelerationRange;
		public float WedgeAngle, WedgeSpread;
		public float ScaleX = 1, ScaleY = 1, ScaleXRange, ScaleYRange, ScaleXVelocity, ScaleYVelocity;
		public float RotationZ, Red, Green, Blue;

		internal EmissionSettings Clone()
		{
			return (EmissionSettings)MemberwiseClone();
		}
	}

	/// <summary>
	/// Makes particle sprites at its position. Its data is not loaded, so it is blank: it emits one
	/// untextured particle every tenth of a second that lives one second.
	/// </summary>
	public class Emitter : PositionedObject
	{
		public EmissionSettings EmissionSettings = new EmissionSettings();
		public Layer LayerToEmitOn;
		public bool ParentVelocityChangesEmissionVelocity, BoundedEmission;
		const float SecondFrequency = 0.1f, SecondsLasting = 1;
		float _sinceEmission;

		/// <summary>Emits whenever the emission period has passed since the last emission.</summary>
		public void TimedEmit()
		{
			TimedEmit(null);
		}

		public void TimedEmit(SpriteList particles)
		{
			_sinceEmission += TimeManager.SecondDifference;
			if (_sinceEmission < SecondFrequency)
				return;
			_sinceEmission %= SecondFrequency;
			Emit(particles);
		}

		public void Emit()
		{
			Emit(null);
		}

		void Emit(SpriteList particles)
		{
			UpdateDependencies();
			EmissionSettings s = EmissionSettings;
			System.Random random = FlatRedBallServices.Random;
			Sprite particle = new Sprite();
			particle.Position = Position;
			particle.Velocity = new Vector3(s.XVelocity + s.XVelocityRange * (float)random.NextDouble(), s.YVelocity + s.YVelocityRange * (float)random.NextDouble(), s.ZVelocity);
			if (s.VelocityRangeType == RangeType.Wedge || s.VelocityRangeType == RangeType.Cone)
				particle.Velocity = Vector3.Transform(particle.Velocity, Matrix.CreateRotationZ(s.WedgeAngle + s.WedgeSpread * ((float)random.NextDouble() - 0.5f)));
			if (ParentVelocityChangesEmissionVelocity && Parent != null)
				particle.Velocity += Parent.Top.Velocity;
			particle.Acceleration = new Vector3(s.XAcceleration + s.XAccelerationRange * (float)random.NextDouble(), s.YAcceleration + s.YAccelerationRange * (float)random.NextDouble(), 0);
			particle.ScaleX = s.ScaleX + s.ScaleXRange * (float)random.NextDouble();
			particle.ScaleY = s.ScaleY + s.ScaleYRange * (float)random.NextDouble();
			particle.ScaleXVelocity = s.ScaleXVelocity;
			particle.ScaleYVelocity = s.ScaleYVelocity;
			particle.RotationZ = RotationZ + s.RotationZ;
			particle.Red = s.Red;
			particle.Green = s.Green;
			particle.Blue = s.Blue;
			particle._secondsToLive = SecondsLasting;
			SpriteManager.AddParticleSprite(particle);
			if (LayerToEmitOn != null)
				SpriteManager.AddToLayer(particle, LayerToEmitOn);
			if (particles != null)
				particles.Add(particle);
		}

		internal Emitter Clone()
		{
			Emitter copy = (Emitter)CloneBase();
			copy.EmissionSettings = EmissionSettings.Clone();
			return copy;
		}
	}

	public class EmitterList : PositionedObjectList<Emitter>
	{
		public string Name;

		public void TimedEmit()
		{
			foreach (Emitter emitter in ToArray())
				emitter.TimedEmit();
		}

		public void Emit()
		{
			foreach (Emitter emitter in ToArray())
				emitter.Emit();
		}

		/// <summary>Copies of the emitters, with their own settings.</summary>
		public EmitterList Clone()
		{
			EmitterList copy = new EmitterList();
			copy.Name = Name;
			foreach (Emitter emitter in this)
				copy.Add(emitter.Clone());
			return copy;
		}
	}
}

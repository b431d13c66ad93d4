/*
 * Keeps a queue of ready-made particle effects for each name so that effects can be reused instead
 * of rebuilt. LoadParticle builds an effect from a loader, records each emitter's position and
 * emission settings, and fills the queue with clones. Summon takes an effect from the queue,
 * places it or attaches it to a parent, rotates its settings if asked, and hands it to
 * ProcessManager. StoreEmitter writes the recorded values back and returns the effect to its
 * queue. All three share dictionaries keyed by the emitter list's Name, so a name must be loaded
 * before Summon can use it.
 */
using System;
using X10.FRB;
using FlatRedBall;
using FlatRedBall.Math;
using FlatRedBall.Graphics.Particle;
using Microsoft.Xna.Framework;
using Trashman.AssetLoader.Prototype;
using System.Collections.Generic;

namespace Trashman.ParticleEffects
{
	public class TimedEmitParticlePool
	{
		#region field

		/// <summary>
		/// The single shared pool, created lazily by Instance or Clear.
		/// </summary>
		private static TimedEmitParticlePool _instance;

		/// <summary>
		/// Idle effects per name. An effect leaves its queue when summoned and comes back only
		/// through StoreEmitter.
		/// </summary>
		private Dictionary<string, Queue<TimedEmitParticle>> _emitterPool;
		/// <summary>
		/// The loader is kept per name so that Summon can build one more effect when that name's
		/// queue is empty.
		/// </summary>
		private Dictionary<string, EmitterListLoader> _loaderPool;

		/// <summary>
		/// Original emitter values per name, in the same order as the Emitters list. StoreEmitter
		/// uses them to undo the offsets and rotations that Summon applies.
		/// </summary>
		private Dictionary<string, EmitterInfo[]> _savedInfo;

		#endregion

		#region constructor
		private TimedEmitParticlePool()
		{
			_emitterPool = new Dictionary<string, Queue<TimedEmitParticle>>();
			_loaderPool = new Dictionary<string, EmitterListLoader>();
			_savedInfo = new Dictionary<string, EmitterInfo[]>();
		}

		/// <summary>
		/// Lazily creates the pool on first read and returns that same object afterwards.
		/// </summary>
		public static TimedEmitParticlePool Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new TimedEmitParticlePool();
				}
				return _instance;
			}
		}

		#endregion

		#region public method

		/// <summary>
		/// Empties all three maps rather than replacing the instance. Effects still running keep
		/// their names, but StoreEmitter then drops them because their names are no longer in
		/// _savedInfo.
		/// </summary>
		public static void Clear()
		{
			if (_instance == null)
			{
				_instance = new TimedEmitParticlePool();
			}
			else
			{
				_instance._emitterPool.Clear();
				_instance._loaderPool.Clear();
				_instance._savedInfo.Clear();
			}
		}

		public void LoadParticle(string name, EmitterListLoader loader, int numberOfInstance)
		{
			// The first branch runs for an unknown name or an empty queue and builds a fresh base
			// effect. Otherwise, clones of the queue's head are added.
			if ( (_emitterPool.ContainsKey(name) == false) ||
				 (_emitterPool.ContainsKey(name) == true && _emitterPool[name].Count == 0))
			{
				TimedEmitParticle baseEmitter = new TimedEmitParticle();
				// The list named "PlayScreen" is fetched and renamed to the pool key. StoreEmitter
				// later finds the recorded values through that renamed Name.
				baseEmitter.Emitters = loader.GetEmitterList("PlayScreen");
				baseEmitter.Emitters.Name = name;
				// EmitterInfo is a struct, so each array slot can be filled in place through
				// savedInfo[i].
				EmitterInfo[] savedInfo = new EmitterInfo[baseEmitter.Emitters.Count];

				for (int i = 0; i < baseEmitter.Emitters.Count; i++)
				{
					savedInfo[i].PositionX = baseEmitter.Emitters[i].Position.X;
					savedInfo[i].PositionY = baseEmitter.Emitters[i].Position.Y;
					savedInfo[i].PositionZ = baseEmitter.Emitters[i].Position.Z;
					savedInfo[i].RotationZ = baseEmitter.Emitters[i].RotationZ;

					savedInfo[i].EmissionScaleX = baseEmitter.Emitters[i].EmissionSettings.ScaleX;
					savedInfo[i].EmissionScaleY = baseEmitter.Emitters[i].EmissionSettings.ScaleY;
					savedInfo[i].EmissionScaleXRange = baseEmitter.Emitters[i].EmissionSettings.ScaleXRange;
					savedInfo[i].EmissionScaleYRange = baseEmitter.Emitters[i].EmissionSettings.ScaleYRange;

					savedInfo[i].SettingRotationZ = baseEmitter.Emitters[i].EmissionSettings.RotationZ;
					savedInfo[i].SettingVeloX = baseEmitter.Emitters[i].EmissionSettings.XVelocity;
					savedInfo[i].SettingVeloY = baseEmitter.Emitters[i].EmissionSettings.YVelocity;
					savedInfo[i].SettingVeloRangeX = baseEmitter.Emitters[i].EmissionSettings.XVelocityRange;
					savedInfo[i].SettingVeloRangeY = baseEmitter.Emitters[i].EmissionSettings.YVelocityRange;
					savedInfo[i].SettingAccX = baseEmitter.Emitters[i].EmissionSettings.XAcceleration;
					savedInfo[i].SettingAccY = baseEmitter.Emitters[i].EmissionSettings.YAcceleration;
					savedInfo[i].SettingAccRangeX = baseEmitter.Emitters[i].EmissionSettings.XAccelerationRange;
					savedInfo[i].SettingAccRangeY = baseEmitter.Emitters[i].EmissionSettings.YAccelerationRange;

					savedInfo[i].SettingWedgeAngle = baseEmitter.Emitters[i].EmissionSettings.WedgeAngle;
					savedInfo[i].SettingWedgeSpread = baseEmitter.Emitters[i].EmissionSettings.WedgeSpread;
				}

				// An existing but empty queue gets only the fresh base; numberOfInstance is
				// ignored here, and the original loader and recorded values are kept. When Summon
				// refills with 1, exactly one effect is added.
				if (_emitterPool.ContainsKey(name))
				{
					_emitterPool[name].Enqueue(baseEmitter);
				}
				else
				{
					Queue<TimedEmitParticle> pool = new Queue<TimedEmitParticle>(numberOfInstance);
					pool.Enqueue(baseEmitter);

					// The loop starts at 1 because the base counts as the first instance. For
					// example, 3 gives the base plus 2 clones, and 0 or less still leaves one.
					for (int i = 1; i < numberOfInstance; i++)
					{
						TimedEmitParticle instance = new TimedEmitParticle();
						instance.Emitters = baseEmitter.Emitters.Clone();
						instance.Emitters.Name = baseEmitter.Emitters.Name;
						pool.Enqueue(instance);
					}

					_emitterPool[name] = pool;
					_loaderPool[name] = loader;
					_savedInfo[name] = savedInfo;
				}
			}
			else
			{
				// The head is only peeked, not removed. Queued effects already hold their original
				// values, fresh or restored, so the clones start from those values too.
				TimedEmitParticle instance = _emitterPool[name].Peek();
				for (int i = 0; i < numberOfInstance; i++)
				{
					TimedEmitParticle clone = new TimedEmitParticle();
					clone.Emitters = instance.Emitters.Clone();
					clone.Emitters.Name = instance.Emitters.Name;
					_emitterPool[name].Enqueue(clone);
				}
			}
		}

		/// <summary>
		/// Detaches each emitter, restores its recorded values by index, then queues it again. If
		/// the name is not in _savedInfo, the effect is not queued.
		/// </summary>
		public void StoreEmitter(TimedEmitParticle emitterList)
		{
			if (_savedInfo.ContainsKey(emitterList.Emitters.Name))
			{
				EmitterInfo[] info = _savedInfo[emitterList.Emitters.Name];
				for (int i = 0; i < emitterList.Emitters.Count; i++)
				{
					Emitter emitter = emitterList.Emitters[i];
					// Detaching comes first so that the positions written below are absolute
					// rather than relative to a former parent.
					emitter.Detach();

					emitter.Position.X = info[i].PositionX;
					emitter.Position.Y = info[i].PositionY;
					emitter.Position.Z = info[i].PositionZ;
					emitter.RotationZ = info[i].RotationZ;

					emitter.EmissionSettings.ScaleX = info[i].EmissionScaleX;
					emitter.EmissionSettings.ScaleY = info[i].EmissionScaleY;
					emitter.EmissionSettings.ScaleXRange = info[i].EmissionScaleXRange;
					emitter.EmissionSettings.ScaleYRange = info[i].EmissionScaleYRange;

					emitter.EmissionSettings.RotationZ = info[i].SettingRotationZ;
					emitter.EmissionSettings.XVelocity = info[i].SettingVeloX;
					emitter.EmissionSettings.YVelocity = info[i].SettingVeloY;
					emitter.EmissionSettings.XVelocityRange = info[i].SettingVeloRangeX;
					emitter.EmissionSettings.YVelocityRange = info[i].SettingVeloRangeY;
					emitter.EmissionSettings.XAcceleration = info[i].SettingAccX;
					emitter.EmissionSettings.YAcceleration = info[i].SettingAccY;
					emitter.EmissionSettings.XAccelerationRange = info[i].SettingAccRangeX;
					emitter.EmissionSettings.YAccelerationRange = info[i].SettingAccRangeY;

					emitter.EmissionSettings.WedgeAngle = info[i].SettingWedgeAngle;
					emitter.EmissionSettings.WedgeSpread = info[i].SettingWedgeSpread;
				}

				// back to pool
				_emitterPool[emitterList.Emitters.Name].Enqueue(emitterList);
			}
		}

		/// <summary>
		/// Without a lifetime the effect runs until Destroy is called on it.
		/// </summary>
		public TimedEmitParticle Summon(string name, ref Vector3 position)
		{
			return Summon(name, ref position, -1f);
		}

		public TimedEmitParticle Summon(string name, PositionedObject parent)
		{
			return Summon(name, parent, -1f);
		}

		public TimedEmitParticle Summon(string name, ref Vector3 position, float lifeTime)
		{
			// The position is passed twice, but the relativePosition slot is read only when a
			// parent is given, and parent is null here.
			return Summon(name, ref position, null, ref position, 0, 0, lifeTime);
		}

		public TimedEmitParticle Summon(string name, ref Vector3 position, float rotationZ, float lifeTime)
		{
			return Summon(name, ref position, null, ref position, rotationZ, 0, lifeTime);
		}

		public TimedEmitParticle Summon(string name, ref Vector3 position, float rotationZ, int damage, float lifeTime)
		{
			return Summon(name, ref position, null, ref position, rotationZ, damage, lifeTime);
		}

		public TimedEmitParticle Summon(string name, PositionedObject parent, float lifeTime)
		{
			Vector3 zero = Vector3.Zero;
			// The parent's Position fills the position slot, which the core Summon never reads
			// when a parent is present. The effect is therefore attached with a zero offset.
			return Summon(name, ref parent.Position, parent, ref zero, 0, 0, lifeTime);
		}

		public TimedEmitParticle Summon(string name, PositionedObject parent, ref Vector3 relativePosition, float lifeTime)
		{
			return Summon(name, ref parent.Position, parent, ref relativePosition, 0, 0, lifeTime);
		}

		public TimedEmitParticle Summon(string name, PositionedObject parent, ref Vector3 relativePosition, float relativeRotationZ, float lifeTime)
		{
			return Summon(name, ref parent.Position, parent, ref relativePosition, relativeRotationZ, 0, lifeTime);
		}

		public TimedEmitParticle Summon(string name, PositionedObject parent, ref Vector3 relativePosition, float relativeRotationZ, int damage, float lifeTime)
		{
			return Summon(name, ref parent.Position, parent, ref relativePosition, relativeRotationZ, damage, lifeTime);
		}

		/// <summary>
		/// Each emitter's Position holds its recorded offset on entry, and this method turns that
		/// offset into a parented, rotated or shifted placement.
		/// </summary>
		private TimedEmitParticle Summon(string name, ref Vector3 position, PositionedObject parent, 
			ref Vector3 relativePosition, float rotationZ, int damage, float lifeTime)
		{
			if (_emitterPool.ContainsKey(name) == false)
			{
				// An unknown name throws, while a known but exhausted name is refilled below.
				throw new Exception(name + " Emitter has not been loaded.");
			}

			if (_emitterPool[name].Count == 0)
			{
				// The stored loader builds one extra effect, so the pool grows on demand.
				LoadParticle(name, _loaderPool[name], 1);
			}

			TimedEmitParticle emitterList = _emitterPool[name].Dequeue();
			Vector3 tempVector;
			Vector3 newVector;
			Vector3 newVelocity;
			Vector3 newAccelerate;

			for (int i = 0; i < emitterList.Emitters.Count; i++)
			{
				Emitter emitter = emitterList.Emitters[i];

				// The cast to object makes this a reference check that skips any overloaded == on
				// PositionedObject.
				if ((object)parent != null)
				{
					// The recorded offset is added to the caller's offset. For example, an emitter
					// at (2,0,0) with relativePosition (0,1,0) ends up at (2,1,0) relative to the
					// parent.
					emitter.RelativePosition = emitter.Position + relativePosition;
					emitter.AttachTo(parent, false);
					emitter.RelativeRotationZ = rotationZ;

					if (rotationZ != 0)
					{
						// Rotating about Vector3.Backward (the +Z axis) by rotationZ = π/2 turns
						// the offset (2,1,0) into (-1,2,0).
						emitter.RelativePosition = Vector3.Transform(
							emitter.RelativePosition, Quaternion.CreateFromAxisAngle(Vector3.Backward, rotationZ));
						emitter.RelativeRotationZ = rotationZ;
					}
				}
				else if (rotationZ != 0)
				{
					tempVector = Vector3.Zero;
					newVector = Vector3.Zero;
					newVelocity = Vector3.Zero;
					newAccelerate = Vector3.Zero;

					// Without a parent, the emitter's offset, velocity and acceleration are
					// rotated about +Z, and the offset is added to the world position.
					Quaternion newQuaternion = Quaternion.CreateFromAxisAngle(Vector3.Backward, rotationZ);

					tempVector.X = emitter.Position.X;
					tempVector.Y = emitter.Position.Y;
					tempVector.Z = emitter.Position.Z;
					Vector3.Transform(ref tempVector, ref newQuaternion, out newVector);
					Vector3.Add(ref position, ref newVector, out emitter.Position);

					// The rotation given to emitted particles is shifted by the same angle.
					emitter.EmissionSettings.RotationZ += rotationZ;

					switch (emitter.EmissionSettings.VelocityRangeType)
					{
						// For Component ranges, the velocity and its range are rotated as vectors.
						// For example, XVelocity 5 and YVelocity 0 rotated by π/2 become about 0
						// and 5, and the range components can turn negative.
						case RangeType.Component:
							// velocity
							tempVector.X = emitter.EmissionSettings.XVelocity;
							tempVector.Y = emitter.EmissionSettings.YVelocity;
							tempVector.Z = 0;
							Vector3.Transform(ref tempVector, ref newQuaternion, out newVelocity);

							tempVector.X = emitter.EmissionSettings.XVelocityRange;
							tempVector.Y = emitter.EmissionSettings.YVelocityRange;
							tempVector.Z = 0;
							Vector3.Transform(ref tempVector, ref newQuaternion, out newVector);

							emitter.EmissionSettings.XVelocity = newVelocity.X;
							emitter.EmissionSettings.YVelocity = newVelocity.Y;
							emitter.EmissionSettings.XVelocityRange = newVector.X;
							emitter.EmissionSettings.YVelocityRange = newVector.Y;
							break;
						case RangeType.Wedge:
						case RangeType.Cone:
							// Wedge and cone ranges only shift their aim angle. Other range types
							// keep their velocity unrotated.
							emitter.EmissionSettings.WedgeAngle += rotationZ;
							break;
					}

					// acceleration
					tempVector.X = emitter.EmissionSettings.XAcceleration;
					tempVector.Y = emitter.EmissionSettings.YAcceleration;
					tempVector.Z = 0;
					// Acceleration and its range are rotated whatever the velocity range type is.
					Vector3.Transform(ref tempVector, ref newQuaternion, out newAccelerate);

					tempVector.X = emitter.EmissionSettings.XAccelerationRange;
					tempVector.Y = emitter.EmissionSettings.YAccelerationRange;
					tempVector.Z = 0;
					Vector3.Transform(ref tempVector, ref newQuaternion, out newVector);

					emitter.EmissionSettings.XAcceleration = newAccelerate.X;
					emitter.EmissionSettings.YAcceleration = newAccelerate.Y;
					emitter.EmissionSettings.XAccelerationRange = newVector.X;
					emitter.EmissionSettings.YAccelerationRange = newVector.Y;
					emitter.EmissionSettings.YAccelerationRange = newVector.Y;
				}
				else
				{
					// With no parent and no rotation, the recorded offset is simply moved to the
					// world position.
					emitter.Position += position;
				}
			}

			// Damage and lifetime are set on every summon, with -1 from the short overloads. The
			// effect is then registered with ProcessManager before it is returned.
			emitterList.Damage = damage;
			emitterList.LifeTime = lifeTime;
			ProcessManager.AddProcess(emitterList);

			return emitterList;
		}

		#endregion

		#region	inner struct
		/// <summary>
		/// Records only these values. Any other emitter property changed while an effect is out is
		/// not restored by StoreEmitter.
		/// </summary>
		private struct EmitterInfo
		{
			public float PositionX;
			public float PositionY;
			public float PositionZ;
			public float RotationZ;

			public float EmissionScaleX;
			public float EmissionScaleY;
			public float EmissionScaleXRange;
			public float EmissionScaleYRange;

			public float SettingRotationZ;
			public float SettingVeloX;
			public float SettingVeloY;
			public float SettingVeloRangeX;
			public float SettingVeloRangeY;
			public float SettingAccX;
			public float SettingAccY;
			public float SettingAccRangeX;
			public float SettingAccRangeY;

			public float SettingWedgeAngle;
			public float SettingWedgeSpread;
		}
		#endregion
	}
}

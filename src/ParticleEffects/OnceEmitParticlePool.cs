/*
 * Keeps one shared pool of particle emitter lists, keyed by name, and fires a whole list once at a
 * given world position, optionally turned by an angle about the Z axis. LoadParticle must run for
 * a name before any Emit with it: it stores the loader's emitter list along with a snapshot of
 * each emitter's offset and motion settings. Each Emit shifts and rotates the stored emitters in
 * place, fires them all on the chosen layer, then writes the snapshot back, so the next call
 * starts from the loaded values again. The shorter Emit overloads pass no layer, and the Direction
 * overloads first turn a facing into an angle.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Trashman.AssetLoader.Prototype;
using Trashman.Common;

namespace Trashman.ParticleEffects
{
    public class OnceEmitParticlePool
    {
        #region Class Members

        /// <summary>
        /// Created lazily by Instance or Clear; the constructor is private, so every caller shares
        /// this one pool.
        /// </summary>
        private static OnceEmitParticlePool _instance;
        /// <summary>
        /// The emitters themselves, mutated during each Emit and restored afterwards; they act as
        /// offsets relative to the emit position.
        /// </summary>
        private Dictionary<string, FlatRedBall.Graphics.Particle.EmitterList> _effectEmitterDict;
        /// <summary>
        /// Per name, the loaded values of each emitter, index-aligned with the list stored under
        /// the same name in _effectEmitterDict.
        /// </summary>
        private Dictionary<string, EmitterInfo[]> _savedInfo;
        /// <summary>
        /// Set by Emit and read by InternalEmit, so these two fields carry state between the calls
        /// of one Emit.
        /// </summary>
        private FlatRedBall.Graphics.Particle.EmitterList _currentEmitList;
        private FlatRedBall.Graphics.Layer _layer;

        public static OnceEmitParticlePool Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new OnceEmitParticlePool();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Empties both dictionaries but keeps the instance, so every name must be loaded again
        /// before it can be emitted; if no instance exists yet, this creates an empty one.
        /// </summary>
        public static void Clear()
        {
            if (_instance == null)
            {
                _instance = new OnceEmitParticlePool();
            }
            else
            {
                _instance._effectEmitterDict.Clear();
                _instance._savedInfo.Clear();
            }
        }

        private OnceEmitParticlePool()
        {
            _effectEmitterDict = new Dictionary<string, FlatRedBall.Graphics.Particle.EmitterList>(50);
            _savedInfo = new Dictionary<string, EmitterInfo[]>(50);
        }

        /// <summary>
        /// Holds only the fields that Emit changes, so ResetEmitter can undo exactly those changes.
        /// </summary>
        private struct EmitterInfo
        {
            public float PositionX;
            public float PositionY;
            public float PositionZ;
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
        }

        #endregion

        #region Method

        /// <summary>
        /// Only the first load of a name is kept; later calls with the same name leave the stored
        /// list and snapshot untouched, even with a different loader.
        /// </summary>
        public void LoadParticle(string name, EmitterListLoader loader)
        {
            if (!_effectEmitterDict.ContainsKey(name))
            {
                var emitList = loader.GetEmitterList("PlayScreen");
                // One entry per emitter at the same index, which lets ResetEmitter pair entry i
                // with emitter i.
                var eInfoArray = new EmitterInfo[emitList.Count];
                for (var i = 0; i < emitList.Count; i++)
                {
                    eInfoArray[i].PositionX = emitList[i].Position.X;
                    eInfoArray[i].PositionY = emitList[i].Position.Y;
                    eInfoArray[i].PositionZ = emitList[i].Position.Z;

                    eInfoArray[i].SettingRotationZ = emitList[i].EmissionSettings.RotationZ;
                    eInfoArray[i].SettingVeloX = emitList[i].EmissionSettings.XVelocity;
                    eInfoArray[i].SettingVeloY = emitList[i].EmissionSettings.YVelocity;
                    eInfoArray[i].SettingVeloRangeX = emitList[i].EmissionSettings.XVelocityRange;
                    eInfoArray[i].SettingVeloRangeY = emitList[i].EmissionSettings.YVelocityRange;

                    eInfoArray[i].SettingAccX = emitList[i].EmissionSettings.XAcceleration;
                    eInfoArray[i].SettingAccY = emitList[i].EmissionSettings.YAcceleration;
                    eInfoArray[i].SettingAccRangeX = emitList[i].EmissionSettings.XAccelerationRange;
                    eInfoArray[i].SettingAccRangeY = emitList[i].EmissionSettings.YAccelerationRange;

                    eInfoArray[i].SettingWedgeAngle = emitList[i].EmissionSettings.WedgeAngle;
                }

                _effectEmitterDict[name] = emitList;
                _savedInfo[name] = eInfoArray;
            }
        }

        public void Emit(ref Vector3 position, Direction direction, string emitterFile)
        {
            Emit(ref position, direction, emitterFile, null);
        }

        public void Emit(ref Vector3 position, float angle, string emitterFile)
        {
            Emit(ref position, angle, emitterFile, null);
        }

        public void Emit(ref Vector3 position, Direction direction, string emitterFile, FlatRedBall.Graphics.Layer layer)
        {
            // Eight facings in 45-degree steps: a direction whose value is 2 gives 2 * Pi/4 =
            // Pi/2, a quarter turn. None turns nothing.
            var angle = direction == Direction.None ? 0f : (int)direction * MathHelper.PiOver4;
            Emit(ref position, angle, emitterFile, layer);
        }

        /// <summary>
        /// Throws KeyNotFoundException from the dictionary indexer when emitterFile was never
        /// loaded or was dropped by Clear.
        /// </summary>
        public void Emit(ref Vector3 position, float angle, string emitterFile, FlatRedBall.Graphics.Layer layer)
        {
            _layer = layer;
            var vector = Vector3.Zero;
            var outVector = Vector3.Zero;
            var outVector2 = Vector3.Zero;
            // Vector3.Backward is (0, 0, 1), so this turns X and Y about the Z axis and leaves Z
            // unchanged; with angle Pi/2, an offset of (10, 0, 0) becomes (0, 10, 0).
            var quaternion = Quaternion.CreateFromAxisAngle(Vector3.Backward, angle);
            _currentEmitList = _effectEmitterDict[emitterFile];
            for (var i = 0; i < _currentEmitList.Count; i++)
            {
                var emitter = _currentEmitList[i];

                // Any non-zero angle rotates. At zero, each emitter is only shifted by position
                // and its settings stay as loaded.
                if (angle != 0)
                {
                    vector.X = emitter.Position.X;
                    vector.Y = emitter.Position.Y;
                    vector.Z = emitter.Position.Z;
                    Vector3.Transform(ref vector, ref quaternion, out outVector);
                    // The rotated offset is added to the emit position: from (100, 50, 0) with
                    // offset (0, 10, 0), the emitter sits at (100, 60, 0).
                    Vector3.Add(ref position, ref outVector, out emitter.Position);

                    emitter.EmissionSettings.RotationZ += angle;
                    // For Uniform, both the base velocity and its range are rotated as vectors, so
                    // (5, 0) at Pi/2 becomes (0, 5). For Wedge and Cone, only the wedge angle is
                    // shifted. Any other range type keeps its velocity as loaded.
                    switch (emitter.EmissionSettings.VelocityRangeType)
                    {
                        case FlatRedBall.Graphics.Particle.RangeType.Uniform:
                            vector.X = emitter.EmissionSettings.XVelocity;
                            vector.Y = emitter.EmissionSettings.YVelocity;
                            vector.Z = 0;
                            Vector3.Transform(ref vector, ref quaternion, out outVector);
                            vector.X = emitter.EmissionSettings.XVelocityRange;
                            vector.Y = emitter.EmissionSettings.YVelocityRange;
                            vector.Z = 0;
                            Vector3.Transform(ref vector, ref quaternion, out outVector2);

                            emitter.EmissionSettings.XVelocity = outVector.X;
                            emitter.EmissionSettings.YVelocity = outVector.Y;
                            emitter.EmissionSettings.XVelocityRange = outVector2.X;
                            emitter.EmissionSettings.YVelocityRange = outVector2.Y;
                            break;
                        case FlatRedBall.Graphics.Particle.RangeType.Wedge:
                        case FlatRedBall.Graphics.Particle.RangeType.Cone:
                            emitter.EmissionSettings.WedgeAngle += angle;
                            break;
                    }

                    // Acceleration and its range are rotated the same way for every range type.
                    vector.X = emitter.EmissionSettings.XAcceleration;
                    vector.Y = emitter.EmissionSettings.YAcceleration;
                    vector.Z = 0;
                    Vector3.Transform(ref vector, ref quaternion, out outVector);
                    vector.X = emitter.EmissionSettings.XAccelerationRange;
                    vector.Y = emitter.EmissionSettings.YAccelerationRange;
                    vector.Z = 0;
                    Vector3.Transform(ref vector, ref quaternion, out outVector2);

                    emitter.EmissionSettings.XAcceleration = outVector.X;
                    emitter.EmissionSettings.YAcceleration = outVector.Y;
                    emitter.EmissionSettings.XAccelerationRange = outVector2.X;
                    emitter.EmissionSettings.YAccelerationRange = outVector2.Y;
                    emitter.EmissionSettings.YAccelerationRange = outVector2.Y;
                }
                else
                {
                    // Unrotated case: an emitter at (10, 0, 0) emitted at (100, 50, 0) fires from
                    // (110, 50, 0).
                    Vector3.Add(ref emitter.Position, ref position, out emitter.Position);
                }
            }

            // Emission happens while the shifted values are in place; the reset must follow, or
            // the next Emit would add its offset and angle on top of this one.
            InternalEmit();
            // Uses the snapshot stored under the same name as the list, so the two arrays line up
            // index for index.
            ResetEmitter(_currentEmitList, _savedInfo[emitterFile]);
        }

        /// <summary>
        /// Sets the layer on every emitter before firing it, so a layer left over from an earlier
        /// call does not carry into this one.
        /// </summary>
        private void InternalEmit()
        {
            foreach (var e in _currentEmitList)
            {
                e.LayerToEmitOn = _layer;
                e.Emit();
            }
        }


        /// <summary>
        /// Writes the loaded values back field by field; position, rotation, velocity, acceleration
        /// and wedge angle are exactly the values Emit can change.
        /// </summary>
        private void ResetEmitter(FlatRedBall.Graphics.Particle.EmitterList emitterList, EmitterInfo[] eInfo)
        {
            for (var i = 0; i < emitterList.Count; i++)
            {
                var emitter = emitterList[i];
                emitter.Position.X = eInfo[i].PositionX;
                emitter.Position.Y = eInfo[i].PositionY;
                emitter.Position.Z = eInfo[i].PositionZ;

                emitter.EmissionSettings.RotationZ = eInfo[i].SettingRotationZ;
                emitter.EmissionSettings.XVelocity = eInfo[i].SettingVeloX;
                emitter.EmissionSettings.YVelocity = eInfo[i].SettingVeloY;
                emitter.EmissionSettings.XVelocityRange = eInfo[i].SettingVeloRangeX;
                emitter.EmissionSettings.YVelocityRange = eInfo[i].SettingVeloRangeY;

                emitter.EmissionSettings.XAcceleration = eInfo[i].SettingAccX;
                emitter.EmissionSettings.YAcceleration = eInfo[i].SettingAccY;
                emitter.EmissionSettings.XAccelerationRange = eInfo[i].SettingAccRangeX;
                emitter.EmissionSettings.YAccelerationRange = eInfo[i].SettingAccRangeY;

                emitter.EmissionSettings.WedgeAngle = eInfo[i].SettingWedgeAngle;
            }
        }

        #endregion
    }
}

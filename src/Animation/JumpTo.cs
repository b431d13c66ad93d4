/*
 * Drives an enemy's root sprite through a timed ballistic jump. The constructor reads target
 * coordinates from a dictionary. Each coordinate is either fixed or drawn at random from a Min/Max
 * pair, then offset by an optional basePosition. OnEnter sets each axis velocity so the sprite
 * reaches the target after timeOut seconds under its existing acceleration. Proceed then counts
 * timeOut down, so OnEnter must run first while timeOut is still full.
 */
using System;
using System.Collections.Generic;
using FlatRedBall;
using Microsoft.Xna.Framework;
using Trashman.Character;
using Trashman.Common;


namespace Trashman.Animation {
    public class JumpTo : Animator {
        /// <summary>
        /// True when the description names the axis; a false axis gets the sprite's current
        /// coordinate in OnEnter, so there is no displacement on it.
        /// </summary>
        bool useX, useY, useZ;
        float x, y, z;

        float timeOut;
        Random random;

        /// <summary>
        /// An exact key wins; otherwise nameMin and nameMax must both be present for a random pick.
        /// Values must be boxed floats, or the unboxing casts throw.
        /// </summary>
        float getFloat(Dictionary<string, object> hash, string name, float defaultValue) {
            if (hash.ContainsKey(name) == true) return (float)hash[name];

            string nameMin = name + "Min";
            string nameMax = name + "Max";
            if (hash.ContainsKey(nameMin) == true && hash.ContainsKey(nameMax) == true) {
                float min = (float)hash[nameMin];
                float max = (float)hash[nameMax];
                return RandomRange(min, max);
            }
            return defaultValue;
        }

        public JumpTo(Dictionary<string, object> description) {
            random = new Random();
            timeOut = getFloat(description, "timeOut", 0.5f);

            Vector3 basePosition;
            if (description.ContainsKey("basePosition") == true)
                basePosition = (Vector3)description["basePosition"];
            else
                basePosition = new Vector3();

            x = getFloat(description, "x", 0) + basePosition.X;
            y = getFloat(description, "y", 0) + basePosition.Y;
            z = getFloat(description, "z", 0) + basePosition.Z;
            // If only xMin is given, getFloat falls back to 0 while useX is still true, so the
            // target becomes basePosition.X.
            useX = description.ContainsKey("x") || description.ContainsKey("xMin");
            useY = description.ContainsKey("y") || description.ContainsKey("yMin");
            useZ = description.ContainsKey("z") || description.ContainsKey("zMin");
        }

        protected float RandomRange(float min, float max) {
            // NextDouble lies in [0,1), so the result lies in [min,max); for example, min 2, max 6
            // and a draw of 0.25 give 3.
            return Convert.ToSingle(min + random.NextDouble() * (max - min));
        }

        protected float GetInitialVelocity(float accel, float src, float dst) {
            float d = dst - src;
            // Solves d = v0·t + ½·a·t² for v0; for example, d 10, timeOut 0.5 and accel -40 give
            // 20 + 10 = 30.
            float v_0 = Convert.ToSingle(d / timeOut - 0.5 * accel * timeOut);
            return v_0;
        }

        protected override void OnEnter(Enemy enemy) {
            var rootSprite = enemy.RootSprite;
            if (useX == false) x = rootSprite.X;
            if (useY == false) y = rootSprite.Y;
            if (useZ == false) z = rootSprite.Z;

            // v_0 = (destination[i] - pos) / _timeOut - 0.5 * acc * _timeOut;
            rootSprite.XVelocity = GetInitialVelocity(rootSprite.XAcceleration, rootSprite.X, x);
            rootSprite.YVelocity = GetInitialVelocity(rootSprite.YAcceleration, rootSprite.Y, y);
            rootSprite.ZVelocity = GetInitialVelocity(rootSprite.ZAcceleration, rootSprite.Z, z);

            // Set after the velocities, marking the enemy airborne for code that reads HoverState.
            enemy.HoverState = HoverState.Jumping;
        }

        protected override Status Proceed(Enemy enemy) {

            // With timeOut 0.5 and 0.2 s frames, calls leave 0.3, 0.1 and -0.1 and return
            // InProgress; the fourth call returns Finished.
            if (timeOut > 0) {
                timeOut -= TimeManager.SecondDifference;
                return Status.InProgress;
            }

            return Status.Finished;
        }
    }
}

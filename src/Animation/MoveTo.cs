/*
 * Moves an enemy's root sprite from its current spot to a target position over a set number of
 * seconds, easing each axis on its own. The target comes either from constructor arguments or from
 * a description dictionary, whose keys may give exact values or Min/Max pairs picked at random.
 * OnEnter records the start and holds any unused axis in place. Proceed then places the sprite by
 * elapsed-time progress until the time runs out, snaps it to the target and reports Finished.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using FlatRedBall;

using Trashman.Character;
namespace Trashman.Animation
{
    public class MoveTo : Animator
    {
        /// <summary>
        /// Each instance has its own generator, used only by RandomRange for Min/Max description
        /// keys.
        /// </summary>
        private Random random;
        /// <summary>
        /// All three axes are enabled here. timeOut is in seconds and is copied into totalTimeOut,
        /// which stays fixed as the denominator for progress.
        /// </summary>
        public MoveTo(float X, float Y, float Z, float timeOut, float easeX, float easeY, float easeZ)
        {
            random = new Random();
            this.targetX = X;
            this.targetY = Y;
            this.targetZ = Z;
            this.useX = true;
            this.useY = true;
            this.useZ = true;
            this.totalTimeOut = timeOut;
            this.timeOut = timeOut;
            this.easeX = easeX;
            this.easeY = easeY;
            this.easeZ = easeZ;
        }
        public MoveTo(float X, float Y, float Z, float timeOut, float ease) : this(X, Y, Z, timeOut, ease, ease, ease) { }
        public MoveTo(float X, float Y, float Z, float timeOut) : this(X, Y, Z, timeOut, 0f, 0f, 0f) { }
        private float targetX;
        private float targetY;
        private float targetZ;

        /// <summary>
        /// Set by OnEnter. Proceed interpolates from these, so OnEnter must run for a move before
        /// Proceed.
        /// </summary>
        private float srcX;
        private float srcY;
        private float srcZ;

        private bool useX;
        private bool useY;
        private bool useZ;

        private float easeX;
        private float easeY;
        private float easeZ;

        private float totalTimeOut;
        /// <summary>
        /// Counts down by the frame's seconds in Proceed; the move ends once it drops below zero.
        /// </summary>
        private float timeOut;

        /// <summary>
        /// The cast unboxes, so the stored object must be exactly T; any other type throws
        /// InvalidCastException.
        /// </summary>
        private static T getOr<T>(Dictionary<string, object> description, string name, T defaultValue)
        {
            if (!description.ContainsKey(name))
            {
                return defaultValue;
            }
            return (T)description[name];
        }

        /// <summary>
        /// An exact key wins over a Min/Max pair, and both Min and Max must be present. The boxed
        /// value must be a float, so a boxed double or int would throw.
        /// </summary>
        private float getFloat(Dictionary<string, object> hash, string name, float defaultValue)
        {
            if (hash.ContainsKey(name))
            {
                return (float)hash[name];
            }
            if (hash.ContainsKey(name + "Min") && hash.ContainsKey(name + "Max"))
            {
                float min = (float)hash[name + "Min"];
                float max = (float)hash[name + "Max"];
                return RandomRange(min, max);
            }
            return defaultValue;
        }

        protected float RandomRange(float min, float max)
        {
            return Convert.ToSingle(min + random.NextDouble() * (max - min));
        }

        /// <summary>
        /// A "target" Vector3 overrides the x/y/z keys. Otherwise each given coordinate is offset
        /// by basePosition; for example, x = 5 with basePosition (10, 0, 0) gives targetX = 15.
        /// </summary>
        public MoveTo(Dictionary<string, object> description)
        {
            random = new Random();
            if (description.ContainsKey("target"))
            {
                Vector3 target = (Vector3)description["target"];
                this.targetX = target.X;
                this.targetY = target.Y;
                this.targetZ = target.Z;
                this.useX = true;
                this.useY = true;
                this.useZ = true;
            }
            else
            {
                Vector3 basePosition = getOr<Vector3>(description, "basePosition", new Vector3());

                this.targetX = getFloat(description, "x", 0) + basePosition.X;
                this.targetY = getFloat(description, "y", 0) + basePosition.Y;
                this.targetZ = getFloat(description, "z", 0) + basePosition.Z;

                // An axis is moved only when its exact or Min key exists. Other axes are later
                // pinned to the start by OnEnter.
                this.useX = (description.ContainsKey("x") || description.ContainsKey("xMin"));
                this.useY = (description.ContainsKey("y") || description.ContainsKey("yMin"));
                this.useZ = (description.ContainsKey("z") || description.ContainsKey("zMin"));
            }

            this.easeX = getFloat(description, "easeX", 0);
            this.easeY = getFloat(description, "easeY", 0);
            this.easeZ = getFloat(description, "easeZ", 0);

            // With no timeOut key, the move lasts one second.
            this.timeOut = getFloat(description, "timeOut", 1);
            totalTimeOut = timeOut;
        }
        protected override void OnEnter(Enemy enemy)
        {
            srcX = enemy.RootSprite.X;
            srcY = enemy.RootSprite.Y;
            srcZ = enemy.RootSprite.Z;

            if (!useX)
            {
                this.targetX = this.srcX;
            }
            if (!useY)
            {
                this.targetY = this.srcY;
            }
            if (!useZ)
            {
                this.targetZ = this.srcZ;
            }
        }
        /// <summary>
        /// Raises progress to the power (1 − ease). With ease 0 the move is linear. With ease 0.5,
        /// progress 0.25 gives 0.5, so it starts fast. A negative ease gives a power above 1, so it
        /// starts slow.
        /// </summary>
        protected float Ease(float src, float dest, float progress, float ease)
        {
            float power = 1f - ease;
            double easeVal = Math.Pow(progress, power);

            float diff = (dest - src) * Convert.ToSingle(easeVal);
            return src + diff;
        }
        protected override Status Proceed(Enemy enemy)
        {
            if (this.timeOut >= 0f)
            {
                float progress = 1f;
                // A zero total means the sprite jumps straight to full progress instead of
                // dividing by zero.
                if (totalTimeOut != 0f)
                {
                    // Example: total 2 and timeOut 1.5 give progress 0.25. The first call gives 0,
                    // so the sprite starts at the source.
                    progress = 1f - timeOut / totalTimeOut;
                }
                enemy.RootSprite.X = Ease(srcX, targetX, progress, easeX);
                enemy.RootSprite.Y = Ease(srcY, targetY, progress, easeY);
                enemy.RootSprite.Z = Ease(srcZ, targetZ, progress, easeZ);

                // Clearing motion keeps the sprite's own physics from adding to the position set
                // here.
                enemy.RootSprite.Acceleration = Vector3.Zero;
                enemy.RootSprite.Velocity = Vector3.Zero;
                this.timeOut -= TimeManager.SecondDifference;
                return Status.InProgress;
            }
            else
            {
                // Sets the exact target, since the last eased step ran at progress below 1.
                enemy.RootSprite.X = this.targetX;
                enemy.RootSprite.Y = this.targetY;
                enemy.RootSprite.Z = this.targetZ;

                enemy.SpriteRig.AnimationSpeed = 1.0f;

                return Status.Finished;
            }
        }
    }
}

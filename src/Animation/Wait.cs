/*
 * Holds an enemy's root sprite at its entry position for a set number of seconds, then reports
 * finished. OnEnter records the position and restarts the countdown, and Proceed subtracts each
 * frame's elapsed time and pins the sprite back while time remains.
 */
namespace Trashman.Animation
{
	using FlatRedBall;
	using Trashman.Character;
	using System.Collections.Generic;


	public class Wait : Animator {
		private float timeOut, remaining;
		private float srcX, srcY, srcZ;

		public Wait(float timeOut)
		{
			this.timeOut = timeOut;
		}


		private static T getOr<T>(Dictionary<string, object> description, string name, T defaultValue) {
			// A missing key yields the default, but a present value must be boxed exactly as T.
			return (description.ContainsKey(name)) ? (T)description[name] : defaultValue;
		}

		public Wait(Dictionary<string, object> description) {
			timeOut = getOr<float>(description, "timeOut", 1f);
		}

		protected override void OnEnter(Enemy enemy) {
			remaining = timeOut;
			srcX = enemy.RootSprite.X;
			srcY = enemy.RootSprite.Y;
			srcZ = enemy.RootSprite.Z;
		}

		protected override Status Proceed(Enemy enemy) {
			// Counts down the remaining time, which is reset to the full time out on each entry.
			remaining -= TimeManager.SecondDifference;

			// With timeOut 1 and 0.4-second frames, remaining goes 0.6, 0.2, then -0.2, finishing
			// on the third call.
			if (remaining > 0) {
				enemy.RootSprite.X = srcX;
				enemy.RootSprite.Y = srcY;
				enemy.RootSprite.Z = srcZ;
				return Status.InProgress;
			}
			return Status.Finished;
		}
	}
}

/*
 * An animator step that does nothing to the enemy and reports Finished on its first call, ignoring
 * any descriptions passed in.
 */
using Trashman.Character;
using Trashman.ParticleEffects;
using FlatRedBall.Graphics.Particle;

namespace Trashman.Animation
{
	/// <summary>
	/// Action when appear
	/// </summary>
	public class Appear : Animator
	{
		//Constructor
		public Appear()
		{
		}
		public Appear(System.Collections.Generic.Dictionary<string, object> descriptions)
		{
		}
		protected override Status Proceed(Enemy enemy)
		{
			return Status.Finished;
		}
	}
}

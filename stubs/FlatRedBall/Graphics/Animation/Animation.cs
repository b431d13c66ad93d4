// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace FlatRedBall.Graphics.Animation
{
	/// <summary>One picture of an animation, shown for FrameLength seconds.</summary>
	public class AnimationFrame
	{
		public Texture2D Texture;
		public float FrameLength;

		public AnimationFrame(Texture2D texture, float frameLength)
		{
			Texture = texture;
			FrameLength = frameLength;
		}
	}

	public class AnimationChain : List<AnimationFrame>
	{
		public string Name;
	}

	public class AnimationChainList : List<AnimationChain>
	{
		/// <summary>A copy whose chains and frames can be changed without touching these.</summary>
		public AnimationChainList Clone()
		{
			AnimationChainList copy = new AnimationChainList();
			foreach (AnimationChain chain in this)
			{
				AnimationChain chainCopy = new AnimationChain();
				chainCopy.Name = chain.Name;
				foreach (AnimationFrame frame in chain)
					chainCopy.Add(new AnimationFrame(frame.Texture, frame.FrameLength));
				copy.Add(chainCopy);
			}
			return copy;
		}
	}
}

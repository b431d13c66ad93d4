// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
// The file is the XML that XmlSerializer writes for these classes; a missing file reads as empty.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Graphics.Animation;

namespace FlatRedBall.Content.AnimationChain
{
	public class AnimationFrameSave
	{
		/// <summary>Relative to the file's folder, without extension.</summary>
		public string TextureName;
		public float FrameLength;
	}

	public class AnimationChainSave
	{
		public string Name;
		public List<AnimationFrameSave> Frames = new List<AnimationFrameSave>();
	}

	public class AnimationChainListSave
	{
		public List<AnimationChainSave> AnimationChains = new List<AnimationChainSave>();
		string _folder = "";

		public static AnimationChainListSave FromFile(string fileName)
		{
			string path = FlatRedBallServices.FullPath(fileName);
			AnimationChainListSave save = new AnimationChainListSave();
			if (File.Exists(path))
				using (Stream stream = File.OpenRead(path))
					save = (AnimationChainListSave)new XmlSerializer(typeof(AnimationChainListSave)).Deserialize(stream);
			save._folder = Path.GetDirectoryName(fileName.Replace('\\', '/'));
			return save;
		}

		public AnimationChainList ToAnimationChainList(string contentManagerName)
		{
			AnimationChainList list = new AnimationChainList();
			foreach (AnimationChainSave chainSave in AnimationChains)
			{
				Graphics.Animation.AnimationChain chain = new Graphics.Animation.AnimationChain();
				chain.Name = chainSave.Name;
				foreach (AnimationFrameSave frame in chainSave.Frames)
					chain.Add(new AnimationFrame(FlatRedBallServices.Load<Texture2D>(Path.Combine(_folder, frame.TextureName), contentManagerName), frame.FrameLength));
				list.Add(chain);
			}
			return list;
		}
	}
}

// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using FlatRedBall.Graphics;

namespace FlatRedBall.ManagedSpriteGroups
{
	/// <summary>
	/// A named animation of a rig: a row of poses, each held for a while. One that comes into
	/// being blank has 16 poses of three sixteenths of a second.
	/// </summary>
	public class PoseChain
	{
		public string Name;
		internal float[] _poseLengths;

		internal PoseChain(string name)
		{
			Name = name;
			_poseLengths = new float[16];
			for (int i = 0; i < _poseLengths.Length; i++)
				_poseLengths[i] = 3 / 16f;
		}

		internal float Length
		{
			get
			{
				float length = 0;
				foreach (float poseLength in _poseLengths)
					length += poseLength;
				return length;
			}
		}

		internal int PoseAt(double time)
		{
			for (int i = 0; i < _poseLengths.Length; i++)
			{
				time -= _poseLengths[i];
				if (time < 0)
					return i;
			}
			return _poseLengths.Length - 1;
		}
	}

	/// <summary>
	/// Sprites (body sprites on joints under a root) moved together by poses. Body sprites, joints
	/// and pose chains that are asked for and missing come into being blank. One asked for by name
	/// stays out of its list: a file lists all its parts from the start, so a list the game reads
	/// once (a snapshot of the parts' colours) must not grow later.
	/// </summary>
	public class SpriteRig
	{
		public string Name;
		public bool Cycle = true, Animate = true, InvertZ;
		public float AnimationSpeed = 1;
		public int CurrentPose;
		public bool JustCycled, JustChangedPose;
		public PoseChain CurrentChain;
		public Sprite Root;
		readonly SpriteList _bodySprites = new SpriteList(), _joints = new SpriteList();
		readonly Dictionary<string, Sprite> _namedBodySprites = new Dictionary<string, Sprite>(), _namedJoints = new Dictionary<string, Sprite>();
		Dictionary<string, PoseChain> _poseChains = new Dictionary<string, PoseChain>();
		double _time;
		bool _ended, _visible = true;
		internal bool _managed;
		/// <summary>The texture of the body sprites and joints that come into being.</summary>
		internal Microsoft.Xna.Framework.Graphics.Texture2D _blankTexture;

		public SpriteRig() : this(new Sprite())
		{
		}

		SpriteRig(Sprite root)
		{
			Root = root;
			_bodySprites._grow = name => Grow(name, _bodySprites, _namedBodySprites);
			_joints._grow = name => Grow(name, _joints, _namedJoints);
		}

		public SpriteList BodySprites { get { return _bodySprites; } }
		public SpriteList Joints { get { return _joints; } }

		public bool Visible
		{
			set
			{
				_visible = value;
				_bodySprites.Visible = value;
				foreach (Sprite sprite in _namedBodySprites.Values)
					sprite.Visible = value;
			}
		}

		/// <summary>Seconds into the current chain.</summary>
		public double TimeFromStartOfAnimation { get { return _time; } }

		public void SetPose(string poseChainName)
		{
			SetPose(poseChainName, 0);
		}

		/// <summary>Starts the named chain the given number of seconds in.</summary>
		public void SetPose(string poseChainName, double time)
		{
			if (!_poseChains.TryGetValue(poseChainName, out CurrentChain))
				_poseChains[poseChainName] = CurrentChain = new PoseChain(poseChainName);
			_time = time;
			_ended = false;
			CurrentPose = CurrentChain.PoseAt(time);
		}

		/// <summary>Moves over to the named chain, which starts once the given seconds have passed.</summary>
		public void Transition(string poseChainName, float seconds)
		{
			SetPose(poseChainName, -seconds);
		}

		/// <summary>Advances the current chain by this frame's time; call once a frame.</summary>
		public void Manage()
		{
			JustCycled = JustChangedPose = false;
			if (!Animate || CurrentChain == null)
				return;
			float length = CurrentChain.Length;
			_time += TimeManager.SecondDifference * AnimationSpeed;
			if (_time >= length && !_ended)
			{
				JustCycled = true;
				if (Cycle)
					_time %= length;
				else
				{
					_time = length;
					_ended = true;
				}
			}
			int pose = CurrentChain.PoseAt(_time);
			JustChangedPose = pose != CurrentPose;
			CurrentPose = pose;
		}

		public void ScaleBy(float scale)
		{
			ScaleBy(scale, true);
		}

		/// <summary>
		/// Scales the rig's sprites and their offsets; with scaleAttachments the offsets of other
		/// objects attached to them too.
		/// </summary>
		public void ScaleBy(float scale, bool scaleAttachments)
		{
			List<Sprite> sprites = AllSprites();
			foreach (Sprite sprite in sprites)
			{
				sprite.ScaleX *= scale;
				sprite.ScaleY *= scale;
				if (sprite != Root)
					sprite.RelativePosition *= scale;
				if (scaleAttachments)
					foreach (PositionedObject child in sprite.Children)
						if (!(child is Sprite && sprites.Contains((Sprite)child)))
							child.RelativePosition *= scale;
			}
		}

		/// <summary>A copy with its own sprites, placed and animated as these are.</summary>
		public SpriteRig Clone()
		{
			Dictionary<Sprite, Sprite> copies = new Dictionary<Sprite, Sprite>();
			foreach (Sprite sprite in AllSprites())
				copies[sprite] = sprite.CloneSprite();
			SpriteRig copy = new SpriteRig(copies[Root]);
			foreach (Sprite sprite in _joints)
				copy._joints.Add(copies[sprite]);
			foreach (Sprite sprite in _bodySprites)
				copy._bodySprites.Add(copies[sprite]);
			foreach (KeyValuePair<string, Sprite> pair in _namedJoints)
				copy._namedJoints[pair.Key] = copies[pair.Value];
			foreach (KeyValuePair<string, Sprite> pair in _namedBodySprites)
				copy._namedBodySprites[pair.Key] = copies[pair.Value];
			foreach (KeyValuePair<Sprite, Sprite> pair in copies)
				if (pair.Key.Parent is Sprite && copies.ContainsKey((Sprite)pair.Key.Parent))
					pair.Value.AttachTo(copies[(Sprite)pair.Key.Parent], false);
			copy.Name = Name;
			copy.Cycle = Cycle;
			copy.Animate = Animate;
			copy.InvertZ = InvertZ;
			copy.AnimationSpeed = AnimationSpeed;
			copy.CurrentPose = CurrentPose;
			copy.CurrentChain = CurrentChain;
			copy._poseChains = new Dictionary<string, PoseChain>(_poseChains);
			copy._time = _time;
			copy._ended = _ended;
			copy._visible = _visible;
			copy._blankTexture = _blankTexture;
			return copy;
		}

		/// <summary>Takes the rig's sprites out of the engine.</summary>
		public void Destroy()
		{
			foreach (Sprite sprite in AllSprites())
				SpriteManager.RemoveSprite(sprite);
			_managed = false;
		}

		internal List<Sprite> AllSprites()
		{
			List<Sprite> sprites = new List<Sprite>();
			sprites.Add(Root);
			sprites.AddRange(_joints);
			sprites.AddRange(_bodySprites);
			sprites.AddRange(_namedJoints.Values);
			sprites.AddRange(_namedBodySprites.Values);
			return sprites;
		}

		Sprite Grow(string name, SpriteList list, Dictionary<string, Sprite> named)
		{
			Sprite sprite;
			if (name != null && named.TryGetValue(name, out sprite))
				return sprite;
			sprite = new Sprite();
			sprite.Name = name;
			sprite.Texture = _blankTexture;
			sprite.Visible = _visible;
			sprite.AttachTo(Root, false);
			if (name == null)
				list.Add(sprite);
			else
				named[name] = sprite;
			if (_managed)
				SpriteManager.AddSprite(sprite);
			return sprite;
		}
	}
}

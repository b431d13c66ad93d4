// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using FlatRedBall.Math;

namespace FlatRedBall.Graphics.Model
{
	/// <summary>A 3D model placed in the world; it grows by its scale velocities.</summary>
	public class PositionedModel : PositionedObject
	{
		public Microsoft.Xna.Framework.Graphics.Model XnaModel;
		public string ModelFileName;
		public float ScaleX = 1, ScaleY = 1, ScaleZ = 1, ScaleXVelocity, ScaleYVelocity, ScaleZVelocity;
		public bool IsAutomaticallyUpdated = true;

		/// <summary>The first texture the model's meshes are drawn with, or a blank one.</summary>
		public Texture2D GetATexture()
		{
			if (XnaModel != null)
				foreach (ModelMesh mesh in XnaModel.Meshes)
					foreach (Effect effect in mesh.Effects)
						if (effect is BasicEffect && ((BasicEffect)effect).Texture != null)
							return ((BasicEffect)effect).Texture;
			return FlatRedBallServices.BlankTexture(ModelFileName);
		}

		protected override void TimedActivity(float seconds)
		{
			base.TimedActivity(seconds);
			ScaleX += ScaleXVelocity * seconds;
			ScaleY += ScaleYVelocity * seconds;
			ScaleZ += ScaleZVelocity * seconds;
		}
	}

	public class PositionedModelList : PositionedObjectList<PositionedModel>
	{
		/// <summary>The model of that name; one that is missing comes into being blank.</summary>
		public PositionedModel FindByName(string name)
		{
			foreach (PositionedModel model in this)
				if (model.Name == name)
					return model;
			PositionedModel blank = new PositionedModel();
			blank.Name = name;
			blank.XnaModel = FlatRedBallServices.Load<Microsoft.Xna.Framework.Graphics.Model>(name);
			Add(blank);
			return blank;
		}
	}

	/// <summary>Keeps the models; those automatically updated move each frame.</summary>
	public static class ModelManager
	{
		internal static readonly List<PositionedModel> Models = new List<PositionedModel>();

		public static void Initialize()
		{
			Models.Clear();
		}

		public static void AddModel(PositionedModel model)
		{
			if (!Models.Contains(model))
				Models.Add(model);
		}

		/// <summary>Takes the model out of the manager, off its parent and out of every list.</summary>
		public static void RemoveModel(PositionedModel model)
		{
			Models.Remove(model);
			model.RemoveSelfFromListsBelongingTo();
		}

		public static void ConvertToAutomaticallyUpdated(PositionedModel model)
		{
			model.IsAutomaticallyUpdated = true;
		}

		public static void ConvertToManuallyUpdated(PositionedModel model)
		{
			model.IsAutomaticallyUpdated = false;
		}
	}
}

// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
// The file is the XML that XmlSerializer writes for these classes; a missing file reads as empty.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using FlatRedBall.Math.Geometry;

namespace FlatRedBall.Content.Math.Geometry
{
	public class AxisAlignedRectangleSave
	{
		public string Name;
		public float X, Y, Z, ScaleX, ScaleY;
	}

	public class ShapeCollectionSave
	{
		public List<AxisAlignedRectangleSave> AxisAlignedRectangleSaves = new List<AxisAlignedRectangleSave>();

		public static ShapeCollectionSave FromFile(string fileName)
		{
			string path = FlatRedBallServices.FullPath(fileName);
			if (!File.Exists(path))
				return new ShapeCollectionSave();
			using (Stream stream = File.OpenRead(path))
				return (ShapeCollectionSave)new XmlSerializer(typeof(ShapeCollectionSave)).Deserialize(stream);
		}

		public ShapeCollection ToShapeCollection()
		{
			ShapeCollection shapes = new ShapeCollection();
			foreach (AxisAlignedRectangleSave save in AxisAlignedRectangleSaves)
			{
				AxisAlignedRectangle rectangle = new AxisAlignedRectangle(save.ScaleX, save.ScaleY);
				rectangle.Name = save.Name;
				rectangle.Position = new Microsoft.Xna.Framework.Vector3(save.X, save.Y, save.Z);
				shapes.AxisAlignedRectangles.Add(rectangle);
			}
			return shapes;
		}
	}
}

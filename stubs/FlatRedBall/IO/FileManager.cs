// Stand-in for the FlatRedBall engine (written from the game's calls; renders nothing).
using System.IO;
using System.Xml.Serialization;

namespace FlatRedBall.IO
{
	public static class FileManager
	{
		/// <summary>Reads the XML file, found under the game's folder when the path is relative.</summary>
		public static object XmlDeserialize(XmlSerializer serializer, string fileName)
		{
			using (Stream stream = File.OpenRead(FlatRedBallServices.FullPath(fileName)))
				return serializer.Deserialize(stream);
		}
	}
}

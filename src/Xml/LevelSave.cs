/*
 * Holds plain data for one level: its name and stage number, the files it loads, its bounding
 * rectangle and the player drop point.
 */
using FlatRedBall;

namespace Trashman.Xml
{
	public class LevelSave
	{
		public string Name;
		public int StageNumber;

		public string SceneFile;
		public string PolygonFile;
		public string EmitterFile;
		public string EnemyFile;
		public string EventFile;

		public string DialogFile;
		public string TriggerFile;

		public RectangleSave BoundingRectangle;
		
		public PositionSave PlayerDropPoint;
	}
}

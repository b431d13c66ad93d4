/*
 * Static helpers: 2π constants, an in-place Vector3 setter, and a cache that hands out
 * pre-generated XML serializers for the game's save and data types, built on first request.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xml.Serialization.GeneratedAssembly;
using FlatRedBall.Input;
using FlatRedBall;
using X10.FRB;
using FlatRedBall.Graphics;
using FlatRedBall.Graphics.Model;
using Trashman.Common;
using Trashman.Xml;


namespace Trashman
{
    public static class Helper
    {
		public static float fDoublePi = (float)Math.PI * 2f;
		public static double dDoublePi = Math.PI * 2.0;

		/// <summary>
		/// Writes through ref, so the caller's Vector3 is changed in place and no new struct is
		/// built.
		/// </summary>
		public static void AssignVector3(ref Vector3 target, float x, float y, float z)
		{
			target.X = x;
			target.Y = y;
			target.Z = z;
		}

		/// <summary>
		/// Filled lazily by GetXmlSerializer, one entry per requested type; 10 is only the initial
		/// capacity.
		/// </summary>
		private static Dictionary<Type, XmlSerializer> _serializerDict = new Dictionary<Type, XmlSerializer>(10);

		/// <summary>
		/// Returns the cached serializer if the type is already a key; otherwise picks the
		/// generated serializer whose type exactly equals the requested one, so subclasses do not
		/// match, and caches it. A type not in the chain yields null, and that null is cached too,
		/// so later calls return null without checking again.
		/// </summary>
		public static XmlSerializer GetXmlSerializer(Type type)
		{
			if (_serializerDict.ContainsKey(type))
				return _serializerDict[type];

			XmlSerializer serializer = null;

			#region TRASHMAN

			if (type.Equals(typeof(UpdateSave)))
			{
				serializer = new UpdateSaveSerializer();
			}
			else if (type.Equals(typeof(AchievementSave)))
			{
				serializer = new AchievementSaveSerializer();
			}
			else if (type.Equals(typeof(ProfileSave)))
			{
				serializer = new ProfileSaveSerializer();
			}
			else if (type.Equals(typeof(EventSave)))
			{
				serializer = new EventSaveSerializer();
			}
			else if (type.Equals(typeof(Rectangle)))
			{
				serializer = new RectangleSerializer();
			}
			else if (type.Equals(typeof(Vector3)))
			{
				serializer = new Vector3Serializer();
			}
			else if (type.Equals(typeof(ControlMapList)))
			{
				serializer = new ControlMapListSerializer();
			}
			else if (type.Equals(typeof(LevelSave)))
			{
				serializer = new LevelSaveSerializer();
			}
			else if (type.Equals(typeof(EnemySpawnSaveList)))
			{
				serializer = new EnemySpawnSaveListSerializer();
			}
			else if (type.Equals(typeof(ScriptSave)))
			{
				serializer = new ScriptSaveSerializer();
			}
			else if (type.Equals(typeof(PositionTriggerSaveList)))
			{
				serializer = new PositionTriggerSaveListSerializer();
			}
			else if (type.Equals(typeof(EventSaveList)))
			{
				serializer = new EventSaveListSerializer();
			}
			#endregion

			// The early return above means the key is new here, so Add does not throw on a
			// duplicate.
			_serializerDict.Add(type, serializer);

			return serializer;

		}
    }
}

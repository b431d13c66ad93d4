/*
 * Declares one XmlSerializer subclass for each saved type, each fixing its type through the base
 * constructor, so callers need only a parameterless new. The game's own save types come from
 * Trashman.Xml.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Trashman.Xml;

namespace Microsoft.Xml.Serialization.GeneratedAssembly
{
    // The build's pre-generated serializers, one per saved type; each is the XmlSerializer of its type.
    public sealed class UpdateSaveSerializer : XmlSerializer { public UpdateSaveSerializer() : base(typeof(UpdateSave)) { } }
    public sealed class AchievementSaveSerializer : XmlSerializer { public AchievementSaveSerializer() : base(typeof(AchievementSave)) { } }
    public sealed class ProfileSaveSerializer : XmlSerializer { public ProfileSaveSerializer() : base(typeof(ProfileSave)) { } }
    public sealed class EventSaveSerializer : XmlSerializer { public EventSaveSerializer() : base(typeof(EventSave)) { } }
    /// <summary>
    /// Rectangle and Vector3 come from Microsoft.Xna.Framework, so these two serializers handle XNA
    /// values directly rather than a Trashman.Xml type.
    /// </summary>
    public sealed class RectangleSerializer : XmlSerializer { public RectangleSerializer() : base(typeof(Rectangle)) { } }
    public sealed class Vector3Serializer : XmlSerializer { public Vector3Serializer() : base(typeof(Vector3)) { } }
    /// <summary>
    /// The list types, such as ControlMapList, EnemySpawnSaveList and PositionTriggerSaveList, get
    /// serializers of their own, so each whole list reads and writes as a single XML document.
    /// </summary>
    public sealed class ControlMapListSerializer : XmlSerializer { public ControlMapListSerializer() : base(typeof(ControlMapList)) { } }
    public sealed class LevelSaveSerializer : XmlSerializer { public LevelSaveSerializer() : base(typeof(LevelSave)) { } }
    public sealed class EnemySpawnSaveListSerializer : XmlSerializer { public EnemySpawnSaveListSerializer() : base(typeof(EnemySpawnSaveList)) { } }
    public sealed class ScriptSaveSerializer : XmlSerializer { public ScriptSaveSerializer() : base(typeof(ScriptSave)) { } }
    public sealed class PositionTriggerSaveListSerializer : XmlSerializer { public PositionTriggerSaveListSerializer() : base(typeof(PositionTriggerSaveList)) { } }
    public sealed class EventSaveListSerializer : XmlSerializer { public EventSaveListSerializer() : base(typeof(EventSaveList)) { } }
}

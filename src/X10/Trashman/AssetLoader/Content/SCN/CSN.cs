// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.SCN.CSN
{
    public class Scenecredit : SpriteEditorSceneLoader { public Scenecredit() : base("Content/SCN/CSN/credit.scnx") { } }
    public class SceneEnding : SpriteEditorSceneLoader { public SceneEnding() : base("Content/SCN/CSN/Ending.scnx") { } }
    public class SceneLV3_cutscene : SpriteEditorSceneLoader { public SceneLV3_cutscene() : base("Content/SCN/CSN/LV3_cutscene.scnx") { } }
    public class SceneLV4_cutscene : SpriteEditorSceneLoader { public SceneLV4_cutscene() : base("Content/SCN/CSN/LV4_cutscene.scnx") { } }
}

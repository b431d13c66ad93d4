// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.GUI.HUD
{
    public class Spritehud_boss : SpriteRigLoader { public Spritehud_boss() : base("Content/GUI/HUD/hud_boss.srgx") { } }
    public class Spritehud_resource : SpriteRigLoader { public Spritehud_resource() : base("Content/GUI/HUD/hud_resource.srgx") { } }
}

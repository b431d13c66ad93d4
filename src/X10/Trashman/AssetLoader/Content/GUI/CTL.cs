// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.GUI.CTL
{
    /// <summary>
    /// Declares loaders for the GUI controls folder, each class fixing one path. The .achx
    /// animation chain goes through AnimationChainListLoader and the .srgx sprite rigs go through
    /// SpriteRigLoader. The three INS_ rigs are separate files for controller, keyboard and mouse.
    /// </summary>
    public class AnimationREC_scroll : AnimationChainListLoader { public AnimationREC_scroll() : base("Content/GUI/CTL/REC_scroll.achx") { } }
    public class Spritefinishing_button : SpriteRigLoader { public Spritefinishing_button() : base("Content/GUI/CTL/finishing_button.srgx") { } }
    public class SpriteINS_controller : SpriteRigLoader { public SpriteINS_controller() : base("Content/GUI/CTL/INS_controller.srgx") { } }
    public class SpriteINS_keyboard : SpriteRigLoader { public SpriteINS_keyboard() : base("Content/GUI/CTL/INS_keyboard.srgx") { } }
    public class SpriteINS_mouse : SpriteRigLoader { public SpriteINS_mouse() : base("Content/GUI/CTL/INS_mouse.srgx") { } }
}

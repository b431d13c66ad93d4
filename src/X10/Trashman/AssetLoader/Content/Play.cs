// Generated loaders: each class names the asset of this content folder that it loads. These are
// the ones the play screen loads for the player and for the effects every stage emits.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.EMX.ONC
{
    public class Emitterexplosion : EmitterListLoader { public Emitterexplosion() : base("Content/EMX/ONC/explosion.emix") { } }
    public class Emitterares_material_get : EmitterListLoader { public Emitterares_material_get() : base("Content/EMX/ONC/ares_material_get.emix") { } }
    public class Emitterares_valkyl_ready : EmitterListLoader { public Emitterares_valkyl_ready() : base("Content/EMX/ONC/ares_valkyl_ready.emix") { } }
}

namespace X10.Trashman.AssetLoader.Content.EMX.TMD
{
    public class Emitteryellow_wink : EmitterListLoader { public Emitteryellow_wink() : base("Content/EMX/TMD/yellow_wink.emix") { } }
    public class Emitterzytron : EmitterListLoader { public Emitterzytron() : base("Content/EMX/TMD/zytron.emix") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.RIG.ARS
{
    public class SpriteARS_ares : SpriteRigLoader { public SpriteARS_ares() : base("Content/SPR/RIG/ARS/ARS_ares.srgx") { } }
}

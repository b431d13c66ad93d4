// Generated loaders: each class names the asset of this content folder that it loads. These are
// the ones the player's weapons, grenades and the pod shooter use.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.EMX.ONC
{
    /// <summary>
    /// Declares more loaders into three namespaces that other files also fill (ONC, X10.Trashman's
    /// TMD and ENM), so each class sits beside the loaders of its content folder. Each class passes
    /// only its fixed path to its base loader.
    /// </summary>
    public class Emitterares_valkyl : EmitterListLoader { public Emitterares_valkyl() : base("Content/EMX/ONC/ares_valkyl.emix") { } }
    /// <summary>
    /// Both LaserSMG and ZytronBlaster load this emitter under the key bullet_impact_heat.
    /// </summary>
    public class Emitterbullet_impact_heat : EmitterListLoader { public Emitterbullet_impact_heat() : base("Content/EMX/ONC/bullet_impact_heat.emix") { } }
    public class Emitteremp_blast : EmitterListLoader { public Emitteremp_blast() : base("Content/EMX/ONC/emp_blast.emix") { } }
    /// <summary>
    /// The energy pair serves as ZytronBlaster's impact effects and the laser pair below as
    /// LaserSMG's, each loaded with its file name as the pool key.
    /// </summary>
    public class Emitterenergy_bullet_impact : EmitterListLoader { public Emitterenergy_bullet_impact() : base("Content/EMX/ONC/energy_bullet_impact.emix") { } }
    public class Emitterenergy_bullet_impact_enemy : EmitterListLoader { public Emitterenergy_bullet_impact_enemy() : base("Content/EMX/ONC/energy_bullet_impact_enemy.emix") { } }
    public class Emitterlaser_bullet_impact : EmitterListLoader { public Emitterlaser_bullet_impact() : base("Content/EMX/ONC/laser_bullet_impact.emix") { } }
    public class Emitterlaser_bullet_impact_enemy : EmitterListLoader { public Emitterlaser_bullet_impact_enemy() : base("Content/EMX/ONC/laser_bullet_impact_enemy.emix") { } }
}

namespace X10.Trashman.AssetLoader.Content.EMX.TMD
{
    public class Emitteremp_shock : EmitterListLoader { public Emitteremp_shock() : base("Content/EMX/TMD/emp_shock.emix") { } }
    public class Emitterpod_shot : EmitterListLoader { public Emitterpod_shot() : base("Content/EMX/TMD/pod_shot.emix") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.RIG.ENM
{
    /// <summary>
    /// Belongs to the ENM namespace along with the rigs in SPR/RIG/ENM.cs, though it is declared
    /// here.
    /// </summary>
    public class SpriteENM_pod_shooter : SpriteRigLoader { public SpriteENM_pod_shooter() : base("Content/SPR/RIG/ENM/ENM_pod_shooter.srgx") { } }
}

// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.EMX.ONC
{
    /// <summary>
    /// Declares one loader for each effect file of the EMX/ONC content folder, and each class only
    /// hands its fixed .emix path to EmitterListLoader. Player.cs adds the weapon and bullet impact
    /// loaders to this same namespace, so one using of it reaches both sets, as LaserSMG and
    /// ZytronBlaster do for their impact effects. Adding an effect means a new class here whose
    /// path matches the file's name and case.
    /// </summary>
    public class Emitterares_critical_damaged : EmitterListLoader { public Emitterares_critical_damaged() : base("Content/EMX/ONC/ares_critical_damaged.emix") { } }
    public class Emitterares_landing_impact : EmitterListLoader { public Emitterares_landing_impact() : base("Content/EMX/ONC/ares_landing_impact.emix") { } }
    /// <summary>
    /// Each path keeps the asset file's exact case, as with the capital B here, which matters
    /// wherever file names are case sensitive.
    /// </summary>
    public class EmitterBoss_carrion_rubbish_onMove : EmitterListLoader { public EmitterBoss_carrion_rubbish_onMove() : base("Content/EMX/ONC/Boss_carrion_rubbish_onMove.emix") { } }
    public class EmitterBoss_carrion_rubbish_valkyl : EmitterListLoader { public EmitterBoss_carrion_rubbish_valkyl() : base("Content/EMX/ONC/Boss_carrion_rubbish_valkyl.emix") { } }
    public class EmitterBoss_carrion_smack : EmitterListLoader { public EmitterBoss_carrion_smack() : base("Content/EMX/ONC/Boss_carrion_smack.emix") { } }
    /// <summary>
    /// boss_explode and boss_explode2 load two separate files, each through its own class.
    /// </summary>
    public class Emitterboss_explode : EmitterListLoader { public Emitterboss_explode() : base("Content/EMX/ONC/boss_explode.emix") { } }
    public class Emitterboss_explode2 : EmitterListLoader { public Emitterboss_explode2() : base("Content/EMX/ONC/boss_explode2.emix") { } }
    public class EmitterBoss_goliath_rubbish : EmitterListLoader { public EmitterBoss_goliath_rubbish() : base("Content/EMX/ONC/Boss_goliath_rubbish.emix") { } }
    public class Emitterboss_sentinel_blast : EmitterListLoader { public Emitterboss_sentinel_blast() : base("Content/EMX/ONC/boss_sentinel_blast.emix") { } }
    public class EmitterBoss_sentinel_cloak : EmitterListLoader { public EmitterBoss_sentinel_cloak() : base("Content/EMX/ONC/Boss_sentinel_cloak.emix") { } }
    public class Emitterboss_sentinel_decloak : EmitterListLoader { public Emitterboss_sentinel_decloak() : base("Content/EMX/ONC/boss_sentinel_decloak.emix") { } }
    public class Emitterboss_sentinel_smash : EmitterListLoader { public Emitterboss_sentinel_smash() : base("Content/EMX/ONC/boss_sentinel_smash.emix") { } }
    public class Emitterboss_sentinel_wave : EmitterListLoader { public Emitterboss_sentinel_wave() : base("Content/EMX/ONC/boss_sentinel_wave.emix") { } }
    public class Emitteremp_ready : EmitterListLoader { public Emitteremp_ready() : base("Content/EMX/ONC/emp_ready.emix") { } }
    public class Emitterending_vakyl : EmitterListLoader { public Emitterending_vakyl() : base("Content/EMX/ONC/ending_vakyl.emix") { } }
    public class Emitterhe_ready : EmitterListLoader { public Emitterhe_ready() : base("Content/EMX/ONC/he_ready.emix") { } }
    public class Emitterlightning_bolt : EmitterListLoader { public Emitterlightning_bolt() : base("Content/EMX/ONC/lightning_bolt.emix") { } }
    /// <summary>
    /// The photon effects are three numbered files plus photon_recoil, each loaded by a class of
    /// its own.
    /// </summary>
    public class Emitterphoton1 : EmitterListLoader { public Emitterphoton1() : base("Content/EMX/ONC/photon1.emix") { } }
    public class Emitterphoton2 : EmitterListLoader { public Emitterphoton2() : base("Content/EMX/ONC/photon2.emix") { } }
    public class Emitterphoton3 : EmitterListLoader { public Emitterphoton3() : base("Content/EMX/ONC/photon3.emix") { } }
    public class Emitterphoton_recoil : EmitterListLoader { public Emitterphoton_recoil() : base("Content/EMX/ONC/photon_recoil.emix") { } }
    /// <summary>
    /// Each class loads only its one path, so using an effect means constructing that class, for
    /// example to pass it to a particle pool's LoadParticle as the weapons do.
    /// </summary>
    public class Emitterzytron_shock_blast : EmitterListLoader { public Emitterzytron_shock_blast() : base("Content/EMX/ONC/zytron_shock_blast.emix") { } }
}

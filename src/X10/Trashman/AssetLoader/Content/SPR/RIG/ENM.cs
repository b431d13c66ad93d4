// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.SPR.RIG.ENM
{
    /// <summary>
    /// Declares one SpriteRigLoader for each enemy rig file in SPR/RIG/ENM, each class fixing its
    /// .srgx path. The pod shooter rig of this folder is declared with the player's loaders
    /// instead. Only the goliath loader also offers a shared static Instance, and the rest are
    /// constructed wherever they are needed.
    /// </summary>
    public class SpriteENM_bomber : SpriteRigLoader { public SpriteENM_bomber() : base("Content/SPR/RIG/ENM/ENM_bomber.srgx") { } }
    public class SpriteENM_boss_lv1_goliath : SpriteRigLoader
    {
        /// <summary>
        /// Built once when the class is first used and then shared by every user of Instance. The
        /// public constructor still lets code make more loaders for the same file.
        /// </summary>
        public static readonly SpriteENM_boss_lv1_goliath Instance = new SpriteENM_boss_lv1_goliath();
        public SpriteENM_boss_lv1_goliath() : base("Content/SPR/RIG/ENM/ENM_boss_lv1_goliath.srgx") { }
    }
    public class SpriteENM_boss_lv2_carrion_worm : SpriteRigLoader { public SpriteENM_boss_lv2_carrion_worm() : base("Content/SPR/RIG/ENM/ENM_boss_lv2_carrion_worm.srgx") { } }
    public class SpriteENM_boss_lv3_sentinel : SpriteRigLoader { public SpriteENM_boss_lv3_sentinel() : base("Content/SPR/RIG/ENM/ENM_boss_lv3_sentinel.srgx") { } }
    public class SpriteENM_boss_lv4_chariot : SpriteRigLoader { public SpriteENM_boss_lv4_chariot() : base("Content/SPR/RIG/ENM/ENM_boss_lv4_chariot.srgx") { } }
    /// <summary>
    /// The boss rigs run from lv1 to lv5, one file and one class each.
    /// </summary>
    public class SpriteENM_boss_lv5_thecore : SpriteRigLoader { public SpriteENM_boss_lv5_thecore() : base("Content/SPR/RIG/ENM/ENM_boss_lv5_thecore.srgx") { } }
    public class SpriteENM_cerberus : SpriteRigLoader { public SpriteENM_cerberus() : base("Content/SPR/RIG/ENM/ENM_cerberus.srgx") { } }
    public class SpriteENM_leviathan : SpriteRigLoader { public SpriteENM_leviathan() : base("Content/SPR/RIG/ENM/ENM_leviathan.srgx") { } }
    public class SpriteENM_pod_flying : SpriteRigLoader { public SpriteENM_pod_flying() : base("Content/SPR/RIG/ENM/ENM_pod_flying.srgx") { } }
    public class SpriteENM_Pod_shocker : SpriteRigLoader { public SpriteENM_Pod_shocker() : base("Content/SPR/RIG/ENM/ENM_Pod_shocker.srgx") { } }
    public class SpriteENM_turret : SpriteRigLoader { public SpriteENM_turret() : base("Content/SPR/RIG/ENM/ENM_turret.srgx") { } }
    public class SpriteENM_zytron : SpriteRigLoader { public SpriteENM_zytron() : base("Content/SPR/RIG/ENM/ENM_zytron.srgx") { } }
    public class SpriteENM_zytron_smg : SpriteRigLoader { public SpriteENM_zytron_smg() : base("Content/SPR/RIG/ENM/ENM_zytron_smg.srgx") { } }
    /// <summary>
    /// LV5_Core_turret has its own rig file, separate from ENM_boss_lv5_thecore.
    /// </summary>
    public class SpriteLV5_Core_turret : SpriteRigLoader { public SpriteLV5_Core_turret() : base("Content/SPR/RIG/ENM/LV5_Core_turret.srgx") { } }
}

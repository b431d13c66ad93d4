// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Evveria.AssetLoader.Content.EMX.TMD
{
    /// <summary>
    /// Declares one loader class for each effect file of the EMX/TMD content folder, and each class
    /// only passes its fixed .emix path to EmitterListLoader, which does the loading. The solar
    /// forge, solar spear and wave effects each come as variants 1 to 3, one class apiece. These
    /// classes sit in an X10.Evveria namespace, so code that imports X10.Trashman's TMD loaders,
    /// such as Emitteremp_shock, doesn't see them.
    /// </summary>
    public class Emittersolar_forge_1 : EmitterListLoader { public Emittersolar_forge_1() : base("Content/EMX/TMD/solar_forge_1.emix") { } }
    public class Emittersolar_forge_2 : EmitterListLoader { public Emittersolar_forge_2() : base("Content/EMX/TMD/solar_forge_2.emix") { } }
    public class Emittersolar_forge_3 : EmitterListLoader { public Emittersolar_forge_3() : base("Content/EMX/TMD/solar_forge_3.emix") { } }
    public class Emittersolar_spear_1 : EmitterListLoader { public Emittersolar_spear_1() : base("Content/EMX/TMD/solar_spear_1.emix") { } }
    public class Emittersolar_spear_2 : EmitterListLoader { public Emittersolar_spear_2() : base("Content/EMX/TMD/solar_spear_2.emix") { } }
    public class Emittersolar_spear_3 : EmitterListLoader { public Emittersolar_spear_3() : base("Content/EMX/TMD/solar_spear_3.emix") { } }
    public class Emitterwave_1 : EmitterListLoader { public Emitterwave_1() : base("Content/EMX/TMD/wave_1.emix") { } }
    public class Emitterwave_2 : EmitterListLoader { public Emitterwave_2() : base("Content/EMX/TMD/wave_2.emix") { } }
    public class Emitterwave_3 : EmitterListLoader { public Emitterwave_3() : base("Content/EMX/TMD/wave_3.emix") { } }
}

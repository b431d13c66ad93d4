// Generated loaders: each class names the asset of this content folder that it loads.
using Trashman.AssetLoader.Prototype;

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.E1
{
    /// <summary>
    /// Declares one animation chain loader for each item folder under SPR/FRM/ITM (E1 to E3, M1 to
    /// M3 and S1 to S3), each passing its .achx path to AnimationChainListLoader. Each class gets a
    /// namespace of its own named after its folder, so code must import the matching namespace, or
    /// fully qualify the class, to reach it.
    /// </summary>
    public class Animatione1 : AnimationChainListLoader { public Animatione1() : base("Content/SPR/FRM/ITM/E1/e1.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.E2
{
    /// <summary>
    /// Folder, namespace and class name all carry the same letter and number, so a new item folder
    /// needs a namespace and class in that same pattern.
    /// </summary>
    public class Animatione2 : AnimationChainListLoader { public Animatione2() : base("Content/SPR/FRM/ITM/E2/e2.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.E3
{
    public class Animatione3 : AnimationChainListLoader { public Animatione3() : base("Content/SPR/FRM/ITM/E3/e3.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.M1
{
    public class Animationm1 : AnimationChainListLoader { public Animationm1() : base("Content/SPR/FRM/ITM/M1/m1.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.M2
{
    public class Animationm2 : AnimationChainListLoader { public Animationm2() : base("Content/SPR/FRM/ITM/M2/m2.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.M3
{
    public class Animationm3 : AnimationChainListLoader { public Animationm3() : base("Content/SPR/FRM/ITM/M3/m3.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.S1
{
    /// <summary>
    /// The letter groups E, M and S each run from 1 to 3, making nine loaders in all.
    /// </summary>
    public class Animations1 : AnimationChainListLoader { public Animations1() : base("Content/SPR/FRM/ITM/S1/s1.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.S2
{
    public class Animations2 : AnimationChainListLoader { public Animations2() : base("Content/SPR/FRM/ITM/S2/s2.achx") { } }
}

namespace X10.Trashman.AssetLoader.Content.SPR.FRM.ITM.S3
{
    public class Animations3 : AnimationChainListLoader { public Animations3() : base("Content/SPR/FRM/ITM/S3/s3.achx") { } }
}

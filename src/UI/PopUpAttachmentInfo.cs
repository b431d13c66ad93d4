/*
 * Data cube popup content: a struct with name, type and description, and an enum of cube subjects.
 * It also declares a callback for after a dialog.
 */
using System;

namespace Trashman.UI
{
    public struct DataCubeInfo
    {
        public string Name;
        public DataCubeType Type;
        public string Description;
    }

    public enum DataCubeType
    {
        Ares,
        Valkyl,
        Tarus,
        /// <summary>
        /// UEChairman 4 and DrCarson 3 are declared out of numeric order, but values 0 to 5 stay
        /// unique, and Zytron 5 lets PodShocker continue from 6.
        /// </summary>
        UEChairman = 4,
        DrCarson = 3,
        Zytron = 5,
        PodShocker,
        FlyingPod,
        Turret,
        ZytronWalker,
        Goliath,
        ZytronCrawler,
        ZytronTrooper,
        Carrion,
        ZytronWalkerLA,
        Bomber,
        BomberHive,
        Leviathan,
        Sentinel,
        ZytronGuardian,
        GoliathMK2,
        SentryPod,
        PodShooter,
        Shocker,
        PrimeGuardian,
        SecurityCannon,
        MinosCore,
        ZytronHumanForm,
    }

    /// <summary>
    /// Raised after a dialog finishes.
    /// </summary>
    public delegate void PostDialogEventHandler();
   
}

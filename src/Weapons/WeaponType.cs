namespace Trashman.Weapons
{
    /// <summary>
    /// weapons for Ares
    /// </summary>
    public enum WeaponType
    {
        /// <summary>
        /// The order is the weapon slot order.
        /// </summary>
        ZytronBlaster,
        LaserSMG,
        WaveEmitter,
        PhotonLauncher,
        ArchCannon,
    }

    
}

/*
 * Enums and delegates describing a boss and its core: movement steps, combo actions, core and
 * turret phases, part roles, animation status and weapon kinds. There is also a message-handler
 * signature taking the boss and a message, and a parameterless callback for the end of a player
 * movement.
 */
using Microsoft.Xna.Framework;

namespace Trashman.Character
{
    /* attack type */
    public enum CarrionMovementType
    {
        Idle,
        MoveLeft,MoveRight,
        CrossLeft, CrossRight,
        RiseLeft,RiseRight,
        SubMergeLeft,SubMergeRight,
        SpawnEnemy,
        Laser_attack,
        Tail_attack, Tail_attack_fire,
        Tail_submergeLeft, Tail_submergeRight,
        SwellowRight, SwellowLeft,
        Die,
        EndCombo
    }

    public enum CarrionComboAction
    {
        Opening,
        Kamikaze,
        Kamikaze_L,
        Kamikaze_R,
        KamikazeMini_L,
        KamikazeMini_R,
        TailAttack_L,
        TailAttack_R,
        LaserAttack_L,
        LaserAttack_R,
        SpawnEnemy_L,
        SpawnEnemy_R,
        Swellow_L,
        Swellow_R,
        None
    }

    public enum TheCoreState
    {
        Opening,
        Turret,
        Engage,
        Dispatched,
        ChangePhase1,
        ChangePhase2
    }

    public enum CoreTurretState 
    {
        Missile,
        Laser,
        Gas,
        Energy
    }

    public enum PartType
    {
        /// <summary>
        /// Numbering starts at 1, so default(PartType), which is 0, matches no named role.
        /// </summary>
        WeakPoint = 1,
        Guard = 2,
        Attack = 3,
    }

    /* animate core part */
    public enum CarrionState
    {
        OpenScene,
        Analyze,
        Attack,
        Wait,
        Die
    }

    public enum CarrionAnimationCoreStatus
    {
        Idle,
        Processed,
        Delayed,
    }

    /* MessageProcessor */
    public delegate void CarrionMsgProcessHandler(Carrion carrion, CarrionMessage msg);

    

    /* weapon type */
    public enum CoreWeaponType
    {
        Missile,
		/// <summary>
		/// The explicit values give Missile 0, Scatter 1, Wave 2, Magnet 3, Ray 4 and Laser 5, all
		/// distinct despite the declaration order.
		/// </summary>
		Magnet = 3,
        Ray,
        Laser,
        Scatter = 1,
        Wave,
    }    

    /// <summary>
    /// Parameterless notification raised when a player movement ends.
    /// </summary>
    public delegate void PlayerMovementEndEvent();
}

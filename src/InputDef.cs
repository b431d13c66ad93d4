/*
 * Abstract game controls that are independent of any device, and the display modes for the mouse
 * cursor.
 */
using FlatRedBall.Input;

namespace Trashman
{
    public enum TrashmanControl : int 
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Fire,
        Jump,
        Roll,
        /// <summary>
        /// RepairKit takes 27, the value just after ProfileScore at 26. SpecialMove restarts at 8,
        /// so the values stay unique through Lock 28 and PanRight 30.
        /// </summary>
        RepairKit = 27,
        SpecialMove = 8,
        Crouch,

        CycleWeaponNext,
        CycleWeaponPrev,

        CycleSpecialMoveNext,
        CycleSpecialMovePrev,

        Weapon1,
        Weapon2,
        Weapon3,
        Weapon4,

        RecycleMenu,
        SystemMenu,

        Ok,
        Cancel,
        MouseOk,

        SwitchGrenade,
        Grenade,
        DeleteProfile,
        ProfileScore,
        Lock = 28,

        PanLeft,
        PanRight,
    }

    public enum MouseCursorMode
    {
        Pointer,
        Arrow,
        Hide
    }
}

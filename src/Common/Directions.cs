/*
 * Eight directions numbered counterclockwise from Right, with None as -1, plus airborne hover
 * states.
 */
namespace Trashman.Common {
    public enum Direction {
        None = -1,
        Right = 0,
        UpRight = 1,
        Up = 2,
        UpLeft = 3,
        Left = 4,
        DownLeft = 5,
        Down = 6,
        DownRight = 7,
    }

    public enum HoverState {        
        None,
        Jumping,
        Falling,
    }
}

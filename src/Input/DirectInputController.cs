/*
 * Static holder of input enums: sixteen gamepad buttons, three analog sticks and four D-pad
 * directions. It has no state or methods.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FlatRedBall;
using FlatRedBall.Input;

namespace Trashman.Input
{
    public static class DirectInputController
    {

        /// <summary>
        /// Face buttons use shape names; the shoulder and stick-click buttons are named by side and
        /// number.
        /// </summary>
        public enum GamePadButton
        {
            DPadLeft,
            DPadRight,
            DPadUp,
            DPadDown,
            Triangle,
            Circle,
            Cross,
            Square,
            R2,
            L2,
            R1,
            L1,
            Select,
            Start,
            R3,
            L3
        }

        public enum GamePadStick
        {
            Left,
            Right,
            Third
        }

        /// <summary>
        /// Separate from the DPad members of GamePadButton, so it can name a direction alone.
        /// </summary>
        public enum DPadDirection 
        {
            Left,
            Right,
            Up,
            Down,
        }        
    }    
}

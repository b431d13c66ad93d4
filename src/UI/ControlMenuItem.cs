/*
 * Holds one named entry that ties a list of TrashmanControl values to three GameInput bindings,
 * each with a flag for whether it may be changed.
 */
namespace Trashman.UI
{
    using System.Collections.Generic;
    
    public class ControlMenuItem
    {
        public string Name;
        /// <summary>
        /// A list so that one entry can stand for several controls; the single-control constructor
        /// wraps its argument in a new one-element list.
        /// </summary>
        public List<TrashmanControl> Control;
        public GameInput PrimaryInput;
        public GameInput SecondaryInput;
        public GameInput Xbox360Input;
        /// <summary>
        /// ChangePrimary, ChangeSecondary and Change360 pair with PrimaryInput, SecondaryInput and
        /// Xbox360Input in that order.
        /// </summary>
        public bool ChangePrimary;
        public bool ChangeSecondary;
        public bool Change360;
        
        public ControlMenuItem(string name, TrashmanControl control, GameInput primaryInput, GameInput secondaryInput, GameInput xbox360Input, bool changePrimary, bool changeSecondary, bool change360)
        {
            Name = name;
            Control = new List<TrashmanControl>();
            Control.Add(control);
            PrimaryInput = primaryInput;
            SecondaryInput = secondaryInput;
            Xbox360Input = xbox360Input;
            ChangePrimary = changePrimary;
            ChangeSecondary = changeSecondary;
            Change360 = change360;
        }
        
        /// <summary>
        /// Stores the caller's list itself rather than a copy, so later edits to that list show up
        /// in this item, and a null argument leaves Control null.
        /// </summary>
        public ControlMenuItem(string name, List<TrashmanControl> control, GameInput primaryInput, GameInput secondaryInput, GameInput xbox360Input, bool changePrimary, bool changeSecondary, bool change360)
        {
            Name = name;
            Control = control;
            PrimaryInput = primaryInput;
            SecondaryInput = secondaryInput;
            Xbox360Input = xbox360Input;
            ChangePrimary = changePrimary;
            ChangeSecondary = changeSecondary;
            Change360 = change360;
        }
    }
}

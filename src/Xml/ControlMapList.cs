using System.Collections.Generic;

namespace Trashman.Xml
{
	/// <summary>
	/// The control bindings as saved: one ControlMap for each row of the controls menu.
	/// </summary>
	public class ControlMapList
	{
		public List<ControlMap> ControlMaps;
	}

	/// <summary>
	/// A row of the controls menu. Inputs are written as GameInput saves them ("Keyboard.Space",
	/// "Mouse.LeftButton", "GamePad.A"); an empty one is no binding.
	/// </summary>
	public class ControlMap
	{
		public string Name;
		public List<TrashmanControl> Control;
		public string PrimaryInput;
		public string SecondaryInput;
		public string Xbox360Input;
		public bool ChangePrimary;
		public bool ChangeSecondary;
		public bool Change360;
	}
}

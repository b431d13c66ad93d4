using System;
using System.Collections.Generic;
using System.IO;
using Trashman.Xml;

namespace Trashman.UI
{
	/// <summary>
	/// The control bindings: loaded from the player's ControlMap.xml in the ARES folder, else from
	/// the defaults in Content, and handed to InputControlBinder.
	/// </summary>
	public partial class ControlOptionUI
	{
		/// <summary>
		/// The rows of the controls menu, in TrashmanControl order: Left, Right, Up, Down, Fire,
		/// Jump, Roll, RepairKit, SpecialMove, Crouch...
		/// </summary>
		public static List<ControlMenuItem> MovementAndCombatInput;

		static string SavePath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/ARES/ControlMap.xml"; }
		}

		public static void LoadControlMapping()
		{
			ControlMapList list;
			using (FileStream stream = File.OpenRead(File.Exists(SavePath) ? SavePath : "Content/ControlMap.xml"))
			{
				list = (ControlMapList)Helper.GetXmlSerializer(typeof(ControlMapList)).Deserialize(stream);
			}

			MovementAndCombatInput = new List<ControlMenuItem>();
			foreach (ControlMap map in list.ControlMaps)
			{
				MovementAndCombatInput.Add(new ControlMenuItem(map.Name, map.Control,
					GameInput.Parse(map.PrimaryInput), GameInput.Parse(map.SecondaryInput), GameInput.Parse(map.Xbox360Input),
					map.ChangePrimary, map.ChangeSecondary, map.Change360));
			}
		}

		public static void SaveControlMapping()
		{
			ControlMapList list = new ControlMapList();
			list.ControlMaps = new List<ControlMap>();
			foreach (ControlMenuItem item in MovementAndCombatInput)
			{
				ControlMap map = new ControlMap();
				map.Name = item.Name;
				map.Control = item.Control;
				map.PrimaryInput = Convert.ToString(item.PrimaryInput);
				map.SecondaryInput = Convert.ToString(item.SecondaryInput);
				map.Xbox360Input = Convert.ToString(item.Xbox360Input);
				map.ChangePrimary = item.ChangePrimary;
				map.ChangeSecondary = item.ChangeSecondary;
				map.Change360 = item.Change360;
				list.ControlMaps.Add(map);
			}

			Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
			using (FileStream stream = File.Create(SavePath))
			{
				Helper.GetXmlSerializer(typeof(ControlMapList)).Serialize(stream, list);
			}
		}

		/// <summary>
		/// Binds each row's controls to its keys and buttons.
		/// </summary>
		public static void ApplyControlMapping()
		{
			InputControlBinder.Bindings.Clear();
			foreach (ControlMenuItem item in MovementAndCombatInput)
			{
				List<GameInput> inputs = new List<GameInput>();
				foreach (GameInput input in new GameInput[] { item.PrimaryInput, item.SecondaryInput, item.Xbox360Input })
				{
					if (input != null)
						inputs.Add(input);
				}
				foreach (TrashmanControl control in item.Control)
					InputControlBinder.Bindings[control] = inputs;
			}
		}
	}
}

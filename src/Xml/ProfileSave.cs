/*
 * Holds plain public-field data for one player profile: its name and default flag, weapon saves,
 * collected items and counts, stage progress, options and play time. WeaponSave holds one weapon's
 * type, level and equipped flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Trashman.Xml
{
	public class ProfileSave
	{

		// Profile Info
		public string		Name;
		public bool			Default;

		// Save Data
		public List<WeaponSave>	WeaponSaves;
		public List<int>		DataCubes;
		public List<int>		Score;
		public int				HE;
		public int				EMP;
		public int				HELevel;
		public int				EMPLevel;
		public int				RepairKit;
		public int				Energy;
		public int				Mechanical;
		public int				Shard;

		// Stage Info
		public int CurrentStage;
		public int UnlockedStage;
		public int ArmorLevel;
		public bool Dash;
		public bool EasyMode;
		public float PlayTime;
		public List<string> Tutorials;

	}

	public class WeaponSave
	{
		public int		Type;
		public int		Level;
		public bool		Equiped;
	}
}

using System.Collections.Generic;
using Trashman.Weapons;
using Trashman.Xml;

namespace Trashman.Profile
{
	/// <summary>
	/// A player's saved progress, read from and written to a ProfileSave by ProfileManager.
	/// </summary>
	public class UserProfile
	{
		public string Name;
		/// <summary>
		/// The profile chosen last; it is the one loaded at start.
		/// </summary>
		public bool Default;

		/// <summary>
		/// Weapon slot (WeaponType) to level, from 1. The blaster is always owned.
		/// </summary>
		public Dictionary<int, int> AcquiredWeapon;
		public WeaponType EquipedWeapon;
		/// <summary>
		/// Ids of the data cubes found and of the upgrades bought (AcquiredDataType).
		/// </summary>
		public List<int> AcquiredData;
		/// <summary>
		/// Best score of each of the five stages.
		/// </summary>
		public List<int> Score;
		public int HE;
		public int EMP;
		public int HELevel;
		public int EMPLevel;
		public int RepairKit;
		public int Energy;
		public int Mechanical;
		public int Shard;

		/// <summary>
		/// Stage to play on Resume, from 1.
		/// </summary>
		public int CurrentStage;
		public int UnlockedStage;
		public int ArmorLevel;
		public bool Dash;
		public bool EasyMode;
		public float PlayTime;
		/// <summary>
		/// Names of the tutorials already shown.
		/// </summary>
		public List<string> Tutorials;

		public bool TutorialDatacube
		{
			get { return Tutorials.Contains("Datacube"); }
			set
			{
				Tutorials.Remove("Datacube");
				if (value)
					Tutorials.Add("Datacube");
			}
		}

		public UserProfile(string name)
		{
			Name = name;
			Score = new List<int> { 0, 0, 0, 0, 0 };
			UnlockedStage = 1;
			NewGame();
		}

		/// <summary>
		/// Starts the story over from stage 1 with the blaster alone. The name, the best scores, the
		/// unlocked stages and the difficulty stay.
		/// </summary>
		public void NewGame()
		{
			AcquiredWeapon = new Dictionary<int, int>();
			AcquiredWeapon.Add((int)WeaponType.ZytronBlaster, 1);
			EquipedWeapon = WeaponType.ZytronBlaster;
			AcquiredData = new List<int>();
			Tutorials = new List<string>();
			HE = EMP = HELevel = EMPLevel = RepairKit = 0;
			Energy = Mechanical = Shard = 0;
			CurrentStage = 1;
			ArmorLevel = 0;
			Dash = false;
			PlayTime = 0;
		}

		public UserProfile(ProfileSave save)
		{
			Name = save.Name;
			Default = save.Default;
			AcquiredWeapon = new Dictionary<int, int>();
			EquipedWeapon = WeaponType.ZytronBlaster;
			foreach (WeaponSave weapon in save.WeaponSaves)
			{
				AcquiredWeapon[weapon.Type] = weapon.Level;
				if (weapon.Equiped)
					EquipedWeapon = (WeaponType)weapon.Type;
			}
			AcquiredData = save.DataCubes;
			Score = save.Score;
			HE = save.HE;
			EMP = save.EMP;
			HELevel = save.HELevel;
			EMPLevel = save.EMPLevel;
			RepairKit = save.RepairKit;
			Energy = save.Energy;
			Mechanical = save.Mechanical;
			Shard = save.Shard;
			CurrentStage = save.CurrentStage;
			UnlockedStage = save.UnlockedStage;
			ArmorLevel = save.ArmorLevel;
			Dash = save.Dash;
			EasyMode = save.EasyMode;
			PlayTime = save.PlayTime;
			Tutorials = save.Tutorials;
		}

		public ProfileSave ToSave()
		{
			ProfileSave save = new ProfileSave();
			save.Name = Name;
			save.Default = Default;
			save.WeaponSaves = new List<WeaponSave>();
			foreach (KeyValuePair<int, int> weapon in AcquiredWeapon)
			{
				WeaponSave weaponSave = new WeaponSave();
				weaponSave.Type = weapon.Key;
				weaponSave.Level = weapon.Value;
				weaponSave.Equiped = (weapon.Key == (int)EquipedWeapon);
				save.WeaponSaves.Add(weaponSave);
			}
			save.DataCubes = AcquiredData;
			save.Score = Score;
			save.HE = HE;
			save.EMP = EMP;
			save.HELevel = HELevel;
			save.EMPLevel = EMPLevel;
			save.RepairKit = RepairKit;
			save.Energy = Energy;
			save.Mechanical = Mechanical;
			save.Shard = Shard;
			save.CurrentStage = CurrentStage;
			save.UnlockedStage = UnlockedStage;
			save.ArmorLevel = ArmorLevel;
			save.Dash = Dash;
			save.EasyMode = EasyMode;
			save.PlayTime = PlayTime;
			save.Tutorials = Tutorials;
			return save;
		}
	}
}

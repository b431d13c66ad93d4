using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Trashman.Xml;

namespace Trashman.Profile
{
	/// <summary>
	/// Keeps the profiles, one ProfileSave file each in the ARES/Profile folder, and sets the one in
	/// use as GameSetting.CurrentProfile.
	/// </summary>
	public static class ProfileManager
	{
		public static List<UserProfile> Profiles = new List<UserProfile>();

		static string _folder;

		public static void Initialize()
		{
			_folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/ARES/Profile/";
			Directory.CreateDirectory(_folder);
		}

		/// <summary>
		/// Reads every profile and makes the default one current. With no profile saved yet, a first
		/// one is made.
		/// </summary>
		public static void LoadProfile()
		{
			XmlSerializer serializer = Helper.GetXmlSerializer(typeof(ProfileSave));
			string[] files = Directory.GetFiles(_folder, "*.xml");
			Array.Sort(files);

			Profiles.Clear();
			GameSetting.CurrentProfile = null;
			foreach (string file in files)
			{
				using (FileStream stream = File.OpenRead(file))
				{
					UserProfile profile = new UserProfile((ProfileSave)serializer.Deserialize(stream));
					Profiles.Add(profile);
					if (profile.Default || GameSetting.CurrentProfile == null)
						GameSetting.CurrentProfile = profile;
				}
			}

			if (GameSetting.CurrentProfile == null)
				SelectProfile(CreateProfile("Player"));
		}

		public static void SaveProfile(UserProfile profile)
		{
			using (FileStream stream = File.Create(_folder + profile.Name + ".xml"))
			{
				Helper.GetXmlSerializer(typeof(ProfileSave)).Serialize(stream, profile.ToSave());
			}
		}

		public static UserProfile CreateProfile(string name)
		{
			UserProfile profile = new UserProfile(name);
			Profiles.Add(profile);
			SaveProfile(profile);
			return profile;
		}

		/// <summary>
		/// Makes the profile current and the default of the next start.
		/// </summary>
		public static void SelectProfile(UserProfile profile)
		{
			foreach (UserProfile other in Profiles)
			{
				if (other.Default && other != profile)
				{
					other.Default = false;
					SaveProfile(other);
				}
			}
			profile.Default = true;
			SaveProfile(profile);
			GameSetting.CurrentProfile = profile;
		}

		/// <summary>
		/// Deleting the current profile makes the first one left current, or a new one.
		/// </summary>
		public static void DeleteProfile(UserProfile profile)
		{
			Profiles.Remove(profile);
			File.Delete(_folder + profile.Name + ".xml");
			if (GameSetting.CurrentProfile == profile)
				SelectProfile(Profiles.Count > 0 ? Profiles[0] : CreateProfile("Player"));
		}
	}
}

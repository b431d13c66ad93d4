/*
 * Tracks progress on each achievement in the static Data array and stores it as DES-encrypted XML
 * in current.ach under the user's Personal folder, in the ARES subfolder. The static constructor
 * fills Data first. LoadData then sets the key and IV and creates Save, which SaveData and Notify
 * both rely on. Notify adds to a count, caps it at MaxCount, and when the target is reached shows
 * the popup, unlocks on Steam and saves. SyncWithSteam reconciles completions in both directions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlatRedBall;
using System.Xml.Serialization;
using System.IO;
using Trashman.Xml;
using FlatRedBall.Graphics.Animation;
using System.Security.Cryptography;
using Trashman.UI;

namespace Trashman.Profile
{
    public static class Achievement
    {
        /// <summary>
        /// Indices into Data that the bosses name. Goliath is the shared count of bosses killed
        /// with the blaster (the other bosses notify index 7 for it), GoliathWithoutDamage comes
        /// before the no-damage entries of Carrion (9), Sentinel (10) and PrimeGuardian (11), and
        /// Level4_1 is the count of 1000 kills that every enemy adds to.
        /// </summary>
        public enum AchievementIndex
        {
            Goliath = 7,
            GoliathWithoutDamage = 8,
            Level4_1 = 13,
        }

        /// <summary>
        /// The same kill count under the name BomberHive uses.
        /// </summary>
        public enum AchievementType
        {
            Hunter = 13,
        }

        /// <summary>
        /// Holds the serialized list of counts, one per Data index. LoadData copies counts out of
        /// it and SaveData copies them back in.
        /// </summary>
        public static AchievementSave Save;
        public static AchievementData[] Data;

        /// <summary>
        /// Name, description, target count and points of each achievement; the Data index is also
        /// the Steam index and the cell of the icon sheet. The entries no code notifies are kept
        /// so that the indices stay in place.
        /// </summary>
        static Achievement()
        {
            // Every slot first gets a placeholder name, a target of 1 and 10 points, and the
            // SetData calls below overwrite the named ones.
            Data = new AchievementData[GameSetting.AchievementNumber];
            for (int i = 0; i < Data.Length; i++)
            {
                SetData(i, "Achievement " + (i + 1), string.Empty, 1, 10);
            }
            // Blaster Ace completes only after index 7 has been notified five times, reaching its
            // MaxCount of 5.
            SetData(7, "Blaster Ace", "Kill five bosses with the blaster", 5, 50);
            SetData(8, "Untouched: Goliath", "Beat Goliath without taking damage", 1, 30);
            SetData(9, "Untouched: Carrion", "Beat Carrion without taking damage", 1, 30);
            SetData(10, "Untouched: Sentinel", "Beat Sentinel without taking damage", 1, 30);
            SetData(11, "Untouched: Prime Guardian", "Beat Prime Guardian without taking damage", 1, 30);
            SetData(13, "Hunter", "Destroy 1000 enemies", 1000, 50);
            SetData(14, "Collector", "Gather 3000 materials", 3000, 50);
            SetData(17, "Stunner", "Stun 10 enemies with a shock", 10, 20);
            SetData(21, "Short Circuit", "Destroy 20 stunned enemies with the shock", 20, 20);
            SetData(23, "Friend", "Share the game on Facebook", 1, 10);
            SetData(24, "Friendly Fire", "Let a bomber destroy a walker", 1, 20);
        }

        private static void SetData(int index, string name, string description, int maxCount, int point)
        {
            Data[index].Name = name;
            Data[index].Description = description;
            Data[index].MaxCount = maxCount;
            Data[index].Point = point;
        }

        /// <summary>
        /// LoadData and SaveData share this one instance. Its key and IV are set only in LoadData,
        /// so SaveData writes a readable file only after LoadData has run.
        /// </summary>
        private static DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        
        public static void LoadData()
        {
            DES.Key = ASCIIEncoding.ASCII.GetBytes("CHANGEME");
            DES.IV = ASCIIEncoding.ASCII.GetBytes("CHANGEME");

            // An empty result means no save exists yet, and the else branch creates one.
            string[] files = Directory.GetFiles(Environment.GetFolderPath( Environment.SpecialFolder.Personal) + @"/ARES/", "current.ach");
            if (files.Length > 0)
            {
                FileStream fileStream = null;
                MemoryStream tempStream = null;
                try
                {
                    ICryptoTransform decryptor = DES.CreateDecryptor();

                    fileStream = new FileStream(files[0], FileMode.Open, FileAccess.Read);
                    CryptoStream stream = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read);

                    XmlSerializer serializer = Helper.GetXmlSerializer(typeof(AchievementSave));

                    tempStream = new MemoryStream();
                    // Decrypted bytes are copied one at a time into a memory buffer, so the
                    // serializer reads fully decrypted data from the start.
                    int readValue = stream.ReadByte();
                    while (readValue > -1)
                    {
                        tempStream.WriteByte((byte)readValue);
                        readValue = stream.ReadByte();
                    }
                    tempStream.Position = 0;

                    Save = (AchievementSave)serializer.Deserialize(tempStream);
                    tempStream.Close();
                    fileStream.Close();

                    // Counts are matched by position, so each list entry must keep its achievement
                    // index. Data entries past the end of the list keep their current counts.
                    for (int i = 0; i < Save.Current.Count; i++)
                    {
                        Data[i].CurrentCount = Save.Current[i];
                    }
                }
                catch (Exception)
                {
                    // Any decryption or deserialization failure throws away the file's contents.
                    // The streams are closed, Save is rebuilt with one zero per achievement, and
                    // current.ach is rewritten.
                    if (tempStream != null)
                    {
                        tempStream.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                    Save = new AchievementSave();
                    Save.Current = new List<int>(GameSetting.AchievementNumber);
                    for (int i = 0; i < Data.Length; i++)
                    {
                        Save.Current.Add(0);
                    }

                    SaveData();
                }
            }
            else
            {
                // With no file, the same zeroed Save is written, so the next load finds a file.
                Save = new AchievementSave();
                Save.Current = new List<int>(GameSetting.AchievementNumber);
                for (int i = 0; i < Data.Length; i++)
                {
                    Save.Current.Add(0);
                }

                SaveData();
            }
        }

        public static void SaveData()
        {
            // Pads the list so the indexed copy below stays in range. For example, a list of 20
            // entries with 25 achievements gets five zeros appended.
            while (Data.Length > Save.Current.Count)
            {
                Save.Current.Add(0);
            }
            for (int i = 0; i < Data.Length; i++)
            {
                Save.Current[i] = Data[i].CurrentCount;
            }

            // FileMode.Create truncates the file, so every save rewrites the whole file.
            FileStream fs = new FileStream(Environment.GetFolderPath( Environment.SpecialFolder.Personal) + @"/ARES/current.ach", FileMode.Create, FileAccess.ReadWrite);
            XmlSerializer xzs = Helper.GetXmlSerializer(typeof(AchievementSave));

            ICryptoTransform encryptor = DES.CreateEncryptor();
            CryptoStream stream = new CryptoStream(fs, encryptor, CryptoStreamMode.Write);
            xzs.Serialize(stream, Save);
            // Closing the CryptoStream writes the final padded block, so it must close before the
            // file stream does.
            stream.Close();
            fs.Close();
        }

        /// <summary>
        /// Gates every Steam call in this class and is set from outside it.
        /// </summary>
        public static bool SteamACHValid = false;

        public static void Notify(int achievementIndex)
        {
            Notify(achievementIndex, 1);
        }

        public static void Notify(AchievementType achievementType, int successAmount)
        {
            Notify((int)achievementType, successAmount);
        }

        public static void Notify(int achievementIndex, int successAmount)
        {
            // Once an achievement is complete, further notifications are ignored, so the popup,
            // the unlock and the save happen once per achievement.
            if (Data[achievementIndex].CurrentCount >= Data[achievementIndex].MaxCount)
            {
                return;
            }
            // If Hunter is at 998 and 5 is added, the count reaches 1003, which is capped to 1000,
            // and the completion steps run. Progress below the target is written to disk only when
            // something else calls SaveData.
            Data[achievementIndex].CurrentCount += successAmount;
            if (Data[achievementIndex].CurrentCount >= Data[achievementIndex].MaxCount)
            {
                Data[achievementIndex].CurrentCount = Data[achievementIndex].MaxCount;

                AchievementAcquireUI.GetInstance().Show(achievementIndex);
 
                //通知steam
                if (SteamACHValid)
                { 
                    SteamWrapper.Steamworks.Instance.UnlockAchievement(achievementIndex);
                }

                SaveData();
            } 
        }

        /// <summary>
        /// 与steam同步成就数据（如果设置了的话）
        /// </summary>
        public static void SyncWithSteam()
        {
            if (!SteamACHValid)
            {
                return;
            }

            // Records whether Steam supplied any completion that the local data lacked.
            bool changed = false;

            for (int i = 0; i < Data.Length; i++)
            {
                // Equality is enough here because Notify caps counts at MaxCount. Local
                // completions are sent to Steam again on every call.
                if (Data[i].CurrentCount == Data[i].MaxCount)
                {
                    //通知steam
                    SteamWrapper.Steamworks.Instance.UnlockAchievement(i);
                }
                else if (SteamWrapper.Steamworks.Instance.CheckAchievement(i))
                {
                    // An achievement Steam reports as unlocked is marked complete locally with its
                    // full count.
                    Data[i].CurrentCount = Data[i].MaxCount;

                    changed = true;
                }
            }

            // Saves only when Steam added completions, because pushing unlocks to Steam changes
            // nothing locally.
            if (changed)
            {
                SaveData();
            }
        }
    }
}

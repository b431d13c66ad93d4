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
        public static AchievementSave Save;
        public static AchievementData[] Data;

        private static DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        
        public static void LoadData()
        {
            DES.Key = ASCIIEncoding.ASCII.GetBytes("CHANGEME");
            DES.IV = ASCIIEncoding.ASCII.GetBytes("CHANGEME");

            // The ARES folder must already exist, because GetFiles throws outside the try if it is
            // missing. Key and IV are set here, so LoadData must run before any SaveData.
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

                    // Data must already be filled and be at least as long as the saved list, or
                    // the index throws and the catch below resets all progress.
                    for (int i = 0; i < Save.Current.Count; i++)
                    {
                        Data[i].CurrentCount = Save.Current[i];
                    }
                }
                catch (Exception)
                {
                    if (tempStream != null)
                    {
                        tempStream.Close();
                    }
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                    Save = new AchievementSave();
                    // The capacity only presizes the list; the count of zeros comes from
                    // Data.Length.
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
            // Pads the saved list so that a file written with fewer achievements still gets one
            // slot per Data entry.
            while (Data.Length > Save.Current.Count)
            {
                Save.Current.Add(0);
            }
            for (int i = 0; i < Data.Length; i++)
            {
                Save.Current[i] = Data[i].CurrentCount;
            }

            // Create truncates any existing file, so the whole list is written every time.
            FileStream fs = new FileStream(Environment.GetFolderPath( Environment.SpecialFolder.Personal) + @"/ARES/current.ach", FileMode.Create, FileAccess.ReadWrite);
            XmlSerializer xzs = Helper.GetXmlSerializer(typeof(AchievementSave));

            ICryptoTransform encryptor = DES.CreateEncryptor();
            CryptoStream stream = new CryptoStream(fs, encryptor, CryptoStreamMode.Write);
            xzs.Serialize(stream, Save);
            stream.Close();
            fs.Close();
        }

        public static bool SteamACHValid = false;

        public static void Notify(int achievementIndex, int successAmount)
        {
            Data[achievementIndex].CurrentCount += successAmount;
            // The count is capped at MaxCount, so the equality check in SyncWithSteam can find it.
            if (Data[achievementIndex].CurrentCount >= Data[achievementIndex].MaxCount)
            {
                Data[achievementIndex].CurrentCount = Data[achievementIndex].MaxCount;

                AchievementAcquireUI.GetInstance().Show(achievementIndex);
 
                //通知steam
                if (SteamACHValid)
                { 
                    SteamWrapper.Steamworks.Instance.UnlockAchievement(achievementIndex);
                }

                // Progress is saved here only on completion; smaller gains wait for another
                // SaveData call.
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

            bool changed = false;

            for (int i = 0; i < Data.Length; i++)
            {
                // The Steam achievement index is the same as the Data index.
                if (Data[i].CurrentCount == Data[i].MaxCount)
                {
                    //通知steam
                    SteamWrapper.Steamworks.Instance.UnlockAchievement(i);
                }
                else if (SteamWrapper.Steamworks.Instance.CheckAchievement(i))
                {
                    // Copies an unlock already recorded on Steam into local progress.
                    Data[i].CurrentCount = Data[i].MaxCount;

                    changed = true;
                }
            }

            if (changed)
            {
                SaveData();
            }
        }
    }
}

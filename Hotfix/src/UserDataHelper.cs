/*
 * Holds the single in-memory UserData and stores it as UTF-8 JSON in the app's persistent data
 * folder. Init must run first: it loads the file or builds a new user with starting money, then
 * binds the user to UserProperty. Tick runs buff checks and, when the data is marked dirty, calls
 * AutoSave, which writes asynchronously to a temporary file that the completion callback moves
 * over the save. The isSaving flag stays set from SaveAsync until endWrite, so only one write is
 * in flight.
 */
using LitJson;
using System;
using System.IO;
using System.Text;
using UnityEngine;


namespace Hotfix
{
    public static class UserDataHelper
    {
        public static UserData User;

        private const string Name = "UserData";

        private const float saveIntervalTime = 3f;
        private static float nextSaveTime;
        /// <summary>
        /// Public so callers can request a save; Tick clears it once it acts on it.
        /// </summary>
        public static bool DirtyFlag;

        private static bool isSaving = false;
        private static string PathName;
        public static void Init()
        {
            nextSaveTime = saveIntervalTime;
            // The save lives at persistentDataPath + "/UserData.data", and the pending write goes
            // beside it with ".tmp" appended.
            PathName = Application.persistentDataPath + "/" + Name + ".data";
            if (System.IO.File.Exists(PathName))
            {
                // Reads the whole file as raw UTF-8 JSON, the same form SaveAsync writes, not the
                // length-prefixed form used by Save and Load.
                User = LoadBytes<UserData>(PathName);
            }
            else
            {
                User = new UserData()
                {
                    Guid = Guid.NewGuid().ToString(),
                };
                User.Money = 20;
                User.CurrUnit = MoneyUnitType.K;
            }

            // Both calls run for loaded and new users alike, so UserProperty binds to whichever
            // User object was just set.
            User.Inited();
            UserProperty.Init(User);
          
        }

        private static void SaveAsync()
        {
            // A request made while a write is pending is dropped, not queued for later.
            if (isSaving)
                return;

            isSaving = true;
            var bytes = System.Text.Encoding.UTF8.GetBytes(JsonHelper.ToJson(User));

            // Written to a temporary file first, which endWrite moves over the save once it is
            // closed, so the save is never left truncated.
            var fileStream = new FileStream(PathName + ".tmp", FileMode.Create, FileAccess.Write);
            fileStream.BeginWrite(bytes, 0, bytes.Length, endWrite, fileStream);
        }

        private static void endWrite(IAsyncResult asr)
        {
            // The stream must be closed before the temporary file can replace or be moved onto the
            // save.
            using (Stream stream = (Stream) asr.AsyncState)
            {
                stream.EndWrite(asr);
            }
            // File.Replace needs an existing destination, so the first save uses Move instead.
            if (File.Exists(PathName))
                File.Replace(PathName + ".tmp", PathName, null);
            else
                File.Move(PathName + ".tmp", PathName);

            isSaving = false;
        }

        /// <summary>
        /// BinaryWriter prefixes the string with its length, so this file is read back by Load, not
        /// by LoadBytes.
        /// </summary>
        private static void Save()
        {
            var jsonData =JsonHelper.ToJson(User);
            var fs = new FileStream(PathName, FileMode.Create);
            var bw = new BinaryWriter(fs, Encoding.UTF8);
            bw.Write(jsonData);
            bw.Flush();
            fs.Close();
        }

        public static void AutoSave()
        {
            // Nothing is written until CheckFinishGuide(0) reports true.
            if (!User.CheckFinishGuide(0))
            {
                return;
            }

            SaveAsync();
        }

        private static T Load<T>(string path)
        {
            var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            var br = new BinaryReader(fs, Encoding.UTF8);
            var jsonData = br.ReadString();
            fs.Close();
            return JsonHelper.ToObject<T>(jsonData);
        }

        private static T LoadBytes<T>(string path)
        {
            var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] bytes = new byte[fs.Length];
            fs.Read(bytes, 0, bytes.Length);
            fs.Close();
            var jsonData = Encoding.UTF8.GetString(bytes);
            return JsonHelper.ToObject<T>(jsonData);
        }

        public static void Tick(float time)
        {
            if(User==null)
                return;
            
            User.CheckBuffs();
            // Saves only when marked dirty and no write is pending, and at most once per 3 seconds
            // of the passed time.
            if (time > nextSaveTime && DirtyFlag && !isSaving)
            {
                AutoSave();
                // The flag is cleared and the timer moved 3 seconds ahead even when AutoSave
                // skipped the write for an unfinished guide.
                nextSaveTime = time + saveIntervalTime;
                DirtyFlag = false;
            }
        }
    }
}

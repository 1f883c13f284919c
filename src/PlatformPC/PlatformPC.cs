/*
 * Provides the PC build's storage through two static classes. AchievementAdapter keeps achievement
 * state in PlayerPrefs and hands it back through a coroutine callback; only the AlltimeKills
 * achievement and its counter are read or written. PlatformFileAccess stores save slots and the
 * global profile as files under Application.persistentDataPath. Writes run on worker tasks and
 * share a per-path counter, so only the newest requested write of a file is carried out. Loads
 * read on a worker and report back through callbacks run on the main thread.
 */
using System.Collections;
using System.IO;
using U3D.Threading;
using U3D.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace PlatformPC
{
    //https://docs.unity3d.com/ScriptReference/PlayerPrefs.html
    public static class AchievementAdapter
    {
        /// <summary>
        /// There is nothing to set up, so the coroutine finishes on its first step.
        /// </summary>
        public static IEnumerator Init()
        {
            yield break;

        }

        public static IEnumerator GetAchievements(UnityAction<AchievementData[]> AchievementsCallback)
        {
            // WaitForSeconds uses scaled time, so this delay does not run out while Time.timeScale
            // is 0.
            yield return new WaitForSeconds(2f);
            // Of these 24 entries only index 0 takes saved values below; the others keep the
            // defaults.
            AchievementData[] achievements = new AchievementData[24];

            // set defaults
            achievements.Populate(new AchievementData { Counter = 0, Triggered = false });

            // set loaded data
            if (PlayerPrefs.HasKey("AlltimeKills"))
            {
                // The triggered flag is stored as the int 1, so any other stored value reads as
                // not triggered.
                achievements[0].Triggered = PlayerPrefs.GetInt("AlltimeKills") == 1;
            }

            if (PlayerPrefs.HasKey("AlltimeKills_count"))
                achievements[0].Counter = PlayerPrefs.GetInt("AlltimeKills_count");

            // invoke callback
            AchievementsCallback(achievements);
        }

        public static void AchievementTriggered(AchievementTypes achievement)
        {
            switch (achievement)
            {
                case AchievementTypes.AlltimeKills:
                    PlayerPrefs.SetInt("AlltimeKills", 1);
                    break;
            }
        }

        public static void IncrementAchievementCounter(AchievementTypes achievement, int newCounterValue, int increment = 1)
        {
            switch (achievement)
            {
                case AchievementTypes.AlltimeKills:

                    // The counter is stored as the absolute value the caller passes, not added to
                    // the saved one.
                    PlayerPrefs.SetInt("AlltimeKills_count", newCounterValue);
                    break;
            }
        }

        public static void StoreStats()
        {

        }
    }

    public static class PlatformFileAccess
    {
        private static string GenerateSlotFilename(int slotNumber)
        {
            // Example: slot 3 gives "slot3.sav", which GetFullPath places under
            // persistentDataPath.
            return string.Format("slot{0}.sav", slotNumber.ToString());
        }
        private static string GetFullPath(string filename)
        {
            return string.Format("{0}/{1}", Application.persistentDataPath, filename);
        }
        public static bool FileExists(string filename)
        {
            return System.IO.File.Exists(GetFullPath(filename));
        }

        private static bool SaveSlotExists(int slotNumber)
        {
            return FileExists(GenerateSlotFilename(slotNumber));
        }

        public static bool SaveSlotData(byte[] buffer, int slotNumber, int startOffset = 0, int amountOfBytes = -1)
        {
            string filename = GenerateSlotFilename(slotNumber);

            SaveDataFile(buffer, filename,startOffset, amountOfBytes);
            
            // Returns true as soon as the write is queued. The write itself runs later on a
            // worker, so this result says nothing about whether it succeeded.
            return true;
        }
        //For saving events like achievement data it is important to have separate file writing than just saving a game slot
        //since you might do a save slot and not finish it which can then result in achievements or other game events data being lost when quitting
        public static void SaveDataFile(byte[] buffer, string filename, int startOffset = 0, int amountOfBytes = -1)
        {
            string fullPath = GetFullPath(filename);
            int order;
            // Each call takes the next number from sWriteCount and records it as the newest for
            // this path, under the same lock the workers use. Example: calls numbered 7 and 8 for
            // global.dat queue two workers; in either run order, worker 7 finds 8 recorded and
            // returns, so only buffer 8 is written.
            lock (sNewestWrite)
            {
                order = ++sWriteCount;
                sNewestWrite[fullPath] = order;
            }

            Task.Run(delegate
            {
                // Workers run in any order: only the newest write of a file is made, so an older
                // buffer never lands last.
                lock (sNewestWrite)
                {
                    if (sNewestWrite[fullPath] != order)
                        return;

                    // Create truncates, so a shorter buffer leaves none of the old file's bytes behind.
                    var fs = File.Open(fullPath, FileMode.Create);

                    // A count of -1 is replaced by buffer.Length.
                    if (amountOfBytes == -1)
                        amountOfBytes = buffer.Length;

                    fs.Write(buffer, startOffset, amountOfBytes);

                    fs.Close();
                }
            });
        }

        /// <summary>
        /// Maps each full path to the number of its most recently requested write; entries stay in
        /// the dictionary after the write finishes.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, int> sNewestWrite = new System.Collections.Generic.Dictionary<string, int>();
        private static int sWriteCount;

        public delegate void LoadingFinished(byte[] buffer);
        public delegate void FileAccessError();
        public static void LoadDataFile(string filename, PlatformFileAccess.LoadingFinished successCallback, FileAccessError failureCallback)
        {
            string fullPath = GetFullPath(filename);

            // A missing file fails at once, and the failure callback then runs on the calling
            // thread rather than through the main-thread queue.
            if (System.IO.File.Exists(fullPath) == false)
            {
                if (failureCallback != null)
                    failureCallback();
                return;
            }
            Debug.Log("LoadDataFile file found: " + fullPath);
            Task.Run(delegate
            {
                byte[] buffer;
                try
                {
                    var fs = File.Open(fullPath, FileMode.Open);

                    buffer = new byte[fs.Length];

                    fs.Read(buffer, 0, (int)fs.Length);

                    fs.Close();
                }
                catch (IOException)
                {
                    // A file that cannot be opened or read, e.g. while a save holds it, fails the load.
                    Task.RunInMainThread(delegate
                    {
                        if (failureCallback != null)
                            failureCallback();
                    });
                    return;
                }

                // The buffer reaches the caller on the main thread, and only after the whole file
                // has been read.
                Task.RunInMainThread(delegate
                {
                    successCallback(buffer);
                });
            });
        }

        public static void LoadSlotData(int slotNumber, LoadingFinished successcallback, FileAccessError errorcallback)
        {
            string filename = GenerateSlotFilename(slotNumber);

            LoadDataFile(filename, successcallback, errorcallback);
        }

        public static void DeleteSlot(int slotNumber, UnityAction deleteFinishedCallback )
        {

            // Deletion is synchronous, and the callback runs whether or not the slot file existed.
            if (SaveSlotExists(slotNumber))
            {
                string path = GetFullPath(GenerateSlotFilename(slotNumber));
                Debug.Log("deleting slotfile: " + path);
                System.IO.File.Delete(path);
            }
            deleteFinishedCallback();
        }

        public static  void LoadGlobalProfileFromFile(LoadingFinished successcallback, FileAccessError errorcallback)
        {
            // The global profile uses the fixed name global.dat and goes through the same load and
            // save paths as the slots.
            LoadDataFile("global.dat", successcallback, errorcallback);
        }

        public static void SaveGlobalProfileToFile(byte[] buffer, int startOffset = 0, int amountOfBytes = -1)
        {
            SaveDataFile(buffer, "global.dat", startOffset, amountOfBytes);
        }

    }
}

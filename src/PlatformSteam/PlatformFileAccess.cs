/*
 * Stores save slots and a global profile as files in Steam Remote Storage. GenerateSlotPath turns
 * slot numbers into names like slot3.sav. Slot and profile operations both go through SaveDataFile
 * and LoadDataFile, which do the Steam reads and writes on background tasks from
 * U3D.Threading.Tasks. Results return through Task.RunInMainThread: a log line for writes, and the
 * success callback with the file's bytes for reads. Existence checks and deletes run synchronously
 * on the calling thread.
 */
using U3D.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace PlatformSteam
{
    public static class PlatformFileAccess
    {
        public delegate void LoadingFinished(byte[] buffer);
        public delegate void FileAccessError();

        /// <summary>
        /// For example, slot 3 gives slot3.sav. The same name is used for saving, loading and
        /// deleting that slot.
        /// </summary>
        private static string GenerateSlotPath(int slotNumber) {
            return string.Format("slot{0}.sav", slotNumber.ToString());
        }

        public static bool FileExists(string filename)
        {
            return Steamworks.SteamRemoteStorage.FileExists(filename);
        }

        private static bool SaveSlotExists(int slotNumber) {
            return Steamworks.SteamRemoteStorage.FileExists(GenerateSlotPath(slotNumber));
        }

        /// <summary>
        /// An amountOfBytes of -1 means everything up to the end of the buffer. With startOffset 0
        /// and -1, the caller's own array is passed to the background write without a copy.
        /// Otherwise, for a 100-byte buffer with offset 10 and -1, the 90 bytes from index 10 are
        /// first copied into a new array. Returns true as soon as the task is started; the write's
        /// outcome only shows up in the log.
        /// </summary>
        public static bool SaveDataFile(byte[] buffer, string filename, int startOffset, int amountOfBytes)
        {
            byte[] saveBuffer;
            if (startOffset == 0 && amountOfBytes == -1) {
                saveBuffer = buffer;
            }
            else {
                if (amountOfBytes == -1) amountOfBytes = buffer.Length - startOffset;
                saveBuffer = new byte[amountOfBytes];
                System.Array.Copy(buffer, startOffset, saveBuffer, 0, amountOfBytes);
            }

            var task = Task.Run(() => {
                bool success = Steamworks.SteamRemoteStorage.FileWrite(filename, saveBuffer, saveBuffer.Length);
                Task.RunInMainThread(() => { Debug.Log("SteamRemoteStorage FileWrite " + filename + ": " + success); });
            });

            return true;
        }

        public static bool SaveSlotData(byte[] buffer, int slotNumber, int startOffset = 0, int amountOfBytes = -1) {
            string filename = GenerateSlotPath(slotNumber);
            SaveDataFile(buffer, filename, startOffset, amountOfBytes);
            return true;
        }

        /// <summary>
        /// Sizes the buffer from GetFileSize, so an empty file yields an empty array. The file is
        /// read on a background task, and successcallback is then invoked on the main thread.
        /// </summary>
        public static void LoadDataFile(string filename, LoadingFinished successcallback, FileAccessError errorcallback)
        {
            Debug.Log("SteamRemoteStorage FileRead " + filename);
            var task = Task.Run(() => {
                int filesize = Steamworks.SteamRemoteStorage.GetFileSize(filename);
                byte[] buffer = new byte[filesize];
                Steamworks.SteamRemoteStorage.FileRead(filename, buffer, filesize);

                Task.RunInMainThread(() => { successcallback(buffer); });
            });
        }

        /// <summary>
        /// Checks that the file exists first, so a missing slot goes to errorcallback (skipped when
        /// it is null) and returns false. A return of true only means the read was started.
        /// </summary>
        public static bool LoadSlotData(int slotNumber, LoadingFinished successcallback, FileAccessError errorcallback) {
            string filename = GenerateSlotPath(slotNumber);
            if (FileExists(filename)) {
                Debug.Log("slotfile found: " + filename);
                LoadDataFile(filename, successcallback, errorcallback);
                return true;
            }
            else {
                if (errorcallback != null)
                    errorcallback();
                return false;
            }            
        }

        /// <summary>
        /// deleteFinishedCallback runs synchronously whether or not a slot file existed.
        /// </summary>
        public static void DeleteSlot(int slotNumber, UnityAction deleteFinishedCallback) {
            if (SaveSlotExists(slotNumber))
            {
                string filename = GenerateSlotPath(slotNumber);
                Debug.Log("deleting slotfile: " + filename);
                Steamworks.SteamRemoteStorage.FileDelete(filename);
            }
            deleteFinishedCallback();
        }

        /// <summary>
        /// Same flow as LoadSlotData but for the fixed name global.dat, the file that
        /// SaveGlobalProfileToFile writes. Here errorcallback is called without a null check.
        /// </summary>
        public static bool LoadGlobalProfileFromFile(LoadingFinished successcallback, FileAccessError errorcallback)
        {
            string filename = "global.dat";
            if (FileExists(filename))
            {
                LoadDataFile(filename, successcallback, errorcallback);
                return true;
            }
            else
            {
                errorcallback();
                return false;
            }
        }

        public static void SaveGlobalProfileToFile(byte[] buffer, int startOffset = 0, int amountOfBytes = -1)
        {
            SaveDataFile(buffer, "global.dat", startOffset, amountOfBytes);
        }
    }
}

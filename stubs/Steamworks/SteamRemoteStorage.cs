// Stand-in for Steamworks.NET SteamRemoteStorage: the user's cloud files in <data folder>/steam_remote.
using System;
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private static string PathOf(string pchFile)
        {
            if (string.IsNullOrEmpty(pchFile) || Path.IsPathRooted(pchFile) || pchFile.Contains(".."))
            {
                return null;
            }
            return Path.Combine(SteamLocalClient.DataFolder, "steam_remote", pchFile);
        }

        public static bool FileExists(string pchFile)
        {
            string path = PathOf(pchFile);
            return path != null && File.Exists(path);
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            string path = PathOf(pchFile);
            if (path == null || pvData == null || cubData < 0 || cubData > pvData.Length)
            {
                return false;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.Write(pvData, 0, cubData);
            }
            return true;
        }

        public static int GetFileSize(string pchFile)
        {
            return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
        }

        // Returns the number of bytes read, 0 when the file is missing.
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            if (!FileExists(pchFile) || pvData == null)
            {
                return 0;
            }
            byte[] bytes = File.ReadAllBytes(PathOf(pchFile));
            int count = Math.Min(Math.Min(cubDataToRead, bytes.Length), pvData.Length);
            Array.Copy(bytes, pvData, count);
            return count;
        }

        public static bool FileDelete(string pchFile)
        {
            if (!FileExists(pchFile))
            {
                return false;
            }
            File.Delete(PathOf(pchFile));
            return true;
        }
    }
}

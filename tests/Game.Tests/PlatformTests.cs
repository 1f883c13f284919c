using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using Task = U3D.Threading.Tasks.Task;

public class PlatformTests
{
    // Runs the load and returns what the callback got once the main loop has run it, with the thread it ran on.
    static byte[] LoadOnMainThread(Action<Action<byte[]>> load)
    {
        byte[] got = null;
        int thread = -1;
        load(b => { got = b; thread = Environment.CurrentManagedThreadId; });
        Task.WaitForWorkers();
        Assert.Null(got);
        EngineDriver.RunFrame();
        Assert.Equal(Environment.CurrentManagedThreadId, thread);
        return got;
    }

    [Fact]
    public void PcFilesAreSavedLoadedAndDeleted()
    {
        string dir = SavesFixture.FreshEngine();
        PlatformPC.PlatformFileAccess.SaveSlotData(new byte[] { 1, 2, 3, 4, 5, 6 }, 2);
        Task.WaitForWorkers();
        // A shorter save replaces the whole file.
        PlatformPC.PlatformFileAccess.SaveSlotData(new byte[] { 7, 8, 9 }, 2);
        PlatformPC.PlatformFileAccess.SaveGlobalProfileToFile(new byte[] { 42 });
        Task.WaitForWorkers();

        Assert.True(File.Exists(Path.Combine(dir, "slot2.sav")));
        Assert.True(PlatformPC.PlatformFileAccess.FileExists("global.dat"));
        Assert.Equal(new byte[] { 7, 8, 9 }, LoadOnMainThread(cb => PlatformPC.PlatformFileAccess.LoadSlotData(2, b => cb(b), null)));
        Assert.Equal(new byte[] { 42 }, LoadOnMainThread(cb => PlatformPC.PlatformFileAccess.LoadGlobalProfileFromFile(b => cb(b), null)));
        // A file held open by a write fails the load, on the main thread.
        bool refused = false;
        using (File.Open(Path.Combine(dir, "slot2.sav"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            PlatformPC.PlatformFileAccess.LoadSlotData(2, b => { }, () => refused = true);
            Task.WaitForWorkers();
        }
        EngineDriver.RunFrame();
        Assert.True(refused);

        bool deleted = false;
        PlatformPC.PlatformFileAccess.DeleteSlot(2, () => deleted = true);
        Assert.True(deleted);
        Assert.False(PlatformPC.PlatformFileAccess.FileExists("slot2.sav"));
        bool failed = false;
        PlatformPC.PlatformFileAccess.LoadSlotData(2, b => { }, () => failed = true);
        Assert.True(failed);
    }

    [Fact]
    public void SteamFilesAreSavedLoadedAndDeleted()
    {
        string dir = SavesFixture.FreshEngine();
        PlatformSteam.PlatformFileAccess.SaveSlotData(new byte[] { 9, 9, 1, 2, 3 }, 4, 2);
        PlatformSteam.PlatformFileAccess.SaveGlobalProfileToFile(new byte[] { 5, 6 });
        Task.WaitForWorkers();

        Assert.True(File.Exists(Path.Combine(dir, "steam_remote", "slot4.sav")));
        Assert.True(PlatformSteam.PlatformFileAccess.FileExists("global.dat"));
        Assert.Equal(new byte[] { 1, 2, 3 }, LoadOnMainThread(cb => PlatformSteam.PlatformFileAccess.LoadSlotData(4, b => cb(b), null)));
        Assert.Equal(new byte[] { 5, 6 }, LoadOnMainThread(cb => PlatformSteam.PlatformFileAccess.LoadGlobalProfileFromFile(b => cb(b), null)));

        bool deleted = false;
        PlatformSteam.PlatformFileAccess.DeleteSlot(4, () => deleted = true);
        Assert.True(deleted);
        bool failed = false;
        Assert.False(PlatformSteam.PlatformFileAccess.LoadSlotData(4, b => { }, () => failed = true));
        Assert.True(failed);
    }
}

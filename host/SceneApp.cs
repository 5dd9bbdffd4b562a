// The app part of the host: as a device leaves the process alive after a save, at exit the game's
// save threads (background threads writing a temp file, then moving it over the save) are let finish.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static partial class SceneBuilder
{
    private static bool waitsForSaves;

    static partial void WireApp()
    {
        if (waitsForSaves) return;
        waitsForSaves = true;
        AppDomain.CurrentDomain.ProcessExit += (s, e) => WaitForSaves(Application.persistentDataPath);
    }

    private static void WaitForSaves(string dir)
    {
        Thread.Sleep(100);
        for (int i = 0; i < 150 && Directory.Exists(dir) && Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                 .Any(f => f.EndsWith("Temp.xml") || Path.GetFileName(f) == "tempSaveSlot.bin"); i++)
            Thread.Sleep(20);
    }
}

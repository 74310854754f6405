// Stand-in for DiskInfo (a native disk-space plug-in's wrapper): the real free space, in MB, of the
// drive that holds Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class DiskInfo
{
    public static long AvilableSpace
    {
        get
        {
            var folder = new DirectoryInfo(Application.persistentDataPath);
            while (!folder.Exists)
                folder = folder.Parent;
            return new DriveInfo(folder.FullName).AvailableFreeSpace / (1024 * 1024);
        }
    }
}

// Stand-in for the native zip plug-in's ZipUtil: unzips with System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
    /// <summary>Extracts every entry of the zip file into the folder (made if missing), overwriting files of the same name.</summary>
    public static void Unzip(string zipFilePath, string location)
    {
        Directory.CreateDirectory(location);
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }
}

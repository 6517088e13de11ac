/*
 * Static helpers around Ionic.Zip for extracting archives, with or without a password, and for
 * packing files into a new archive. Each extraction that goes ahead creates the target folder
 * first and overwrites existing files silently.
 */
using System.IO;
using Ionic.Zip;

public class ZipUtil
{
    public static void Unzip(string zipFilePath, string location)
    {
        Directory.CreateDirectory(location);

        using (ZipFile zip = ZipFile.Read(zipFilePath))
            zip.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
    }
    public static bool UnzipWithPass(string zipFilePath, string location, string pass)
    {
        // The password is checked before touching the disk, so a wrong one returns false and no
        // folder is created.
        if (!ZipFile.CheckZipPassword(zipFilePath, pass))
        {
            return false;
        }

        Directory.CreateDirectory(location);

        using (ZipFile zip = ZipFile.Read(zipFilePath))
        {
            zip.Password = pass;
            zip.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
        }

        return true;
    }
    /// <summary>
    /// For in-memory data the password is only tested during extraction. A BadPasswordException
    /// returns false, but the target folder already exists by then.
    /// </summary>
    public static bool UnzipWithPass(MemoryStream zipFileData, string location, string pass)
    {
        try
        {
            Directory.CreateDirectory(location);

            using (ZipFile zip = ZipFile.Read(zipFileData))
            {
                zip.Password = pass;
                zip.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
            }
        }
        catch (BadPasswordException)
        {
            return false;
        }

        return true;
    }
    public static bool CheckPass(string zipFilePath, string pass)
    {
        return ZipFile.CheckZipPassword(zipFilePath, pass);
    }

    public static void Zip(string zipFileName, params string[] files)
    {
        // Creates the archive's parent folder before Save. Relative names resolve against the
        // current directory.
        string dir = Path.GetDirectoryName(Path.GetFullPath(zipFileName));
        Directory.CreateDirectory(dir);

        using (var zip = new ZipFile())
        {
            foreach (var fileName in files)
                zip.AddFile(fileName, "");
            zip.Save(zipFileName);
        }
    }
}

/*
 * Static file helpers that test and clear the read-only attribute and delete a file with retries.
 */
using System.IO;

namespace NordeVan.Tools
{
    public static class DocumentHelper
    {
        /// <summary>
        /// A file that does not exist is reported as not read-only.
        /// </summary>
        public static bool isReadOnly(string fileName)
        {
            FileInfo information = new FileInfo(fileName);
            string path = information.ToString();
            if (System.IO.File.Exists(path))
            {
                if ((System.IO.File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    return true; // ReadOnly
            }
            return false;
        }

        public static string MakeFileReadWrite(string fileName)
        {
            FileInfo information = new FileInfo(fileName);
            string path = information.ToString();
            // GetAttributes throws if the file does not exist; only the ReadOnly bit is cleared,
            // other attributes are kept, and the full path is returned.
            FileAttributes attributes = System.IO.File.GetAttributes(path);
            attributes = attributes & ~FileAttributes.ReadOnly;
            System.IO.File.SetAttributes(path, attributes);
            return information.FullName;
        }

        public static void TryDeleteFile(string fileName)
        {
            int retryCount = 0;
            // At most three delete attempts, 500 ms apart; the loop ends once the file is gone,
            // and if every attempt fails the error is swallowed and the file remains.
            while (retryCount++ < 3 && File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                    break;
                }
                catch (System.Exception)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }
    }
}

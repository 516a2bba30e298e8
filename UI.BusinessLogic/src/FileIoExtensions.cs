/*
 * Reports a file as locked when opening it for write access throws an IOException; the test stream
 * is closed straight away.
 */
using System.IO;

namespace UI.BusinessLogic
{
    public static class FileIoExtensions
    {
        public static bool IsFileLocked(this string filePath)
        {
            FileStream fileStream = null;
            try
            {
                // A missing file counts as unlocked. Exceptions other than IOException, such as
                // UnauthorizedAccessException, propagate.
                if (File.Exists(filePath))
                {
                    fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Write);
                }
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                fileStream?.Close();
            }
            return false;
        }
    }
}

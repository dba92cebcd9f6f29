/*
 * Gives read-only streams over a file on the local file system. The constructor checks that the
 * file exists and throws FileNotFoundException otherwise, while the static Exists lets callers
 * test a path without catching. OpenStream opens a fresh stream on each call.
 */
using System.IO;

namespace Vortex.IO
{
    /// <summary>
    /// Provides read-only access to files in local file system.
    /// </summary>
    internal class FileSystemResourceProvider : IResourceProvider
    {
        FileInfo _fileInfo;

        public static bool Exists(string filename)
        {
            FileInfo fileInfo = new FileInfo(filename);
            return fileInfo.Exists;
        }

        public FileSystemResourceProvider(string filename)
        {
            _fileInfo = new FileInfo(filename);

            if (!_fileInfo.Exists)
            {
                throw new FileNotFoundException("No resource file found on file system", filename);
            }
        }

        public Stream OpenStream()
        {
            // Existence was only checked at construction, so this can still throw if the file is
            // removed afterwards.
            return _fileInfo.OpenRead();
        }
    }
}

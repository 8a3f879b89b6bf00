/*
 * Represents a working directory whose root, Configs and Reports subdirectories are created during
 * construction when missing and then exposed as read-only DirectoryInfo properties.
 */
using System.IO;

namespace OptimisationManagerExtention.Model.DirectoryManagers
{
    class OptimisationExtentionWorkingDirectory
    {
        public OptimisationExtentionWorkingDirectory(string DirectoryName)
        {
            DirectoryRoot = CreateIfNotExists(DirectoryName);
            Configs = CreateIfNotExists(Path.Combine(DirectoryName, "Configs"));
            Reports = CreateIfNotExists(Path.Combine(DirectoryName, "Reports"));
        }
        public DirectoryInfo DirectoryRoot { get; }
        public DirectoryInfo Configs { get; }
        public DirectoryInfo Reports { get; }

        /// <summary>
        /// Returns the DirectoryInfo either way; Create runs only when the directory is absent.
        /// </summary>
        protected DirectoryInfo CreateIfNotExists(string path)
        {
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists) dir.Create();
            return dir;
        }
    }
}

/*
 * Factory for terminal managers: MainTerminalCreator builds TerminalManager instances and forwards
 * its arguments unchanged. Callers hold the abstract TerminalCreator type and get back an
 * ITerminalManager.
 */
using System.IO;

namespace OptimisationManagerExtention.Model.Terminal
{
    internal abstract class TerminalCreator
    {
        public abstract ITerminalManager Create(DirectoryInfo TerminalChangeableDirectory);
        /// <summary>
        /// This overload also takes the installation directory and a portable flag, besides the
        /// changeable directory.
        /// </summary>
        public abstract ITerminalManager Create(DirectoryInfo TerminalChangeableDirectory, DirectoryInfo TerminalInstallationDirectory, bool isPortable);
    }

    internal class MainTerminalCreator : TerminalCreator
    {
        public override ITerminalManager Create(DirectoryInfo TerminalChangeableDirectory)
        {
            return new TerminalManager(TerminalChangeableDirectory);
        }

        public override ITerminalManager Create(DirectoryInfo TerminalChangeableDirectory, DirectoryInfo TerminalInstallationDirectory, bool isPortable)
        {
            return new TerminalManager(TerminalChangeableDirectory, TerminalInstallationDirectory, isPortable);
        }
    }
}

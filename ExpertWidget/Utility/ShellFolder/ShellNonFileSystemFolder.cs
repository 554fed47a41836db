namespace ExpertWidget.Utility.ShellFolder
{
    /// <summary>
    /// Class representing a non-file system known folder.
    /// e.g. Libraries(Documents, Music, Pictures etc.), Computer, Network, Control Panel etc.
    /// </summary>
    public class ShellNonFileSystemFolder : ShellFolder
    {
        /// <summary>
        /// Internal constructor, prevents anyone outside of the library to inherit from this class
        /// </summary>
        internal ShellNonFileSystemFolder()
            : base()
        {
        }
    }
}

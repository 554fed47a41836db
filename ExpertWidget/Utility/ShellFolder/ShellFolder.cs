namespace ExpertWidget.Utility.ShellFolder
{
    /// <summary>
    /// Class representing a non-file system known folder.
    /// e.g. Libraries(Documents, Music, Pictures etc.), Computer, Network, Control Panel etc.
    /// </summary>
    public abstract class ShellFolder : ShellContainer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected ShellFolder()
            : base()
        {
        }
    }
}

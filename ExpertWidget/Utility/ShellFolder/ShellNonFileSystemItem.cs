namespace ExpertWidget.Utility.ShellFolder
{
    /// <summary>
    /// Class representing a non-file system Shell item.
    /// A non-file system item will have a Property System, but no 
    /// ParsingName and no FileSystem path.
    /// e.g. An item in Control Panel, an item in Windows Explorer like Computer, Favorites etc. 
    /// </summary>
    public class ShellNonFileSystemItem : ShellObject
    {
        /// <summary>
        /// Internal constructor
        /// </summary>
        internal ShellNonFileSystemItem(IShellItem2 shellItem)
            : base()
        {
            // Stored as given, so a null from ShellObjectFactory's cast stays null here.
            nativeShellItem = shellItem;
        }
    }
}

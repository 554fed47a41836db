using System.Runtime.InteropServices;

namespace ExpertWidget.Global
{
    /// <summary>
    /// Values shared by the older-version classes.
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// The OS architecture's name, e.g. "X64" or "Arm64".
        /// </summary>
        public static readonly string CURRENT_PLATFORM = RuntimeInformation.OSArchitecture.ToString();
    }
}

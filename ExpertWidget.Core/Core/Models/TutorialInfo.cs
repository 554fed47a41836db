namespace ExpertWidget.Core.Models
{
    /// <summary>
    /// The class for tutorial information.
    /// </summary>
    public class TutorialInfo
    {
        /// <summary>
        /// Represent the current tutorial version.
        /// </summary>
        public int TutorialVersion { get; set; }
    }
}

namespace ExpertWidget.Models
{
    /// <summary>
    /// Interface for temporary function-command settings as the basis of display or storage - either in the database or remotely through a Grpc service client over VT Agent channel
    /// </summary>
    public interface IFunctionKeyConfig
    {
        /// <summary>
        /// The selected function command for a F-key
        /// </summary>
        FunctionCommand SelectedFunctionCommand { get; set; }

        /// <summary>
        /// The integer value that represents the pressed F-key, i.e. Fn+F3
        /// </summary>
        int Key { get; set; }

        /// <summary>
        /// Indicate whether the F-key setting is active. Set to false if the F-key was set to None.
        /// </summary>
        bool IsKeyConfigActive { get; set; }

        /// <summary>
        /// The "Fn+F#" style string, i.e. the display format of pressed F-key - Fn+F#
        /// </summary>
        string KeySymbol { get; }
    }
}

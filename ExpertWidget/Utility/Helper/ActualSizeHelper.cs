using System.Windows;

namespace ExpertWidget.Utility.Helper
{
    static class ActualSizeHelper
    {
        private static int _shadowOffset;

        /// <summary>
        /// Holds the last value from GetShadowOffset and is 0 until it runs.
        /// </summary>
        public static int ShadowOffset
        {
            get => _shadowOffset;
            set => _shadowOffset = value;
        }

        /// <summary>
        /// This method is used to have a easy access to the ShadowOffset property in every view model
        /// Get the offset between the actual window and their dropshadow
        /// </summary>
        public static void GetShadowOffset(MainWindow mainWindow)
        {
            // The window must already be shown, since PointToScreen needs a presentation source.
            // Example: X 108, Left 100 and BorderWidth 1 on a resizable window give 7; the cast
            // truncates fractions.
            Point vectorWindowLT1 = mainWindow.PointToScreen(new Point(0, 0));
            /* 
             * Calculation: 
             * 1. If the DropShadow is enabled in the system, the shadowOffset = Distance between actual window and the window element
             * 2. Minus SystemParameters.BorderWidth, unless the MainWindow has no WindowStyle and cannot be resized
             * Otherwise shadowOffset = 0
             */
            ShadowOffset = (int)(SystemParameters.DropShadow ? (vectorWindowLT1.X - mainWindow.Left - (mainWindow.WindowStyle == WindowStyle.None && (mainWindow.ResizeMode == ResizeMode.NoResize || mainWindow.ResizeMode == ResizeMode.CanMinimize) ? 0 : SystemParameters.BorderWidth)) : 0);
        }
    }
}

using ExpertWidget.UI;
using ExpertWidget.ViewModels;
using Microsoft.UI.Xaml;

namespace ExpertWidget.UI.Utilities
{
    public static class ViewModelLocatorHelper
    {
        /// <summary>
        /// Get ViewModelLocator from application resources.
        /// </summary>
        /// <returns> ViewModelLocator </returns>
        public static ViewModelLocator GetViewModelLocator()
        {
            // Returns null if the "Locator" resource is missing or is not a ViewModelLocator.
            return Application.Current.Resources["Locator"] as ViewModelLocator;
        }
    }
}

// Stand-in for DalneLia.UI.Interface, a library of the maker's that this repo does not hold: the
// service interfaces the app's view models call; the WinUI app implements them.
using System;
using System.Globalization;

namespace DalneLia.UI.Interface
{
    /// <summary>Runs an action on the UI thread; false when it could not be queued.</summary>
    public interface IDispatcherService
    {
        bool Dispatch(Action action);
    }

    /// <summary>Shows a page in a culture; a null page type reloads the current page.</summary>
    public interface INavigationService
    {
        void NavigateTo(Type navigateTarget, CultureInfo cultureInfo);

        void NavigateTo(Type navigateTarget, CultureInfo cultureInfo, object parameter);
    }

    /// <summary>The app's language and its localized strings.</summary>
    public interface ILanguageService
    {
        string GetLanguage();

        void SetLanguage(string selectedItemID);

        string GetCurrentCultureName();

        string GetCurrentLanguageString(string key);
    }
}

/*
 * Navigates the main window's root frame to a page type with no transition animation, clearing the
 * back stack first and switching to right-to-left layout for Hebrew or Arabic cultures.
 */
#nullable enable

using System;
using System.Globalization;
using DalneLia.UI.Interface;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;

namespace ExpertWidget.Models
{
    public class FrameNavigationService : INavigationService
    {
        public void NavigateTo(Type navigateTarget, CultureInfo cultureInfo)
        {
            NavigateTo(navigateTarget, cultureInfo, null);
        }

        public void NavigateTo(Type navigateTarget, CultureInfo cultureInfo, object? parameter)
        {
            var rootFrame = MainWindow.RootFrame;

            // A null target reloads the page type already shown in the frame, laid out for the
            // given culture.
            if (navigateTarget is null)
            {
                navigateTarget = rootFrame.CurrentSourcePageType;
            }

            // Because the stack is cleared before Navigate, at most the page being left remains in
            // the back stack afterwards.
            rootFrame.BackStack.Clear();

            // Only the two-letter codes he and ar switch the layout; for example, he-IL gives
            // RightToLeft and fr-FR gives LeftToRight.
            if (cultureInfo.TwoLetterISOLanguageName.Equals("he", StringComparison.OrdinalIgnoreCase)
                || cultureInfo.TwoLetterISOLanguageName.Equals("ar", StringComparison.OrdinalIgnoreCase))
            {
                rootFrame.FlowDirection = Microsoft.UI.Xaml.FlowDirection.RightToLeft;
            }
            else
            {
                rootFrame.FlowDirection = Microsoft.UI.Xaml.FlowDirection.LeftToRight;
            }

            if (rootFrame != null)
            {
                rootFrame.Navigate(navigateTarget, parameter, new SuppressNavigationTransitionInfo());
            }
        }
    }
}

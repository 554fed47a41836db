/*
 * Code-behind for the main page, where the user picks a function key, assigns commands to it,
 * manages custom commands, and can follow a four-step guided tour. Page_Loaded sets the dialog
 * parents, starts the startup check, sizes the window from the monitor DPI, and prepares the tour
 * at step 0. After that, PropertyChanged events from the shared Startup view model open the tour
 * on first launch and scroll the function list once checking ends. Dialog requests arrive through
 * the messenger, and only between OnNavigatedTo and OnNavigatedFrom. The tour is driven by one
 * index, _teachingTipOrder, into five parallel lists that the constructor fills once.
 */
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models;
using ExpertWidget.Models.DialogService;
using ExpertWidget.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.System;
using Windows.UI;
using WinUIEx;

namespace ExpertWidget.Views
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Static, so every MainPage instance shares one locator. The instance field initializers
        /// below read from it, which works because static initialization finishes before any
        /// instance field is set.
        /// </summary>
        private static ViewModelLocator _viewModelLocator = UI.Utilities.ViewModelLocatorHelper.GetViewModelLocator();
        private readonly IMessenger _messenger = _viewModelLocator.Messenger;
        private readonly IDialogService _dialogService = _viewModelLocator.MsgDlgService;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Current tour step, from 0 to 3. It indexes all five lists below, so those lists must
        /// hold the same count, in the same step order.
        /// </summary>
        private int _teachingTipOrder;
        private List<FrameworkElement> _teachingTipElementList;
        private List<string> _teachingTipTitleList;
        private List<string> _teachingTipSubtitleList;
        private List<TeachingTipPlacementMode> _teachingTipPlacementList;
        private List<string> _teachingTipNextStepContentList;

        /// <summary>
        /// Function-key radio buttons in on-screen order. The Up and Down key handling moves focus
        /// by position in this list.
        /// </summary>
        private readonly List<RadioButton> _lstFuncKeyConfigRadioBtns;

        public MainPage()
        {
            InitializeComponent();
            // Built after InitializeComponent because the named controls are null until it has
            // run. SetTeachingTipSettings needs them for the same reason.
            _lstFuncKeyConfigRadioBtns = new()
            {
                rdBtnFn1,
                rdBtnFn2,
                rdBtnFn3,
                rdBtnFn4,
                rdBtnF10,
                rdBtnF12
            };
            SetTeachingTipSettings();
        }

        /// <summary>
        /// The page's view models, for the typed bindings of its XAML.
        /// </summary>
        public FunctionKeySelectionViewModel ViewModel => _viewModelLocator.FunctionKeySelection;

        /// <summary>
        /// Exposes the Startup view model to the XAML bindings, in the same way as ViewModel.
        /// </summary>
        public StartupViewModel Startup => _viewModelLocator.Startup;

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Removes exactly what OnNavigatedTo added. Without this, the long-lived shared
            // Startup view model would keep calling handlers on a page that is no longer shown,
            // and navigating back would subscribe each handler a second time.
            _messenger.Unregister<DialogMessage, string>(this, MessengerDialogService.ShowMessageToken);
            _viewModelLocator.Startup.PropertyChanged -= InitializeFunctionListView;
            _viewModelLocator.Startup.PropertyChanged -= InitializeTeachingTip;
            DataContext = null;
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The recipient argument is ignored. Every message sent under ShowMessageDialog's
            // token is passed on to ShowMessageDialog.
            _messenger.Register<Page, DialogMessage, string>(this, MessengerDialogService.ShowMessageToken, (_, dialogMessage) => ShowMessageDialog(dialogMessage));
            _viewModelLocator.Startup.PropertyChanged += InitializeFunctionListView;
            _viewModelLocator.Startup.PropertyChanged += InitializeTeachingTip;
            base.OnNavigatedTo(e);
        }

        #region Key Assignment RadioButton Page
        /// <summary>
        /// a is the alpha channel, from 0 to 255. For example, (51, 0, 0, 0) gives black at about
        /// 20% opacity, and (0, 0, 0, 0) is fully transparent.
        /// </summary>
        private static Brush ConvertColor(byte a, byte r, byte g, byte b)
        {
            return new SolidColorBrush(Color.FromArgb(a, r, g, b));
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree that returns the first ScrollViewer
        /// found, including o itself. Each child's whole subtree is searched before its next
        /// sibling, and null comes back when the tree holds no ScrollViewer.
        /// </summary>
        private static DependencyObject GetScrollViewer(DependencyObject o)
        {
            // Return the DependencyObject if it is a ScrollViewer
            if (o is ScrollViewer)
            { return o; }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
            {
                var child = VisualTreeHelper.GetChild(o, i);

                var result = GetScrollViewer(child);
                if (result is null)
                {
                    continue;
                }
                else
                {
                    return result;
                }
            }
            return null;
        }
        #endregion

        #region Key Assignment Custom Function Command Dialog
        private void SetupControl()
        {
            //For loading dialog with IsFullWindow="True" requires "SecondaryWindow.XamlRoot = base.XamlRoot" first
            CustomFunctionCommandDlg.SetParent(XamlRoot);
            // Needs a non-null XamlRoot, which exists once the page is loaded, so Page_Loaded
            // calls this method.
            GeneralDlg.SetParent(XamlRoot);
        }

        /// <summary>
        /// Async void, so senders do not wait for the answer. Tokens are compared as enum names in
        /// string form. Messages with other tokens just show GeneralDlg and take no follow-up
        /// action.
        /// </summary>
        private async void ShowMessageDialog(DialogMessage dlgMsg)
        {
            ContentDialogResult result;
            // The startup refusals (service unreachable, old version installed, device not
            // supported) use the left-aligned dialog. Whatever the user answers, the window then
            // closes.
            if (dlgMsg.Token == DialogMessageType.CouldNotLaunchApp.ToString() || dlgMsg.Token == DialogMessageType.UninstallWPF.ToString() || dlgMsg.Token == DialogMessageType.AppNotSupported.ToString())
            {
                result = await LeftAlignedWarningDlg.ShowMessageAsync(dlgMsg);
            }
            else
            {
                result = await GeneralDlg.ShowMessageAsync(dlgMsg);
            }

            // Checked again after the await, so the window closes only once the user has dismissed
            // the refusal dialog.
            if (dlgMsg.Token == DialogMessageType.CouldNotLaunchApp.ToString() || dlgMsg.Token == DialogMessageType.UninstallWPF.ToString() || dlgMsg.Token == DialogMessageType.AppNotSupported.ToString())
            {
                MainWindow.Handle.Close();
            }
            else if (dlgMsg.Token == DialogMessageType.CloseWithoutSaving.ToString())
            {
                // Only Primary and Secondary lead to an action. Any other result, such as closing
                // the dialog without choosing, leaves the page as it was.
                switch (result)
                {
                    case ContentDialogResult.Primary:
                        // The save command is invoked before PostActionPrimary, so the message's
                        // own follow-up runs after the save has been requested.
                        _viewModelLocator.FunctionKeySelection.SaveFunctionKeyConfigs.Execute(null);
                        dlgMsg.PostActionPrimary();
                        break;
                    case ContentDialogResult.Secondary:
                        dlgMsg.PostActionSecondary();
                        break;
                }
            }
        }
        #endregion

        #region TeachingTip
        private void MainPage_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            // While the startup check runs, every key press is swallowed, so the page can't be
            // used until it finishes.
            if (_viewModelLocator.Startup.IsChecking)
            {
                e.Handled = true;
                return;
            }

            // F6 moves focus to the tour's next-step button, but only while the tour is open. The
            // focus change is queued through the dispatcher.
            if (teachingTip.IsOpen && e.Key == VirtualKey.F6)
            {
                _viewModelLocator.Dispatcher.Dispatch(() =>
                {
                    btnNextStep.Focus(FocusState.Programmatic);
                    e.Handled = true;
                });
            }
        }

        /// <summary>
        /// Gives the function-key radio buttons their own keyboard handling. Keys that aren't
        /// listed, and senders that aren't RadioButtons, are left unhandled.
        /// </summary>
        private void SectionFnKeysPreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            if (rdBtn != null)
            {
                int index;
                switch (e.Key)
                {
                    case VirtualKey.Tab:
                        // The key state is a flags value, so its text can read "Down" or "Down,
                        // Locked". Contains("Down") matches both. Shift+Tab goes to the first
                        // enabled of cancel, save and reset, and focus stays put when none of them
                        // is enabled.
                        if (InputKeyboardSource.GetKeyStateForCurrentThread(VirtualKey.Shift).ToString().Contains("Down"))
                        {
                            if (cancelButton.IsEnabled)
                            {
                                cancelButton.Focus(FocusState.Programmatic);
                            }
                            else if (saveButton.IsEnabled)
                            {
                                saveButton.Focus(FocusState.Programmatic);
                            }
                            else if (resetButton.IsEnabled)
                            {
                                resetButton.Focus(FocusState.Programmatic);
                            }
                        }
                        else
                        {
                            btnAbout.Focus(FocusState.Programmatic);
                            // The later Focus call wins, so focus ends on the quick-tip button.
                            btnQuickTip.Focus(FocusState.Programmatic);
                        }
                        e.Handled = true;
                        return;
                    case VirtualKey.Up:
                        index = _lstFuncKeyConfigRadioBtns.IndexOf(rdBtn);
                        // Stops at the first button, without wrapping around.
                        if (index > 0)
                        {
                            _lstFuncKeyConfigRadioBtns[index - 1].Focus(FocusState.Programmatic);
                        }
                        e.Handled = true;
                        return;
                    case VirtualKey.Down:
                        index = _lstFuncKeyConfigRadioBtns.IndexOf(rdBtn);
                        // The bound is the number of active key configs, not the list length. For
                        // example, with four active configs, Down from index 3 (rdBtnFn4) stays
                        // put, so the F10 and F12 buttons can't be reached.
                        if (index < _viewModelLocator.FunctionKeySelection.CurrentFunctionKeyConfigs.Count(x => x.FunctionKeyConfig.IsKeyConfigActive) - 1)
                        {
                            _lstFuncKeyConfigRadioBtns[index + 1].Focus(FocusState.Programmatic);
                        }
                        e.Handled = true;
                        return;
                    case VirtualKey.Enter:
                    case VirtualKey.Space:
                        // Enter and Space select the focused key, which runs
                        // FnRadioButton_Checked.
                        rdBtn.IsChecked = true;
                        e.Handled = true;
                        return;
                }
            }
        }

        private void SetTeachingTipSettings()
        {
            // Index i describes tour step i. Steps 0 to 2 point at the menu, the function list and
            // the bottom buttons, and step 3 points at the quick-tip control.
            _teachingTipElementList = new()
            {
                gridMenu,
                FunctionListView,
                BottomButtonStackPanel,
                gdQuickTip
            };
            _teachingTipTitleList = new()
            {
                ExpertWidget.Resources.StringResources.Resources.Step + " 1",
                ExpertWidget.Resources.StringResources.Resources.Step + " 2",
                ExpertWidget.Resources.StringResources.Resources.Step + " 3",
                ExpertWidget.Resources.StringResources.Resources.QuickTips
            };
            _teachingTipSubtitleList = new()
            {
                ExpertWidget.Resources.StringResources.Resources.ChooseAHotkeyToCustomize,
                ExpertWidget.Resources.StringResources.Resources.AssignACommandToTheSelectedHotkey,
                ExpertWidget.Resources.StringResources.Resources.ClickSaveToConfirm,
                ExpertWidget.Resources.StringResources.Resources.ClickHereToViewThisTutorialAgain
            };
            _teachingTipPlacementList = new()
            {
                TeachingTipPlacementMode.Right,
                TeachingTipPlacementMode.Left,
                TeachingTipPlacementMode.Top,
                TeachingTipPlacementMode.Bottom
            };
            _teachingTipNextStepContentList = new()
            {
                ExpertWidget.Resources.StringResources.Resources.Next,
                ExpertWidget.Resources.StringResources.Resources.Next,
                ExpertWidget.Resources.StringResources.Resources.Start,
                ExpertWidget.Resources.StringResources.Resources.Ok
            };
        }

        /// <summary>
        /// Preset teachingTip's states. To show teachingTip at the first time and update cover path in screen dpi changed event.
        /// </summary>
        private void ResetTeachingTip()
        {
            // runStep shows the step counted from one, so order 0 is displayed as "1".
            _teachingTipOrder = 0;
            teachingTip.PreferredPlacement = _teachingTipPlacementList[_teachingTipOrder];
            teachingTip.Target = _teachingTipElementList[_teachingTipOrder];
            teachingTip.Title = _teachingTipTitleList[_teachingTipOrder];
            teachingTip.Subtitle = _teachingTipSubtitleList[_teachingTipOrder];
            runStep.Text = "1";
            btnNextStep.Content = _teachingTipNextStepContentList[_teachingTipOrder];

            // Shown again here because Button_Pass_Click and the step-2 transition hide them.
            tbStepCount.Visibility = Visibility.Visible;
            btnPass.Visibility = Visibility.Visible;
            DrawTeachingTipCover(_teachingTipElementList[_teachingTipOrder]);
        }

        /// <summary>
        /// Actual invoke teachingTip by changing its properties.
        /// </summary>
        private async void SetTeachingTip()
        {
            //Close teachingTip before changing it's target.
            teachingTip.IsOpen = false;
            // Target and placement change while the tip is closed. Title, subtitle and button text
            // change only when OpenTeachingTip reopens it.
            teachingTip.Target = _teachingTipElementList[_teachingTipOrder];
            teachingTip.PreferredPlacement = _teachingTipPlacementList[_teachingTipOrder];

            // The cover is redrawn only after the 500 ms delay. Callers don't wait for this async
            // void method, so code after their call runs before the tip reopens.
            await OpenTeachingTip();
            DrawTeachingTipCover(_teachingTipElementList[_teachingTipOrder]);
        }

        /// <summary>
        /// Close teachingTip and clear cover.
        /// </summary>
        private void CloseTeachingTip()
        {
            teachingTip.IsOpen = false;
            // Only the cover's shapes are removed. The cover grid's Visibility stays unchanged,
            // and Button_QuickTip_Click sets it again when the tour restarts.
            gdTeachingTipCover.Children.Clear();
        }

        /// <summary>
        /// Invoke teachingTip instantly will blur the background. So delay the opened time. And set teachingTip's properties by UI dispatcher.
        /// </summary>
        private async Task OpenTeachingTip()
        {
            //Calling this method instantly will make background blurred.
            await Task.Delay(500);
            // Runs the update on the UI thread.
            _viewModelLocator.Dispatcher.Dispatch(() =>
            {
                //Window cant drag if set those values at initialization
                teachingTip.Title = _teachingTipTitleList[_teachingTipOrder];
                teachingTip.Subtitle = _teachingTipSubtitleList[_teachingTipOrder];
                btnNextStep.Content = _teachingTipNextStepContentList[_teachingTipOrder];
                // For example, order 2 displays "3", and order 3 displays "4".
                runStep.Text = (_teachingTipOrder + 1).ToString();

                teachingTip.IsOpen = true;
            });
        }

        /// <summary>
        /// Draw transparent black background cover for teachingTip.
        /// </summary>
        private void DrawTeachingTipCover(FrameworkElement element)
        {
            //Add cover rectangle
            gdTeachingTipCover.Children.Clear();
            // TransformToVisual(null) gives the element's position relative to the window content
            // root.
            var transform = element.TransformToVisual(null);
            var pointTarget = transform.TransformPoint(new Point(0, 0));
            var rectGeometry = new RectangleGeometry();
            // A 5-pixel margin surrounds the target. For example, an element at (100, 40) that
            // measures 200 by 50 gets the rectangle (95, 35, 210, 60).
            rectGeometry.Rect = new Rect(pointTarget.X - 5, pointTarget.Y - 5, element.ActualWidth + 10, element.ActualHeight + 10);
            var rectGeometry2 = new RectangleGeometry();
            rectGeometry2.Rect = new Rect(0, 0, RenderSize.Width, RenderSize.Height);
            var path = new Microsoft.UI.Xaml.Shapes.Path();
            path.Fill = new SolidColorBrush(Color.FromArgb(150, 0, 0, 0));
            // A GeometryGroup fills with the EvenOdd rule by default, so the area where the two
            // rectangles overlap stays unfilled. The target shows through a hole while the rest of
            // the page is darkened at alpha 150, about 59%.
            var geoGroup = new GeometryGroup();
            geoGroup.Children.Add(rectGeometry);
            geoGroup.Children.Add(rectGeometry2);
            path.Data = geoGroup;
            gdTeachingTipCover.Children.Add(path);
        }

        /// <summary>
        /// To avoid the problem of ChooseFunctionKeys loading later than the show of teachingTip and cause the mis-position scroll of those hotkeys.
        /// </summary>
        private void InitializeTeachingTip(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when IsFirstAppOpened changes to true. The tip then opens with the
            // step-0 state that Page_Loaded set through ResetTeachingTip.
            if (e.PropertyName == nameof(_viewModelLocator.Startup.IsFirstAppOpened))
            {
                if (_viewModelLocator.Startup.IsFirstAppOpened)
                {
                    teachingTip.IsOpen = true;
                    gdTeachingTipCover.Visibility = Visibility.Visible;
                }
            }
        }

        private void Button_QuickTip_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the tour from step 0 each time, whichever step it was closed at.
            ResetTeachingTip();
            teachingTip.IsOpen = true;
            gdTeachingTipCover.Visibility = Visibility.Visible;
        }

        private void Button_Pass_Click(object sender, RoutedEventArgs e)
        {
            // Jumps to the last entry (index 3, the quick-tip pointer) and hides the step counter
            // and skip button, because that entry isn't a numbered step.
            _teachingTipOrder = _teachingTipElementList.Count - 1;
            SetTeachingTip();
            tbStepCount.Visibility = Visibility.Collapsed;
            btnPass.Visibility = Visibility.Collapsed;
        }

        private async void Button_NextStep_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to mainGrid before the tip changes target.
            mainGrid.Focus(FocusState.Programmatic);
            // Next goes from 0 to 1 to 2 and then closes the tour. Index 3 is reached only through
            // Button_Pass_Click, and Next closes it as well. At step 2, the last numbered step,
            // the skip button is hidden while the counter stays visible.
            if (_teachingTipOrder == 0)
            {
                _teachingTipOrder += 1;
                SetTeachingTip();
            }
            else if (_teachingTipOrder == 1)
            {
                _teachingTipOrder += 1;
                SetTeachingTip();
                btnPass.Visibility = Visibility.Collapsed;
            }
            else if (_teachingTipOrder == 2 || _teachingTipOrder == 3)
            {
                CloseTeachingTip();
            }
        }
        #endregion

        #region Auto Scroll
        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Element positions and RenderSize change with the page size, so the cover's hole is
            // recalculated, but only while the tip is open.
            if (teachingTip.IsOpen)
            {
                DrawTeachingTipCover(_teachingTipElementList[_teachingTipOrder]);
            }
        }

        private void Button_Click_About(object sender, RoutedEventArgs e)
        {
            NavigateToAboutPage();
        }

        private void Hyperlink_Click_Setting(Hyperlink sender, HyperlinkClickEventArgs args)
        {
            NavigateToAboutPage();
        }

        private void NavigateToAboutPage()
        {
            _logger.Info("Navigate to AboutPage.");
            // The About button and the Settings hyperlink both lead here, and the new page slides
            // in from the right.
            Frame.Navigate(typeof(AboutPage), null, new Microsoft.UI.Xaml.Media.Animation.SlideNavigationTransitionInfo
            {
                Effect = Microsoft.UI.Xaml.Media.Animation.SlideNavigationTransitionEffect.FromRight
            });
        }

        private void FnRadioButton_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            // Restores the resting background when the pointer leaves: transparent when unchecked,
            // 20% black when checked.
            rdBtn.Background = rdBtn.IsChecked == false ? ConvertColor(0, 0, 0, 0) : ConvertColor(51, 0, 0, 0);
        }

        private void FnRadioButton_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            // Hover background in white at alpha 26, about 10%.
            rdBtn.Background = ConvertColor(26, 255, 255, 255);
        }

        private void FnRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            rdBtn.Background = ConvertColor(0, 0, 0, 0);
        }

        private void FnRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdBtn = sender as RadioButton;
            rdBtn.Background = ConvertColor(51, 0, 0, 0);
            // The page title follows the chosen key's label.
            TitleTextBlock.Text = rdBtn.Content.ToString();

            if (GetScrollViewer(FunctionListView) is ScrollViewer svFn)
            {
                // UpdateLayout first, so ScrollableHeight reflects the current items. The list is
                // scrolled to its end before ScrollIntoView, so the selected item is approached
                // from below. InitializeFunctionListView repeats these steps once the startup
                // check ends.
                svFn.UpdateLayout();
                svFn.ScrollToVerticalOffset(svFn.ScrollableHeight);
                FunctionListView.ScrollIntoView(FunctionListView.SelectedItem);
            }
        }

        private void TransparentButton_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            var btn = sender as Button;
            // Content is replaced by its own string form. For string content, this sets the same
            // text again.
            btn.Content = btn.Content.ToString();
        }

        private async void OnClearAllButtonClick(object sender, RoutedEventArgs e)
        {
            var clearAll = _dialogService.CreateDialogMessage(DialogMessageType.Clear);
            // Only Primary clears. Any other answer leaves the commands as they are.
            if (await GeneralDlg.ShowMessageAsync(clearAll) is ContentDialogResult.Primary)
            {
                _viewModelLocator.FunctionKeySelection.ClearCustomFunctionCommand.Execute(null);
            }
        }

        private async void OnResetButtonClick(object sender, RoutedEventArgs e)
        {
            var reset = _dialogService.CreateDialogMessage(DialogMessageType.Reset);
            if (await GeneralDlg.ShowMessageAsync(reset) is ContentDialogResult.Primary)
            {
                // Reset runs only after the user confirms with Primary.
                _viewModelLocator.FunctionKeySelection.ResetFunctionCommand.Execute(null);
            }
        }

        private async void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            if (await CustomFunctionCommandDlg.ShowDialog() == ContentDialogResult.Primary)
            {
                // Adds the command that was selected in the dialog, and only when the dialog ends
                // with Primary.
                _viewModelLocator.FunctionCommandManager.AddFunctionCommand.Execute(CustomFunctionCommandDlg.SelectedCustomFunctionCommand);
            }
        }

        private async void Button_Click_DeleteCustomFunctionCommand(object sender, RoutedEventArgs e)
        {
            var noticeDeleteCommand = _dialogService.CreateDialogMessage(DialogMessageType.Clear);
            if (await GeneralDlg.ShowMessageAsync(noticeDeleteCommand) is ContentDialogResult.Primary)
            {
                // The button sits in a list item, so its DataContext is the FunctionCommand shown
                // in that row.
                var clickedCustomCommand = (sender as Button).DataContext as FunctionCommand;
                // The command is removed from the manager only if the view model first accepted
                // dropping it from the key configurations. Otherwise the internal error notice is
                // shown and nothing is deleted.
                if (_viewModelLocator.FunctionKeySelection.DeleteCustomConfigFromViewModel(clickedCustomCommand))
                {
                    _viewModelLocator.FunctionCommandManager.DeleteFunctionCommand.Execute(clickedCustomCommand);
                }
                else
                {
                    ShowMessageDialog(_dialogService.CreateDialogMessage(DialogMessageType.InternalProcessError));
                }
            }
        }

        private void InitializeFunctionListView(object sender, PropertyChangedEventArgs e)
        {
            // Fires when IsChecking changes to false, so the list is scrolled after the startup
            // check has loaded the key configs.
            if (e.PropertyName == nameof(_viewModelLocator.Startup.IsChecking))
            {
                if (!_viewModelLocator.Startup.IsChecking)
                {
                    if (GetScrollViewer(FunctionListView) is ScrollViewer svFn)
                    {
                        svFn.UpdateLayout();
                        svFn.ScrollToVerticalOffset(svFn.ScrollableHeight);
                        FunctionListView.ScrollIntoView(FunctionListView.SelectedItem);
                    }
                }
            }
        }
        #endregion

        #region For FrameworkElements that can't access via x:Name
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _logger.Info("MainPage loaded.");
            SetupControl();
            // Starts the startup check. Its progress reaches this page through the Startup
            // PropertyChanged handlers and the IsChecking key lock.
            _viewModelLocator.Startup.CheckAppEnable.Execute(null);

            double dpi = MainWindow.Handle.GetDpiForWindow();
            // The DPI is reduced at higher scales. At 144 dpi (150%), 1.5 ≥ 1.48, so the value
            // becomes 122.4. At 120 dpi (125%), it becomes 114. At 96 dpi it stays as it is.
            if (dpi / 96 >= 1.48)
            {
                dpi *= 0.85;
            }
            else if (dpi / 96 >= 1.24)
            {
                dpi *= 0.95;
            }

            // At 144 dpi, the minimum height is 680 × 122.4 / 96 ≈ 867. A shorter window gets a
            // width of about 867 × 1.88 ≈ 1630, and its height is not set here.
            if (MainWindow.Handle.Height < 680 * dpi / 96)
            {
                MainWindow.Handle.Width = 680 * dpi / 96 * 1.88;
            }

            // At 96 dpi the minimum size is 660 by 680. At 144 dpi it is about 842 by 867.
            MainWindow.Handle.MinWidth = 660 * dpi / 96;
            MainWindow.Handle.MinHeight = 680 * dpi / 96;
            // Runs after layout, so the cover is drawn from real element positions. The cover
            // grid's Visibility decides whether that cover is seen.
            ResetTeachingTip();
        }
        #endregion
    }
}

/*
 * Runs the startup checks behind the CheckAppEnable command and exposes their progress to the
 * view. The command sets IsChecking and starts a worker thread. The worker checks the installed
 * product codes against _wpfx64GUID and _wpfarm64GUID, checks the device model, and checks whether
 * the config manager returns any active key config. It then queues the matching dialogs through
 * the dispatcher. A task next initializes the command and key selection view models and records
 * the tutorial version, and a final dispatch sets IsFirstAppOpened and clears IsChecking. The
 * worker touches this view model's properties and dialogs only inside _dispatcher.Dispatch
 * callbacks.
 */
using System;
using System.Linq;
using System.Threading;
using ExpertWidget.Core.Models;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models;
using ExpertWidget.Models.ConfigManager.Interfaces;
using ExpertWidget.Models.DataCollector.Interface;
using ExpertWidget.Models.DeviceInfoHelper;
using ExpertWidget.Models.DialogService;
using DalneLia.Installer;
using DalneLia.IO;
using DalneLia.UI.Interface;
using ExpertWidget.Models.ShellFolder.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;

namespace ExpertWidget.ViewModels
{
    public class StartupViewModel : ObservableObject
    {
        public StartupViewModel(IConfigManager<FunctionKeyConfig> configMgr,
                           IDialogService dialogService,
                           ILogger logger,
                           IDeviceInfoHelper deviceInfoHelper,
                           IDataCollector dataCollector,
                           IDispatcherService dispatcher,
                           IMsiInfoProvider msiInfoProvider,
                           IShellAppObjMgr shellAppObjMgr,
                           FunctionKeySelectionViewModel functionKeySelectionViewModel,
                           FunctionCommandsViewModel functionCommandsViewModel)
        {
            _configMgr = configMgr;
            _dialogService = dialogService;
            _logger = logger;
            _deviceInfoHelper = deviceInfoHelper;
            _dataCollector = dataCollector;
            _dispatcher = dispatcher;
            _msiInfoProvider = msiInfoProvider;
            _shellAppObjMgr = shellAppObjMgr;
            _functionCommandsViewModel = functionCommandsViewModel;
            _functionKeySelectionViewModel = functionKeySelectionViewModel;

            // Commands are created in the constructor, so CheckAppEnable is non-null once
            // construction ends.
            SetupCommand();
        }

        public RelayCommand CheckAppEnable { get; private set; }

        public bool IsChecking
        {
            get => _isChecking;
            set => SetProperty(ref _isChecking, value);
        }

        public bool IsFirstAppOpened
        {
            get => _isAppOpened;
            set => SetProperty(ref _isAppOpened, value);
        }

        private void CheckAppEnableCommand()
        {
            try
            {
                _logger.Info("Check app is enable or not starts");
                // The user data timer is started on every run of the command, before the checks.
                _dataCollector.UserDataTimerStart();
                // IsChecking is set here and cleared only by a callback the worker dispatches when
                // it ends, so it stays true while the checks run.
                IsChecking = true;
                var checkAppEnableThread = new Thread(CheckAppEnableInDispatcherQueue);
                checkAppEnableThread.Start();
                // Logged right after the thread starts, not when the checks finish.
                _logger.Info("Check app is enable or not over");
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
            }

        }

        private void SetupCommand()
        {
            CheckAppEnable = new RelayCommand(CheckAppEnableCommand);
        }

        private void CheckAppEnableInDispatcherQueue()
        {
            try
            {
                // This call throws when the product code list is null; the catch below then
                // shows the internal error and clears IsChecking.
                var isInstallWPF = CheckInstallWPF();

                // The device and connection checks catch their own exceptions and return false. Of
                // these three calls, only CheckInstallWPF can send control to the outer catch.
                var isValidDevice = CheckDeviceValidness();

                var isServerConnectness = CheckServerConnectness();


                // Each failed check adds its own dialog, so up to three can be shown, in this
                // order: uninstall, not supported, could not launch.
                _dispatcher.Dispatch(() =>
                {
                    if (isInstallWPF)
                    {
                        ShowDialog(DialogMessageType.UninstallWPF);
                    }

                    if (!isValidDevice)
                    {
                        ShowDialog(DialogMessageType.AppNotSupported);
                    }

                    if (!isServerConnectness)
                    {
                        ShowDialog(DialogMessageType.CouldNotLaunchApp);
                    }
                    
                });

                // Initialization runs on a separate task, and it runs even after the WPF or device
                // dialog was queued.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    bool isFirstAppOpened = false;
                    // Loading is skipped when no active key config was found, so IsFirstAppOpened
                    // stays false in that case, as it does when loading throws.
                    try
                    {
                        if (isServerConnectness)
                        {
                            _functionCommandsViewModel?.Initialize();

                            _functionKeySelectionViewModel?.Initialize();

                            // Runs after both view models are initialized. If either one throws,
                            // the tutorial file isn't written this time.
                            isFirstAppOpened = CheckIsAppOpened();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.ToString());
                    }

                    // This dispatch runs whether or not loading threw, so IsChecking is cleared on
                    // this path.
                    _dispatcher.Dispatch(() =>
                    {
                        IsFirstAppOpened = isFirstAppOpened;

                        IsChecking = false;
                    });
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                // Reached when CheckInstallWPF throws, or when queuing the dialogs or starting the
                // task fails. No view model is initialized, and IsFirstAppOpened keeps its value.
                _dispatcher.Dispatch(() =>
                {
                    ShowDialog(DialogMessageType.InternalProcessError);
                    IsChecking = false;
                });
            }
        }
        private bool CheckDeviceValidness()
        {
            var isValidDevice = false;
            try
            {
                // Any exception escaping DoAndRetryWhenFailed is logged as a warning and leaves
                // the result false.
                isValidDevice = DalneLia.CCSystem.RetryHelper.DoAndRetryWhenFailed(() => _deviceInfoHelper.CheckDeviceModelValid(DeviceParameter.NotSupportedDevices, DeviceParameter.SupportedFamilyNames));
            }
            catch
            {
                _logger.Warn($"Check device fail");
            }

            _logger.Info($"Check device is valid or not: {isValidDevice}");
            
            return isValidDevice;
        }
        private bool CheckServerConnectness()
        {
            var isServerConnectness = false;
            try
            {
                // A null config list gives a null count, and null > 0 is false, so a missing list
                // gives false just as zero active configs does.
                isServerConnectness = DalneLia.CCSystem.RetryHelper.DoAndRetryWhenFailed(() => ActiveKeyConfigCount() > 0);
            }
            catch
            {
                _logger.Warn("Connect to server fail");
            }
            _logger.Info($"Connect to server success: {isServerConnectness}");
            return isServerConnectness;
        }

        private int? ActiveKeyConfigCount()
        {
            var configs = _configMgr.GetConfigList();

            return configs?.Count(x => x.IsKeyConfigActive);
        }

        private void ShowDialog(DialogMessageType result)
        {
            var message = _dialogService.CreateDialogMessage(result);
            // Every dialog shown here is also logged at error level with its first content line.
            _logger.Error(message.ContentText1);
            _dialogService.ShowMessage(message);
        }

        private bool CheckInstallWPF()
        {
            var productCodes = _msiInfoProvider.GetProductCodes();

            if (productCodes == null)
            {
                throw new InvalidOperationException("Product codes is null");
            }

            // The comparison ignores case, and a match on either of the two codes makes the result
            // true.
            if (productCodes.Any(s => s.Equals(_wpfx64GUID, StringComparison.OrdinalIgnoreCase) || s.Equals(_wpfarm64GUID, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        }

        private bool CheckIsAppOpened()
        {
            var previousTutorialVersion = 0;
            // Example: with no tutorial file, the previous version is 0, the file is written with
            // 1, and the result is true. On the next run, 1 is read back and the result is false.
            if (System.IO.File.Exists(PathParameter.PathTutorialInfoFile))
            {
                previousTutorialVersion = _fileStream.ReadFile(PathParameter.PathTutorialInfoFile).TutorialVersion;
            }
            var tutorialInfo = new TutorialInfo { TutorialVersion = TutorialVersion };
            // The file is rewritten on every call, before the comparison, so the first-open state
            // is reported once per tutorial version.
            _fileStream.WriteFile(tutorialInfo, PathParameter.PathTutorialInfoFile);

            return TutorialVersion != previousTutorialVersion;
        }

        private readonly IConfigManager<FunctionKeyConfig> _configMgr;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;
        private readonly IDeviceInfoHelper _deviceInfoHelper;
        private readonly IDataCollector _dataCollector;
        private readonly IDispatcherService _dispatcher;
        private readonly IMsiInfoProvider _msiInfoProvider;
        private readonly IShellAppObjMgr _shellAppObjMgr;
        private readonly FunctionCommandsViewModel _functionCommandsViewModel;
        private readonly FunctionKeySelectionViewModel _functionKeySelectionViewModel;
        /// <summary>
        /// Static, so all instances share one JSON reader and writer for the tutorial info file.
        /// </summary>
        private static readonly IFileStream<TutorialInfo> _fileStream = new JsonFileStream<TutorialInfo>();
        private readonly string _wpfx64GUID = "{832BAA32-0341-4162-93B6-4277995C2616}";
        private readonly string _wpfarm64GUID = "{71A47F37-5E79-4AAE-ABB7-A9DEBBDA4BD1}";

        /// <summary>
        /// Raising this value makes CheckIsAppOpened report true again, once, for users whose file
        /// holds an older version.
        /// </summary>
        private static readonly int TutorialVersion = 1;
        private bool _isChecking;
        private bool _isAppOpened;
    }
}

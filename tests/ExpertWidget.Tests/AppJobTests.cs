/*
 * Runs the app's startup, custom-command, Fn-lock, About, dialog and usage-data paths against the
 * device-service process, a JSON registry file and the usage tables. The tests share process-wide
 * state: the registry file named by the environment, the default messenger and the static language
 * override. For that reason they sit in one xUnit collection, and the language tests set the
 * override back. Startup builds a fresh AppGraph and StartupViewModel for a machine model, and
 * Check runs the startup check and waits for it to end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DalneLia.Infrastructure;
using DalneLia.Installer;
using DalneLia.Registry;
using DalneLia.Registry.RegistryMonitors;
using DalneLia.UI.Interface;
using DalneLia.Win32;
using ExpertWidget.Core.Kernel.Enumeration;
using ExpertWidget.DataUploader;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models;
using ExpertWidget.Models.ShellFolder;
using ExpertWidget.Utilities.Tools;
using ExpertWidget.ViewModels;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Xunit;

namespace ExpertWidget.Tests
{
    /// <summary>Replaces the WinUI frame navigation: records each request.</summary>
    public class RecordingNavigation : INavigationService
    {
        /// <summary>
        /// Locked on both sides because navigation may come from another thread; readers take the
        /// same lock.
        /// </summary>
        public List<(Type Page, CultureInfo Culture)> Requests { get; } = new List<(Type, CultureInfo)>();

        public void NavigateTo(Type navigateTarget, CultureInfo cultureInfo) => NavigateTo(navigateTarget, cultureInfo, null);

        /// <summary>
        /// The navigation parameter is not recorded.
        /// </summary>
        public void NavigateTo(Type navigateTarget, CultureInfo cultureInfo, object parameter)
        {
            lock (Requests)
            {
                Requests.Add((navigateTarget, cultureInfo));
            }
        }
    }

    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other.
    /// </summary>
    [Collection("Machine")]
    public class AppJobTests
    {
        /// <summary>
        /// Substring(19) in the Fn-lock test cuts off the 18-character hive name and its backslash,
        /// leaving the path below the hive.
        /// </summary>
        private const string HotkeysKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\BRIVERIA\BRIVERIA System Control Interface\BriveriaOptimization\BRIVERIA Keyboard Hotkeys";
        private const string UninstallKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        /// <summary>
        /// Replaces the whole file, so each call defines every key that the next reads see.
        /// </summary>
        private static void UseRegistry(string json) => File.WriteAllText(Environment.GetEnvironmentVariable("EXPERTWIDGET_REGISTRY_FILE"), json);

        /// <summary>
        /// Doubles backslashes for JSON and adds quotes: A\B becomes "A\\B".
        /// </summary>
        private static string Key(string name) => "\"" + name.Replace("\\", "\\\\") + "\"";

        /// <summary>
        /// The condition is checked first, so one already true returns at once; otherwise it is
        /// polled every 50 ms for up to 30 seconds.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                Thread.Sleep(50);
            }
        }

        private static (StartupViewModel Startup, AppGraph App) Startup(TempFolder dir, string model)
        {
            MachineState.UseWmi(dir, MachineState.ComputerSystem(model));
            var app = new AppGraph();
            var deviceInfo = new DeviceInfoHelper(AppGraph.Logger, new Infrastructure(), new ShellAppObjMgr(), new SystemService(), new LocalMachine64Reigstry(), app.FileSystem);
            var startup = new StartupViewModel(app.ConfigManager, app.DialogService, AppGraph.Logger, deviceInfo, app.DataCollector,
                                               app.Dispatcher, new MsiInfoProvider(), new ShellAppObjMgr(), app.Selection, app.Commands);
            return (startup, app);
        }

        private static void Check(StartupViewModel startup)
        {
            startup.CheckAppEnable.Execute(null);
            // Gives the command time to set IsChecking; without it WaitFor could see false before
            // the check began and return at once.
            Thread.Sleep(100);
            WaitFor(() => !startup.IsChecking);
        }

        [Fact]
        public void Startup_RefusesAnOldVersion_AnUnsupportedModel_AndAnUnreachableService()
        {
            using var dir = new TempFolder();
            // An uninstall entry under this product code is expected to end the check with only
            // the UninstallWPF dialog.
            UseRegistry("{ " + Key(UninstallKey + "{832BAA32-0341-4162-93B6-4277995C2616}") + ": { \"DisplayName\": \"Old\" } }");
            var (startup, app) = Startup(dir, "BRIVERIA ExpertBook BR1101C_BR1101CG");
            Check(startup);
            Assert.Equal(new[] { "UninstallWPF" }, app.Dialogs.Select(d => d.Token));

            // An empty registry and a different model give AppNotSupported instead.
            UseRegistry("{}");
            (startup, app) = Startup(dir, "BRIVERIA ExpertBook B9400CEA_B9400CEA");
            Check(startup);
            Assert.Equal(new[] { "AppNotSupported" }, app.Dialogs.Select(d => d.Token));

            (startup, app) = Startup(dir, "BRIVERIA ExpertBook BR1101C_BR1101CG");
            // The graph is built while the service runs, so only the check meets it stopped;
            // finally restarts it for later tests.
            try
            {
                DeviceService.Stop();
                Check(startup);
                Assert.Equal(new[] { "CouldNotLaunchApp" }, app.Dialogs.Select(d => d.Token));
                Assert.False(startup.IsFirstAppOpened);
            }
            finally
            {
                DeviceService.Start();
            }
        }

        [Fact]
        public void Startup_PassesOnASupportedDevice_LoadsTheViews_FollowsAppInfo_AndBuildsTheNarration()
        {
            using var dir = new TempFolder();
            UseRegistry("{}");
            // With no tutorial file the first check reports IsFirstAppOpened; the second startup
            // over the same state expects false.
            File.Delete(Kernel.Parameter.PathParameter.PathTutorialInfoFile);
            Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = "en-US";
            var (startup, app) = Startup(dir, "BRIVERIA ExpertBook BR1101C_BR1101CG");
            var language = new LanguageController();
            var about = new AboutAppViewModel(new RecordingNavigation(), language, app.DataCollector, typeof(object));
            var narrator = new NarratorViewModel(app.Selection, app.Commands, about, startup, language);
            var raised = new List<string>();
            // Locked because property changes may arrive from the check's thread.
            narrator.PropertyChanged += (_, e) => { lock (raised) { raised.Add(e.PropertyName); } };

            Check(startup);

            Assert.Empty(app.Dialogs);
            Assert.True(startup.IsFirstAppOpened);
            // Six keys come from the service's default list.
            Assert.Equal(6, app.Selection.CurrentFunctionKeyConfigs.Count);
            Assert.Equal("Hotkeys, fnF1 - Wi-Fi", narrator.FuncKeyNarrationContents[0]);
            Assert.Equal("The first of six items", narrator.FuncKeyHelpTextNarrator[0]);
            Assert.Equal("Command setting, List, Wi-Fi, Radio Button", narrator.FuncCmdNarrationContents[0]);
            Assert.Contains(nameof(NarratorViewModel.FuncCmdNarrationContents), raised);

            app.DataCollector.UserDataTimerEnd();
            Assert.Single(DataUploaderTests.Rows("APPLaunch", "1"));

            (startup, _) = Startup(dir, "BRIVERIA ExpertBook BR1101C_BR1101CG");
            Check(startup);
            Assert.False(startup.IsFirstAppOpened);

            // A corrupt tutorial file still ends the check, with the views loaded.
            File.WriteAllText(Kernel.Parameter.PathParameter.PathTutorialInfoFile, "{");
            (startup, app) = Startup(dir, "BRIVERIA ExpertBook BR1101C_BR1101CG");
            Check(startup);
            Assert.Equal(6, app.Selection.CurrentFunctionKeyConfigs.Count);
        }

        [Fact]
        public void CustomCommand_UrlPathInstalledAppAndExe_EachEndInACommand()
        {
            using var dir = new TempFolder();
            // Two images under the folder named by the apps variable make the two candidates that
            // the wait expects.
            var apps = Directory.CreateDirectory(dir.File("apps")).FullName;
            File.WriteAllBytes(Path.Combine(apps, "Calculator.png"), new byte[] { 7, 7 });
            File.WriteAllBytes(Path.Combine(apps, "Notepad.png"), new byte[] { 8 });
            Environment.SetEnvironmentVariable(DalneLia.Shell.KnownFolderHelper.AppsFolderVariable, apps);
            var vm = new CustomFunctionCommandViewModel(new ShellAppObjMgr(), new ImmediateDispatcher(), new ShellAppObjectFactory());
            WaitFor(() => vm.ApplicationCandidate.Count == 2 && !vm.IsRefreshing);

            vm.SelectedUrl = "https://example.org/a";
            Assert.Equal(FunctionCommandType.Url, vm.CustomFunctionCommand.Type);
            // A javascript: URL yields no command and flags the URL as invalid.
            vm.SelectedUrl = "javascript:alert(1)";
            Assert.Null(vm.CustomFunctionCommand);
            Assert.True(vm.IsInvalidUrlSelected);

            // An existing folder gives Folder, an existing file gives File, and a missing path
            // gives no command.
            vm.SelectedPath = dir.Path;
            Assert.Equal(FunctionCommandType.Folder, vm.CustomFunctionCommand.Type);
            vm.SelectedPath = Path.Combine(apps, "Notepad.png");
            Assert.Equal(FunctionCommandType.File, vm.CustomFunctionCommand.Type);
            vm.SelectedPath = dir.File("missing");
            Assert.Null(vm.CustomFunctionCommand);

            vm.SearchText = "calc";
            // Single throws unless "calc" matches exactly one candidate.
            vm.SelectedApplication = vm.AppSearchResult.Single();
            var app = vm.CustomFunctionCommand;
            Assert.Equal((FunctionCommandType.App, "Calculator", "Calculator.png"), (app.Type, app.Name, app.Path));
            // The command's image holds the Calculator.png bytes, 7 and 7.
            Assert.Equal(new byte[] { 7, 7 }, ((MemoryStream)app.ImageOrPath).ToArray());

            // tool.exe is never created, yet the command still takes its file name and full path.
            vm.AddApplicationIntoCandidate.Execute(dir.File("tool.exe"));
            var exe = vm.CustomFunctionCommand;
            Assert.Equal((FunctionCommandType.AppExe, "tool.exe", dir.File("tool.exe")), (exe.Type, exe.Name, exe.Path));
        }

        [Fact]
        public void FnLock_FollowsTheRegistryValue_AndTogglesThroughTheService()
        {
            // FnSwitch 1 is expected to show as UnlockFn.
            UseRegistry("{ " + Key(HotkeysKey) + ": { \"FnSwitch\": 1 } }");
            var app = new AppGraph();
            var vm = new InputAndTouchViewModel(AppGraph.Logger, new RegistryMonitor(), app.Dispatcher, app.ConfigManager, new LocalMachine64Reigstry());

            Assert.Equal(FnKeyOption.UnlockFn, vm.SelectedType);
            Assert.True(vm.IsFnKeySwitchSupported);

            vm.FnKeyCheckedAsLockedFn = true;
            // Checking the locked box is expected to turn FnSwitch to 0.
            WaitFor(() => new LocalMachine64Reigstry().GetValue(HotkeysKey.Substring(19), "FnSwitch") == "0");
            Assert.True(vm.FnKeyCheckedAsLockedFn);
            // Lets the monitor see this value before the next flip.
            Thread.Sleep(1000);

            // The test then expects the view model back at UnlockFn.
            app.ConfigManager.NotifyFnLockedChanged();
            WaitFor(() => vm.SelectedType == FnKeyOption.UnlockFn);
        }

        [Fact]
        public void About_ListsLanguages_AndAChangeWritesItsRowAndReloadsInTheNewCulture()
        {
            Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = "en-US";
            var app = new AppGraph();
            var navigation = new RecordingNavigation();
            var about = new AboutAppViewModel(navigation, new LanguageController(), app.DataCollector, typeof(object));

            // Fifteen languages are listed, and en-US, the override, is selected.
            Assert.Equal(15, about.ListLanguageItems.Count);
            Assert.Equal(about.ListLanguageItems.Single(l => l.ID == "en-US"), about.SelectedLanguageItem);
            Assert.Equal(typeof(AboutAppViewModel).Assembly.GetName().Version.ToString(), AboutAppViewModel.ReleaseVersion);

            // Choosing ja-JP is expected to set the override, leave 10 in the first field of the
            // last APPLanguage row, and request a navigation with no page in the ja-JP culture.
            about.SelectedLanguageItem = about.ListLanguageItems.Single(l => l.ID == "ja-JP");

            Assert.Equal("ja-JP", Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride);
            Assert.Equal(10, DataUploaderTests.Rows("APPLanguage", "Language").Last()[0]);
            WaitFor(() => { lock (navigation.Requests) { return navigation.Requests.Any(r => r.Page == null && r.Culture.Name == "ja-JP"); } });
            // The override is static for the process, so it is set back for the tests that follow.
            Windows.Globalization.ApplicationLanguages.PrimaryLanguageOverride = "en-US";
        }

        [Fact]
        public void DialogMessages_EachTypeTheViewModelsSendCarriesItsOwnText()
        {
            var app = new AppGraph();
            var types = new[]
            {
                DialogMessageType.InternalProcessError, DialogMessageType.Reset, DialogMessageType.Clear,
                DialogMessageType.FunctionCommandAlreadyExists, DialogMessageType.CouldNotLaunchApp,
                DialogMessageType.AppNotSupported, DialogMessageType.CloseWithoutSaving, DialogMessageType.UninstallWPF,
            };

            var texts = types.Select(t => app.DialogService.CreateDialogMessage(t).ContentText1).ToList();

            // Each text is non-empty, and the distinct count equals the type count, so no two
            // types share a text.
            Assert.All(texts, t => Assert.False(string.IsNullOrEmpty(t)));
            Assert.Equal(types.Length, texts.Distinct().Count());
            // ShowMessage reaches app.Dialogs through the messenger registration that the graph
            // made.
            app.DialogService.ShowMessage(app.DialogService.CreateDialogMessage(DialogMessageType.Reset));
            Assert.Equal("Reset to default", app.Dialogs.Single().TitleText);
        }

        [Fact]
        public void UsageData_TheCollectorsRowsAreCountedByTheUploadersTrackers()
        {
            var app = new AppGraph();
            // 112 and 113 are the virtual-key codes of F1 and F2.
            app.DataCollector.UserDataSetFnKey(112, "WIFIController");
            app.DataCollector.UserDataSetFnKey(113, "Url");
            app.DataCollector.UserDataSetLanguage("ja-JP");
            var channel = new ListChannel();
            // The tracked items are read back below from the ListChannel's Items.
            var client = new TelemetryClient(new TelemetryConfiguration { TelemetryChannel = channel });

            CustomMetricTracker.TrackMetricSettingTypeCount(client);
            CustomMetricTracker.TrackMetricAPPLanguage(client);

            // Assert.Equal compares in order, so the trackers are expected to report URL before
            // WiFi, unlike the order in which the keys were set.
            Assert.Equal(new[] { "SettingTypeCount/URL=1", "SettingTypeCount/WiFi=1", "APPLanguage/Japanese=1" },
                         channel.Items.Cast<MetricTelemetry>().Select(m => $"{m.MetricNamespace}/{m.Name}={m.Sum}"));
        }
    }
}

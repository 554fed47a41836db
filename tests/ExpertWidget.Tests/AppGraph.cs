/*
 * Builds the app's object graph for tests on a separate device-service process. DeviceService
 * holds that process in a static field that every AppGraph shares, and starts it only when none is
 * running. Each AppGraph constructor makes sure the process runs, drops the usage tables, resets
 * the default messenger and wires the models and view models, then resets the config. Load then
 * initialises the view models, and ImmediateDispatcher makes their dispatched work finish before
 * Dispatch returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Net.Sockets;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;
using DalneLia.UI.Interface;
using ExpertWidget.Core.Models.Encryptor;
using ExpertWidget.Kernel.Parameter;
using ExpertWidget.Models;
using ExpertWidget.Models.CCServiceGrpcClientAgent;
using ExpertWidget.Models.ConfigManager;
using ExpertWidget.Models.DataCollector;
using ExpertWidget.Models.DialogService;
using ExpertWidget.Models.FuncCmdListParser;
using ExpertWidget.ViewModels;
using NLog;

namespace ExpertWidget.Tests
{
    /// <summary>Replaces the WinUI dispatcher: runs the action at once.</summary>
    public class ImmediateDispatcher : IDispatcherService
    {
        /// <summary>
        /// Runs on the caller's thread, so an exception in the action reaches the caller and a test
        /// can assert on the result right after the call.
        /// </summary>
        public bool Dispatch(Action action)
        {
            action();
            return true;
        }
    }

    /// <summary>Runs the device-service stand-in (stubs/CCService) as its own process.</summary>
    public static class DeviceService
    {
        private static Process _process;

        public static void Start()
        {
            if (_process != null && !_process.HasExited)
            {
                return;
            }

            // With a base folder such as bin/Debug/<tfm>/, the trimmed path yields framework <tfm>
            // and configuration Debug, so the service build of the same configuration and
            // framework is chosen.
            var baseDir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            var framework = Path.GetFileName(baseDir);
            var configuration = Path.GetFileName(Path.GetDirectoryName(baseDir));
            var root = new DirectoryInfo(baseDir);
            // Walks up from the test output folder to the first folder holding ExpertWidget.sln.
            while (!File.Exists(Path.Combine(root.FullName, "ExpertWidget.sln")))
            {
                root = root.Parent;
            }
            var dll = Path.Combine(root.FullName, "stubs", "CCService", "bin", configuration, framework, "CCService.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{dll}\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            _process = Process.Start(start);
            // Both streams are read and discarded, so the child cannot block on a full output
            // pipe.
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            // A handler is added on every start; Stop does nothing once _process is null, so the
            // later handlers are harmless.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    // Connecting is the readiness test; once 30 seconds pass or the process exits,
                    // the SocketException is no longer caught and fails the caller.
                    using var client = new TcpClient("127.0.0.1", 55168);
                    return;
                }
                catch (SocketException) when (DateTime.UtcNow < deadline && !_process.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public static void Stop()
        {
            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
                // Waiting for the exit keeps a later Start's port check from being answered by the
                // old process.
                _process.WaitForExit();
            }
            _process = null;
        }
    }

    /// <summary>
    /// The app's models and view models joined as the app's ViewModelLocator joins them, on the
    /// device-service stand-in, starting from the service's default list and no list.json.
    /// </summary>
    public class AppGraph
    {
        public static readonly ILogger Logger = LogManager.GetLogger("tests");

        public AppGraph()
        {
            DeviceService.Start();
            foreach (var table in new[] { "Expiration", "FnKeyCount", "FunctionSetting", "APPLaunch", "APPLanguage", "CustomerId" })
            {
                DataUploaderTests.Sql("DROP TABLE IF EXISTS " + table);
            }

            FileSystem = new FileSystem();
            Messenger = WeakReferenceMessenger.Default;
            // Reset drops earlier graphs' registrations on the shared default messenger, so only
            // this graph's Dialogs collect messages sent with ShowMessageToken.
            Messenger.Reset();
            Messenger.Register<AppGraph, DialogMessage, string>(this, MessengerDialogService.ShowMessageToken, (r, m) => Dialogs.Add(m));
            Dispatcher = new ImmediateDispatcher();
            Parser = new JsonFuncCmdListParser(new CompositionEncryptor(), Logger, FileSystem, PathParameter.PathFunctionList);
            Agent = new CCGrpcClientAgent<FunctionKeyConfig>(new CCGrpcClientFactory());
            ConfigManager = new ConfigMgr<FunctionKeyConfig>(Agent, Parser, FileSystem);
            DialogService = new MessengerDialogService(Messenger);
            DataCollector = new UserBehaviorDataCollector();
            // Selection takes Commands, so Commands is built first.
            Commands = new FunctionCommandsViewModel(ConfigManager, Dispatcher, DialogService, Messenger);
            Selection = new FunctionKeySelectionViewModel(ConfigManager, Dispatcher, DialogService, Commands, Messenger, Logger, DataCollector);

            // Runs on each construction, so a test does not see what an earlier one saved.
            ConfigManager.ResetConfigAndFuncCmdList();
        }

        public List<DialogMessage> Dialogs { get; } = new List<DialogMessage>();
        public FileSystem FileSystem { get; }
        public IMessenger Messenger { get; }
        public ImmediateDispatcher Dispatcher { get; }
        public JsonFuncCmdListParser Parser { get; }
        public CCGrpcClientAgent<FunctionKeyConfig> Agent { get; }
        public ConfigMgr<FunctionKeyConfig> ConfigManager { get; }
        public MessengerDialogService DialogService { get; }
        public UserBehaviorDataCollector DataCollector { get; }
        public FunctionCommandsViewModel Commands { get; }
        public FunctionKeySelectionViewModel Selection { get; }

        /// <summary>What StartupViewModel does once the checks pass.</summary>
        public AppGraph Load()
        {
            Commands.Initialize();
            Selection.Initialize();
            return this;
        }
    }
}

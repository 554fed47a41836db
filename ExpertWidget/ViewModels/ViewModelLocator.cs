/*
 * Builds a dependency-injection container once per locator instance and exposes its services and
 * view models as properties for XAML binding. Each registration is a singleton, so a getter
 * resolves from the provider on every access but returns the same object each time.
 * ViewModelLocatorHelper fetches the locator from application resources under the key Locator.
 * That is how FuncCmdListView reaches FunctionCommandManager and Narrator.
 */
using DalneLia.Registry.RegistryMonitors;
using DalneLia.UI.Interface;
using ExpertWidget.Core.Models.Encryptor;
using ExpertWidget.Models;
using ExpertWidget.Models.CCServiceGrpcClientAgent;
using ExpertWidget.Models.CCServiceGrpcClientAgent.Interfaces;
using ExpertWidget.Models.ConfigManager;
using ExpertWidget.Models.ConfigManager.Interfaces;
using ExpertWidget.Models.DataCollector;
using ExpertWidget.Models.DataCollector.Interface;
using ExpertWidget.Models.DeviceInfoHelper;
using ExpertWidget.Models.FuncCmdListParser;
using ExpertWidget.Models.FuncCmdListParser.Interfaces;
using ExpertWidget.Models.ShellFolder;
using ExpertWidget.Models.ShellFolder.Interfaces;
using ExpertWidget.Utilities.Tools;
using ExpertWidget.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using NLog;
using System;
using System.IO.Abstractions;
using ExpertWidget.Models.DialogService;

namespace ExpertWidget.ViewModels
{
    public class ViewModelLocator
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The container is built here, but services registered by type are only constructed when
        /// first requested; instances passed directly to the registration calls exist from the
        /// start.
        /// </summary>
        public ViewModelLocator()
        {
            // Get ViewModel instance through the dependency injection container:
            //   - IoC Container, Dependency Injection
            //   - https://docs.microsoft.com/en-gb/dotnet/api/microsoft.extensions.dependencyinjection.serviceprovider
            //   - https://docs.microsoft.com/zh-tw/dotnet/core/extensions/dependency-injection
            this.Services = ConfigureServices();
        }

        #region Properties
        public IServiceProvider Services { get; }

        public IRegistryMonitor RegMonitor
        {
            // GetService returns null rather than throwing when a type has no registration.
            get { return Services.GetService<IRegistryMonitor>(); }
        }

        public IDispatcherService Dispatcher
        {
            get { return Services.GetService<IDispatcherService>(); }
        }


        public FunctionCommandsViewModel FunctionCommandManager
        {
            get => Services.GetService<FunctionCommandsViewModel>();
        }

        public FunctionKeySelectionViewModel FunctionKeySelection
        {
            get => Services.GetService<FunctionKeySelectionViewModel>();
        }

        public CustomFunctionCommandViewModel CustomFunctionCommand
        {
            get => Services.GetService<CustomFunctionCommandViewModel>();
        }

        public AboutAppViewModel AboutAppInformation
        {
            get => Services.GetService<AboutAppViewModel>();
        }

        public InputAndTouchViewModel InputAndTouch
        {
            get => Services.GetService<InputAndTouchViewModel>();
        }

        public StartupViewModel Startup
        {
            get => Services.GetService<StartupViewModel>();
        }

        public IDialogService MsgDlgService
        {
            get => Services.GetService<IDialogService>();
        }

        public ILanguageService LanguageController
        {
            get => Services.GetService<ILanguageService>();
        }

        public IMessenger Messenger
        {
            get => Services.GetService<IMessenger>();
        }

        public INavigationService NavigationService
        {
            get => Services.GetService<INavigationService>();
        }

        /// <summary>
        /// Resolving this constructs NarratorViewModel with its four view models and the language
        /// service, which wires its event subscriptions; narration text is only maintained once
        /// something has requested it.
        /// </summary>
        public NarratorViewModel Narrator
        {
            get => Services.GetService<NarratorViewModel>();
        }

        public IDataCollector DataCollectorService
        {
            get => Services.GetService<IDataCollector>();
        }
        #endregion

        #region Method

        /// <summary>
        /// Registration order doesn't matter for resolution; constructor parameters are matched by
        /// type when each singleton is first built.
        /// </summary>
        private static IServiceProvider ConfigureServices()
        {
            _logger.Trace("Connect with viewmodels");

            // One FileSystem instance is both passed to the command-list parser and registered as
            // IFileSystem, so they share it.
            IFileSystem fileSystem = new FileSystem();
            IServiceCollection collection = new ServiceCollection();
            // NLog.ILogger resolves to this class's logger, and IMessenger to the shared
            // WeakReferenceMessenger.Default. The parser is constructed here with its own
            // CompositionEncryptor, separate from the IEncryptor singleton, and reads the
            // function-list path. Any request for a plain Type receives typeof(AboutPage).
            // MessengerDialogService is registered both behind IDialogService and as itself, which
            // gives two distinct singletons.
            collection.AddSingleton<NLog.ILogger>(_logger)
                      .AddSingleton<IMessenger>(WeakReferenceMessenger.Default)
                      .AddSingleton<DalneLia.Infrastructure.IInfrastructure, DalneLia.Infrastructure.Infrastructure>()
                      .AddSingleton<DalneLia.Registry.IRegistry, DalneLia.Registry.LocalMachine64Reigstry>()
                      .AddSingleton<DalneLia.Win32.ISystemService, DalneLia.Win32.SystemService>()
                      .AddSingleton<DalneLia.Installer.IMsiInfoProvider, DalneLia.Installer.MsiInfoProvider>()
                      .AddSingleton<DalneLia.Security.Cryptography.IEncryptor, CompositionEncryptor>()
                      .AddSingleton<ILanguageService, LanguageController>()
                      .AddSingleton<IDispatcherService, DispatcherController>()
                      .AddSingleton<IFuncCmdListParser>(new JsonFuncCmdListParser(new CompositionEncryptor(), _logger, fileSystem, Kernel.Parameter.PathParameter.PathFunctionList))
                      .AddSingleton<IFileSystem>(fileSystem)
                      .AddSingleton<IConfigManager<FunctionKeyConfig>, ConfigMgr<FunctionKeyConfig>>()
                      .AddSingleton<INavigationService, FrameNavigationService>()
                      .AddSingleton<IDialogService, MessengerDialogService>()
                      .AddSingleton<CCGrpcClientFactoryBase, CCGrpcClientFactory>()
                      .AddSingleton<IClientAgent<FunctionKeyConfig>, CCGrpcClientAgent<FunctionKeyConfig>>()
                      .AddSingleton<IShellAppObjMgr, ShellAppObjMgr>()
                      .AddSingleton<IShellAppObjFactory, ShellAppObjectFactory>()
                      .AddSingleton<IDataCollector, UserBehaviorDataCollector>()
                      .AddSingleton<IDeviceInfoHelper, DeviceInfoHelper>()
                      .AddSingleton<IRegistryMonitor, RegistryMonitor>()
                      .AddSingleton<Type>(typeof(AboutPage))
                      // ViewModels instance
                      .AddSingleton<FunctionCommandsViewModel>()
                      .AddSingleton<CustomFunctionCommandViewModel>()
                      .AddSingleton<AboutAppViewModel>()
                      .AddSingleton<FunctionKeySelectionViewModel>()
                      .AddSingleton<MessengerDialogService>()
                      .AddSingleton<StartupViewModel>()
                      .AddSingleton<NarratorViewModel>()
                      .AddSingleton<InputAndTouchViewModel>();

            // Build provider of service.
            return collection.BuildServiceProvider();
        }
        #endregion
    }
}

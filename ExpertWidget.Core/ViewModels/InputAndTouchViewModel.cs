/*
 * Shows and updates the Fn-key lock mode, using a registry value as the source of truth. The
 * constructor points the registry monitor at the FnSwitch key, subscribes to it, and reads the
 * current value. After that, each RegChanged event re-reads the value and sets SelectedType on the
 * dispatcher thread. The two radio-style properties turn that mode into checked states and notify
 * the config manager when the user picks one. The first monitor error, or finalization, stops the
 * monitor and unsubscribes its handlers.
 */
using System;
using DalneLia.Registry;
using DalneLia.Registry.RegistryMonitors;
using DalneLia.UI.Interface;
using ExpertWidget.Core.Kernel.Enumeration;
using ExpertWidget.Models.ConfigManager.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using NLog;

namespace ExpertWidget.ViewModels
{
    public class InputAndTouchViewModel : ObservableRecipient
    {
        private readonly ILogger _logger;
        private readonly IRegistryMonitor _monitor;
        private readonly IDispatcherService _dispatcher;
        private readonly IConfigManager<Models.FunctionKeyConfig> _configManager;
        private readonly IRegistry _localMachine64Registry;

        private FnKeyOption _selectedType;

        public InputAndTouchViewModel(ILogger logger, 
            IRegistryMonitor monitor, 
            IDispatcherService dispatcher, 
            IConfigManager<Models.FunctionKeyConfig> configManager,
            IRegistry localMachine64Registry)
        {
            this._logger = logger;
            this._monitor = monitor;
            this._dispatcher = dispatcher;
            this._configManager = configManager;
            _localMachine64Registry = localMachine64Registry;

            _logger.Trace("Construct InputAndTouchViewModel.");

            // Read from registry
            // FnKey Switch
            var fnkeySwitchRegPath = Registry.LocalMachine.Name + "\\SOFTWARE\\BRIVERIA\\BRIVERIA System Control Interface\\BriveriaOptimization\\BRIVERIA Keyboard Hotkeys\\FnSwitch";
            // The monitor must be configured before the first read, because ReadFnSwitchValue
            // takes its directory and key from the monitor.
            StartRegistryMonitor(fnkeySwitchRegPath);
            ReadFnSwitchValue();
        }

        /// <summary>
        /// Stopping the monitor here removes the two handlers that reference this instance.
        /// </summary>
        ~InputAndTouchViewModel()
        {
            this.StopRegistryMonitor();
        }

        private void StartRegistryMonitor(string registryFullPath)
        {
            this._monitor.RegistryFullPath = registryFullPath;
            this._monitor.RegChanged += OnRegChanged;
            this._monitor.Error += OnError;
            this._monitor.Start();
        }

        private void OnRegChanged(object sender, EventArgs e)
        {
            this._logger.Trace("Registry has changed");
            this.ReadFnSwitchValue();
        }

        private void StopRegistryMonitor()
        {
            this._monitor.Stop();
            this._monitor.RegChanged -= OnRegChanged;
            this._monitor.Error -= OnError;
        }

        private void OnError(object sender, System.IO.ErrorEventArgs e)
        {
            this._logger.Trace("ERROR: " + e.GetException().Message);
            // After an error, monitoring stops for good; later registry changes are no longer
            // picked up.
            this.StopRegistryMonitor();
        }

        public bool? IsFnKeySwitchSupported
        {
            // Read through from the config manager on every access and not cached here; null
            // passes straight through.
            get => _configManager.IsFnKeySwitchSupported;
        }
        

        public FnKeyOption SelectedType
        {
            get => this._selectedType;
            set
            {
                // Both checked flags are re-raised even when the value is unchanged, so the radio
                // buttons stay in sync.
                SetProperty(ref _selectedType, value);
                _logger.Trace($"Selected type is {_selectedType}");
                OnPropertyChanged(nameof(FnKeyCheckedAsLockedFn));
                OnPropertyChanged(nameof(FnKeyCheckedAsUnLockedFn));
            }
        }

        public bool FnKeyCheckedAsLockedFn
        {
            get => this.SelectedType == FnKeyOption.LockFn;
            set
            {
                // Unchecking a radio button (false) is ignored; only the newly checked option
                // acts. The config manager is notified before SelectedType changes.
                if (value)
                {
                    this._configManager.NotifyFnLockedChanged();
                    SelectedType = FnKeyOption.LockFn;
                }
            }
        }

        public bool FnKeyCheckedAsUnLockedFn
        {
            get => this.SelectedType == FnKeyOption.UnlockFn;
            set
            {
                if (value)
                {
                    this._configManager.NotifyFnLockedChanged();
                    SelectedType = FnKeyOption.UnlockFn;
                }
            }
        }

        

        private void ReadFnSwitchValue()
        {
            try
            {
                // Read FnKey switch value
                // The directory and key come from the monitor's configured path, so the value read
                // is the one being watched.
                string fnSwitchValue = this._localMachine64Registry.GetValue(this._monitor.Directory, this._monitor.Key);

                this._dispatcher.Dispatch(() =>
                {
                    // Only the string "0" means locked; any other value, including null for a
                    // missing value, selects UnlockFn.
                    if (fnSwitchValue == "0")
                    {
                        this.SelectedType = FnKeyOption.LockFn;
                    }
                    else
                    {
                        this.SelectedType = FnKeyOption.UnlockFn;
                    }
                });
                this._logger.Trace($"FnSwitch's value is switch from [{fnSwitchValue}] to  [{SelectedType}] ");

            }
            catch (Exception ex)
            {
                this._logger.Error(ex);
            }
        }
    }
}

/*
 * Lets the user assign a function command to each function key, keeps the edits until they are
 * saved, and can restore the defaults or strip out custom commands. Initialize loads the stored
 * configs and wraps each one in a FunctionKeyConfigViewModel. Two copies are kept:
 * CurrentFunctionKeyConfigs is what the UI edits, and OriginalFunctionKeyConfigs is a deep-cloned
 * snapshot that IsFunctionKeyConfigsChanged compares against. Saves always go to the remote config
 * list first, and the local command list is written only when that succeeds. The reset and clear
 * paths all start by calling ResetConfigAndFuncCmdList on the config manager, then rebuild the
 * candidate commands and the key configs from its defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalneLia.UI.Interface;
using ExpertWidget.Models;
using ExpertWidget.Models.ConfigManager.Interfaces;
using ExpertWidget.Models.DataCollector.Interface;
using ExpertWidget.Models.DialogService;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NLog;

namespace ExpertWidget.ViewModels
{
    public class FunctionKeySelectionViewModel : ObservableRecipient
    {
        /// <summary>
        /// Source of the stored and default key configs and the remote and local save operations; a
        /// return code of 0 means success throughout this class.
        /// </summary>
        private readonly IConfigManager<FunctionKeyConfig> _configMgr;
        private readonly IDialogService                    _dialogService;
        private readonly IDispatcherService                _dispatcher;
        private readonly ILogger                           _logger;
        private readonly IDataCollector                    _dataCollector;

        /// <summary>
        /// Supplies the command collection that Initialize uses as the candidate list.
        /// </summary>
        private FunctionCommandsViewModel                _functionCommandsViewModel;
        /// <summary>
        /// Deep-cloned snapshot of the last loaded or saved state; it is replaced, never edited in
        /// place, except by DeleteCustomConfigFromViewModel.
        /// </summary>
        private List<FunctionKeyConfigViewModel>         _originalFunctionKeyConfigs = new List<FunctionKeyConfigViewModel>();
        private List<FunctionKeyConfigViewModel>         _currentFunctionKeyConfigs  = new List<FunctionKeyConfigViewModel>();
        private FunctionKeyConfigViewModel               _selectedFunctionConfig;
        private int                                      _selectedFunctionKeyConfigIndex;
        /// <summary>
        /// Raw configs from the config manager, converted into view models by
        /// RefreshFunctionKeyConfigs.
        /// </summary>
        private List<FunctionKeyConfig>                  _functionKeyConfigData;


        public FunctionKeySelectionViewModel(IConfigManager<FunctionKeyConfig> configMgr, IDispatcherService dispatcher,
                                             IDialogService dialogService, FunctionCommandsViewModel functionCommandsViewModel,
                                             IMessenger       messenger,
                                             ILogger          logger,
                                             IDataCollector   dataCollector)
            : base(messenger)
        {
            _dispatcher     = dispatcher;
            _configMgr      = configMgr;
            _dialogService  = dialogService;
            _logger         = logger;
            _dataCollector  = dataCollector;

            SetupCommand();
            
            _logger.Trace("Messenger Register start");
            // The handler ignores both the recipient and the message payload and only re-raises
            // the change flag, so the Save state is recomputed.
            Messenger.Register<FunctionKeySelectionViewModel, FunctionKeyConfigViewModel, string>(this,
                ConfigChangedToken, (x, y) =>
                {
                    // This registered message is for avoiding the case if custom functioncommand is cleared
                    // and list view clear up SelectedItem, which will trigger SelectedFunctionKeyConfig changed
                    // and then through binding to set FunctionCommands.
                    OnPropertyChanged(nameof(IsFunctionKeyConfigsChanged));
                });
            _logger.Trace("Messenger Register complete");

            _functionCommandsViewModel = functionCommandsViewModel;
        }


        public ObservableCollection<FunctionCommand> FunctionCommandCandidates { get; private set; } = new ObservableCollection<FunctionCommand>();

        public static string ConfigChangedToken => "ConfigChangedToken";

        public static string DeleteCustomFunctionCommandToken => "DeleteCustomFunctionCommandToken";

        public RelayCommand SaveFunctionKeyConfigs { get; private set; }

        public RelayCommand ResetFunctionCommand { get; private set; }

        public RelayCommand AbortEditing { get; private set; }

        public RelayCommand ClearCustomFunctionCommand { get; private set; }

        public bool IsExistfnF
        {
            get
            {
                // Counts only active configs, so with six keys of which five are active the count
                // is 5 and this returns true; with exactly four it returns false.
                return ConvertViewModelsToActiveFunctionKeyConfigs(CurrentFunctionKeyConfigs).Count > 4;
            }
        }
        
        public FunctionKeyConfigViewModel SelectedFunctionKeyConfig
        {
            get
            {
                return _selectedFunctionConfig;
            }
            // The value is always stored, but a change notification is raised only for a non-null
            // value, so clearing the selection stays silent to bindings.
            internal set
            {
                _selectedFunctionConfig = value;
                if (null != value)
                {
                    _logger.Trace($"Select new function key: {SelectedFunctionKeyConfig.SelectedFunctionCommandName}");
                    OnPropertyChanged(nameof(SelectedFunctionKeyConfig));
                }
            }
        }

        public List<FunctionKeyConfigViewModel> CurrentFunctionKeyConfigs
        {
            get
            {
                return _currentFunctionKeyConfigs;
            }
            set
            {
                // The selection is re-resolved against the new list after the swap. If the
                // previously selected key is not in the new list, Find returns null and the
                // selection quietly becomes null.
                SetProperty(ref _currentFunctionKeyConfigs, value);
                if (null != SelectedFunctionKeyConfig)
                {
                    _logger.Trace("Refresh selected function key.");
                    SelectedFunctionKeyConfig = CurrentFunctionKeyConfigs.Find(x => x.Key == SelectedFunctionKeyConfig.Key);
                }
                else
                {
                    _logger.Trace("Select the first function key by default.");
                    SelectedFunctionKeyConfig = CurrentFunctionKeyConfigs.FirstOrDefault();
                }
                OnPropertyChanged(nameof(IsFunctionKeyConfigsChanged));
                OnPropertyChanged(nameof(IsExistfnF));
            }
        }

        /// <summary>
        /// Compares element by element, in order, using the element type's equality; lists of
        /// different lengths always count as changed.
        /// </summary>
        public bool IsFunctionKeyConfigsChanged => !CurrentFunctionKeyConfigs.SequenceEqual(_originalFunctionKeyConfigs);

        public int SelectedFunctionKeyConfigIndex
        {
            get => _selectedFunctionKeyConfigIndex;
            set
            {
                // With an empty list the index is left unchanged; otherwise value must lie in
                // 0..Count-1, or the list indexer throws.
                if (CurrentFunctionKeyConfigs.Count == 0)
                {
                    return;
                }
                _selectedFunctionKeyConfigIndex = value;
                SelectedFunctionKeyConfig       = CurrentFunctionKeyConfigs[value];
                _logger.Trace("select index: " + _selectedFunctionKeyConfigIndex);
                // Every radio-style flag is refreshed so that exactly the one matching the new
                // index reads true.
                OnPropertyChanged(nameof(FnKeyCheckedAs1));
                OnPropertyChanged(nameof(FnKeyCheckedAs2));
                OnPropertyChanged(nameof(FnKeyCheckedAs3));
                OnPropertyChanged(nameof(FnKeyCheckedAs4));
                OnPropertyChanged(nameof(FnKeyCheckedAs5));
                OnPropertyChanged(nameof(FnKeyCheckedAs6));
            }
        }

        /// <summary>
        /// Index 0 maps to the first key config; the five properties that follow repeat the pattern
        /// for indices 1 to 5.
        /// </summary>
        public bool FnKeyCheckedAs1
        {
            get => SelectedFunctionKeyConfigIndex.Equals(0);
            set => SelectedFunctionKeyConfigIndex = 0;
        }

        public bool FnKeyCheckedAs2
        {
            get => SelectedFunctionKeyConfigIndex.Equals(1);
            set => SelectedFunctionKeyConfigIndex = 1;
        }

        public bool FnKeyCheckedAs3
        {
            get => SelectedFunctionKeyConfigIndex.Equals(2);
            set => SelectedFunctionKeyConfigIndex = 2;
        }

        public bool FnKeyCheckedAs4
        {
            get => SelectedFunctionKeyConfigIndex.Equals(3);
            set => SelectedFunctionKeyConfigIndex = 3;
        }

        public bool FnKeyCheckedAs5
        {
            get => SelectedFunctionKeyConfigIndex.Equals(4);
            set => SelectedFunctionKeyConfigIndex = 4;
        }

        public bool FnKeyCheckedAs6
        {
            get => SelectedFunctionKeyConfigIndex.Equals(5);
            set => SelectedFunctionKeyConfigIndex = 5;
        }

        private List<FunctionKeyConfigViewModel> OriginalFunctionKeyConfigs
        {
            get => _originalFunctionKeyConfigs;
            set
            {
                _originalFunctionKeyConfigs = value;
                OnPropertyChanged(nameof(IsFunctionKeyConfigsChanged));
            }
        }

        public void Initialize()
        {
            // The config list is read on the calling thread, and only the UI-bound updates are
            // marshalled through the dispatcher.
            _functionKeyConfigData = _configMgr.GetConfigList();

            _dispatcher.Dispatch(() =>
            {
                FunctionCommandCandidates = _functionCommandsViewModel.FunctionCommands;
                // Custom commands that the stored configs reference must be in the candidate list
                // before the key view models are built, so that their selections can be found
                // among the candidates.
                AddCustomDefaultFunctionCommandsAccordingToKeyConfig(_functionKeyConfigData);
                OnPropertyChanged(nameof(FunctionCommandCandidates));
                RefreshFunctionKeyConfigs();
            });
        }

        /// <summary>
        /// Returns true only when both the config manager reset and the remote save return 0.
        /// Assumes the reset config list has at least as many entries as CurrentFunctionKeyConfigs,
        /// and that the originals list does too.
        /// </summary>
        public bool DeleteCustomConfigFromViewModel(FunctionCommand deleteFunctionCommand)
        {
            if (_configMgr.ResetConfigAndFuncCmdList() != 0)
            {
                _logger.Error("an internal process error occured when trying to reset config and functioncommand");
                return false;
            }
            
            var results = _configMgr.GetConfigList();
            for (var i = 0; i < CurrentFunctionKeyConfigs.Count; i++)
            {
                // When the default for this key is itself custom, the deleted command is replaced
                // with a None command rather than the default. The same replacement is made in the
                // originals, so the deletion does not show up as an unsaved edit.
                if (results[i].SelectedFunctionCommand.IsCustom)
                {
                    var emptyFunctionCommand = new FunctionCommand(Kernel.Enumeration.SupportedDefaultFunctionCommandType.None);
                    CurrentFunctionKeyConfigs[i].ReplaceFunctionCommand(deleteFunctionCommand, emptyFunctionCommand);
                    OriginalFunctionKeyConfigs[i].ReplaceFunctionCommand(deleteFunctionCommand, emptyFunctionCommand);
                }
                else
                {
                    CurrentFunctionKeyConfigs[i].ReplaceFunctionCommand(deleteFunctionCommand, results[i].SelectedFunctionCommand);
                    OriginalFunctionKeyConfigs[i].ReplaceFunctionCommand(deleteFunctionCommand, results[i].SelectedFunctionCommand);
                }
            }

            if (SaveRemoteConfigList(CurrentFunctionKeyConfigs) == 0)
            {
                return true;
            }
            else
            {
                _logger.Error("an internal process error occured when trying to update config list to server");
                return false;
            }
        }

        public void UpdateFunctionKeyConfigs()
        {
            // Nothing is committed unless the remote save succeeds. On success, each view model
            // commits its pending command and a fresh snapshot is taken, so
            // IsFunctionKeyConfigsChanged becomes false.
            if (SaveRemoteConfigList(CurrentFunctionKeyConfigs) == 0)
            {
                _configMgr.SaveLocalFuncCmdList(FunctionCommandCandidates);
                CurrentFunctionKeyConfigs.ForEach(x => x.UpdateFunctionCommand.Execute(null));
                // Assigning through the property raises IsFunctionKeyConfigsChanged after the new
                // snapshot is in place.
                OriginalFunctionKeyConfigs = CurrentFunctionKeyConfigs.Select(x => x.DeepClone()).ToList();
            }
            else
            {
                _logger.Error("an internal process error occured when trying to save config and functioncommand");
                ShowDialog(Kernel.Enumeration.DialogMessageType.InternalProcessError);
            }
        }

        private void AddCustomDefaultFunctionCommandsAccordingToKeyConfig(List<FunctionKeyConfig> functionKeys)
        {
            if (null == functionKeys)
            {
                return;
            }
            // If keys F1 and F3 both use custom command X, X appears twice here, but the Contains
            // check adds it to the candidates only once.
            var results = functionKeys.Where(x => x.SelectedFunctionCommand.IsCustom)
                                      .Select(x => x.SelectedFunctionCommand)
                                      .ToList();
            foreach (var result in results)
            {
                if (!FunctionCommandCandidates.Contains(result))
                {
                    FunctionCommandCandidates.Add(result);
                }
            }
        }

        private void SetupCommand()
        {
            SaveFunctionKeyConfigs = new RelayCommand(SaveConfigAndFunctionCommand);
            ResetFunctionCommand   = new RelayCommand(ResetConfigAndFunctionCommand);
            AbortEditing           = new RelayCommand(AbortEditConfigAndFunctionCommand);
            ClearCustomFunctionCommand = new RelayCommand(ClearCustomFunctionCommandInConfigAndFunctionCommandList);
        }

        private void RefreshFunctionKeyConfigs()
        {
            var functionKeyConfigViewModels = new List<FunctionKeyConfigViewModel>();
            // A null config list yields an empty view-model list rather than null, so the code
            // that follows can still enumerate it.
            _functionKeyConfigData?.ForEach(config => functionKeyConfigViewModels.Add(new FunctionKeyConfigViewModel(config)));
            // Current must be set before Original: the Current setter picks the selection and
            // raises the change flag, and the Original setter raises it again against the matching
            // snapshot.
            CurrentFunctionKeyConfigs = null == functionKeyConfigViewModels || functionKeyConfigViewModels.Count == 0 ?
                                        new List<FunctionKeyConfigViewModel>() : functionKeyConfigViewModels;
            OriginalFunctionKeyConfigs = CurrentFunctionKeyConfigs.Select(x => x.DeepClone()).ToList();
        }

        private void SaveConfigAndFunctionCommand()
        {
            _logger.Info("Save config and functioncommand");
            // A failure to record the user's choice is logged and does not block the actual save
            // below.
            try
            {
                SaveToDatabase();
            }
            catch (Exception e)
            {
                _logger.Warn("Cannot save UserSetFnKey into database: ", e.ToString());
            }
            UpdateFunctionKeyConfigs();
        }

        private void SaveToDatabase()
        {
            for (var index = 0; index < CurrentFunctionKeyConfigs.Count; index++)
            {
                // Only keys whose command was edited are recorded. A custom command is recorded by
                // its Type, and a built-in command by its Name.
                if (CurrentFunctionKeyConfigs[index].IsFunctionCommandChanged)
                {
                    if (CurrentFunctionKeyConfigs[index].SelectedFunctionCommand.IsCustom)
                    {
                        _dataCollector.UserDataSetFnKey(CurrentFunctionKeyConfigs[index].Key, 
                                                        CurrentFunctionKeyConfigs[index].SelectedFunctionCommand.Type.ToString());
                    }
                    else
                    {
                        _dataCollector.UserDataSetFnKey(CurrentFunctionKeyConfigs[index].Key, 
                                                        CurrentFunctionKeyConfigs[index].SelectedFunctionCommand.Name);
                    }
                }
            }
        }

        private void ResetConfigAndFunctionCommand()
        {
            _logger.Info("Reset config and functioncommand");
            ResetConfigAndFunctionCommandToDefault();
        }

        private void AbortEditConfigAndFunctionCommand()
        {
            _logger.Info("Abort edit config and function");
            // Each key view model reverts its own pending command; the snapshot and the stored
            // configs are left untouched.
            CurrentFunctionKeyConfigs.ForEach(x => x.ResetFunctionCommand.Execute(null));
        }

        private void ClearCustomFunctionCommandInConfigAndFunctionCommandList()
        {
            _logger.Info("Clear custom functioncommand in config and functioncommand list");
            ClearCustomFunctionCommandOnly();
        }

        private void ResetConfigAndFunctionCommandToDefault()
        {
            _logger.Info("Reset config and functioncommand to default");
            // Custom candidates are removed once the reset succeeded. Custom commands that the
            // reset config still references are added back afterwards.
            if (_configMgr.ResetConfigAndFuncCmdList() == 0)
            {
                DeleteCustomFunctionCommands();
                _functionKeyConfigData = _configMgr.GetConfigList();
                AddCustomDefaultFunctionCommandsAccordingToKeyConfig(_functionKeyConfigData);
                RefreshFunctionKeyConfigs();
                SyncLocalFunctionCommandAndRemoteConfigList();
                _logger.Info("Configs and functioncommands are reset");
            }
            else
            {
                ShowDialog(Kernel.Enumeration.DialogMessageType.InternalProcessError);
                _logger.Error("an internal process error occured when trying to reset config and functioncommand");
            }
        }

        /// <summary>
        /// Unlike a full reset, built-in commands the user chose are kept; only keys holding a
        /// custom or null command fall back to the default for that key.
        /// </summary>
        private void ClearCustomFunctionCommandOnly()
        {
            _logger.Info("Clear custom functioncommand only");
            if (_configMgr.ResetConfigAndFuncCmdList() == 0)
            {
                var defaultConfigs = _configMgr.GetConfigList();
                DeleteCustomFunctionCommands();
                AddCustomDefaultFunctionCommandsAccordingToKeyConfig(defaultConfigs);
                // Uses positional matching, so defaultConfigs must have at least as many entries
                // as CurrentFunctionKeyConfigs.
                DeleteCustomConfig(defaultConfigs);
                SyncLocalFunctionCommandAndRemoteConfigList();
                _logger.Info("Custom functioncommands has been cleared");
                // This saves again through UpdateFunctionKeyConfigs, which commits the replaced
                // commands in each view model and takes a new snapshot.
                SaveConfigAndFunctionCommand();
            }
            else
            {
                ShowDialog(Kernel.Enumeration.DialogMessageType.InternalProcessError);
                _logger.Error("an internal process error occured when trying to clear custom functioncommand only");
            }
        }

        private void SyncLocalFunctionCommandAndRemoteConfigList()
        {
            // The remote save goes first; the local command list is written only if it returns 0,
            // so a remote failure leaves the local list as it was.
            if (SaveRemoteConfigList(CurrentFunctionKeyConfigs) == 0)
            {
                _configMgr.SaveLocalFuncCmdList(FunctionCommandCandidates);
            }
            else
            {
                _logger.Error("an internal process error occured when trying to sync local and remote");
                ShowDialog(Kernel.Enumeration.DialogMessageType.InternalProcessError);
            }
        }

        private void ShowDialog(Kernel.Enumeration.DialogMessageType result)
        {
            var message = _dialogService.CreateDialogMessage(result);
            _dialogService.ShowMessage(message);
        }

        private void DeleteCustomFunctionCommands()
        {
            // Iterates over a copy, because removing items from the ObservableCollection while
            // enumerating it directly would throw.
            foreach (var item in FunctionCommandCandidates.ToList())
            {
                if (item.IsCustom)
                {
                    FunctionCommandCandidates.Remove(item);
                }
            }
        }

        private void DeleteCustomConfig(List<FunctionKeyConfig> defaultConfigs)
        {
            for (var index = 0; index < CurrentFunctionKeyConfigs.Count; index++)
            {
                if (null == CurrentFunctionKeyConfigs[index].SelectedFunctionCommand ||
                    CurrentFunctionKeyConfigs[index].SelectedFunctionCommand.IsCustom)
                {
                    CurrentFunctionKeyConfigs[index].SelectedFunctionCommand = defaultConfigs[index].SelectedFunctionCommand;
                }
            }
        }

        /// <summary>
        /// Any exception is turned into -1, so callers only have to check for 0 as success.
        /// </summary>
        private int SaveRemoteConfigList(IList<FunctionKeyConfigViewModel> configViewModels)
        {
            try
            {
                _logger.Trace("Save function key config of service");
                var configs = ConvertViewModelsToActiveFunctionKeyConfigs(configViewModels);
                return _configMgr.SaveRemoteConfigList(configs);
            }
            catch (Exception e)
            {
                _logger.Error($"Cannot save function key config of service: {e}");
                return -1;
            }
        }

        /// <summary>
        /// Inactive keys are dropped, so the remote list and the IsExistfnF count cover only active
        /// keys.
        /// </summary>
        private List<FunctionKeyConfig> ConvertViewModelsToActiveFunctionKeyConfigs(IList<FunctionKeyConfigViewModel> configViewModels)
        {
            IList<FunctionKeyConfig> configs = GetFunctionConfig(configViewModels);
            var results = new List<FunctionKeyConfig>();
            results.AddRange(configs.Where(x => x.IsKeyConfigActive));
            return results;
        }


        private IList<FunctionKeyConfig> GetFunctionConfig(IEnumerable<FunctionKeyConfigViewModel> configViewModels)
        {
            var configs = configViewModels.Select(x => x.FunctionKeyConfig);
            // Select never returns null, so this always returns a list, and the list is empty for
            // empty input.
            return null == configs ? null : configs.ToList();
        }
    }
}

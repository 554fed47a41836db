/*
 * Holds the list of FunctionCommand entries loaded from the config manager and lets the UI add or
 * delete entries through two relay commands. Every successful add and every delete writes the
 * whole list back with SaveLocalFuncCmdList. Adding an entry equal to one already in the list is
 * refused and shown to the user as a dialog message instead.
 */
using DalneLia.UI.Interface;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models;
using ExpertWidget.Models.ConfigManager.Interfaces;
using ExpertWidget.Models.DialogService;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NLog;
using System.Collections.ObjectModel;

namespace ExpertWidget.ViewModels
{
    public class FunctionCommandsViewModel : ObservableRecipient
    {
        private readonly IDialogService _dialogService;
        private readonly IConfigManager<FunctionKeyConfig> _configManager;
        private readonly IDispatcherService _dispatcher;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public FunctionCommandsViewModel(IConfigManager<FunctionKeyConfig> configManager, IDispatcherService dispatcher, IDialogService dialogService, IMessenger messenger) : base(messenger)
        {
            _dialogService = dialogService;
            _configManager = configManager;
            _dispatcher = dispatcher;
            AddFunctionCommand = new RelayCommand<FunctionCommand>(AddCommandIntoCollection);
            DeleteFunctionCommand = new RelayCommand<FunctionCommand>(RemoveCommandFromCollection);
            FunctionCommands = new ObservableCollection<FunctionCommand>();
        }

        public ObservableCollection<FunctionCommand>? FunctionCommands { get; private set; }

        public RelayCommand<FunctionCommand> AddFunctionCommand { get; private set; }

        public RelayCommand<FunctionCommand> DeleteFunctionCommand { get; private set; }

        /// <summary>
        /// The list is read on the calling thread, but the collection is replaced and announced on
        /// the dispatcher; a null list from the config manager becomes an empty collection.
        /// </summary>
        public void Initialize()
        {
            var cmdList = _configManager.GetFuncCmdList();
            _dispatcher.Dispatch(() =>
            {
                FunctionCommands = cmdList == null ? new ObservableCollection<FunctionCommand>() : new ObservableCollection<FunctionCommand>(cmdList);
                OnPropertyChanged(nameof(FunctionCommands));
            });
        }

        private void AddCommandIntoCollection(FunctionCommand command)
        {
            _logger.Info("Add command to collection");
            // Duplicates are found with FunctionCommand's own equality, and nothing is saved when
            // one is found.
            if (FunctionCommands.Contains(command))
            {
                ShowDialog(DialogMessageType.FunctionCommandAlreadyExists);
                return;
            }

            FunctionCommands.Add(command);
            OnPropertyChanged(nameof(FunctionCommands));
            _configManager.SaveLocalFuncCmdList(FunctionCommands);
        }

        private void RemoveCommandFromCollection(FunctionCommand command)
        {
            _logger.Info("Remove command from collection");
            // The list is saved even when the command wasn't in it and Remove changed nothing.
            FunctionCommands.Remove(command);
            OnPropertyChanged(nameof(FunctionCommands));
            _configManager.SaveLocalFuncCmdList(FunctionCommands);
        }

        private void ShowDialog(DialogMessageType result)
        {
            var msg = _dialogService.CreateDialogMessage(result);
            // The dialog text is logged at Error level before it is shown.
            _logger.Error(msg.ContentText1);
            _dialogService.ShowMessage(msg);
        }
    }
}

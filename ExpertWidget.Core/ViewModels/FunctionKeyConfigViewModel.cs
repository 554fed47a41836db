/*
 * Tracks one function key's assigned FunctionCommand against an original value, so the UI can tell
 * whether the key was edited and can either commit or undo the edit. Each change to the current or
 * original command raises IsFunctionCommandChanged and sends this view model through the messenger
 * under FunctionKeySelectionViewModel.ConfigChangedToken. ReplaceFunctionCommand swaps one command
 * for another while keeping a pending edit, and DeepClone copies the config and original command
 * through a JSON round trip.
 */
using ExpertWidget.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using NLog;
using System.Collections.Generic;

namespace ExpertWidget.ViewModels
{
    public class FunctionKeyConfigViewModel : ObservableRecipient
    {
        private FunctionCommand? _originalFunctionCommand;
        private FunctionKeyConfig _functionKeyConfig;
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passes no messenger, so the base class's default messenger receives the change messages.
        /// </summary>
        public FunctionKeyConfigViewModel(FunctionKeyConfig functionKeyConfig)
        {
            FunctionKeyConfig = functionKeyConfig;
            SetupCommand();
        }

        public FunctionKeyConfigViewModel(int key, IMessenger messenger) : base(messenger)
        {
            FunctionKeyConfig = new FunctionKeyConfig(key);
            SetupCommand();
        }

        public RelayCommand UpdateFunctionCommand { get; private set; }

        public RelayCommand ResetFunctionCommand { get; private set; }

        public FunctionKeyConfig FunctionKeyConfig
        {
            get => _functionKeyConfig;
            internal set
            {
                _functionKeyConfig = value;
                // The original is captured only while it is still null; later assignments of a
                // config keep the existing original.
                _originalFunctionCommand ??= _functionKeyConfig.SelectedFunctionCommand;
            }
        }

        public FunctionCommand? SelectedFunctionCommand
        {
            get => FunctionKeyConfig.SelectedFunctionCommand;
            set
            {
                // The value is stored in the wrapped config object, not in this view model.
                FunctionKeyConfig.SelectedFunctionCommand = value;
                OnPropertyChanged(nameof(SelectedFunctionCommand));
                OnPropertyChanged(nameof(SelectedFunctionCommandName));
                FunctionCommandChangeAndSendMessage();
            }
        }

        public string? SelectedFunctionCommandName
        {
            get => SelectedFunctionCommand?.Name;
        }

        public bool IsFunctionCommandChanged
        {
            // Uses the static object.Equals, so two nulls count as unchanged and a null on one
            // side counts as changed.
            get => !Equals(SelectedFunctionCommand, OriginalSelectedFunctionCommand);
        }

        public int Key
        {
            get => FunctionKeyConfig.Key;
        }

        internal FunctionCommand? OriginalSelectedFunctionCommand
        {
            get => _originalFunctionCommand;
            set
            {
                _originalFunctionCommand = value;
                FunctionCommandChangeAndSendMessage();
            }
        }

        public FunctionKeyConfigViewModel DeepClone()
        {
            // MemberwiseClone copies the original-command field and the messenger reference, so
            // the assignment below doesn't recapture the original; it is replaced explicitly
            // afterward. Setting it on the clone sends a change message for the clone.
            FunctionKeyConfigViewModel? clone = MemberwiseClone() as FunctionKeyConfigViewModel;
            string serializedJson = JsonConvert.SerializeObject(FunctionKeyConfig);
            _logger.Trace("Serialized FunctionKeyConfig: " + serializedJson);
            clone.FunctionKeyConfig = JsonConvert.DeserializeObject<FunctionKeyConfig>(serializedJson);

            string serializedCommand = JsonConvert.SerializeObject(OriginalSelectedFunctionCommand);
            _logger.Trace("Serialized OriginalFunctionCommand: " + serializedCommand);
            clone.OriginalSelectedFunctionCommand = JsonConvert.DeserializeObject<FunctionCommand>(serializedCommand);
            return clone;
        }

        public override bool Equals(object? obj)
        {
            // Only the current command is compared; Key and the original command are ignored, so
            // view models for two different keys with the same command are equal.
            return obj is FunctionKeyConfigViewModel functionKeyConfigViewModel &&
                       EqualityComparer<FunctionCommand?>.Default.Equals(SelectedFunctionCommand, functionKeyConfigViewModel.SelectedFunctionCommand);
        }

        public void ReplaceFunctionCommand(FunctionCommand? fromFunctionCommand, FunctionCommand? toFunctionCommand)
        {
            // When the key is unchanged, both sides become the new command. When an edit is
            // pending, only the side matching the old command is replaced, checking the current
            // command first. For example, with original A and current B, replacing B by C gives
            // current C and original A, while replacing A by C gives original C and current B.
            if (Equals(SelectedFunctionCommand, fromFunctionCommand) || Equals(OriginalSelectedFunctionCommand, fromFunctionCommand))
            {
                if (IsFunctionCommandChanged)
                {
                    SetCustomFunctionCommandToDefaultFunctionCommand(fromFunctionCommand, toFunctionCommand);
                }
                else
                {
                    SelectedFunctionCommand = toFunctionCommand;
                    OriginalSelectedFunctionCommand = toFunctionCommand;
                }
            }
        }

        private void SetupCommand()
        {
            ResetFunctionCommand = new RelayCommand(ResetCurrentFunctionCommandToOriginal);
            UpdateFunctionCommand = new RelayCommand(UpdateOriginalFunctionCommandToCurrent);
        }

        private void UpdateOriginalFunctionCommandToCurrent()
        {
            _logger.Info("Update original to current status");
            OriginalSelectedFunctionCommand = SelectedFunctionCommand;
        }

        private void ResetCurrentFunctionCommandToOriginal()
        {
            _logger.Info("Reset current to original status");
            // Restoring the original raises IsFunctionCommandChanged, which becomes false, and
            // sends a change message.
            SelectedFunctionCommand = OriginalSelectedFunctionCommand;
        }

        private void FunctionCommandChangeAndSendMessage()
        {
            OnPropertyChanged(nameof(IsFunctionCommandChanged));
            _logger.Info("Send Message: " + FunctionKeySelectionViewModel.ConfigChangedToken);
            Messenger.Send<FunctionKeyConfigViewModel, string>(this, FunctionKeySelectionViewModel.ConfigChangedToken);
        }

        private void SetCustomFunctionCommandToDefaultFunctionCommand(FunctionCommand? fromFunctionCommand, FunctionCommand? toFunctionCommand)
        {
            if (Equals(SelectedFunctionCommand, fromFunctionCommand))
            {
                SelectedFunctionCommand = toFunctionCommand;
            }
            else
            {
                OriginalSelectedFunctionCommand = toFunctionCommand;
            }
        }
    }
}

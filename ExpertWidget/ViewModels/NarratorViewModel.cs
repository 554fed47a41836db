/*
 * Builds the spoken text lists used for screen-reader narration of the hotkey and command lists,
 * and raises PropertyChanged so bindings that index into them refresh. Event handlers drive the
 * rebuilds: hotkey text is rebuilt on function-key selection changes, command text when the
 * command collection changes, and both on a language change reported by the about view model or
 * when startup checking ends. Localized strings come from the language service, with raw names
 * used whenever a lookup returns empty. FuncCmdListView binds row names by index into
 * FuncCmdNarrationContents, so that list's order must match FunctionCommands.
 */
using DalneLia.UI.Interface;
using ExpertWidget.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ExpertWidget.ViewModels
{
    public class NarratorViewModel : ObservableRecipient
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private readonly FunctionKeySelectionViewModel _fnKeySelectionVM;
        private readonly FunctionCommandsViewModel _functionCommandVM;

        /// <summary>
        /// Holds one entry per index from 0 up to the active-config count, taken in
        /// CurrentFunctionKeyConfigs order; only the first entry carries the localized HotKeys
        /// heading.
        /// </summary>
        public List<string> FuncKeyNarrationContents { get; } = new List<string>();
        public List<string> FuncCmdNarrationContents { get; } = new List<string>();
        /// <summary>
        /// Holds six entries after every setup: positional phrases, padded with empty strings when
        /// fewer than six keys are visible.
        /// </summary>
        public List<string> FuncKeyHelpTextNarrator { get; } = new List<string>();
        public RelayCommand RefreshFuncCmdNarrationContentList { get; private set; }

        private readonly AboutAppViewModel _aboutAppVM;
        private readonly ILanguageService _languageController;
        private readonly StartupViewModel _startupViewModel;

        public NarratorViewModel(FunctionKeySelectionViewModel functionKeySelectionViewModel,
                                 FunctionCommandsViewModel functionCommandViewModel,
                                 AboutAppViewModel aboutAppVM,
                                 StartupViewModel startupViewModel,
                                 ILanguageService languageController)
        {
            _fnKeySelectionVM = functionKeySelectionViewModel;
            _functionCommandVM = functionCommandViewModel;
            _aboutAppVM = aboutAppVM;
            _languageController = languageController;
            _startupViewModel = startupViewModel;

            // Each source raises PropertyChanged for many properties; the handlers below react
            // only to specific names.
            _fnKeySelectionVM.PropertyChanged += UpdateFuncKeyNarrationContent;
            _functionCommandVM.PropertyChanged += UpdateFuncCmdNarrationContent;
            _aboutAppVM.PropertyChanged += UpdateAllNarrationContent;
            _startupViewModel.PropertyChanged += InitializeNarrationContent;
        }

        private void SetupFnKeyNarrationContent()
        {
            try
            {
                // Both lists are cleared first so repeated events rebuild rather than append.
                FuncKeyNarrationContents.Clear();
                FuncKeyHelpTextNarrator.Clear();
                // Counts only configs with IsKeyConfigActive set: with 6 configs and 5 active,
                // five entries are built and the five-item phrases are used.
                int visibleCount = GetVisibleFunctionKeyConfigCount();
                SetNarratorContent(visibleCount);

                for (int i = 0; i < visibleCount; i++)
                {
                    string content = string.Empty;
                    if (i == 0)
                    {
                        // Entry 0 reads as "<HotKeys text>, F1 - <command text>"; later entries
                        // omit the heading.
                        content += _languageController.GetCurrentLanguageString("HotKeys") + ", ";
                    }
                    content += _fnKeySelectionVM.CurrentFunctionKeyConfigs[i].FunctionKeyConfig.KeySymbol + " - ";
                    string funcCmdName = _fnKeySelectionVM.CurrentFunctionKeyConfigs[i].SelectedFunctionCommandName;
                    string funcCmdLocalization = _languageController.GetCurrentLanguageString(funcCmdName);
                    // The raw command name is used when the language service returns null or empty
                    // for it.
                    string displayString = string.IsNullOrEmpty(funcCmdLocalization) ?
                                          content + funcCmdName : content + funcCmdLocalization;
                    FuncKeyNarrationContents.Add(displayString);
                }
                OnPropertyChanged(nameof(FuncKeyNarrationContents));
            }
            catch (Exception exp)
            {
                // On any exception the lists stay as built so far and the FuncKeyNarrationContents
                // notification is skipped; FuncKeyHelpTextNarrator was already announced by
                // SetNarratorContent.
                _logger.Warn(exp, "Cannot setup narration content for function key: " + exp.ToString());
            }
        }
        /// <summary>
        /// Any count other than 5 or 6, including 0, falls to the four-item phrases.
        /// </summary>
        private void SetNarratorContent(int visibleCount)
        {
            if (visibleCount == 5)
            {
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFirstOfFiveItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheSecondOfFiveItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheThirdOfFiveItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFourthOfFiveItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFifthOfFiveItems"));
                // Padding keeps the list at six entries for five visible keys; the else branch
                // pads four to six.
                FuncKeyHelpTextNarrator.Add("");
            }
            else if (visibleCount == 6)
            {
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFirstOfSixItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheSecondOfSixItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheThirdOfSixItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFourthOfSixItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFifthOfSixItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheSixthOfSixItems"));
            }
            else
            {
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFirstOfFourItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheSecondOfFourItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheThirdOfFourItems"));
                FuncKeyHelpTextNarrator.Add(_languageController.GetCurrentLanguageString("TheFourthOfFourItems"));
                FuncKeyHelpTextNarrator.Add("");
                FuncKeyHelpTextNarrator.Add("");
            }
            OnPropertyChanged(nameof(FuncKeyHelpTextNarrator));
        }
        private int GetVisibleFunctionKeyConfigCount()
        {
            return _fnKeySelectionVM.CurrentFunctionKeyConfigs
                .Count(x => x.FunctionKeyConfig.IsKeyConfigActive);
        }

        /// <summary>
        /// Unlike the hotkey setup, this method has no try/catch.
        /// </summary>
        private void SetupFuncCmdNarrationContents()
        {
            FuncCmdNarrationContents.Clear();
            // Iterates a separate list built from the view model's collection, so later changes to
            // that collection do not affect this loop.
            var funcCmdList = new List<FunctionCommand>(_functionCommandVM.FunctionCommands);
            foreach (var item in funcCmdList)
            {
                string content = string.Empty;
                // Only position 0 gets the heading, e.g. "<CommandSetting text>, <List text>,
                // <name>, Radio Button".
                if (funcCmdList.IndexOf(item) == 0)
                {
                    string commandSettingLocalization = _languageController.GetCurrentLanguageString("CommandSetting");
                    string listLocalization = _languageController.GetCurrentLanguageString("List");
                    string combinedString = commandSettingLocalization + ", " + listLocalization + ", ";
                    content += combinedString;
                }
                string funcCmdName = item.Name;
                string localizedName;
                // Custom commands keep their own name; built-in ones use the name as the
                // localization key.
                if (item.IsCustom)
                {
                    localizedName = funcCmdName;
                }
                else
                {
                    string funcCmdLocalization = _languageController.GetCurrentLanguageString(funcCmdName);
                    localizedName = string.IsNullOrEmpty(funcCmdLocalization) ? funcCmdName : funcCmdLocalization;
                }
                content += localizedName;
                // The role suffix is appended as fixed text and is not looked up through the
                // language service.
                content += ", Radio Button";
                FuncCmdNarrationContents.Add(content);
            }
            OnPropertyChanged(nameof(FuncCmdNarrationContents));
        }
        private void UpdateNarrationContent(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsFunctionKeyConfigsChanged":
                case "SelectedFunctionKeyConfig":
                case "SelectedLanguageItem":
                    SetupFnKeyNarrationContent();
                    SetupFuncCmdNarrationContents();
                    break;
            }
        }
        private void UpdateFuncCmdNarrationContent(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only a FunctionCommands change rebuilds this list; FuncCmdListView reads entries
                // by that collection's index.
                case "FunctionCommands":
                    SetupFuncCmdNarrationContents();
                    break;
            }
        }
        private void UpdateFuncKeyNarrationContent(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Selection or config changes rebuild only the hotkey text; command text is left
                // unchanged.
                case "SelectedFunctionKeyConfig":
                case "IsFunctionKeyConfigsChanged":
                    SetupFnKeyNarrationContent();
                    break;
            }
        }
        private void UpdateAllNarrationContent(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A language switch rebuilds both lists so all narration uses the new language.
                case "SelectedLanguageItem":
                    SetupFnKeyNarrationContent();
                    SetupFuncCmdNarrationContents();
                    break;
            }
        }
        private void InitializeNarrationContent(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Content is first built when IsChecking turns false; the change to true is
                // ignored.
                case nameof(_startupViewModel.IsChecking):
                    if (!_startupViewModel.IsChecking)
                    {
                        _logger.Info("Initialize narration content.");
                        SetupFnKeyNarrationContent();
                        SetupFuncCmdNarrationContents();
                    }
                    break;
            }
        }
    }
}

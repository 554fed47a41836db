/*
 * Lets the user build one FunctionCommand from a file or folder path, a URL, or an installed
 * application, and reports whether the current choice is usable. SelectedType picks which of the
 * three sources CustomFunctionCommand reads, and setting any source value also switches
 * SelectedType to that source. Installed apps are loaded on a background thread and pushed into
 * ApplicationCandidate one at a time through the dispatcher. AppSearchResult is a filtered copy of
 * ApplicationCandidate that is rebuilt whenever the search text or the candidate list changes.
 */
using DalneLia.CCSystem.Validator;
using DalneLia.UI.Interface;
using ExpertWidget.Kernel.Enumeration;
using ExpertWidget.Models;
using ExpertWidget.Models.ShellFolder;
using ExpertWidget.Models.ShellFolder.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using static ExpertWidget.Kernel.Enumeration.CustomFunctionCommandOption;

namespace ExpertWidget.ViewModels
{
    public class CustomFunctionCommandViewModel : ObservableObject
    {
        private readonly IShellAppObjMgr _shellAppObjMgr;
        private readonly IDispatcherService _dispatcherController;
        private readonly IShellAppObjFactory _shellAppObjFactory;
        private string? _selectedPath;
        private string? _selectedUrl;
        private string? _searchText;
        private ShellAppObj? _selectedApplication;
        private bool _isRefreshing;
        private CustomFunctionCommandOption _selectedType;

        /// <summary>
        /// Schemes accepted for a URL command: http, https, ftp and mailto; anything else makes
        /// IsInvalidUrlSelected true while in URL mode.
        /// </summary>
        private readonly List<string> _supportedUriSchemes = new()
        {
            Uri.UriSchemeHttp,
            Uri.UriSchemeHttps,
            Uri.UriSchemeFtp,
            Uri.UriSchemeMailto
        };

        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public CustomFunctionCommandViewModel(IShellAppObjMgr shellAppObjMgr,
                                              IDispatcherService dispatcher,
                                              IShellAppObjFactory shellAppObjFactory)
        {
            _shellAppObjFactory = shellAppObjFactory;
            _dispatcherController = dispatcher;
            _shellAppObjMgr = shellAppObjMgr;
            // Path is the starting mode, so IsSelectionValid begins by checking SelectedPath.
            SelectedType = Path;
            SetupCommand();
            // Starts loading installed apps at once; commands must be set up first because
            // RefreshAppList is also what the refresh command runs.
            RefreshAppList();
        }

        public ObservableCollection<ShellAppObj> ApplicationCandidate { get; } = new ObservableCollection<ShellAppObj>();

        /// <summary>
        /// The setter replaces the whole collection when filtering, so bindings follow it through
        /// the property change raised in SetFilterOfAppSearchResult rather than through collection
        /// events.
        /// </summary>
        public ObservableCollection<ShellAppObj>? AppSearchResult { get; private set; } = new ObservableCollection<ShellAppObj>();

        /// <summary>
        /// Builds a fresh command on each read from the source chosen by SelectedType, or returns
        /// null when that source yields nothing. The getter also raises IsInvalidUrlSelected so the
        /// UI's URL error state refreshes whenever the result is requested.
        /// </summary>
        public FunctionCommand? CustomFunctionCommand
        {
            get
            {
                FunctionCommand? func = null;
                _logger.Info(SelectedType);
                switch (SelectedType)
                {
                    case Path:
                        func = GetFolderOrFileFunctionCommand();
                        break;

                    case Url:
                        func = GetUrlFunctionCommand();
                        break;

                    case Application:
                        func = GetApplicationFunctionCommand();
                        break;
                }
                OnPropertyChanged(nameof(IsInvalidUrlSelected));
                return func;
            }
        }

        public CustomFunctionCommandOption SelectedType
        {
            get => _selectedType;
            set
            {
                _logger.Trace(_selectedType.ToString());
                SetProperty(ref _selectedType, value);
                OnPropertyChanged(nameof(CheckedAsFolder));
                OnPropertyChanged(nameof(CheckedAsUrl));
                OnPropertyChanged(nameof(CheckedAsApp));
                OnPropertyChanged(nameof(IsSelectionValid));
            }
        }

        /// <summary>
        /// CheckedAsFolder, CheckedAsUrl and CheckedAsApp act as a radio group: setting one to true
        /// switches the mode, and setting one to false is ignored, because the mode changes only
        /// when another option is chosen.
        /// </summary>
        public bool CheckedAsFolder
        {
            get => SelectedType == Path;
            set
            {
                if (value)
                {
                    SelectedType = Path;
                }
            }
        }

        public bool CheckedAsUrl
        {
            get => SelectedType == Url;
            set
            {
                if (value)
                {
                    SelectedType = Url;
                }
            }
        }

        public bool CheckedAsApp
        {
            get => SelectedType == Application;
            set
            {
                if (value)
                {
                    SelectedType = Application;
                }
            }
        }

        public ShellAppObj? SelectedApplication
        {
            get => _selectedApplication;
            set
            {
                // Picking an application switches the mode to Application first, so
                // IsSelectionValid then tests the new selection.
                SelectedType = Application;
                SetProperty(ref _selectedApplication, value);
                OnPropertyChanged(nameof(IsSelectionValid));
            }
        }

        public string SelectedPath
        {
            get => _selectedPath;
            set
            {
                SelectedType = Path;
                SetProperty(ref _selectedPath, value);
                OnPropertyChanged(nameof(IsSelectionValid));
            }
        }

        public string SelectedUrl
        {
            get => _selectedUrl;
            set
            {
                // The field is written directly, so no change is raised for SelectedUrl itself;
                // the SelectedType assignment and the IsSelectionValid call after it carry the
                // notifications.
                _selectedUrl = value;
                SelectedType = Url;
                OnPropertyChanged(nameof(IsSelectionValid));
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // No change is raised for SearchText itself; only the filtered list and the states
                // that depend on it are refreshed.
                _searchText = value;
                SetFilterOfAppSearchResult();
                OnPropertyChanged(nameof(IsAppSearchResultEmpty));
                OnPropertyChanged(nameof(IsSelectionValid));
            }
        }

        public bool IsInvalidUrlSelected
        {
            get
            {
                // Only reports an error in URL mode, so a bad URL left over from before doesn't
                // flag an error while Path or Application is chosen.
                return SelectedType == Url && !UriValidater.IsSupportedScheme(SelectedUrl, _supportedUriSchemes);
            }
        }

        public bool IsSelectionValid
        {
            get
            {
                // Any mode other than Application or Url falls through to the path check.
                if (SelectedType == Application)
                {
                    return SelectedApplication != null;
                }
                else if (SelectedType == Url)
                {
                    return !string.IsNullOrEmpty(SelectedUrl);
                }
                else
                {
                    return !string.IsNullOrEmpty(SelectedPath);
                }
            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                SetProperty(ref _isRefreshing, value);
                OnPropertyChanged(nameof(IsAppSearchResultEmpty));
            }
        }

        public bool IsAppSearchResultEmpty
        {
            // Reported as false while a refresh runs, so the empty-result state isn't shown while
            // apps are still arriving.
            get => !IsRefreshing && AppSearchResult.Count == 0;
        }

        public RelayCommand RefreshApplicationList { get; private set; }

        public RelayCommand<string> AddApplicationIntoCandidate { get; private set; }

        private void SetupCommand()
        {
            RefreshApplicationList = new RelayCommand(RefreshAppList);
            AddApplicationIntoCandidate = new RelayCommand<string>(AddApplicationIntoList);
        }

        private void RefreshAppList()
        {
            _logger.Info("Refresh app list");
            // Skips a new refresh while one is still running. IsRefreshing is set before the
            // worker starts, so a second quick call cannot start another thread.
            if (!IsRefreshing)
            {
                IsRefreshing = true;
                Thread refreshAppListThread = new(InitializeAppList)
                {
                    IsBackground = true
                };
                refreshAppListThread.Start();

                // Logged once the worker has started; the list itself fills later as
                // InitializeAppList dispatches each app.
                _logger.Info("AppList refreshed");
            }
        }

        private void AddApplicationIntoList(string absoluteFilePath)
        {
            _logger.Trace(absoluteFilePath);
            // The new entry is added to the full list and the filter is rerun, so it shows in the
            // results only if it matches the current search text.
            ShellAppObj newObj = _shellAppObjFactory.CreateShellAppObj(absoluteFilePath);
            ApplicationCandidate.Add(newObj);
            SetFilterOfAppSearchResult();
            // Selecting the new entry also switches the mode to Application.
            SelectedApplication = newObj;
        }

        /// <summary>
        /// Runs on the worker thread; every change to the bound collections and to IsRefreshing
        /// goes through the dispatcher. Clearing uses whichever AppSearchResult instance is current
        /// when the dispatched action runs.
        /// </summary>
        private void InitializeAppList()
        {
            _dispatcherController.Dispatch(() =>
            {
                ApplicationCandidate.Clear();
                AppSearchResult.Clear();
                IsRefreshing = true;
            });

            // Each app is dispatched on its own, so the list grows step by step in the UI, and
            // each one is filtered against the SearchText current at that moment.
            foreach (ShellAppObj app in _shellAppObjMgr.GetInstallApps())
            {
                _dispatcherController.Dispatch(() =>
                {
                    ApplicationCandidate.Add(app);
                    if (string.IsNullOrEmpty(SearchText) || DoesAppMatchesSearchText(app))
                    {
                        AppSearchResult.Add(app);
                    }
                });
            }

            _dispatcherController.Dispatch(() =>
            {
                // Clearing the flag raises IsAppSearchResultEmpty, so an empty result can be shown
                // once loading ends.
                IsRefreshing = false;
            });
        }

        private FunctionCommand? GetUrlFunctionCommand()
        {
            if (IsInvalidUrlSelected)
            {
                return null;
            }
            else
            {
                // The URL serves as both the name and the target of the command.
                return new FunctionCommand(FunctionCommandType.Url, SelectedUrl, SelectedUrl, null);
            }
        }

        private FunctionCommand? GetFolderOrFileFunctionCommand()
        {
            FunctionCommand? func = null;
            // Files are checked before folders; a path that is neither, such as one that doesn't
            // exist, gives null. For example, an existing folder path becomes a Folder command
            // named after the path itself.
            if (System.IO.File.Exists(SelectedPath))
            {
                func = new FunctionCommand(FunctionCommandType.File, SelectedPath, SelectedPath, null);
            }
            else if (System.IO.Directory.Exists(SelectedPath))
            {
                func = new FunctionCommand(FunctionCommandType.Folder, SelectedPath, SelectedPath, null);
            }
            return func;
        }

        private FunctionCommand? GetApplicationFunctionCommand()
        {
            // An Id equal to the text of AppExe marks an entry added from an executable path, so
            // its AppPath is the target; other apps use their Id as the target.
            // SelectedApplication is expected to be set, which IsSelectionValid reports for
            // Application mode.
            if (SelectedApplication.Id.Equals(FunctionCommandType.AppExe.ToString()))
            {
                return new FunctionCommand(FunctionCommandType.AppExe, SelectedApplication.Name, SelectedApplication.AppPath, SelectedApplication.ImageStream);
            }
            else
            {
                return new FunctionCommand(FunctionCommandType.App, SelectedApplication.Name, SelectedApplication.Id, SelectedApplication.ImageStream);
            }
        }

        private void SetFilterOfAppSearchResult()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                // An empty search shows a copy of every candidate.
                AppSearchResult = new ObservableCollection<ShellAppObj>(ApplicationCandidate);
            }
            else
            {
                AppSearchResult = new ObservableCollection<ShellAppObj>(ApplicationCandidate.Where(shellAppObj => DoesAppMatchesSearchText(shellAppObj)));
            }
            OnPropertyChanged(nameof(AppSearchResult));
            OnPropertyChanged(nameof(IsAppSearchResultEmpty));
        }

        /// <summary>
        /// Case-insensitive substring match on either Name or Id, so the search text "note" matches
        /// an app named "Notepad".
        /// </summary>
        private bool DoesAppMatchesSearchText(ShellAppObj shellAppObj)
        {
            return shellAppObj.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) || shellAppObj.Id.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}

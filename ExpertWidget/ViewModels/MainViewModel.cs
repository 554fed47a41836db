/*
 * Backs a settings window that binds four Fn-key slots to commands chosen from a pick list, and
 * supplies the localized labels for its buttons. GetJsonConfig fills the static pick list from
 * ConfigManager's function list and fills the slots from its config list, with a separate baseline
 * copy of the slots. The Fn-key properties choose which slot is being edited. Choosing a pick-list
 * item and then running UpdateToFunction writes that item into the slot, and CheckIfIsChanged
 * compares slot names with the baseline to enable Save and Cancel. Saving sends the four slots
 * through CCGrpcClientAgent, refreshes the baseline and writes the pick list back; Cancel, Reset,
 * Clear All and Delete rebuild the state through ResetFunctionList and GetJsonConfig.
 */
using ExpertWidget.Models;
using ExpertWidget.Utility.CCGrpcClientAgent;
using ExpertWidget.Utility.ConfigManager;
using ExpertWidget.Utility.DataCollector;
using ExpertWidget.Utility.Logger;
using ExpertWidget.Utility.Manager;
using ExpertWidget.Utility.tools;
using ExpertWidget.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace ExpertWidget.ViewModels
{
    /// <summary>
    /// Holds three collections in step. The slots are edited in place, the baseline records what
    /// the service last accepted, and the pick list is static, so every instance shares it and each
    /// GetJsonConfig call clears it.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Each view model owns its own ConfigManager, and all reads, resets and saves of both
        /// lists go through it.
        /// </summary>
        private ConfigManager mConfigManager = new ConfigManager();
        /// <summary>
        /// The four slots in Fn order. Index 0 is Fn 1, and the label getters, the override loop
        /// and the server push all index 0 to 3 directly, so at least four entries must be loaded
        /// before any of them runs.
        /// </summary>
        public ObservableCollection<FunctionCommand> SaveOfFunctionCommands { get; set; } = new ObservableCollection<FunctionCommand>();
        /// <summary>
        /// The baseline that the slots are compared with. Its entries are separate objects built
        /// from the same config data, so editing a slot does not change the baseline until a
        /// successful push rebuilds it.
        /// </summary>
        public ObservableCollection<FunctionCommand> OriSaveOfFunctionCommands { get; set; } = new ObservableCollection<FunctionCommand>();
        public static ObservableCollection<FunctionCommand> ListOfFunctionCommands { get; set; } = new ObservableCollection<FunctionCommand>();
        private FunctionCommand _selectedItem;
        private ObservableCollection<string> _curFunctionCommandsName = new ObservableCollection<string>();
        public RelayCommand[] MouseUpCommand { get; set; } = new RelayCommand[4];
        private int selectedStackPanelIndex;
        /// <summary>
        /// This and the other label getters look the string up again on every read, so the backing
        /// field only keeps the last result. A language change shows up once the property name is
        /// raised.
        /// </summary>
        private string _rdBtnFn1HelpText;
        public string rdBtnFn1HelpText
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Fn1keyHelpText");
                // If the lookup returns null or empty, the fixed English text is used instead, so
                // the tooltip is never blank.
                _rdBtnFn1HelpText = (string.IsNullOrEmpty(returnstr)) ? "the first of four items" : returnstr;
                return _rdBtnFn1HelpText;
            }
        }
        private string _rdBtnFn2HelpText;
        public string rdBtnFn2HelpText
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Fn2keyHelpText");
                _rdBtnFn2HelpText = (string.IsNullOrEmpty(returnstr)) ? "the second of four items" : returnstr;
                return _rdBtnFn2HelpText;
            }
        }
        private string _rdBtnFn3HelpText;
        public string rdBtnFn3HelpText
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Fn3keyHelpText");
                _rdBtnFn3HelpText = (string.IsNullOrEmpty(returnstr)) ? "the third of four items" : returnstr;
                return _rdBtnFn3HelpText;
            }
        }
        private string _rdBtnFn4HelpText;
        public string rdBtnFn4HelpText
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Fn4keyHelpText");
                _rdBtnFn4HelpText = (string.IsNullOrEmpty(returnstr)) ? "the fourth of four items" : returnstr;
                return _rdBtnFn4HelpText;
            }
        }

        private string _rdBtnFn1Name;
        public string rdBtnFn1Name
        {
            get
            {
                string Fn1String = "Fn 1 - ";
                // Looks the slot's dname up as a resource key. If the key has no translation, the
                // raw dname is shown; for example, a dname of "X" with no translation gives "Fn 1
                // - X". Reading this before the slots are loaded throws, because index 0 does not
                // exist yet.
                string returnstr = LanguageManager.GetCurrentLanguageString(SaveOfFunctionCommands[0].dname);
                _rdBtnFn1Name = (string.IsNullOrEmpty(returnstr)) ? Fn1String + SaveOfFunctionCommands[0].dname : Fn1String + returnstr;
                return _rdBtnFn1Name;
            }
        }

        private string _rdBtnFn2Name;
        public string rdBtnFn2Name
        {
            get
            {
                string Fn2String = "Fn 2 - ";
                string returnstr = LanguageManager.GetCurrentLanguageString(SaveOfFunctionCommands[1].dname);
                _rdBtnFn2Name = (string.IsNullOrEmpty(returnstr)) ? Fn2String + SaveOfFunctionCommands[1].dname : Fn2String + returnstr;
                return _rdBtnFn2Name;
            }
        }

        private string _rdBtnFn3Name;
        public string rdBtnFn3Name
        {
            get
            {
                string Fn3String = "Fn 3 - ";
                string returnstr = LanguageManager.GetCurrentLanguageString(SaveOfFunctionCommands[2].dname);
                _rdBtnFn3Name = (string.IsNullOrEmpty(returnstr)) ? Fn3String + SaveOfFunctionCommands[2].dname : Fn3String + returnstr;
                return _rdBtnFn3Name;
            }
        }

        private string _rdBtnFn4Name;
        public string rdBtnFn4Name
        {
            get
            {
                string Fn4String = "Fn 4 - ";
                string returnstr = LanguageManager.GetCurrentLanguageString(SaveOfFunctionCommands[3].dname);
                _rdBtnFn4Name = (string.IsNullOrEmpty(returnstr)) ? Fn4String + SaveOfFunctionCommands[3].dname : Fn4String + returnstr;
                return _rdBtnFn4Name;
            }
        }
        private string _btnAboutName;
        public string btnAboutName
        {
            get
            {
                // The remaining button captions follow the same pattern: a resource key, with its
                // English text as the fallback when the lookup returns null or empty.
                string returnstr = LanguageManager.GetCurrentLanguageString("About");
                _btnAboutName = (string.IsNullOrEmpty(returnstr)) ? "About" : returnstr;
                return _btnAboutName;
            }
        }
        private string _btnClearAllName;
        public string btnClearAllName
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("ClearAll");
                _btnClearAllName = (string.IsNullOrEmpty(returnstr)) ? "Clear All" : returnstr;
                return _btnClearAllName;
            }
        }
        private string _btnAddName;
        public string btnAddName
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Add");
                _btnAddName = (string.IsNullOrEmpty(returnstr)) ? "Add" : returnstr;
                return _btnAddName;
            }
        }
        private string _btnSaveName;
        public string btnSaveName
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Save");
                _btnSaveName = (string.IsNullOrEmpty(returnstr)) ? "Save" : returnstr;
                return _btnSaveName;
            }
        }
        private string _btnCancelName;
        public string btnCancelName
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Cancel");
                _btnCancelName = (string.IsNullOrEmpty(returnstr)) ? "Cancel" : returnstr;
                return _btnCancelName;
            }
        }
        private string _btnDeleteName;
        public string btnDeleteName
        {
            get
            {
                string returnstr = LanguageManager.GetCurrentLanguageString("Delete");
                _btnDeleteName = (string.IsNullOrEmpty(returnstr)) ? "Delete" : returnstr;
                return _btnDeleteName;
            }
        }
        /// <summary>
        /// Rebuilds the same collection instance on every read instead of creating a new one. It
        /// clears the collection and adds one entry per pick-list item, in pick-list order.
        /// </summary>
        public ObservableCollection<string> curFunctionCommandsName
        {
            get
            {
                _curFunctionCommandsName.Clear();
                string returnstr = LanguageManager.GetCurrentLanguageString("CommandSetting");
                returnstr = (string.IsNullOrEmpty(returnstr)) ? "Command Setting" : returnstr;
                // The "List" lookup has no fallback. Whatever it returns is appended as it is
                // between the two " - " separators.
                returnstr += " - " + LanguageManager.GetCurrentLanguageString("List");

                foreach (var s in ListOfFunctionCommands)
                {
                    // Each entry becomes "prefix - list - name". The command's dname is used when
                    // the lookup finds no translation.
                    string localstr = LanguageManager.GetCurrentLanguageString(s.dname);
                    string finalstr = (string.IsNullOrEmpty(localstr)) ? s.dname : localstr;
                    _curFunctionCommandsName.Add(returnstr + " - " + finalstr);
                }
                return _curFunctionCommandsName;
            }
        }

        public RelayCommand SaveToFunctionCommand { get; set; }
        public RelayCommand UpdateToFunctionCommand { get; set; }
        public RelayCommand ResetFunctionCommand { get; set; }
        public RelayCommand CancelFunctionCommand { get; set; }
        public RelayCommand ClearFunctionCommand { get; set; }
        public RelayCommand<object> DeleteFunctionCommand { get; set; }

        /// <summary>
        /// Loading must come first. GetJsonConfig with no overrides fills the slots and checks Fn
        /// 1, which the label getters need before the window reads them.
        /// </summary>
        public MainViewModel()
        {
            GetJsonConfig();
            SaveToFunctionCommand = new RelayCommand(SaveToFunction);
            UpdateToFunctionCommand = new RelayCommand(UpdateToFunction);
            ResetFunctionCommand = new RelayCommand(ResetFunctionCommandList);
            CancelFunctionCommand = new RelayCommand(CancelFunctionCommandList);
            ClearFunctionCommand = new RelayCommand(ClearFunctionCommandList);
            DeleteFunctionCommand = new RelayCommand<object>(DeleteFunction);

            // Loading with no overrides never touches these flags, so they are set here to start
            // with Save and Cancel disabled.
            SetSaveCancelButtonEnalbed(false);

            // Publishes the running assembly's version through a static property for the About
            // page to read.
            AboutPageViewModel.ReleaseVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Reloads everything from ConfigManager. With tmpf null it only reads the data back and
        /// selects Fn 1. With tmpf it replaces each slot whose tmpf entry is non-null, sends the
        /// result to the service and persists the pick list. tmpf must then have four entries, one
        /// per slot.
        /// </summary>
        public void GetJsonConfig(FunctionCommand[] tmpf = null)
        {
            // All three collections are emptied before reading. On a reload, nothing from the
            // previous state survives unless tmpf carries it over.
            ListOfFunctionCommands.Clear();
            SaveOfFunctionCommands.Clear();
            OriSaveOfFunctionCommands.Clear();
            try
            {
                foreach (var item in mConfigManager.GetFunctionList())
                {
                    FunctionCommand tmpitem = new FunctionCommand();
                    tmpitem.type = item.type;
                    tmpitem.name = item.name;
                    tmpitem.path = item.path;
                    // Every item starts unchecked. UpdatedSelectedItemOnFunctionList sets the
                    // checked image later, once a slot is selected.
                    tmpitem.checkbox = "pack://application:,,,/Assets/RadioButtonUnchecked.png";
                    // Only non-default entries get a visible per-item button; built-in entries
                    // keep theirs hidden.
                    tmpitem.cancelbtnvsblty = (item.type.Equals("default")) ? Visibility.Hidden : Visibility.Visible;
                    tmpitem.textfontcolor = "#ff1c1c1c";
                    // Built-in entries get a bundled icon chosen by name, and a built-in name with
                    // no case of its own falls back to Default.png.
                    if (item.type.Equals("default"))
                    {
                        switch (item.name)
                        {
                            case "None":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/None.png") as ImageSource;
                                break;

                            case "WIFIController":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/WIFIController.png") as ImageSource;
                                break;
                            case "MobileController":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/MobileController.png") as ImageSource;
                                break;
                            case "BTController":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/BTController.png") as ImageSource;
                                break;
                            case "PowerScheme":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/PowerScheme.png") as ImageSource;
                                break;
                            case "PrivacyPanel":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/PrivacyPanel.png") as ImageSource;
                                break;
                            case "ConfLedService":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/ConfLedService.png") as ImageSource;
                                break;
                            case "MiniLED":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/MiniLED.png") as ImageSource;
                                break;
                            case "OverDrive":
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/OverDrive.png") as ImageSource;
                                break;
                            default:
                                tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/Default.png") as ImageSource;
                                break;
                        }
                    }
                    else
                    {
                        // Folder and file entries share one generic icon per kind. Any other type
                        // uses the base64 image stored with the entry; if that string is empty,
                        // the image is left unassigned.
                        if (item.type.Equals("folder"))
                        {
                            tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/Folder.png") as ImageSource;
                        }
                        else if (item.type.Equals("file"))
                        {

                            tmpitem.image = new ImageSourceConverter().ConvertFromString("pack://application:,,,/Assets/File.png") as ImageSource;
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(item.image_base64))
                            {
                                tmpitem.image = tmpitem.image = Base64Converter.Base64ToImageSource(item.image_base64);
                            }

                        }
                    }
                    // Items are appended as they are built. If an exception stops the loop, the
                    // items added so far stay in the list.
                    ListOfFunctionCommands.Add(tmpitem);
                }

            }
            catch (FormatException e)
            {
                // A FormatException anywhere in the loop leads to a full reset. Retrying only
                // happens when the list file no longer exists afterwards; if it still exists,
                // loading goes on to the slots with whatever pick-list items were added before the
                // exception.
                Logger.Log(Logger.LogType.Warn, "GetJsonConfig", "Failed to verify list file, try to reset the list.");
                mConfigManager.ResetFunctionList(true);
                // Once the file is gone, the reload rebuilds the list from the service.
                if (!System.IO.File.Exists(Global.Constant.FUNCTION_LIST_PATH))
                {
                    GetJsonConfig(tmpf);
                    return;
                }
            }

            // Each config entry produces two distinct objects, one for the slot and one for the
            // baseline. A null or empty name becomes "None" in both, so name comparisons never see
            // null.
            foreach (var item in mConfigManager.GetConfigList())
            {
                SaveOfFunctionCommands.Add(new FunctionCommand()
                {
                    type = item.type,
                    name = (String.IsNullOrEmpty(item.name)) ? "None" : item.name,
                    path = item.path
                }) ;
                OriSaveOfFunctionCommands.Add(new FunctionCommand()
                {
                    type = item.type,
                    name = (String.IsNullOrEmpty(item.name)) ? "None" : item.name,
                    path = item.path
                });
            }
            // A plain reload makes Fn 1 the edited slot through its setter, which points the
            // selection at slot 0. Nothing is sent to the service on this path.
            if (tmpf == null)
            {
                Fn1KeyChecked = true;
                return;
            }

            // Non-null overrides replace both the slot and its baseline with the same object, so
            // those slots count as unchanged. Null entries keep what the reload produced.
            for(int i = 0; i < 4; i++)
            {
                if(tmpf[i] != null)
                {
                    SaveOfFunctionCommands[i] = tmpf[i];
                    OriSaveOfFunctionCommands[i] = tmpf[i];
                }
            }
            // Setting a checked key to true again re-runs its setter. That repoints the selection
            // at the object now in that slot and refreshes the pick-list highlight after the
            // replacements.
            if(Fn1KeyChecked) Fn1KeyChecked = true;
            if(Fn2KeyChecked) Fn2KeyChecked = true;
            if(Fn3KeyChecked) Fn3KeyChecked = true;
            if(Fn4KeyChecked) Fn4KeyChecked = true;

            // Sends the slots, including the overrides, to the service. If that fails, the warning
            // is shown and the pick list is not written back.
            int rescode = UpdateConfigListToServer();
            if (!rescode.Equals(0))
            {
                ShowWarningDialog(Application.Current.FindResource("InternalProcessError").ToString());
                Logger.Log(Logger.LogType.Error, "", "an internal process error occured when trying to update config list to server");
            }
            else
            {
                // On success, the pick list is written back through ConfigManager and both buttons
                // are disabled, because the baseline now matches the slots.
                UpdateFunctionListToJson();
                SetSaveCancelButtonEnalbed(false);
            }
        }

        /// <summary>
        /// Highlights every pick-list item that Equal reports as matching the target and dims the
        /// rest. The title is then set from the current slot index, so index 2 gives "Fn+3". A null
        /// target leaves everything as it is.
        /// </summary>
        public void UpdatedSelectedItemOnFunctionList(FunctionCommand target, Boolean isModified)
        {
            if (target == null)
            {
                return;
            }

            foreach (var item in ListOfFunctionCommands)
            {
                if (item.Equal(target))
                {
                    item.checkbox = "pack://application:,,,/Assets/RadioButtonChecked.png";
                    item.textfontcolor = "#ff2091da";
                }
                else
                {
                    item.checkbox = "pack://application:,,,/Assets/RadioButtonUnchecked.png";
                    item.textfontcolor = "#cc1c1c1c";
                }
            }
            TitleText = "Fn+" + (selectedStackPanelIndex + 1).ToString();
            // Only changes made by the user pass true. The Fn-key setters pass false, so moving
            // between keys does not enable Save or Cancel.
            if (isModified)
            {
                SetSaveCancelButtonEnalbed(true);
            }
        }

        /// <summary>
        /// Setting this from the list only moves the highlight and enables Save and Cancel. The
        /// slot itself is not changed until UpdateToFunction runs.
        /// </summary>
        public FunctionCommand SelectedFunctionCommand
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                UpdatedSelectedItemOnFunctionList(_selectedItem, true);
            }
        }

        /// <summary>
        /// Sends the four slots with keys "fn1" to "fn4" in slot order. On a non-zero result it
        /// returns -1 and leaves the baseline untouched. On success it rebuilds the baseline as
        /// fresh copies, mapping empty names to "None", and returns 0.
        /// </summary>
        public int UpdateConfigListToServer()
        {
            List<FunctionCommand> tmplist = new List<FunctionCommand>();

            for (int i = 0; i < 4; i++)
            {
                tmplist.Add(new FunctionCommand()
                {
                    key = "fn" + (i + 1).ToString(),
                    type = SaveOfFunctionCommands[i].type,
                    name = SaveOfFunctionCommands[i].name,
                    path = SaveOfFunctionCommands[i].path
                });

            }
            CCGrpcClientAgent ccAgent = new CCGrpcClientAgent();
            int rescode = ccAgent.SetFunctionCommandList(tmplist);


            if (!rescode.Equals(0))
            {
                return -1;
            }
            OriSaveOfFunctionCommands.Clear();
            foreach (var item in tmplist)
            {
                OriSaveOfFunctionCommands.Add(new FunctionCommand()
                {
                    type = item.type,
                    name = (String.IsNullOrEmpty(item.name)) ? "None" : item.name,
                    path = item.path
                });
            }

            return 0;
        }

        /// <summary>
        /// Sends the baseline instead of the slots, with the same "fn1" to "fn4" keys. It does not
        /// change either collection, so pending slot edits remain unsent.
        /// </summary>
        public int UpdateOriginalConfigListToServer()
        {
            List<FunctionCommand> tmplist = new List<FunctionCommand>();

            for (int i = 0; i < 4; i++)
            {

                tmplist.Add(new FunctionCommand()
                {
                    key = "fn" + (i + 1).ToString(),
                    type = OriSaveOfFunctionCommands[i].type,
                    name = OriSaveOfFunctionCommands[i].name,
                    path = OriSaveOfFunctionCommands[i].path
                });

            }
            CCGrpcClientAgent ccAgent = new CCGrpcClientAgent();
            int rescode = ccAgent.SetFunctionCommandList(tmplist);


            if (!rescode.Equals(0))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Non-default items get their current image encoded into image_base64 before saving, which
        /// is where GetJsonConfig reads custom icons back from. The items themselves are changed
        /// and saved, not copies. The method always returns 0.
        /// </summary>
        public int UpdateFunctionListToJson()
        {
            List<FunctionCommand> tmplist = new List<FunctionCommand>();
            foreach (var item in ListOfFunctionCommands)
            {
                if (!(item.type.Equals("default")))
                {
                    item.image_base64 = Base64Converter.ImageSourceToBase64((ImageSource)item.image);
                }
                tmplist.Add(item);
            }
            mConfigManager.SaveFunctionList(tmplist);
            return 0;

        }

        /// <summary>
        /// Before sending, records each slot whose name differs from the baseline. For example, if
        /// only Fn 3's name changed, only UserDataSetFnKey(3, ...) is called. This recording
        /// happens before the send, whatever the send returns.
        /// </summary>
        private void SaveToFunction()
        {
            Logger.Log(Logger.LogType.Info, "SaveFunc", "user -> save button clicked");
    
            for (int i = 0; i < 4; ++i)
            {
                if(!OriSaveOfFunctionCommands[i].name.Equals(SaveOfFunctionCommands[i].name))
                {
                    // Types "default" and "None" are recorded by the command's name; every other
                    // type is recorded by its type string.
                    if (SaveOfFunctionCommands[i].type == "default" || SaveOfFunctionCommands[i].type == "None")
                        DataCollector.UserDataSetFnKey(i + 1, SaveOfFunctionCommands[i].name);
                    else
                        DataCollector.UserDataSetFnKey(i + 1, SaveOfFunctionCommands[i].type);
                }
            }
            

            // Buttons are disabled only after a successful send. On failure they stay enabled, so
            // the user can retry or cancel.
            int rescode = UpdateConfigListToServer();
            if (!rescode.Equals(0))
            {
                ShowWarningDialog(Application.Current.FindResource("InternalProcessError").ToString());
                Logger.Log(Logger.LogType.Error, "", "an internal process error occured when trying to update config list to server");
            }
            else
            {
                UpdateFunctionListToJson();
                SetSaveCancelButtonEnalbed(false);
                Logger.Log(Logger.LogType.Info, "SaveFunc", "save completed");
            }
        }
        /// <summary>
        /// Writes the selected pick-list object itself into the current slot, so the slot and the
        /// list entry are the same object. Then it recomputes the dirty state and raises the label
        /// for just that slot.
        /// </summary>
        private void UpdateToFunction()
        {
            if (_selectedItem != null)
            {
                SaveOfFunctionCommands[selectedStackPanelIndex] = _selectedItem;
                CheckIfIsChanged();
                switch (selectedStackPanelIndex)
                {
                    case 0:
                        RaisePropertyChanged("rdBtnFn1Name");
                        break;
                    case 1:
                        RaisePropertyChanged("rdBtnFn2Name");
                        break;
                    case 2:
                        RaisePropertyChanged("rdBtnFn3Name");
                        break;
                    case 3:
                        RaisePropertyChanged("rdBtnFn4Name");
                        break;
                    default:
                        break;
                }
                Logger.Log(Logger.LogType.Info, "UpdateFunc", "Function List selection changed, item: [" + _selectedItem.name + "]");
            }
        }
        /// <summary>
        /// Each Fn-key setter works the same way when set to true: it records the slot index,
        /// repoints the selection at that slot's current command and highlights it without marking
        /// anything modified. Setting false only stores the flag.
        /// </summary>
        private bool _Fn1KeyChecked;
        public bool Fn1KeyChecked
        {
            get { return _Fn1KeyChecked; }
            set
            {
                _Fn1KeyChecked = value;
                if (value)
                {
                    Logger.Log(Logger.LogType.Info, "FnKeyChecked", "Fn + 1 key selected");
                    selectedStackPanelIndex = 0;
                    // Until the slots are loaded there is nothing to point at, so only the index
                    // is recorded.
                    if (SaveOfFunctionCommands.Count != 0)
                    {
                        _selectedItem = SaveOfFunctionCommands[selectedStackPanelIndex];
                        UpdatedSelectedItemOnFunctionList(_selectedItem, false);
                    }
                }
            }
        }
        private bool _Fn2KeyChecked;
        public bool Fn2KeyChecked
        {
            get { return _Fn2KeyChecked; }
            set
            {
                _Fn2KeyChecked = value;
                if (value)
                {
                    selectedStackPanelIndex = 1;
                    if (SaveOfFunctionCommands.Count != 0)
                    {
                        Logger.Log(Logger.LogType.Info, "FnKeyChecked", "Fn + 2 key selected");
                        _selectedItem = SaveOfFunctionCommands[selectedStackPanelIndex];
                        UpdatedSelectedItemOnFunctionList(_selectedItem, false);
                    }
                }
            }
        }
        private bool _Fn3KeyChecked;
        public bool Fn3KeyChecked
        {
            get { return _Fn3KeyChecked; }
            set
            {
                _Fn3KeyChecked = value;
                if (value)
                {
                    selectedStackPanelIndex = 2;
                    if (SaveOfFunctionCommands.Count != 0)
                    {
                        Logger.Log(Logger.LogType.Info, "FnKeyChecked", "Fn + 3 key selected");
                        _selectedItem = SaveOfFunctionCommands[selectedStackPanelIndex];
                        UpdatedSelectedItemOnFunctionList(_selectedItem, false);
                    }
                }
            }
        }
        private bool _Fn4KeyChecked;
        public bool Fn4KeyChecked
        {
            get { return _Fn4KeyChecked; }
            set
            {
                _Fn4KeyChecked = value;
                if (value)
                {
                    selectedStackPanelIndex = 3;
                    if (SaveOfFunctionCommands.Count != 0)
                    {
                        Logger.Log(Logger.LogType.Info, "FnKeyChecked", "Fn + 4 key selected");
                        _selectedItem = SaveOfFunctionCommands[selectedStackPanelIndex];
                        UpdatedSelectedItemOnFunctionList(_selectedItem, false);
                    }
                }
            }
        }
        private bool _SaveButtonIsEnabled;
        public bool SaveButtonIsEnabled
        {
            get { return _SaveButtonIsEnabled; }
            set
            {
                _SaveButtonIsEnabled = value;
                RaisePropertyChanged("SaveButtonIsEnabled");
            }
        }
        private bool _CancelButtonIsEnabled;
        public bool CancelButtonIsEnabled
        {
            get { return _CancelButtonIsEnabled; }
            set
            {
                _CancelButtonIsEnabled = value;
                RaisePropertyChanged("CancelButtonIsEnabled");
            }
        }
        /// <summary>
        /// Starts as "Fn+1" to match the slot that the first load selects.
        /// </summary>
        private string _TitleText = "Fn+1";
        public string TitleText
        {
            get { return _TitleText; }
            set
            {
                _TitleText = value;
                RaisePropertyChanged("TitleText");
            }
        }
        /// <summary>
        /// Raises every localized property. Their getters look the strings up again, and
        /// curFunctionCommandsName rebuilds its entries.
        /// </summary>
        public void OnLanguageSelectionChanged()
        {
            RaisePropertyChanged("rdBtnFn1Name");
            RaisePropertyChanged("rdBtnFn2Name");
            RaisePropertyChanged("rdBtnFn3Name");
            RaisePropertyChanged("rdBtnFn4Name");

            RaisePropertyChanged("rdBtnFn1HelpText");
            RaisePropertyChanged("rdBtnFn2HelpText");
            RaisePropertyChanged("rdBtnFn3HelpText");
            RaisePropertyChanged("rdBtnFn4HelpText");

            RaisePropertyChanged("btnAboutName");
            RaisePropertyChanged("btnClearAllName");
            RaisePropertyChanged("btnAddName");
            RaisePropertyChanged("btnSaveName");
            RaisePropertyChanged("btnCancelName");
            RaisePropertyChanged("btnDeleteName");
            RaisePropertyChanged("curFunctionCommandsName");
        }

        /// <summary>
        /// Save and Cancel are always enabled or disabled together.
        /// </summary>
        private void SetSaveCancelButtonEnalbed(bool enabled)
        {
            SaveButtonIsEnabled = enabled;
            CancelButtonIsEnabled = enabled;
        }
        /// <summary>
        /// Proceeds only after confirmation. A full reset followed by a reload with no overrides
        /// returns the slots to whatever ResetFunctionList stored. ResetFunctionList(true) has the
        /// service restore its own defaults, so nothing is pushed here: GetJsonConfig without
        /// arguments only reads them back.
        /// </summary>
        private void ResetFunctionCommandList()
        {
            // Runs only after the user confirms. If the reset fails, it warns and leaves the
            // current state, including pending edits, unchanged.
            Logger.Log(Logger.LogType.Info, "ResetFunc", "user -> reset button clicked");
            if (!ShowResetDialogAndIsOK()) return;
            Logger.Log(Logger.LogType.Info, "ResetFunc", "user -> reset confirmed");
            int rescode = mConfigManager.ResetFunctionList(true);
            if (!rescode.Equals(0))
            {
                ShowWarningDialog(Application.Current.FindResource("InternalProcessError").ToString());
                Logger.Log(Logger.LogType.Error, "", "an internal process error occured when trying to reset Function List");
            }
            else
            {
                // The reload is done with no overrides, so every slot takes the value read back
                // after the reset and Fn 1 becomes selected.
                GetJsonConfig();
                SetSaveCancelButtonEnalbed(false);
                // The reload swaps in new slot objects without raising the labels, so all four are
                // raised here.
                RaisePropertyChanged("rdBtnFn1Name");
                RaisePropertyChanged("rdBtnFn2Name");
                RaisePropertyChanged("rdBtnFn3Name");
                RaisePropertyChanged("rdBtnFn4Name");
                Logger.Log(Logger.LogType.Info, "ResetFunc", "Finction List is reset by user");
            }
        }
        /// <summary>
        /// Keeps every slot that IsCustomized does not report and clears the others. For example,
        /// slots [A, custom B, C, custom D] give [A, null, C, null]. After the reset, Fn 2 and Fn 4
        /// take the values read back, while A and C are restored and sent to the service.
        /// </summary>
        private void ClearFunctionCommandList()
        {

            Logger.Log(Logger.LogType.Info, "ClearAllFunc", "user -> clear all button clicked");
            if (!ShowClearDialogAndIsOK()) return;
            Logger.Log(Logger.LogType.Info, "ClearAllFunc", "user -> clear all confrimed");
            // Has exactly four positions, one per slot, and is filled in slot order by tmpidx.
            FunctionCommand[] tmpsaveofcmdlist = new FunctionCommand[4];
            var tmpidx = 0;
            foreach (var item in SaveOfFunctionCommands)
            {
                if (item.IsCustomized())
                {
                    tmpsaveofcmdlist[tmpidx] = null;
                    tmpidx++;
                }
                else
                {
                    tmpsaveofcmdlist[tmpidx] = item;
                    tmpidx++;
                }
            }

            int rescode = mConfigManager.ResetFunctionList(true);
            if (!rescode.Equals(0))
            {
                ShowWarningDialog(Application.Current.FindResource("InternalProcessError").ToString());
                Logger.Log(Logger.LogType.Error, "", "an internal process error occured when trying to reset Function List");
            }
            else
            {
                // Passing the array makes GetJsonConfig apply the kept slots, send them and save
                // the pick list. The selection stays on whichever Fn key was checked.
                GetJsonConfig(tmpsaveofcmdlist);
          
                Logger.Log(Logger.LogType.Info, "ClearAllFunc", "Finction List has been cleared all by user");
            }

        }

        /// <summary>
        /// Discards unsaved slot edits by reloading what ConfigManager holds, and returns the
        /// selection to Fn 1.
        /// </summary>
        private void CancelFunctionCommandList()
        {
            Logger.Log(Logger.LogType.Info, "CancelFunc", "user -> cancel button clicked");
            GetJsonConfig();
            SetSaveCancelButtonEnalbed(false);
        }
        /// <summary>
        /// Shows the dim mask around the dialog call and hides it again after the call returns.
        /// </summary>
        private void ShowWarningDialog(string msg)
        {
            DialogMaskVisibility = Visibility.Visible;
            GeneralDialog generalDialog = new GeneralDialog(new DialogMessageBox(Application.Current.FindResource("Warning").ToString(), msg, null, Application.Current.FindResource("OkButton").ToString()));
            generalDialog.ShowDialog(Application.Current.MainWindow);
            DialogMaskVisibility = Visibility.Hidden;
        }
        private bool ShowResetDialogAndIsOK()
        {
            DialogMaskVisibility = Visibility.Visible;
            GeneralDialog generalDialog = new GeneralDialog(new DialogMessageBox(Application.Current.FindResource("ResetToDefault").ToString(), Application.Current.FindResource("AllWillBeCleared").ToString(), null, Application.Current.FindResource("Reset").ToString(), Application.Current.FindResource("Cancel").ToString()));
            generalDialog.ShowDialog(Application.Current.MainWindow);
            DialogMaskVisibility = Visibility.Hidden;
            // Counts as confirmed only when the dialog's outputFlag equals 1; any other value is
            // treated as cancel.
            return generalDialog.outputFlag.Equals(1);
        }
        private bool ShowClearDialogAndIsOK()
        {
            // Builds the dialog before showing the mask, unlike the other helpers. The result
            // follows the same outputFlag-equals-1 rule.
            GeneralDialog generalDialog = new GeneralDialog(new DialogMessageBox(Application.Current.FindResource("ClearCustomizedFunction").ToString(), Application.Current.FindResource("FunctionWillBeCleared").ToString(), null, Application.Current.FindResource("Clear").ToString(), Application.Current.FindResource("Cancel").ToString()));
            DialogMaskVisibility = Visibility.Visible;
            generalDialog.ShowDialog(Application.Current.MainWindow);
            DialogMaskVisibility = Visibility.Hidden;
            return generalDialog.outputFlag.Equals(1);
        }
        private bool ShowDeleteDialogAndIsOK()
        {
            DialogMaskVisibility = Visibility.Visible;
            // Uses the same title, message and button resources as the Clear All dialog.
            GeneralDialog generalDialog = new GeneralDialog(new DialogMessageBox(Application.Current.FindResource("ClearCustomizedFunction").ToString(), Application.Current.FindResource("FunctionWillBeCleared").ToString(), null, Application.Current.FindResource("Clear").ToString(), Application.Current.FindResource("Cancel").ToString()));
            generalDialog.ShowDialog(Application.Current.MainWindow);
            DialogMaskVisibility = Visibility.Hidden;
            return generalDialog.outputFlag.Equals(1);
        }
        /// <summary>
        /// param must be a FunctionCommand; otherwise item is null and reading its type throws. The
        /// item's type, name and path are captured first because they are used to find slots that
        /// hold it.
        /// </summary>
        public void DeleteFunction(object param)
        {
            FunctionCommand item = param as FunctionCommand;
            string type = item.type;
            string name = item.name;
            string path = item.path;
            Logger.Log(Logger.LogType.Info, "DeleteFunc", "user -> delete button clicked, item: [" + name + "]");
            if (!ShowDeleteDialogAndIsOK())
            {
                Logger.Log(Logger.LogType.Info, "DeleteFunc", "user -> deletion canceled, item: [" + name + "]");
                return;
            }
            Logger.Log(Logger.LogType.Info, "DeleteFunc", "user -> deletion comfirmed, item: [" + name + "]");
            // Resets first. On failure it warns, and both the slots and the pick list stay as they
            // were.
            int rescode = mConfigManager.ResetFunctionList(true);
            if (!rescode.Equals(0))
            {

                ShowWarningDialog(Application.Current.FindResource("InternalProcessError").ToString());
                Logger.Log(Logger.LogType.Error, "", "an internal process error occured when trying to reset Function List");
            }
            else
            {
                // Reads the config list after the reset. It is indexed 0 to 3 below, so it must
                // have at least four entries.
                List<FunctionCommand> tmpconfiglist = mConfigManager.GetConfigList();
                for(int i=0;i < 4; ++i)
                {
                    // A slot counts as holding the deleted command only when type, name and path
                    // all match. The baseline and the current slots are checked separately, and
                    // each match takes the entry at the same index from the config list.
                    if (OriSaveOfFunctionCommands[i].type==type&&
                        OriSaveOfFunctionCommands[i].name==name&&
                        OriSaveOfFunctionCommands[i].path==path)
                    {
                        OriSaveOfFunctionCommands[i] = tmpconfiglist[i];
                    }
                    if(SaveOfFunctionCommands[i].type == type &&
                        SaveOfFunctionCommands[i].name == name &&
                        SaveOfFunctionCommands[i].path == path)
                    {
                        SaveOfFunctionCommands[i] = tmpconfiglist[i];
                    }
                }
                // Only the baseline goes to the service, so edits still pending in other slots
                // stay unsaved. On failure the slot lists have already been changed locally, but
                // the pick list still holds the item and is written back to the reset file.
                if (!UpdateOriginalConfigListToServer().Equals(0))
                {
                    UpdateFunctionListToJson();
                    ShowWarningDialog(Application.Current.FindResource("InternalProcessError").ToString());
                    Logger.Log(Logger.LogType.Error, "", "an internal process error occured when trying to update config list to server");
                }
                else
                {
                    // Removal is by reference, so param must be the pick-list object itself. The
                    // saved list then no longer contains the item.
                    ListOfFunctionCommands.Remove(param as FunctionCommand);
                    UpdateFunctionListToJson();
                    // Repoints the selection at the current slot, which may have just been
                    // replaced.
                    _selectedItem = SaveOfFunctionCommands[selectedStackPanelIndex];
                    // Passing true enables Save and Cancel for a moment. CheckIfIsChanged on the
                    // next line then sets them from the real name differences.
                    UpdatedSelectedItemOnFunctionList(_selectedItem, true);
                    CheckIfIsChanged();
                    Logger.Log(Logger.LogType.Info, "DeleteFunc", "function deleted, item: [" + name + "]");
                }
            }
        }
        /// <summary>
        /// Starts hidden. The dialog helpers switch it to visible only while a dialog is showing.
        /// </summary>
        private System.Windows.Visibility _DialogMaskVisibility = Visibility.Hidden;
        public Visibility DialogMaskVisibility
        {
            get { return _DialogMaskVisibility; }
            set
            {
                _DialogMaskVisibility = value;
                RaisePropertyChanged("DialogMaskVisibility");
            }
        }

        /// <summary>
        /// Compares names only, slot by slot, and the first difference enables both buttons. For
        /// example, baseline names [None, A, None, None] against [None, A, B, None] differ at Fn 3.
        /// A change of path or type with the same name counts as unchanged.
        /// </summary>
        private void CheckIfIsChanged()
        {

            for(int i = 0; i < 4; ++i)
            {
                if (!OriSaveOfFunctionCommands[i].name.Equals(SaveOfFunctionCommands[i].name))
                {
                    SetSaveCancelButtonEnalbed(true);
                    return;
                }
            }
          
            SetSaveCancelButtonEnalbed(false);
        }
    }
}

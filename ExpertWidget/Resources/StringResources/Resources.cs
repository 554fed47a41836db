/*
 * Exposes each localized UI string as a static property that fetches it by key from the
 * "Resources" resource map through one shared ResourceLoader. The static constructor creates the
 * loader once, before the first property read. After that, every property calls GetString again on
 * each access; nothing is cached here. Each key literal equals its property name, and the same
 * names appear as KeyEnum members in ResourcesExtension, which reads the same map from XAML, so
 * code and markup resolve a name to the same text.
 */
namespace ExpertWidget.Resources.StringResources
{
    using Windows.ApplicationModel.Resources;

    /// <summary>
    /// Code under the ExpertWidget namespace reaches this class as
    /// Resources.StringResources.Resources, because the simple name Resources first resolves to the
    /// ExpertWidget.Resources namespace there.
    /// </summary>
    public static class Resources
    {

        /// <summary>
        /// Assigned only in the static constructor below and shared by every property.
        /// </summary>
        private static ResourceLoader _resourceLoader;

        /// <summary>
        /// Runs once, before the first property access. If creating the loader throws, the type
        /// stays uninitialized and every later property read throws TypeInitializationException.
        /// </summary>
        static Resources()
        {
            _resourceLoader = ResourceLoader.GetForViewIndependentUse("Resources");
        }

        /// <summary>
        /// Every property repeats this pattern: the key literal matches the property name and the
        /// ResourcesExtension.KeyEnum member of the same name. Renaming one without the others
        /// breaks the lookup, either in code or in XAML.
        /// </summary>
        public static string BluetoothOff => _resourceLoader.GetString("BluetoothOff");

        public static string BluetoothOn => _resourceLoader.GetString("BluetoothOn");

        public static string MobileInternetOff => _resourceLoader.GetString("MobileInternetOff");

        public static string MobileInternetOn => _resourceLoader.GetString("MobileInternetOn");

        public static string WIFIOff => _resourceLoader.GetString("WIFIOff");

        public static string WIFIOn => _resourceLoader.GetString("WIFIOn");

        public static string BRIVERIARecommended => _resourceLoader.GetString("BRIVERIARecommended");

        public static string BalancedMode => _resourceLoader.GetString("BalancedMode");

        public static string HotKeys => _resourceLoader.GetString("HotKeys");

        /// <summary>
        /// Reset also supplies the confirm label of the reset dialog that MessengerDialogService
        /// builds, together with ResetToDefault and AllWillBeCleared.
        /// </summary>
        public static string Reset => _resourceLoader.GetString("Reset");

        public static string CommandSetting => _resourceLoader.GetString("CommandSetting");

        /// <summary>
        /// ClearAll is a separate key from Clear. The clear dialog uses Clear, so editing
        /// ClearAll's text does not change that dialog.
        /// </summary>
        public static string ClearAll => _resourceLoader.GetString("ClearAll");

        public static string Add => _resourceLoader.GetString("Add");

        public static string About => _resourceLoader.GetString("About");

        /// <summary>
        /// Save and Cancel are also dialog labels: Cancel appears on the reset, clear and
        /// save-changes dialogs, and Save on the save-changes dialog.
        /// </summary>
        public static string Save => _resourceLoader.GetString("Save");

        public static string Cancel => _resourceLoader.GetString("Cancel");

        public static string Description => _resourceLoader.GetString("Description");

        public static string CustomizedCommand => _resourceLoader.GetString("CustomizedCommand");

        public static string FolderFiles => _resourceLoader.GetString("FolderFiles");

        public static string Browse => _resourceLoader.GetString("Browse");

        public static string URL => _resourceLoader.GetString("URL");

        public static string EnterWebsiteURL => _resourceLoader.GetString("EnterWebsiteURL");

        public static string Application => _resourceLoader.GetString("Application");

        public static string FindMore => _resourceLoader.GetString("FindMore");

        /// <summary>
        /// Ok is the last string of every three-string dialog. OkButton further down is a different
        /// key, so the two texts can differ.
        /// </summary>
        public static string Ok => _resourceLoader.GetString("Ok");

        /// <summary>
        /// Cancel2 and About2 are keys distinct from Cancel and About, and each lookup returns only
        /// the text stored under its own name.
        /// </summary>
        public static string Cancel2 => _resourceLoader.GetString("Cancel2");

        public static string InvalidURL => _resourceLoader.GetString("InvalidURL");

        public static string About2 => _resourceLoader.GetString("About2");

        public static string AppVersion => _resourceLoader.GetString("AppVersion");

        public static string PersonalDataStatement => _resourceLoader.GetString("PersonalDataStatement");

        public static string LanguageSettings => _resourceLoader.GetString("LanguageSettings");

        public static string PersonalDataStatementName => _resourceLoader.GetString("PersonalDataStatementName");

        public static string OkButton => _resourceLoader.GetString("OkButton");

        public static string ResetToDefault => _resourceLoader.GetString("ResetToDefault");

        public static string AllWillBeCleared => _resourceLoader.GetString("AllWillBeCleared");

        /// <summary>
        /// The CloseWithoutSaving dialog type does not use this text; it reads SaveChangesAsk,
        /// SaveChangesContent, Save, DontSave and Cancel instead.
        /// </summary>
        public static string CloseWithoutSaving => _resourceLoader.GetString("CloseWithoutSaving");

        public static string SaveChangesWhenClose => _resourceLoader.GetString("SaveChangesWhenClose");

        public static string ConfLedService => _resourceLoader.GetString("ConfLedService");

        public static string PrivacyPanel => _resourceLoader.GetString("PrivacyPanel");

        public static string BTController => _resourceLoader.GetString("BTController");

        public static string WIFIController => _resourceLoader.GetString("WIFIController");

        public static string MobileController => _resourceLoader.GetString("MobileController");

        public static string PowerScheme => _resourceLoader.GetString("PowerScheme");

        /// <summary>
        /// Warning is the first string of the internal-error, function-exists, uninstall and
        /// fallback dialogs.
        /// </summary>
        public static string Warning => _resourceLoader.GetString("Warning");

        public static string FunctionAlreadyExists => _resourceLoader.GetString("FunctionAlreadyExists");

        /// <summary>
        /// The default branch of CreateDialogMessage also uses this text, so it appears for any
        /// dialog type without its own case.
        /// </summary>
        public static string InternalProcessError => _resourceLoader.GetString("InternalProcessError");

        public static string ClearCustomizedFunction => _resourceLoader.GetString("ClearCustomizedFunction");

        public static string FunctionWillBeCleared => _resourceLoader.GetString("FunctionWillBeCleared");

        public static string Clear => _resourceLoader.GetString("Clear");

        public static string FailedToAddFolder => _resourceLoader.GetString("FailedToAddFolder");

        public static string FailedToAddApp => _resourceLoader.GetString("FailedToAddApp");

        public static string AcoverLED => _resourceLoader.GetString("AcoverLED");

        public static string SaveChangesAsk => _resourceLoader.GetString("SaveChangesAsk");

        public static string SaveChangesContent => _resourceLoader.GetString("SaveChangesContent");

        public static string DontSave => _resourceLoader.GetString("DontSave");

        /// <summary>
        /// ApplicationNotSupported is the first string of both the CouldNotLaunchApp and
        /// AppNotSupported dialogs.
        /// </summary>
        public static string ApplicationNotSupported => _resourceLoader.GetString("ApplicationNotSupported");

        public static string ApplicationNotSupportedContent1 => _resourceLoader.GetString("ApplicationNotSupportedContent1");

        public static string BRIVERIADownloadCenter => _resourceLoader.GetString("BRIVERIADownloadCenter");

        /// <summary>
        /// The CouldNotLaunchApp dialog joins Content2 and Content3 with a newline into one string,
        /// while Content1 is passed on its own.
        /// </summary>
        public static string ApplicationNotSupportedContent2 => _resourceLoader.GetString("ApplicationNotSupportedContent2");

        public static string ApplicationNotSupportedContent3 => _resourceLoader.GetString("ApplicationNotSupportedContent3");

        /// <summary>
        /// ModelNotSupportedContent is the content string of the AppNotSupported dialog.
        /// </summary>
        public static string ModelNotSupportedContent => _resourceLoader.GetString("ModelNotSupportedContent");

        public static string None => _resourceLoader.GetString("None");

        public static string WelcomeTitle => _resourceLoader.GetString("WelcomeTitle");

        public static string IAgree => _resourceLoader.GetString("IAgree");

        public static string IDoNotAgree => _resourceLoader.GetString("IDoNotAgree");

        public static string IUnderstand => _resourceLoader.GetString("IUnderstand");

        public static string NoAppFound => _resourceLoader.GetString("NoAppFound");

        public static string MiniLED => _resourceLoader.GetString("MiniLED");

        public static string OverDrive => _resourceLoader.GetString("OverDrive");

        /// <summary>
        /// DataStatementContent and its numbered variants are independent keys. The digits only
        /// order them by name, and nothing in this class joins them.
        /// </summary>
        public static string DataStatementContent => _resourceLoader.GetString("DataStatementContent");

        public static string DataStatementContent1 => _resourceLoader.GetString("DataStatementContent1");

        public static string DataStatementContent2 => _resourceLoader.GetString("DataStatementContent2");

        public static string DataStatementContent3 => _resourceLoader.GetString("DataStatementContent3");

        public static string DataStatementContent4 => _resourceLoader.GetString("DataStatementContent4");

        public static string DataStatementContent5 => _resourceLoader.GetString("DataStatementContent5");

        public static string BRIVERIAPrivacyPolicy => _resourceLoader.GetString("BRIVERIAPrivacyPolicy");

        public static string DataStatementEnding => _resourceLoader.GetString("DataStatementEnding");

        /// <summary>
        /// The four-, five- and six-item families below each use a separate key per position; the
        /// grouping exists only in their names.
        /// </summary>
        public static string TheFirstOfFourItems => _resourceLoader.GetString("TheFirstOfFourItems");

        public static string TheSecondOfFourItems => _resourceLoader.GetString("TheSecondOfFourItems");

        public static string TheThirdOfFourItems => _resourceLoader.GetString("TheThirdOfFourItems");

        public static string TheFourthOfFourItems => _resourceLoader.GetString("TheFourthOfFourItems");

        public static string List => _resourceLoader.GetString("List");

        public static string Delete => _resourceLoader.GetString("Delete");

        public static string Back => _resourceLoader.GetString("Back");

        public static string Refresh => _resourceLoader.GetString("Refresh");

        public static string Search => _resourceLoader.GetString("Search");

        public static string SelectLanguage => _resourceLoader.GetString("SelectLanguage");

        /// <summary>
        /// PleaseUninstallContent is the content string of the UninstallWPF dialog.
        /// </summary>
        public static string PleaseUninstallContent => _resourceLoader.GetString("PleaseUninstallContent");

        public static string PowerMode => _resourceLoader.GetString("PowerMode");

        public static string NumberPadLock => _resourceLoader.GetString("NumberPadLock");

        public static string TheFirstOfFiveItems => _resourceLoader.GetString("TheFirstOfFiveItems");

        public static string TheSecondOfFiveItems => _resourceLoader.GetString("TheSecondOfFiveItems");

        public static string TheThirdOfFiveItems => _resourceLoader.GetString("TheThirdOfFiveItems");

        public static string TheFourthOfFiveItems => _resourceLoader.GetString("TheFourthOfFiveItems");

        public static string TheFifthOfFiveItems => _resourceLoader.GetString("TheFifthOfFiveItems");

        public static string TheFirstOfSixItems => _resourceLoader.GetString("TheFirstOfSixItems");

        public static string TheSecondOfSixItems => _resourceLoader.GetString("TheSecondOfSixItems");

        public static string TheThirdOfSixItems => _resourceLoader.GetString("TheThirdOfSixItems");

        public static string TheFourthOfSixItems => _resourceLoader.GetString("TheFourthOfSixItems");

        public static string TheFifthOfSixItems => _resourceLoader.GetString("TheFifthOfSixItems");

        public static string TheSixthOfSixItems => _resourceLoader.GetString("TheSixthOfSixItems");

        public static string F10F12Description => _resourceLoader.GetString("F10F12Description");

        public static string General => _resourceLoader.GetString("General");

        public static string MotionTracking => _resourceLoader.GetString("MotionTracking");

        public static string InputSettings => _resourceLoader.GetString("InputSettings");

        public static string FunctionKeyLock => _resourceLoader.GetString("FunctionKeyLock");

        public static string FnKeyLockDescription => _resourceLoader.GetString("FnKeyLockDescription");

        public static string LockedFnKey => _resourceLoader.GetString("LockedFnKey");

        public static string ActivateUserDefinedHotkey => _resourceLoader.GetString("ActivateUserDefinedHotkey");

        public static string NormalFnKey => _resourceLoader.GetString("NormalFnKey");

        public static string ActivateSystemFunctionKey => _resourceLoader.GetString("ActivateSystemFunctionKey");

        public static string ChangeF10F12ModeGoTo1 => _resourceLoader.GetString("ChangeF10F12ModeGoTo1");

        public static string Settings => _resourceLoader.GetString("Settings");

        public static string ChangeF10F12ModeGoTo2 => _resourceLoader.GetString("ChangeF10F12ModeGoTo2");

        public static string BRIVERIAExpertWidgetIsAGraphicalUseInterface => _resourceLoader.GetString("BRIVERIAExpertWidgetIsAGraphicalUseInterface");

        public static string Step => _resourceLoader.GetString("Step");

        public static string ChooseAHotkeyToCustomize => _resourceLoader.GetString("ChooseAHotkeyToCustomize");

        public static string Next => _resourceLoader.GetString("Next");

        public static string AssignACommandToTheSelectedHotkey => _resourceLoader.GetString("AssignACommandToTheSelectedHotkey");

        public static string ClickSaveToConfirm => _resourceLoader.GetString("ClickSaveToConfirm");

        public static string Start => _resourceLoader.GetString("Start");

        public static string QuickTips => _resourceLoader.GetString("QuickTips");

        public static string ClickHereToViewThisTutorialAgain => _resourceLoader.GetString("ClickHereToViewThisTutorialAgain");

        public static string WelcomeTo => _resourceLoader.GetString("WelcomeTo");

        public static string CustomizeYourHotkeys => _resourceLoader.GetString("CustomizeYourHotkeys");

        public static string SetTheHotkeys => _resourceLoader.GetString("SetTheHotkeys");

        /// <summary>
        /// Skip is the last property. A new string needs a property here, a KeyEnum member with the
        /// same name if XAML uses it, and an entry under that key in the Resources map.
        /// </summary>
        public static string Skip => _resourceLoader.GetString("Skip");
    }
}

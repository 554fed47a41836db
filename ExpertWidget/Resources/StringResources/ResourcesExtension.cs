/*
 * Supplies localized strings to XAML as a markup extension. Markup sets Key to a KeyEnum member,
 * and ProvideValue fetches the string stored under that member's name in the "Resources" resource
 * map, optionally passing it through a value converter. One ResourceLoader, created by the static
 * constructor, serves every instance. The enum names follow the property list of the Resources
 * class, so markup and code look up the same keys.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Markup;
using Windows.ApplicationModel.Resources;

namespace ExpertWidget.Resources.StringResources
{
    /// <summary>
    /// The attribute declares string as the extension's result type to the XAML compiler.
    /// </summary>
    [MarkupExtensionReturnType(ReturnType = typeof(string))]
    public class ResourcesExtension : MarkupExtension
    {
        /// <summary>
        /// XAML creates the extension through this public parameterless constructor and then sets
        /// Key, Converter and ConverterParameter as properties.
        /// </summary>
        public ResourcesExtension()
        {
        }

        /// <summary>
        /// Readonly and assigned once in the static constructor, so every instance shares the same
        /// loader.
        /// </summary>
        static readonly ResourceLoader _resourceLoader;

        static ResourcesExtension()
        {
            _resourceLoader = ResourceLoader.GetForViewIndependentUse("Resources");
        }

        /// <summary>
        /// Defaults to __Undefined, so an extension used without a Key yields an empty string and
        /// performs no lookup.
        /// </summary>
        public KeyEnum Key { get; set; } = KeyEnum.__Undefined;

        /// <summary>
        /// Optional; when it is null, ProvideValue returns the looked-up string unchanged.
        /// </summary>
        public IValueConverter Converter { get; set; } = null;

        public object ConverterParameter { get; set; } = null;


        /// <summary>
        /// Example: Key=Warning with no Converter returns GetString("Warning"). With a Converter,
        /// the string goes to Convert with target type string, ConverterParameter and a null
        /// language argument, and whatever Convert returns is used, even if it is not a string. The
        /// Converter also runs on the empty string produced for __Undefined.
        /// </summary>
        protected override object ProvideValue()
        {
            var result = (Key == KeyEnum.__Undefined) ? String.Empty : _resourceLoader.GetString(Key.ToString());
            return (Converter is null) ? result : Converter.Convert(result, typeof(string), ConverterParameter, null);
        }

        /// <summary>
        /// Lookup uses the member name through ToString, so the numeric values never reach the
        /// resource map. They must stay distinct, because if two names shared a value, ToString
        /// would return only one of them.
        /// </summary>
        public enum KeyEnum : int
        {
            /// <summary>
            /// Zero is the enum's default value, and ProvideValue treats it as no key.
            /// </summary>
            __Undefined = 0,
            BluetoothOff = 1,
            BluetoothOn = 2,
            MobileInternetOff = 3,
            MobileInternetOn = 4,
            WIFIOff = 5,
            WIFIOn = 6,
            BRIVERIARecommended = 7,
            BalancedMode = 8,
            HotKeys = 9,
            Reset = 10,
            CommandSetting = 11,
            ClearAll = 12,
            Add = 13,
            About = 14,
            Save = 15,
            Cancel = 16,
            Description = 17,
            CustomizedCommand = 18,
            FolderFiles = 19,
            Browse = 20,
            URL = 21,
            EnterWebsiteURL = 22,
            Application = 23,
            FindMore = 24,
            Ok = 25,
            Cancel2 = 26,
            InvalidURL = 27,
            About2 = 28,
            AppVersion = 29,
            PersonalDataStatement = 30,
            LanguageSettings = 31,
            PersonalDataStatementName = 32,
            OkButton = 33,
            ResetToDefault = 34,
            AllWillBeCleared = 35,
            CloseWithoutSaving = 36,
            SaveChangesWhenClose = 37,
            ConfLedService = 38,
            PrivacyPanel = 39,
            BTController = 40,
            WIFIController = 41,
            MobileController = 42,
            PowerScheme = 43,
            Warning = 44,
            FunctionAlreadyExists = 45,
            InternalProcessError = 46,
            ClearCustomizedFunction = 47,
            FunctionWillBeCleared = 48,
            Clear = 49,
            FailedToAddFolder = 50,
            FailedToAddApp = 51,
            AcoverLED = 52,
            SaveChangesAsk = 53,
            SaveChangesContent = 54,
            DontSave = 55,
            ApplicationNotSupported = 56,
            ApplicationNotSupportedContent1 = 57,
            BRIVERIADownloadCenter = 58,
            ApplicationNotSupportedContent2 = 59,
            ApplicationNotSupportedContent3 = 60,
            ModelNotSupportedContent = 61,
            None = 62,
            WelcomeTitle = 63,
            IAgree = 64,
            IDoNotAgree = 65,
            IUnderstand = 66,
            NoAppFound = 67,
            MiniLED = 68,
            OverDrive = 69,
            DataStatementContent = 70,
            DataStatementContent1 = 71,
            DataStatementContent2 = 72,
            DataStatementContent3 = 73,
            DataStatementContent4 = 74,
            DataStatementContent5 = 75,
            BRIVERIAPrivacyPolicy = 76,
            DataStatementEnding = 77,
            TheFirstOfFourItems = 78,
            TheSecondOfFourItems = 79,
            TheThirdOfFourItems = 80,
            TheFourthOfFourItems = 81,
            List = 82,
            Delete = 83,
            Back = 84,
            Refresh = 85,
            Search = 86,
            SelectLanguage = 87,
            PleaseUninstallContent = 88,
            PowerMode = 89,
            NumberPadLock = 90,
            TheFirstOfFiveItems = 91,
            TheSecondOfFiveItems = 92,
            TheThirdOfFiveItems = 93,
            TheFourthOfFiveItems = 94,
            TheFifthOfFiveItems = 95,
            TheFirstOfSixItems = 96,
            TheSecondOfSixItems = 97,
            TheThirdOfSixItems = 98,
            TheFourthOfSixItems = 99,
            TheFifthOfSixItems = 100,
            TheSixthOfSixItems = 101,
            F10F12Description = 102,
            General = 103,
            MotionTracking = 104,
            InputSettings = 105,
            FunctionKeyLock = 106,
            FnKeyLockDescription = 107,
            LockedFnKey = 108,
            ActivateUserDefinedHotkey = 109,
            NormalFnKey = 110,
            ActivateSystemFunctionKey = 111,
            ChangeF10F12ModeGoTo1 = 112,
            Settings = 113,
            ChangeF10F12ModeGoTo2 = 114,
            BRIVERIAExpertWidgetIsAGraphicalUseInterface = 115,
            Step = 116,
            ChooseAHotkeyToCustomize = 117,
            Next = 118,
            AssignACommandToTheSelectedHotkey = 119,
            ClickSaveToConfirm = 120,
            Start = 121,
            QuickTips = 122,
            ClickHereToViewThisTutorialAgain = 123,
            WelcomeTo = 124,
            CustomizeYourHotkeys = 125,
            SetTheHotkeys = 126,
            /// <summary>
            /// Skip is the last member. A new member needs a matching resource key and the next
            /// unused value.
            /// </summary>
            Skip = 127,
        }
    }
}

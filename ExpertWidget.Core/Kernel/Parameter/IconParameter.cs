namespace ExpertWidget.Kernel.Parameter
{
    public class IconParameter
    {
        /// <summary>
        /// Every member is a constant reached through the type, so an instance carries nothing.
        /// </summary>
        public IconParameter()
        {

        }

        /// <summary>
        /// Being const, each URI is copied at compile time into every assembly that uses it, so a
        /// changed path needs those assemblies rebuilt too.
        /// </summary>
        public const string AssetsIconUnchecked = "ms-appx:///UI/Assets/RadioButtonUnchecked.png";
        public const string AssetsIconChecked = "ms-appx:///UI/Assets/RadioButtonChecked.png";
        public const string AssetsIconDefault = "ms-appx:///UI/Assets/Default.png";
        public const string AssetsIconURL = "ms-appx:///UI/Assets/Url.png";
        public const string AssetsIconFile = "ms-appx:///UI/Assets/File.png";
        public const string AssetsIconFolder = "ms-appx:///UI/Assets/Folder.png";
        public const string AssetsIconNone = "ms-appx:///UI/Assets/None.png";
        public const string AssetsIconWifiController = "ms-appx:///UI/Assets/WIFIController.png";
        public const string AssetsIconMobileController = "ms-appx:///UI/Assets/MobileController.png";
        public const string AssetsIconBtController = "ms-appx:///UI/Assets/BTController.png";
        /// <summary>
        /// PowerScheme.png also serves PowerMode, and ConfLedService.png also serves AcoverLED,
        /// through the function-command icon map.
        /// </summary>
        public const string AssetsIconPowerScheme = "ms-appx:///UI/Assets/PowerScheme.png";
        public const string AssetsIconPrivacyPanel = "ms-appx:///UI/Assets/PrivacyPanel.png";
        public const string AssetsIconConfLEDService = "ms-appx:///UI/Assets/ConfLedService.png";
        public const string AssetsIconMiniLED = "ms-appx:///UI/Assets/MiniLED.png";
        public const string AssetsIconOverDrive = "ms-appx:///UI/Assets/OverDrive.png";
        public const string AssetsIconNumberPadLock = "ms-appx:///UI/Assets/NumberPadLock.png";
    }
}

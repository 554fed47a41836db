/*
 * Built-in function commands a key can take, numbered 0 to 13; their member names serve as string
 * keys in the icon and setting-type maps.
 */
namespace ExpertWidget.Kernel.Enumeration
{
    public enum SupportedDefaultFunctionCommandType
    {
        None = 0,
        WIFIController = 1,
        MobileController = 2,
        BTController = 3,
        PowerScheme = 4,
        PrivacyPanel = 5,
        ConfLedService = 6,
        MiniLED = 7,
        OverDrive = 8,
        ArcSoft = 9,
        PowerMode = 10,
        NumberPadLock = 11,
        Morpho = 12,
        AcoverLED = 13
    }
}

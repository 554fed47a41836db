/*
 * String constants naming the function commands a key can be assigned. UserBehaviorDataCollector
 * maps an empty selection to FnNone and a name missing from SettingTypeIdForDB to FnOther. The
 * values are the lookup keys, so FnConfLEDService's value differs in casing from its constant
 * name.
 */
namespace ExpertWidget.Kernel.Parameter
{
    public class DefaultFunctionCommandParameter
    {
        public const string FnNone = "None";
        public const string FnWIFIController = "WIFIController";
        public const string FnMobileController = "MobileController";
        public const string FnBTController = "BTController";
        public const string FnPowerScheme = "PowerScheme";
        public const string FnPrivacyPanel = "PrivacyPanel";
        public const string FnConfLEDService = "ConfLedService";
        public const string FnMiniLED = "MiniLED";
        public const string FnOverDrive = "OverDrive";
        public const string FnArcSoft = "ArcSoft";
        public const string FnPowerMode = "PowerMode";
        public const string FnNumberPadLock = "NumberPadLock";
        public const string FnMorpho = "Morpho";
        public const string FnOther = "Other";
        public const string FnAcoverLED = "AcoverLED";
    }
}

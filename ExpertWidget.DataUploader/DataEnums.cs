/*
 * Defines the id sets behind the stored usage rows. Each member's default 0-based position is both
 * the integer kept in the database and the array index CustomMetricTracker uses, so inserting or
 * reordering members changes what existing rows mean.
 */
namespace ExpertWidget.DataUploader
{
    class DataEnums
    {
        public enum FnKeyId
        {
            Fn1,
            Fn2,
            Fn3,
            Fn4,
        }

        public enum SettingTypeId
        {
            Path,
            URL,
            App,
            None,
            StatusLight,
            PrivacyPanel,
            BT,
            WiFi,
            PowerScheme,
            Mobile,
            MiniLED,
            OverDrive
        }

        public enum LanguageId
        {
            English,
            TraditionalChinese,
            SimplifiedChinese,
            Russian,
            French,
            German,
            Spanish,
            Italian,
            Dutch,
            Indonesian,
            Japanese,
            Korean,
            Thai,
            Arabic
        }
    }
}

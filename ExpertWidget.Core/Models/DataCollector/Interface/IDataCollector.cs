/*
 * Contract for recording user activity: a usage timer start and end, language choice and
 * function-key assignment.
 */
namespace ExpertWidget.Models.DataCollector.Interface
{
    public interface IDataCollector
    {
        void UserDataTimerStart();
        void UserDataTimerEnd();
        void UserDataSetLanguage(string currentLanguage);
        void UserDataSetFnKey(int functionKey, string selectedFunc);
        void UserDataSetDefaultLanguage();
    }
}

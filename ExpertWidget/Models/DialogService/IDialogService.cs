/*
 * Declares the dialog contract: turn a DialogMessageType into a DialogMessage, then show that
 * message.
 */
namespace ExpertWidget.Models.DialogService
{
    using ExpertWidget.Kernel.Enumeration;

    public interface IDialogService
    {
        public abstract void ShowMessage(DialogMessage dlgMsg);

        public abstract DialogMessage CreateDialogMessage(DialogMessageType result);
    }
}

/*
 * Contract for building a dialog message from a DialogMessageType and showing it.
 */
using ExpertWidget.Kernel.Enumeration;

namespace ExpertWidget.Models.DialogService
{
    public interface IDialogService
    {
        void ShowMessage(DialogMessage dlgMsg);
        DialogMessage CreateDialogMessage(DialogMessageType result);
    }
}

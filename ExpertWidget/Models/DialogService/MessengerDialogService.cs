/*
 * Builds localized dialog messages from a DialogMessageType and shows them by broadcasting them
 * over a CommunityToolkit messenger; it never opens a window itself. A caller first calls
 * CreateDialogMessage to get a DialogMessage, may adjust it, then passes it to ShowMessage, which
 * forwards it to the private Show. A message is only delivered if a recipient has registered for
 * DialogMessage on the same messenger instance under the ShowMessageToken string. A static test
 * switch, shared by every instance, replaces every built message with fixed placeholder text.
 */
namespace ExpertWidget.Models.DialogService
{
    using ExpertWidget.Kernel.Enumeration;
    using CommunityToolkit.Mvvm.Messaging;

    public class MessengerDialogService : IDialogService
    {
        /// <summary>
        /// The messenger is kept for the object's lifetime and Show sends on it, so recipients must
        /// register with this same messenger instance.
        /// </summary>
        public MessengerDialogService(IMessenger messenger)
        {
            _messenger = messenger;
        }

        /// <summary>
        /// This token string pairs the sender with its recipients. A recipient registered under any
        /// other token, or under none, does not receive these messages.
        /// </summary>
        public static string ShowMessageToken => "ShowMessage";

        /// <summary>
        /// The field is static, so setting it affects every MessengerDialogService in the process
        /// until it is set back to false.
        /// </summary>
        private static bool _isDefaultDialogForTest;
        public static bool IsDefaultDialogForTest { get { return _isDefaultDialogForTest; } set { _isDefaultDialogForTest = value; } }

        private readonly IMessenger _messenger;

        public void ShowMessage(DialogMessage dlgMsg)
        {
            Show(dlgMsg);
        }

        public DialogMessage CreateDialogMessage(DialogMessageType result)
        {
            DialogMessage dialogMessage;

            // In test mode the requested type is ignored: each call returns the same three-string
            // message and leaves Token unset.
            if (IsDefaultDialogForTest)
            {
                dialogMessage = new DialogMessage("Test Title", "Test Content", "Test Button");
                return dialogMessage;
            }

            // The three-string cases end with Ok. Reset and Clear each add Cancel after their
            // action word. CloseWithoutSaving passes Save, DontSave and Cancel. Each Resources
            // property is read at the moment the message is built.
            switch (result)
            {
                case DialogMessageType.InternalProcessError:
                    dialogMessage = new DialogMessage(
                                            Resources.StringResources.Resources.Warning,
                                            Resources.StringResources.Resources.InternalProcessError,
                                            Resources.StringResources.Resources.Ok);
                    break;

                case DialogMessageType.Reset:
                    dialogMessage = new DialogMessage(
                                            Resources.StringResources.Resources.ResetToDefault,
                                            Resources.StringResources.Resources.AllWillBeCleared,
                                            Resources.StringResources.Resources.Reset,
                                            Resources.StringResources.Resources.Cancel);
                    break;

                case DialogMessageType.Clear:
                    dialogMessage = new DialogMessage(
                                            Resources.StringResources.Resources.ClearCustomizedFunction,
                                            Resources.StringResources.Resources.FunctionWillBeCleared,
                                            Resources.StringResources.Resources.Clear,
                                            Resources.StringResources.Resources.Cancel);
                    break;

                case DialogMessageType.FunctionCommandAlreadyExists:
                    dialogMessage = new DialogMessage(
                                            Resources.StringResources.Resources.Warning,
                                            Resources.StringResources.Resources.FunctionAlreadyExists,
                                            Resources.StringResources.Resources.Ok);
                    break;

                // This case uses the six-string constructor: ApplicationNotSupported, the first
                // content string, a label, a web address, then the second and third content
                // strings joined by a newline into one string, and finally Ok.
                case DialogMessageType.CouldNotLaunchApp:
                    dialogMessage = new DialogMessage(
                        Resources.StringResources.Resources.ApplicationNotSupported,
                        Resources.StringResources.Resources.ApplicationNotSupportedContent1,
                        Resources.StringResources.Resources.BRIVERIADownloadCenter,
                        "https://www.vendor.example/support/Download-Center/",
                        Resources.StringResources.Resources.ApplicationNotSupportedContent2 + "\n" + Resources.StringResources.Resources.ApplicationNotSupportedContent3,
                        Resources.StringResources.Resources.Ok);
                    // Only this case and the three below set Token, each to its enum member name,
                    // for example "CouldNotLaunchApp". The other cases leave Token as
                    // DialogMessage sets it, so a handler can tell these four apart from the rest
                    // by Token.
                    dialogMessage.Token = DialogMessageType.CouldNotLaunchApp.ToString();
                    break;

                case DialogMessageType.AppNotSupported:
                    dialogMessage = new DialogMessage(
                        Resources.StringResources.Resources.ApplicationNotSupported,
                        Resources.StringResources.Resources.ModelNotSupportedContent,
                        Resources.StringResources.Resources.Ok);
                    dialogMessage.Token = DialogMessageType.AppNotSupported.ToString();
                    break;

                case DialogMessageType.CloseWithoutSaving:
                    dialogMessage = new DialogMessage(
                        Resources.StringResources.Resources.SaveChangesAsk,
                        Resources.StringResources.Resources.SaveChangesContent,
                        Resources.StringResources.Resources.Save,
                        Resources.StringResources.Resources.DontSave,
                        Resources.StringResources.Resources.Cancel);
                    dialogMessage.Token = DialogMessageType.CloseWithoutSaving.ToString();
                    break;

                case DialogMessageType.UninstallWPF:
                    dialogMessage = new DialogMessage(
                        Resources.StringResources.Resources.Warning,
                        Resources.StringResources.Resources.PleaseUninstallContent,
                        Resources.StringResources.Resources.Ok);
                    dialogMessage.Token = DialogMessageType.UninstallWPF.ToString();
                    break;

                // Any other enum value, including an undefined integer cast to the enum, gets the
                // InternalProcessError strings and no Token, so the method never returns null.
                default:
                    dialogMessage = new DialogMessage(
                                            Resources.StringResources.Resources.Warning,
                                            Resources.StringResources.Resources.InternalProcessError,
                                            Resources.StringResources.Resources.Ok);
                    break;
            }

            return dialogMessage;
        }

        /// <summary>
        /// The explicit generic arguments select the overload that takes a string token.
        /// CommunityToolkit messengers deliver to each matching recipient before Send returns, and
        /// a send with no registered recipient has no effect.
        /// </summary>
        private void Show(DialogMessage dialogMessage) => _messenger.Send<DialogMessage, string>(dialogMessage, ShowMessageToken);

    }
}

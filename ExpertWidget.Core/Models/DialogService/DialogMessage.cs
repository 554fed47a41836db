using System;

namespace ExpertWidget.Models.DialogService
{
    /// <summary>
    /// Dialog custom message. It is mainly for <see cref="Models.DialogService.DialogService"/>.
    /// <see cref="Models.DialogService.DialogMessage"/> offers two parameter model/constructor please reference its constructor to know more.
    /// </summary>
    public class DialogMessage
    {
        #region Properties
        public string TitleText { get; private set; }

        public string ContentText1 { get; private set; }

        /// <summary>
        /// The hyperlink text and URL are only set by the hyperlink constructor or afterwards
        /// through the public setter.
        /// </summary>
        public string ContentTextHyperlinkText { get; set; }

        public string ContentTextHyperlink { get; set; }

        public string ContentText2 { get; set; }

        public string ContentText3 { get; set; }

        public string BtnPrimaryText { get; private set; }

        public string BtnSecondaryText { get; private set; }

        public string BtnNoneText { get; private set; }

        /// <summary>
        /// Token is not set by any constructor, and Equals does not compare it.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// A post action is null unless the caller assigns it after construction.
        /// </summary>
        public Action PostActionPrimary { get; set; }

        public Action PostActionSecondary { get; set; }

        public Action PostActionNone { get; set; }
        #endregion

        /// <summary>
        /// Constructor for <see cref="Models.DialogService.DialogMessage"/>.
        /// </summary>
        /// <param name="title">Dialog title message.</param>
        /// <param name="content">Dialog content message.</param>
        /// <param name="btnNone">None button message and it will close dialog when user click.</param>
        public DialogMessage(string title, string content, string btnNone)
        {
            // Only the None button gets text here; Primary and Secondary are set to null so the
            // dialog shows just the closing button.
            TitleText = title;
            ContentText1 = content;

            BtnPrimaryText = null;
            BtnSecondaryText = null;
            BtnNoneText = btnNone;
        }

        /// <summary>
        /// Constructor for <see cref="Models.DialogService.DialogMessage"/>.
        /// </summary>
        /// <param name="title">Dialog title message.</param>
        /// <param name="content">Dialog content message.</param>
        /// <param name="btnPrimary">Primary button message.</param>
        /// <param name="btnNone">None button message and it will close dialog when user click.</param>
        public DialogMessage(string title, string content, string btnPrimary, string btnNone)
        {
            // Secondary stays null, so this form gives a two-button dialog with Primary and None.
            TitleText = title;
            ContentText1 = content;

            BtnPrimaryText = btnPrimary;
            BtnSecondaryText = null;
            BtnNoneText = btnNone;
        }

        /// <summary>
        /// Constructor for <see cref="Models.DialogService.DialogMessage"/>.
        /// </summary>
        /// <param name="title">Dialog title message.</param>
        /// <param name="content">Dialog content message.</param>
        /// <param name="btnPrimary">Primary button message.</param>
        /// <param name="btnSecondary">Secondary button message.</param>
        /// <param name="btnNone">None button message and it will close dialog when user click.</param>
        public DialogMessage(string title, string content, string btnPrimary, string btnSecondary, string btnNone)
        {
            // All three button texts are set, so this form gives a dialog with three buttons.
            TitleText = title;
            ContentText1 = content;

            BtnPrimaryText = btnPrimary;
            BtnSecondaryText = btnSecondary;
            BtnNoneText = btnNone;
        }

        /// <summary>
        /// Constructor for <see cref="Models.DialogService.DialogMessage"/>.
        /// </summary>
        /// <param name="title">Dialog title message.</param>
        /// <param name="content1">Dialog content prefix message.</param>
        /// <param name="hyperlinkText">Dialog content hyperlink message.</param>
        /// <param name="hyperlink">Dialog content hyperlink url.</param>
        /// <param name="content2">Dialog content suffix message.</param>
        /// <param name="btnPrimary">Primary button message.</param>
        public DialogMessage(string title, string content1, string hyperlinkText, string hyperlink, string content2, string btnPrimary)
        {
            // This constructor sets no None or Secondary button, so both stay null and only the
            // Primary button carries text.
            TitleText = title;
            ContentText1 = content1;
            ContentTextHyperlinkText = hyperlinkText;
            ContentTextHyperlink = hyperlink;
            ContentText2 = content2;
            BtnPrimaryText = btnPrimary;
        }

        #region Public Override Method
        /// <summary>
        /// Override <see cref="object.Equals(object)"/> method for <see cref="Models.DialogService.DialogMessage"/>.
        /// </summary>
        /// <param name="obj">Target <see cref="System.Object"/> to be compared.</param>
        /// <returns>Result of comparision <see cref="Models.DialogService.DialogMessage"/> and target <see cref="System.Object"/>.</returns>
        public override bool Equals(object obj)
        {
            // Two messages are equal only when every text and all three post-action delegates
            // match; the delegates are compared with delegate equality, so two separately created
            // lambdas with the same body do not count as equal.
            DialogMessage other = obj as DialogMessage;
            return other != null
                && TitleText == other.TitleText
                && ContentText1 == other.ContentText1
                && ContentTextHyperlinkText == other.ContentTextHyperlinkText
                && ContentTextHyperlink == other.ContentTextHyperlink
                && ContentText2 == other.ContentText2
                && ContentText3 == other.ContentText3
                && BtnPrimaryText == other.BtnPrimaryText
                && BtnSecondaryText == other.BtnSecondaryText
                && BtnNoneText == other.BtnNoneText
                && PostActionPrimary == other.PostActionPrimary
                && PostActionSecondary == other.PostActionSecondary
                && PostActionNone == other.PostActionNone;
        }
        #endregion
    }
}

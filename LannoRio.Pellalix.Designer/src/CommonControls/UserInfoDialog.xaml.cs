using System;
using System.Windows;

namespace LannoRio.Pellalix.Designer.CommonControls
{
    /// <summary>
    /// Interaction logic for UserInfoDialog.xaml. The dialog shows itself modally from its
    /// constructor; afterwards DialogResult is true for OK or Yes and false for No or a closed window,
    /// and MessageBoxResult tells Yes from No.
    /// </summary>
    public partial class UserInfoDialog : Window
    {
        /// <summary>
        /// Yes only when the Yes button was pressed.
        /// </summary>
        public UserInfoDialogResult MessageBoxResult { get; private set; } = UserInfoDialogResult.No;

        public UserInfoDialog(string message, string title, UserDialogTypes dialogType, UserInfoDialogButton button = UserInfoDialogButton.OK)
        {
            InitializeComponent();
            this.Title = title;
            this.tbMessage.Text = message;
            switch (dialogType)
            {
                case UserDialogTypes.UserError:
                    this.tbSymbol.Text = "\u26D4";
                    break;
                case UserDialogTypes.UserExclamation:
                case UserDialogTypes.UserWarning:
                    this.tbSymbol.Text = "\u26A0";
                    break;
                case UserDialogTypes.UserInformation:
                    this.tbSymbol.Text = "\u2139";
                    break;
                case UserDialogTypes.UserQuestion:
                    this.tbSymbol.Text = "?";
                    break;
            }
            // Enter presses OK only where OK is shown, so it never answers a Yes/No question.
            this.btnOK.IsDefault = button == UserInfoDialogButton.OK;
            this.btnOK.Visibility = button == UserInfoDialogButton.OK ? Visibility.Visible : Visibility.Collapsed;
            this.btnYes.Visibility = button == UserInfoDialogButton.YesNo ? Visibility.Visible : Visibility.Collapsed;
            this.btnNo.Visibility = this.btnYes.Visibility;
            this.ShowDialog();
        }

        public UserInfoDialog(string message, UserDialogTypes dialogType, UserInfoDialogButton button = UserInfoDialogButton.OK)
            : this(message, dialogType.ToString().Replace("User", string.Empty), dialogType, button)
        {
        }

        /// <summary>
        /// Shows the message followed by the messages of the exception and its inner exceptions.
        /// </summary>
        public UserInfoDialog(Exception exception, string message, string title)
            : this(message + Environment.NewLine + Environment.NewLine + global::Pellalix.Common.Functions.GetExceptionMessage(exception), title, UserDialogTypes.UserError)
        {
        }

        public UserInfoDialog(Exception exception, string title = "Error")
            : this(global::Pellalix.Common.Functions.GetExceptionMessage(exception), title, UserDialogTypes.UserError)
        {
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = UserInfoDialogResult.Yes;
            this.DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.MessageBoxResult = UserInfoDialogResult.No;
            this.DialogResult = false;
        }
    }

    /// <summary>
    /// The kind of message; it picks the symbol, and the title when none is given.
    /// </summary>
    public enum UserDialogTypes
    {
        UserError,
        UserExclamation,
        UserInformation,
        UserQuestion,
        UserWarning
    }

    public enum UserInfoDialogButton
    {
        OK,
        YesNo
    }

    public enum UserInfoDialogResult
    {
        Yes,
        No
    }
}

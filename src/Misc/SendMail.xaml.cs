/*
 * Shows a mail form with the recipient prefilled from the constructor, and on Send mails the typed
 * subject and body through MailUtils using the shared PrincipalBase.MailConfiguration. The subject
 * gets the username appended. The window closes only after a send that did not throw, and any
 * failure goes to ExceptionHandler with the window left open.
 */
using MileLio.Commons.UI.BaseWindows;
using MileLio.Commons.Utils;
using System.Windows;
using System.Windows.Input;

namespace MileLio.Commons.UI.Misc
{
    /// <summary>
    /// Interaction logic for SendMail.xaml
    /// </summary>
    public partial class SendMail : Window
    {
        private string SendMailAdressTO;
        private string Branch;
        private string Username;
        private string CompanyName;
        private bool SendMailAsync;

        public SendMail(string sendMailAdressTO, string companyName, string branch, string username, bool SendMailAsync)
        {
            this.SendMailAdressTO = sendMailAdressTO;
            this.Branch = branch;
            this.Username = username;
            this.CompanyName = companyName;
            this.SendMailAsync = SendMailAsync;
            InitializeComponent();
            this.TxtTo.Text = SendMailAdressTO;
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The username is added in parentheses, so a header of Stock with username admin
                // gives the subject Stock (admin).
                string subject = string.Format("{0} ({1})", TxtHeader.Text, Username);

                using (new WaitCursorHelper(this))
                {
                    MileLio.Common.Utils.MailUtils.SendMail(PrincipalBase.MailConfiguration, TxtTo.Text, subject, this.TxtContent.Text, this.SendMailAsync);
                    // Close sits after the send inside the wait-cursor scope, so a send that
                    // throws skips it and the form stays open with its text intact.
                    Close();
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.HandleException(exc, this);
            }
        }

        private void TxtHeader_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Return in the subject box moves focus to the body, so Return does not end
            // up in the subject.
            if (e.Key == System.Windows.Input.Key.Return)
                this.TxtContent.Focus();
        }


    }
}

/*
 * Shows message boxes that fall back to the localized addinTitle string when no title is given.
 * ShowException turns exceptions into user messages and handles web errors from the server by
 * status: 410 Gone ends the session and offers a new logon, 401 is replaced by localized text, and
 * 500 reads the response body for a server diagnose message.
 */
using System;
using System.Windows.Forms;
using NordeVan.User;
using System.Net;
using System.IO;

namespace NordeVan.Tools
{
    public static class MessageHelper
    {
        public static bool ShowQuestion(string message, string title = null) {
            // A TopMost owner form keeps the question above other windows, and it is disposed once
            // the box closes.
            Form form = new Form { TopMost = true };
            DialogResult dlgRes = MessageBox.Show(form, message, 
                string.IsNullOrEmpty(title) ? NordeVanStrings.Get("addinTitle") : title, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            form.Dispose();
            // Yes is the default button, and only a Yes answer returns true.
            return dlgRes == DialogResult.Yes;
        }

        public static void ShowInfo(string message, string title = null)
        {
            MessageBox.Show(message, string.IsNullOrEmpty(title) ? NordeVanStrings.Get("addinTitle") : title,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowError(string message, string title = null)
        {
            // The cursor is reset so the error box is not shown under a wait cursor.
            Cursor.Current = Cursors.Default;
            MessageBox.Show(message, string.IsNullOrEmpty(title) ? NordeVanStrings.Get("addinTitle") : title, 
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowException(Exception exception, string title = null) {
            Cursor.Current = Cursors.Default;
            string message = exception.Message;
            // Sesson gone or unautorized
            if (exception is WebException webEx) {
                HttpWebResponse response = webEx.Response as HttpWebResponse;
                if (response != null)
                {
                    switch (response.StatusCode)
                    {
                        // On Gone the state is set to DISCONNECTED and Logout runs whatever the
                        // answer; Logon runs only after Yes, and no error box is shown.
                        case HttpStatusCode.Gone:
                            Session.instance.State = SessionState.DISCONNECTED;
                            var retryLogon = ShowQuestion(NordeVanStrings.Get("erroSessionGone"), NordeVanStrings.Get("erroSessionGoneTitle"));
                            Session.instance.Logout();
                            if (retryLogon)
                                Session.instance.Logon();
                            return;
                        case HttpStatusCode.Unauthorized:
                            message = NordeVanStrings.Get("erroUnauthorized");
                            break;
                        case HttpStatusCode.InternalServerError:
                            // The whole body is read, and getMessage returns the first diagnose
                            // message or the raw body if it has none.
                            var responseStream = response.GetResponseStream();
                            if (responseStream != null) {
                                using (var reader = new StreamReader(responseStream))
                                {
                                    var responseString = reader.ReadToEnd();
                                    // Try to get the server message
                                    if (!string.IsNullOrEmpty(responseString))
                                        message = ServerDiagnoseError.getMessage(responseString);
                                }
                            }
                            break;
                    }
                }
            }
            // Other status codes and non-web exceptions show the exception's own Message.
            ShowError(message, title);
        }
    }
}

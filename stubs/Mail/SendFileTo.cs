// Stand-in for the MAPI mail hand-over (SendFileTo): it gathers the recipients and attachments of a
// draft, but no mail client is present here, so none is detected and no draft is ever opened.
using System;
using System.Collections.Generic;

namespace Velteza.Services.Email
{
    /// <summary>
    /// Opens a mail draft with recipients and attachments in the default mail client.
    /// </summary>
    public class SendFileTo
    {
        private readonly List<string> recipientsTo = new List<string>();
        private readonly List<string> attachments = new List<string>();

        public IList<string> RecipientsTo => recipientsTo;

        public IList<string> Attachments => attachments;

        public void AddRecipientTo(string email)
        {
            recipientsTo.Add(email);
        }

        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        /// <summary>
        /// Whether a default mail client is registered; there is none here.
        /// </summary>
        public bool DetectDefaultClient()
        {
            return false;
        }

        /// <summary>
        /// Opens the draft in the default mail client; without one it cannot be opened.
        /// </summary>
        public void SendMailPopup(string subject, string body)
        {
            throw new InvalidOperationException("No mail client is present to open the mail \"" + subject + "\".");
        }
    }
}

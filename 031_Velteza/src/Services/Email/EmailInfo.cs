namespace Velteza.Services.Email
{
    /// <summary>
    /// A mail to hand to the mail program: recipient, subject, text and an optional attachment.
    /// </summary>
    public class EmailInfo
    {
        public EmailInfo(string target, string subject, string content, string attachmentPath)
        {
            Target = target;
            Subject = subject;
            Content = content;
            AttachmentPath = attachmentPath;
        }

        /// <summary>
        /// The address the mail goes to.
        /// </summary>
        public string Target { get; set; }

        public string Subject { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// The file sent with the mail; empty for none.
        /// </summary>
        public string AttachmentPath { get; set; }
    }
}

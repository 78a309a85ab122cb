// Stand-in for e-mail through MAPI (Outlook): a message is filed, with its attachments,
// into a folder of the outbox named by the settings instead of being sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// An e-mail message with attachments.
    /// </summary>
    public class EmailMAPI
    {
        /// <summary>
        /// Recipients of the message
        /// </summary>
        private readonly List<string> recipients = new List<string>();

        /// <summary>
        /// Files attached
        /// </summary>
        private readonly List<string> attachments = new List<string>();

        /// <summary>
        /// Folder the messages are filed into
        /// </summary>
        public static string Outbox { get; set; } = Path.Combine(Path.GetTempPath(), "Outbox");

        /// <summary>
        /// Adds a recipient
        /// </summary>
        public void AddRecipientTo(string address)
        {
            recipients.Add(address);
        }

        /// <summary>
        /// Attaches a file
        /// </summary>
        public void AddAttachment(string filename)
        {
            attachments.Add(filename);
        }

        /// <summary>
        /// Files the message and its attachments in a folder of the outbox
        /// </summary>
        /// <returns>True once filed</returns>
        public bool SendMailDirect(string subject, string body)
        {
            string folder = Path.Combine(Outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff"));
            Directory.CreateDirectory(folder);
            foreach (string attachment in attachments)
            {
                File.Copy(attachment, Path.Combine(folder, Path.GetFileName(attachment)), true);
            }

            StringBuilder message = new StringBuilder();
            message.AppendLine("To: " + string.Join("; ", recipients));
            message.AppendLine("Subject: " + subject);
            message.AppendLine();
            message.AppendLine(body);
            File.WriteAllText(Path.Combine(folder, "message.txt"), message.ToString());
            return true;
        }
    }
}

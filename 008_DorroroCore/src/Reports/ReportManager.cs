/*
 * Packages diagnostic data into a zip and sends report emails through the default mail client.
 * CreateDiagZipFile saves the current run's statistics and, when an online topology exists,
 * serializes it into the trace directory. It then gathers files from the Captures, Logs and Trace
 * subdirectories plus a few optional settings and statistics files, and zips them. SendReportEmail
 * attaches a file only if it exists and is at most 20,000,000 bytes. Otherwise it appends a note
 * to the body, then shows the mail popup on a separate STA thread.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Services.Email;
using Velteza.Services.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Dorroro.Core.Reports
{
    public class ReportManager : IReportManager
    {
        private readonly ITopologyManager topologyManager;
        private readonly IStatisticsManager statisticsManager;

        public ReportManager(ITopologyManager topologyManager, IStatisticsManager statisticsManager)
        {
            this.topologyManager = topologyManager;
            this.statisticsManager = statisticsManager;
        }

        /// <summary>
        /// Changes the passed EmailInfo: it may clear AttachmentPath and append to Content. Ok
        /// means only that the popup thread was started, not that mail was sent. Fail is returned
        /// only when no default client is detected. A missing attachment file gives neither an
        /// attachment nor a note.
        /// </summary>
        public Result SendReportEmail(EmailInfo emailInfo)
        {
            var sendFileTo = new SendFileTo();
            sendFileTo.AddRecipientTo(emailInfo.Target);
            if (File.Exists(emailInfo.AttachmentPath))
            {
                var fileInfo = new FileInfo(emailInfo.AttachmentPath);
                var fileSize = fileInfo.Length;
                // A 25,000,000-byte file exceeds the limit, so the path becomes empty and the note
                // is added below; a file of exactly 20,000,000 bytes is kept.
                emailInfo.AttachmentPath = fileSize > 20000000 ? string.Empty : emailInfo.AttachmentPath;
                if (!string.IsNullOrEmpty(emailInfo.AttachmentPath))
                {
                    sendFileTo.AddAttachment(emailInfo.AttachmentPath);
                }
                else
                {
                    emailInfo.Content += "\n\nThe size of diag.zip file is too big to be sent via email.";
                }
            }

            // Read after the size check so any appended note is part of the body.
            var body = emailInfo.Content;

            if (sendFileTo.DetectDefaultClient())
            {
                // The method returns before this thread runs, and the popup appears about one
                // second later.
                var thread = new Thread(() =>
                {
                    Thread.Sleep(1000);
                    sendFileTo.SendMailPopup(emailInfo.Subject, body);
                });
                // The apartment state must be set before Start, or .NET throws; the popup call
                // runs on this STA thread.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                return Result.Ok();
            }

            return Result.Fail("Email not sent.");
        }

        public EmailInfo CreateReportEmail(string email, string title, string description, string attachmentPath)
        {
            var emailInfo = new EmailInfo(email, title, description, attachmentPath);
            return emailInfo;
        }

        public void CreateDiagZipFile(string path, string name)
        {
            
            // Saved before files are gathered, so the zip reflects the current run's statistics
            // when Statistics.xml is written.
            statisticsManager.SaveStatisticsRecordsFromCurrentRun();
            if (topologyManager.OnlineTopology != null)
            {
                if (!Directory.Exists(DorroroPath.DorroroTracePath))
                {
                    Directory.CreateDirectory(DorroroPath.DorroroTracePath);
                }

                // Overwrites any earlier snapshot of the same name on each call.
                var topologyPath = Path.Combine(DorroroPath.DorroroTracePath, "diag_topo.xml");
                topologyManager.OnlineTopology.Serialize(topologyPath);
            }

            var files = GetFiles();
            Zip.ZipFiles(files, Path.Combine(Path.Combine(path, name)), false, true,
                DorroroPath.AppDataDirectory);
        }

        /// <summary>
        /// Directories that do not exist contribute nothing; each single file is added only if
        /// present.
        /// </summary>
        private IList<string> GetFiles()
        {
            var files = new List<string>();
            files.AddRange(GetFiles(Path.Combine(DorroroPath.AppDataSubDirectory, "Captures")));
            files.AddRange(GetFiles(Path.Combine(DorroroPath.AppDataSubDirectory, "Logs")));
            files.AddRange(GetFiles(Path.Combine(DorroroPath.AppDataSubDirectory, "Trace")));
            var path = Path.Combine(DorroroPath.AppDataSubDirectory, "Statistics.xml");
            if (File.Exists(path))
            {
                files.Add(path);
            }
            var optionsBackupPath = Path.Combine(DorroroPath.AppDataSubDirectory, "OptionsV2.backup");
            if (File.Exists(optionsBackupPath))
            {
                files.Add(optionsBackupPath);
            }

            var optionsPath = Path.Combine(DorroroPath.AppDataSubDirectory, "OptionsV2.xm");
            if (File.Exists(optionsPath))
            {
                files.Add(optionsPath);
            }

            return files;
        }

        /// <summary>
        /// Returns an empty list when the directory is absent; otherwise lists every file
        /// recursively.
        /// </summary>
        private List<string> GetFiles(string path)
        {
            var files = new List<string>();
            if (Directory.Exists(path))
            {
                // Sorted by full path with the default string comparer, so which match is found
                // first below depends on this order.
                files = Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories).OrderBy(s => s).ToList();
                // Only the first path containing the scanner capture path is dropped; any further
                // matches stay in the list.
                var last = files.FirstOrDefault(p => p.Contains(DorroroPath.DorroroScannerCapturePath));
                if (!string.IsNullOrEmpty(last))
                {
                    files.Remove(last);
                }
            }

            return files;
        }
    }
}

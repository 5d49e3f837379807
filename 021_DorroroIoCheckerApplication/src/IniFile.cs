namespace Dorroro.IoCheckerApplication
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Prism.Events;
    using Dorroro.Common.Events;
    using Dorroro.Gui.Common.Events.IOCheck;
    using Velteza.Common.Base;

    /// <summary>
    /// Class for representing an Ini-File.
    /// </summary>
    public class IniFile : IIniFile
    {
        /// <summary>
        /// Initializes a new instance of the IniFile class.
        /// </summary>
        /// <param name="eventAggregator">
        /// Provides loosely coupled publish/subscribe events between objects.
        /// </param>
        public IniFile(IEventAggregator eventAggregator)
        {
            this.Sections = new Dictionary<string, Dictionary<string, string>>();
            this.Buffer = new Dictionary<string, string>();
            this.EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Initializes a new instance of the IniFile class.
        /// </summary>
        /// <param name="isCacheActive">If true the Inimanager caches the it's settings.</param>
        /// <param name="eventAggregator">
        /// Provides loosely coupled publish/subscribe events between objects.
        /// </param>
        public IniFile(bool isCacheActive, IEventAggregator eventAggregator)
        {
            this.Sections = new Dictionary<string, Dictionary<string, string>>();
            this.Buffer = new Dictionary<string, string>();
            this.IsCacheActive = isCacheActive;
            this.EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Gets the EventAggregator.
        /// </summary>
        /// <value>
        /// The EventAggregator.
        /// </value>
        public IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// Gets the sections.
        /// </summary>
        /// <value>
        /// The sections.
        /// </value>
        public Dictionary<string, Dictionary<string, string>> Sections { get; private set; }

        /// <summary>
        /// Gets or sets the writer.
        /// </summary>
        /// <value>
        /// The writer.
        /// </value>
        public System.IO.StreamWriter Writer { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is cache active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is cache active; otherwise, <c>false</c>.
        /// </value>
        public bool IsCacheActive { get; set; }

        /// <summary>
        /// Gets or sets the buffer.
        /// </summary>
        /// <value>
        /// The buffer.
        /// </value>
        public Dictionary<string, string> Buffer { get; set; }

        /// <summary>
        /// Opens the file for writing. Creates a new file, if a file with the specified filePath
        /// does not exist.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>Returns a result that indicates whether the opening of the Ini-File was successful.</returns>
        public Result OpenFile(string filePath)
        {
            try
            {
                // A null or empty path leaves Writer unchanged and still returns Ok. If no earlier
                // writer exists, later writes and CloseFile then fail on a null Writer.
                if (!string.IsNullOrEmpty(filePath)) this.Writer = new System.IO.StreamWriter(filePath);
            }
            catch (System.IO.IOException)
            {
                // Map Caption and Severity.
                string captionOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroTitle;
                string messageOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage02;
                // The user is told through the event aggregator, and the caller also gets a failed
                // Result carrying the same message text.
                var eventArg = new IoCheckEventArgs(captionOk, messageOk, EventSeverity.Error, IoTestMessageType.IoTest_Error_FileIoOpenErrorPath);

                this.EventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArg);

                // The failure text repeats the published message, so the caller and the UI see the
                // same wording.
                return Result.Fail(Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage02);
            }
            catch (UnauthorizedAccessException)
            {
                // Map Caption and Severity.
                string captionOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroTitle;
                // Access-right failures get their own message type, separate from the generic I/O
                // path error above.
                string messageOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage01;
                var eventArg = new IoCheckEventArgs(captionOk, messageOk, EventSeverity.Error, IoTestMessageType.IoTest_Error_FileIoFileAccessRight);

                this.EventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArg);

                return Result.Fail(Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage01);
            }

            return Result.Ok();
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        public void CloseFile()
        {
            try
            {
                // Close already releases the stream, so the Dispose that follows does nothing
                // more. Setting Writer to null makes a second CloseFile take the null-reference
                // branch instead of writing to a closed stream.
                this.Writer.Close();
                this.Writer.Dispose();
                this.Writer = null;
            }
            catch (UnauthorizedAccessException)
            {
                // Map Caption and Severity for UnauthorizedAccess.
                string captionOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroTitle;
                string messageOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage01;
                var eventArg = new IoCheckEventArgs(captionOk, messageOk, EventSeverity.Error, IoTestMessageType.IoTest_Error_FileIoFileAccessRight);

                this.EventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArg);
            }
            catch (NullReferenceException)
            {
                // Map Caption and Severity for NullReferenceException.
                string captionNa = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroTitle;
                string messageNa = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage01;
                // Reaching this branch means no writer is open, for example when OpenFile was
                // never called or got an empty path. It is reported as a missing file rather than
                // thrown.
                var eventArg = new IoCheckEventArgs(captionNa, messageNa, EventSeverity.Error, IoTestMessageType.IoTest_Error_FileIoFileDoesntExist);

                this.EventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArg);
            }
            catch (System.IO.IOException)
            {
                // Map Caption and Severity.
                string captionOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroTitle;
                string messageOk = Properties.Resources.Msg_IoCheckerApplication_IniFIle_IoTestErrroMessage02;
                // Close flushes buffered text to disk, so a write failure that was deferred until
                // now can surface here as an IOException.
                var eventArg = new IoCheckEventArgs(captionOk, messageOk, EventSeverity.Error, IoTestMessageType.IoTest_Error_FileIoOpenErrorPath);

                this.EventAggregator.GetEvent<IoCheckMessageEvent>().Publish(eventArg);
            }
        }

        /// <summary>
        /// Flushes the buffer.
        /// </summary>
        public void FlushBuffer()
        {
            // Keys are padded to the longest key in this buffer, so every "=" in one section lines
            // up in the same column. For example, keys "Ip" and "Mask" both get their "=" at
            // column 6, since the longest key is 4 characters plus one space.
            int maxLength = this.GetMaxLength(this.Buffer);

            foreach (KeyValuePair<string, string> entry in this.Buffer)
            {
                // Write Ini-File key.
                this.Writer.Write(entry.Key);

                // Fill with spaces up to max key length.
                for (int i = 0; i < maxLength - entry.Key.Length + 1; i++)
                    this.Writer.Write(' ');

                // Write separator.
                this.Writer.Write('=');
                this.Writer.Write(' ');

                // Write value.
                this.Writer.WriteLine(entry.Value);
            }

            // Separate sections with blank line.
            this.Writer.WriteLine();

            // Clearing after writing makes the next batch of SetValue calls start a fresh section.
            // The cached Sections dictionary is not touched, so cached values outlive the flush.
            this.Buffer.Clear();
        }

        /// <summary>
        /// Writes a [section] title.
        /// </summary>
        /// <param name="value">The title text.</param>
        public void WriteSectionTitle(string value)
        {
            // A blank line always follows the title. Values buffered afterwards are written below
            // it by FlushBuffer.
            this.Writer.WriteLine("[" + value + "]");
            this.Writer.WriteLine();
        }

        /// <summary>
        /// Writes a comment.
        /// </summary>
        /// <param name="value">The comment text.</param>
        public void WriteComment(string value)
        {
            // The leading ";" marks the line as an ini comment. The dashes only set it apart
            // visually.
            this.Writer.WriteLine(";;--- " + value + " ---");
            this.Writer.WriteLine();
        }

        /// <summary>
        /// Sets the value of a key of a given section. If the section doesn't exists yet, it is created.
        /// If the key doesn't exist in the section, it is created.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string section, string key, string value)
        {
            // Null or empty keys are silently ignored and never reach the buffer or the cache. A
            // repeated key overwrites its earlier value, so only the last value is written.
            if (!string.IsNullOrEmpty(key))
            {
                // The buffer holds keys without their section. The caller must flush before moving
                // to the next section, or keys from different sections mix, and a shared key
                // overwrites the other.
                this.Buffer[key] = value;

                // Only with the cache on are values also kept per section in memory. With the
                // cache off, the section argument is not used at all.
                if (this.IsCacheActive)
                {
                    // If the section doesn't exist yet, create them.
                    Dictionary<string, string> s;
                    // A null section name throws here, but only when the cache is active.
                    if (!this.Sections.TryGetValue(section, out s))
                    {
                        s = new Dictionary<string, string>();
                        this.Sections.Add(section, s);
                    }

                    s[key] = value;
                }
            }
        }

        /// <summary>
        /// Sets the value of a key of a given section. If the section doesn't exists yet, it is created.
        /// If the key doesn't exists in the section, it is created.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string section, string key, bool value)
        {
            // Convert the bool into a string version.
            this.SetValue(section, key, value ? "1" : "0");
        }

        /// <summary>
        /// Sets the value of a key of a given section. If the section doesn't exists yet, it is created.
        /// If the key doesn't exists in the section, it is created.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string section, string key, int value)
        {
            // Convert the int into a string version.
            this.SetValue(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the value of a key of a given section. If the section doesn't exists yet, it is created.
        /// If the key doesn't exists in the section, it is created.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string section, string key, double value)
        {
            // Convert the double into a string version.
            this.SetValue(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets the value of a key of a given section. If the section doesn't exists yet, it is created.
        /// If the key doesn't exists in the section, it is created.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="byteNr">Number of byte.</param>
        public void SetHexValue(string section, string key, int value, int byteNr)
        {
            // Convert the int into a hex string version.
            this.SetValue(section, key, "0x" + value.ToString("X" + byteNr.ToString()));
        }

        /// <summary>
        /// Sets the value of a key of a given section. If the section doesn't exists yet, it is created.
        /// If the key doesn't exists in the section, it is created.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="byteNr">Number of byte.</param>
        public void SetHexValue(string section, string key, uint value, int byteNr)
        {
            // Convert the uint into a hex string version.
            this.SetValue(section, key, "0x" + value.ToString("X" + byteNr.ToString()));
        }

        /// <summary>
        /// Gets the length of the biggest key in dictionary.
        /// </summary>
        /// <param name="section">The Section.</param>
        /// <returns>The length of the biggest key.</returns>
        public int GetMaxLength(Dictionary<string, string> section)
        {
            // An empty dictionary yields 0. FlushBuffer then writes nothing but a blank line.
            int maxLength = 0;

            foreach (KeyValuePair<string, string> entry in section)
            {
                if (maxLength < entry.Key.Length)
                    maxLength = entry.Key.Length;
            }

            return maxLength;
        }
    }
}

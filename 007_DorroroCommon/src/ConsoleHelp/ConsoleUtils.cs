namespace Dorroro.Common.ConsoleHelp
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Properties;

    /// <summary>
    /// Console for eventlogging.
    /// </summary>
    public static class ConsoleUtils
    {
        /// <summary>
        /// Value passed to AttachConsole to attach to the console of the parent process.
        /// </summary>
        private const int ATTACH_PARENT_PROCESS = -1;
        /// <summary>
        /// A public mutable field; changing it alters the colour of every later Error line.
        /// </summary>
        public static ConsoleColor ErrorColor = ConsoleColor.Red;

        /// <summary>
        /// Gets the console color depending on the message type.
        /// </summary>
        /// <param name="message">Message to determine the type from.</param>
        /// <returns>Color of console text.</returns>
        public static ConsoleColor GetConsoleColor(string message)
        {
            // Read first, so every fallback returns the colour that is current, not a fixed one.
            var defaultConsoleColor = Console.ForegroundColor;

            if (string.IsNullOrWhiteSpace(message))
            {
                return defaultConsoleColor;
            }

            // Expects the first two space-separated tokens to form a parseable date and time, and
            // the third token to be the level name.
            var logMessage = message.Split(' ');

            // Fewer than three tokens cannot hold a date, a time and a level.
            if (logMessage.Length < 3)
            {
                return defaultConsoleColor;
            }

            DateTime dateTime;
            if (!DateTime.TryParse(logMessage[0] + " " + logMessage[1], out dateTime))
            {
                return defaultConsoleColor;
            }

            // Level names are matched case-sensitively; any other word falls through to the
            // current colour.
            switch (logMessage[2])
            {
                case "Trace":
                    return ConsoleColor.DarkGray;

                case "Debug":
                    return ConsoleColor.Gray;

                case "Info":
                    return ConsoleColor.White;

                case "Warn":
                    return ConsoleColor.Yellow;

                case "Error":
                    return ErrorColor;

                case "Fatal":
                    return ConsoleColor.DarkRed;
            }

            return defaultConsoleColor;
        }

        /// <summary>
        /// Writes an Header to the console.
        /// </summary>
        /// <param name="header">The header which should be written.</param>
        public static void WriteHeader(string header)
        {
            WriteNewLine();
            // The caller's colour is saved and restored, so text written after the header is not
            // left green.
            var defaultConsoleColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Console.WriteLine("  " + header);
            Console.ForegroundColor = defaultConsoleColor;
        }

        /// <summary>
        /// Writes a text to the console.
        /// </summary>
        /// <param name="text">The text which should be written.</param>
        public static void WriteText(string text)
        {
            Console.WriteLine("    " + text);
        }

        /// <summary>
        /// Writes an info to the console.
        /// </summary>
        /// <param name="key">The first info</param>
        /// <param name="value">The second info</param>
        public static void WriteInfoLine(string key, string value)
        {
            // Keys are padded to 33 characters so the values line up; a longer key pushes its
            // value right. A null key throws.
            Console.Write("    " + key.PadRight(33));
            Console.WriteLine(value);
        }

        public static void WriteInfoLine<T, T1>(KeyValuePair<T, T1> kvPair)
        {
             // ToString is called on both key and value, so neither may be null.
             Console.Write("    "+kvPair.Key.ToString().PadRight(33));
             Console.WriteLine(kvPair.Value.ToString());
        }

        /// <summary>
        /// Just writes an empty line to the console.
        /// </summary>
        public static void WriteNewLine()
        {
            Console.WriteLine();
        }

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeConsole();

        public static void AttachToConsoleWindow()
        {
            // The boolean result is not checked here.
            AttachConsole(ATTACH_PARENT_PROCESS);
        }

        public static void FreeConsoleWindow()
        {
            // The boolean result is not checked here.
            FreeConsole();
        }
    }
}

/*
 * Carries the localized error text, help text and severity for one diagnosed channel error.
 */
using System;
using Velteza.Scanner.Domain;

namespace Dorroro.Gsdml.ChannelErrors.Domain
{
    public class ChannelError
    {
        public string ErrorText { get; set; }

        public string HelpText { get; set; }

        public SeverityType Severity { get; set; }
        
        public ChannelError(string error, string help)
        {
            ErrorText = error;
            // Strips each "Help:" occurrence and trims, so "Help: Check wiring " becomes "Check
            // wiring"; help must be non-null.
            HelpText = help.Replace("Help:", "").Trim();
        }

        public ChannelError()
        {
            ErrorText = String.Empty;
            HelpText = String.Empty;
        }
    }
}

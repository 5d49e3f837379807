/*
 * ProtocolEntryLine is one tab-delimited FileHelpers record of six text fields.
 * ProtocolEntryLineWrapper exposes the same fields but stores each value in the record wrapped as
 * ="value" and strips that wrapping when reading. Values set through the wrapper go out wrapped,
 * and values read through it come back plain even if the file held them unwrapped.
 */
using System;

namespace Dorroro.IoCheckerControls.ViewModels
{
    /// <summary>
    /// Each record is written and read as one line with fields separated by tabs.
    /// </summary>
    [FileHelpers.DelimitedRecord("\t")]
    public class ProtocolEntryLine
    {
        public string Channel { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string StatusWiring { get; set; }

        public string Comment { get; set; }

        public string ModuleIdentNumber { get; set; }
    }

    public class ProtocolEntryLineWrapper
    {
        public ProtocolEntryLineWrapper()
        {
            this.ProtocolEntryLine = new ProtocolEntryLine();
        }

        /// <summary>
        /// Keeps a reference to the given record, so wrapper setters change that same object.
        /// </summary>
        public ProtocolEntryLineWrapper(ProtocolEntryLine protocolEntryLine)
        {
            this.ProtocolEntryLine = protocolEntryLine;
        }

        public ProtocolEntryLine ProtocolEntryLine { get; set; }

        /// <summary>
        /// Round trip example: setting "A1" stores ="A1" in the record and reading returns "A1".
        /// </summary>
        public string Channel
        {
            get { return RemoveEqualQuotes(this.ProtocolEntryLine.Channel); }
            set { this.ProtocolEntryLine.Channel = AddEqualQuotes(value); }
        }

        public string Name
        {
            get { return RemoveEqualQuotes(this.ProtocolEntryLine.Name); }
            set { this.ProtocolEntryLine.Name = AddEqualQuotes(value); }
        }

        public string Address
        {
            get { return RemoveEqualQuotes(this.ProtocolEntryLine.Address); }
            set { this.ProtocolEntryLine.Address = AddEqualQuotes(value); }
        }

        public string StatusWiring
        {
            get { return RemoveEqualQuotes(this.ProtocolEntryLine.StatusWiring); }
            set { this.ProtocolEntryLine.StatusWiring = AddEqualQuotes(value); }
        }

        public string Comment
        {
            get { return RemoveEqualQuotes(this.ProtocolEntryLine.Comment); }
            set
            {
                this.ProtocolEntryLine.Comment = AddEqualQuotes(value);
            }
        }

        public string ModuleIdentNumber
        {
            get { return RemoveEqualQuotes(this.ProtocolEntryLine.ModuleIdentNumber); }
            set { this.ProtocolEntryLine.ModuleIdentNumber = AddEqualQuotes(value); }
        }

        /// <summary>
        /// A null value is concatenated as empty, giving =""; reading that back yields an empty
        /// string rather than null.
        /// </summary>
        private string AddEqualQuotes(string originalString)
        {
            return "=\"" + originalString + "\"";
        }

        /// <summary>
        /// Strips at most one leading '=', one leading quote and one trailing quote, so plain
        /// values also pass through; a null field is returned as null.
        /// </summary>
        private string RemoveEqualQuotes(string originalString)
        {
            string returnString = originalString;

            if (originalString == null)
            {
                return null;
            }

            if (originalString.StartsWith("="))
            {
                returnString = returnString.Substring(1);
            }

            if (returnString.StartsWith("\""))
            {
                returnString = returnString.Substring(1);
            }

            // This check runs on the already shortened text, so a value that was only a single
            // quote becomes empty instead of being cut twice.
            if (returnString.EndsWith("\""))
            {
                returnString = returnString.Substring(0, returnString.Length - 1);
            }

            return returnString;
        }
    }
}

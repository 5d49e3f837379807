namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    using System;

    /// <summary>
    /// Reads I&amp;M0 (0xAFF0): order number, serial number, revisions and the I&amp;M records
    /// supported.
    /// </summary>
    public class ReadIm0RequestParameters : PnioRecordRequestParameters
    {
        public ReadIm0RequestParameters()
        {
            this.Index = 0xAFF0;
        }

        /// <summary>
        /// Asked the device's endpoint mapper again first; the read goes to the PNIO port now, so
        /// the flag changes nothing.
        /// </summary>
        [Obsolete]
        public bool RefreshEpm { get; set; }
    }
}

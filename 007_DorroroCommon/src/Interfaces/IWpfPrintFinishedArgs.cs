namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Interface for print result args.
    /// </summary>
    public interface IWpfPrintFinishedArgs
    {
        /// <summary>
        /// The xps file path to the xps create, if xps file exists.
        /// </summary>
        string XpsPath { get; set; }

        /// <summary>
        /// The PNG file path to the PNG created, if PNG file exists.
        /// </summary>
        string PngPath { get; set; }
    }
}

namespace Dorroro.Common.ExportManager
{
    /// <summary>
    /// Data is the default set by ExportColumnState's constructors.
    /// </summary>
    public enum ExportColumnType
    {
        Data = 0,

        Index = 1,

        Empty = 2,

        /// <summary>
        /// The title row above the column headers of a CSV export.
        /// </summary>
        MainHeader = 3,

        /// <summary>
        /// A column with its own header and a cell in each row.
        /// </summary>
        HeaderAndCell = 4,

        /// <summary>
        /// A column that fills cells under a header that another column gives.
        /// </summary>
        CellOnly = 5
    }
}

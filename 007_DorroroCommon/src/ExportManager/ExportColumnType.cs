namespace Dorroro.Common.ExportManager
{
    /// <summary>
    /// Data is the default set by ExportColumnState's constructors.
    /// </summary>
    public enum ExportColumnType
    {
        Data = 0,

        Index = 1,

        Empty = 2
    }
}

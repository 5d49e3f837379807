namespace Dorroro.Common.Plugin
{
    /// <summary>
    /// One result row a plug-in publishes to the result grid; plug-ins derive their columns from it.
    /// </summary>
    public class DataGridEntry
    {
    }
}

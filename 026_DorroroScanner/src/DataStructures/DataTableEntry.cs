/*
 * Base entry type whose Removed flag is raised by DataTable.Remove.
 */
namespace Dorroro.Scanner.DataStructures
{
  public class DataTableEntry
  {
    public bool Removed { get; set; }
  }
}

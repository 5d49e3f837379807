/*
 * Output formats a report can be produced in: PDF or XML.
 */
namespace Sinetplan.Domain
{
  public enum ReportType
  {
    PDF = 0,
    XML = 1
  }
}

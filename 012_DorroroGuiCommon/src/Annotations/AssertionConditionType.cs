/*
 * Enumerates the four conditions an assertion annotation can check.
 */
namespace Dorroro.Gui.Common.Annotations
{
  public enum AssertionConditionType
  {
    IS_TRUE,
    IS_FALSE,
    IS_NULL,
    IS_NOT_NULL,
  }
}

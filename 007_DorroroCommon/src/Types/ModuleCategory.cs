/*
 * Sorts modules as digital or analog, with Unknown as the zero default.
 */
namespace Dorroro.Common.Types;

public enum ModuleCategory
{
    Unknown = 0,
    Digital = 1,
    Analog = 2
}

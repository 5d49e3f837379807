/*
 * Signals an import failure that carries only a message, with no causing exception.
 */
namespace Sinetplan.Domain.Exceptions
{
   public class ImportException : AnpException
   {
      public ImportException(string message) : base(message) { }
   }
}

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
  /// <summary>
  /// The browser's event object as the document event handlers receive it; the handlers here read
  /// it only through <see cref="IHTMLEventObj4"/>.
  /// </summary>
  [ComImport]
  [TypeIdentifier]
  [Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLEventObj
  {
  }
}

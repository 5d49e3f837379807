/*
 * Embedded COM view of an element's scroll extent, with read-only integer scrollHeight and
 * scrollWidth properties bound by DispId.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
  [TypeIdentifier]
  [Guid("3050F434-98B5-11CF-BB82-00AA00BDCE0B")]
  [ComImport]
  public interface IHTMLElement2
  {
    [DispId(-2147417055)]
    int scrollHeight { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(-2147417055)] get; }

    [DispId(-2147417054)]
    int scrollWidth { [DispId(-2147417054), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
  }
}

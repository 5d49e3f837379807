/*
 * Embedded COM view of an event object that exposes only the read-only integer wheelDelta.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
  [ComImport]
  [TypeIdentifier]
  [Guid("3050F814-98B5-11CF-BB82-00AA00BDCE0B")]
  public interface IHTMLEventObj4
  {
    [DispId(1051)]
    int wheelDelta { [DispId(1051), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
  }
}

/*
 * COM dispatch interface for HTML document events, embedded as an interop type through
 * TypeIdentifier; because it is IDispatch-based, each method is bound by its DispId rather than by
 * its position.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
  [ComImport]
  [Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B")]
  [TypeIdentifier]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface HTMLDocumentEvents2
  {
    [DispId(-2147418093)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [PreserveSig]
    void onpropertychange([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(1033)]
    bool onmousewheel([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
  }
}

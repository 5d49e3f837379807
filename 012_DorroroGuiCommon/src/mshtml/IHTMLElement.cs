/*
 * Embedded COM view of an HTML element that exposes its style object, attribute lookup and class
 * name; each member is reached through its DispId.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
  [ComImport]
  [TypeIdentifier]
  [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
  public interface IHTMLElement
  {
    [DispId(-2147418038)]
    IHTMLStyle style { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(-2147418038)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// getAttribute returns a VARIANT marshalled as object; lFlags defaults to 0, so callers can
    /// pass only the attribute name.
    /// </summary>
    [DispId(-2147417610)]
    [return: MarshalAs(UnmanagedType.Struct)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    object getAttribute([In, MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);

    /// <summary>
    /// className crosses the COM boundary as a BSTR in both directions and can be read and written.
    /// </summary>
    [DispId(-2147417111)]
    string className
    {
      [DispId(-2147417111)]
      [return: MarshalAs(UnmanagedType.BStr)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get;
      [DispId(-2147417111)]
      [param: In]
      [param: MarshalAs(UnmanagedType.BStr)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set;
    }
  }
}

/*
 * Embedded COM view of an element style that exposes the overflow property, read and written as a
 * BSTR string through DispId binding.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MSHTML
{
  [ComImport]
  [Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B")]
  [TypeIdentifier]
  public interface IHTMLStyle
  {
    [DispId(-2147413102)]
    string overflow
    {
      [DispId(-2147413102)]
      [return: MarshalAs(UnmanagedType.BStr)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get;
      // Setting overflow passes the string into COM as an input BSTR.
      [DispId(-2147413102)]
      [param: In]
      [param: MarshalAs(UnmanagedType.BStr)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set;
    }
  }
}

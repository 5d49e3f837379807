/*
 * Delegate type for onmousewheel subscribers; its bool result is returned to the COM event source.
 */
using System.Runtime.InteropServices;

namespace MSHTML
{
  [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "MSHTML.HTMLDocumentEvents2_onmousewheelEventHandler")]
  public delegate bool HTMLDocumentEvents2_onmousewheelEventHandler([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}

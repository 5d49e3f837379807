/*
 * Delegate type for onpropertychange subscribers; it receives the event object and returns
 * nothing.
 */
using System.Runtime.InteropServices;

namespace MSHTML
{
  [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "MSHTML.HTMLDocumentEvents2_onpropertychangeEventHandler")]
  public delegate void HTMLDocumentEvents2_onpropertychangeEventHandler([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}

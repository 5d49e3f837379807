/*
 * .NET event view of the same COM interface; ComEventInterface lets += and -= on these events
 * attach delegates through the HTMLDocumentEvents2 source interface.
 */
using System.Runtime.InteropServices;
using MSHTML;

namespace MSHTML
{
  [ComImport]
  [Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B")]
  [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "MSHTML.HTMLDocumentEvents2_Event")]
  [ComEventInterface(typeof (HTMLDocumentEvents2), typeof (HTMLDocumentEvents2))]
  public interface HTMLDocumentEvents2_Event
  {
    event HTMLDocumentEvents2_onpropertychangeEventHandler onpropertychange;

    event HTMLDocumentEvents2_onmousewheelEventHandler onmousewheel;
  }
}

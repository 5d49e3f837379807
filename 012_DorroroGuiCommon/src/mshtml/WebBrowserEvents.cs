/*
 * COM declarations that let managed code receive property-change and mouse-wheel events from an
 * HTML document and read an element's class, style overflow, scroll size and attributes. A handler
 * delegate is added to an event of HTMLDocumentEvents2_Event, which maps onto the dispatch
 * interface HTMLDocumentEvents2, and each event passes an IHTMLEventObj.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    /// <summary>
    /// TypeIdentifier makes this declaration type-equivalent to the COM type with the same
    /// identity.
    /// </summary>
    [ComEventInterface(typeof(HTMLDocumentEvents2), typeof(HTMLDocumentEvents2)), TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_Event")]
    public interface HTMLDocumentEvents2_Event
    {
        event HTMLDocumentEvents2_onpropertychangeEventHandler onpropertychange;
        event HTMLDocumentEvents2_onmousewheelEventHandler onmousewheel;
    }

    /// <summary>
    /// Dispatch-only, so calls are bound by DispId and not by member order, and each DispId must
    /// match the document's event member.
    /// </summary>
    [ComImport, Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier]
    public interface HTMLDocumentEvents2
    {
        [DispId(-2147418093)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void onpropertychange([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
        /// <summary>
        /// The handler's bool result goes back to the event source, so the matching delegate must
        /// keep the bool return.
        /// </summary>
        [DispId(1033)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        bool onmousewheel([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
    }

    [ComImport, TypeIdentifier, Guid("3050F814-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLEventObj4
    {
        /// <summary>
        /// Signed wheel movement for the event, and its sign gives the rolling direction.
        /// </summary>
        [DispId(1051)]
        int wheelDelta { [MethodImpl(MethodImplOptions.InternalCall), DispId(1051)] get; }
    }

    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
    public interface IHTMLElement
    {
        [DispId(-2147417111)]
        string className { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417111)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417111)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set; }

        [DispId(-2147418038)]
        IHTMLStyle style { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147418038)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The value comes back as a VARIANT marshaled to object, so callers cast it, and lFlags
        /// defaults to 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417610)]
        object getAttribute([In, MarshalAs(UnmanagedType.BStr)] string strAttributeName, [In] int lFlags = 0);
    }

    [ComImport, TypeIdentifier, Guid("3050F434-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement2
    {
        /// <summary>
        /// Full content size in pixels, including content that overflow hides, so it exceeds the
        /// visible size when content is clipped.
        /// </summary>
        [DispId(-2147417055)]
        int scrollHeight { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417055)] get; }

        [DispId(-2147417054)]
        int scrollWidth { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147417054)] get; }
    }

    [ComImport, TypeIdentifier, Guid("3050F25E-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLStyle
    {
        /// <summary>
        /// CSS overflow value as a BSTR, and setting it changes how the element clips or scrolls
        /// its content.
        /// </summary>
        [DispId(-2147413102)]
        string overflow { [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147413102)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(-2147413102)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set; }
    }

    /// <summary>
    /// The signature mirrors onpropertychange, so a method of this type can be added to that event.
    /// </summary>
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onpropertychangeEventHandler")]
    public delegate void HTMLDocumentEvents2_onpropertychangeEventHandler([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onmousewheelEventHandler")]
    public delegate bool HTMLDocumentEvents2_onmousewheelEventHandler([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}

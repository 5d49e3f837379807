using System.Runtime.InteropServices;

namespace mshtml
{
    // The parts of the browser's document object model that the help viewer calls. They are
    // dispatch interfaces: each call goes through IDispatch by the DispId given here.

    /// <summary>
    /// The browser's event object as the document's event handlers receive it; the handlers read it
    /// through <see cref="IHTMLEventObj4"/>.
    /// </summary>
    [ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLEventObj
    {
    }

    /// <summary>
    /// The loaded HTML document of a web browser control.
    /// </summary>
    [ComImport, Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocument
    {
        [DispId(1004)]
        IHTMLElement body { get; }

        [DispId(1034)]
        IHTMLWindow2 parentWindow { get; }

        [DispId(1088)]
        IHTMLElement getElementById([In, MarshalAs(UnmanagedType.BStr)] string v);
    }

    /// <summary>
    /// The window a document is shown in.
    /// </summary>
    [ComImport, Guid("332C4427-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLWindow2
    {
        [DispId(1151)]
        IHTMLDocument2 document { get; }

        [DispId(1167)]
        void scroll([In] int x, [In] int y);
    }

    /// <summary>
    /// A window's document as the window hands it out.
    /// </summary>
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        [DispId(1004)]
        IHTMLElement body { get; }
    }
}

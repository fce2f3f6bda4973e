// Stands in for the mshtml interop assembly: the IHTMLDocument2 COM interface of the WebBrowser's
// document, with the one method the code calls (bound by name through IDispatch).
namespace mshtml
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        bool execCommand(string cmdID, bool showUI, object value);
    }
}

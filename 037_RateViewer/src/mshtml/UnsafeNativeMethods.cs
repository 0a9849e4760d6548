using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

// ReSharper disable InconsistentNaming

namespace mshtml
{
    #region COM interfaces (from mshtml.tlb)

    #region IHTMLDocument
    /// <summary>
    /// Exposes methods and properties that are provided by HTML documents.
    /// </summary>
    [ComImport()]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument
    {
    }
    #endregion

    #region IHTMLDocument2
    /// <summary>
    /// Exposes methods and properties that are provided by HTML documents.
    /// </summary>
    [ComImport()]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        /// <summary>
        /// Executes an HTML command over a selection.
        /// </summary>
        /// <param name="cmdID">
        /// Required. Name of the command. The intrinsic command identifiers might not be available before instantiation is complete.
        /// For example, after invoking the CreateDocumentFromUrl method.
        /// Any other command identifier string can be used to execute pluggable edit commands.
        /// </param>
        /// <param name="showUI">
        /// Optional. Controls whether to allow the user interface (UI), if available, to be displayed. 
        /// The default value is false.
        /// </param>
        /// <param name="value">
        /// Optional. Value to pass to the command, and has no affect on the disposition of the user interface. The default value is null.
        /// </param>
        /// <returns></returns>
        [DispId(1065)]
        bool execCommand(
            [In, MarshalAs(UnmanagedType.BStr)] string cmdID,
            [In, Optional, DefaultParameterValue(false)] bool showUI,
            [In, Optional, MarshalAs(UnmanagedType.Struct)] object value);
    }
    #endregion

    #endregion
}

  #pragma warning disable 1591

namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The values are the ones the COM server expects, including the negative ones, so renumbering
    /// breaks calls that pass them. Assign this enum to _Application.DisplayAlerts.
    /// </summary>
    [TypeIdentifierAttribute("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdAlertLevel")]
    [GuidAttribute("DB697253-EFC0-3AE8-818D-308F530CD32F")]
    public enum WdAlertLevel
    {

        wdAlertsNone = 0,

        wdAlertsMessageBox = -2,

        wdAlertsAll = -1,
    }

    /// <summary>
    /// Passed boxed in an object as the SaveChanges argument of _Application.Quit. The values must
    /// stay exactly as declared.
    /// </summary>
    [TypeIdentifierAttribute("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdSaveOptions")]
    [GuidAttribute("E1B4A968-3072-3060-B6B7-1A1356D45CA2")]
    public enum WdSaveOptions
    {

        wdDoNotSaveChanges = 0,

        wdSaveChanges = -1,

        wdPromptToSaveChanges = -2,
    }

    /// <summary>
    /// Read and written through View.Type. The numbers are sent unchanged to the COM server, so
    /// they must not be reordered.
    /// </summary>
    [TypeIdentifierAttribute("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdViewType")]
    [GuidAttribute("32FB36EF-2E57-345C-98BA-051FB07F8F6C")]
    public enum WdViewType
    {

        wdNormalView = 1,

        wdOutlineView = 2,

        wdPrintView = 3,

        wdPrintPreview = 4,

        wdMasterView = 5,

        wdWebView = 6,

        wdReadingView = 7,

        wdConflictView = 8,
    }

    /// <summary>
    /// Application-wide web-save defaults, obtained from _Application.DefaultWebOptions().
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("000209E3-0000-0000-C000-000000000046")]
    public interface DefaultWebOptions
    {

        /// <summary>
        /// A settable flag that is applied inside the application rather than stored in this
        /// process.
        /// </summary>
        [DispIdAttribute(18)]
        bool SaveNewWebPagesAsWebArchives
        {
            [DispIdAttribute(18)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(18)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }
    }

    /// <summary>
    /// The application's open-document collection, reached through _Application.Documents. It is
    /// enumerable through IEnumerable.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Item")]
    [GuidAttribute("0002096C-0000-0000-C000-000000000046")]
    public interface Documents : System.Collections.IEnumerable
    {

        /// <summary>
        /// Only FileName is required. Every other parameter is an optional ref object, so C#
        /// callers may leave it out and the compiler passes a missing value for it. Values passed
        /// in must be boxed, for example true for ReadOnly or Visible. The call returns the opened
        /// Document.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAsAttribute(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Document Open([InAttribute()] ref object FileName, [InAttribute()] [OptionalAttribute()] ref object ConfirmConversions, [InAttribute()] [OptionalAttribute()] ref object ReadOnly, [InAttribute()] [OptionalAttribute()] ref object AddToRecentFiles, [InAttribute()] [OptionalAttribute()] ref object PasswordDocument, [InAttribute()] [OptionalAttribute()] ref object PasswordTemplate, [InAttribute()] [OptionalAttribute()] ref object Revert, [InAttribute()] [OptionalAttribute()] ref object WritePasswordDocument, [InAttribute()] [OptionalAttribute()] ref object WritePasswordTemplate, [InAttribute()] [OptionalAttribute()] ref object Format, [InAttribute()] [OptionalAttribute()] ref object Encoding, [InAttribute()] [OptionalAttribute()] ref object Visible, [InAttribute()] [OptionalAttribute()] ref object OpenAndRepair, [InAttribute()] [OptionalAttribute()] ref object DocumentDirection, [InAttribute()] [OptionalAttribute()] ref object NoEncodingDialog, [InAttribute()] [OptionalAttribute()] ref object XMLTransform);
    }

    /// <summary>
    /// A field collection, obtained here from Range.Fields, so its scope is the range it came from.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Item")]
    [GuidAttribute("00020930-0000-0000-C000-000000000046")]
    public interface Fields : System.Collections.IEnumerable
    {

        /// <summary>
        /// Refreshes every field in the collection it came from and returns the server's int
        /// result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int Update();
    }

    /// <summary>
    /// A pane of a window, reached through Window.ActivePane. It exists here only to reach its
    /// View.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("00020960-0000-0000-C000-000000000046")]
    public interface Pane
    {

        /// <summary>
        /// The way to change how the active document is shown: ActiveWindow.ActivePane.View.
        /// </summary>
        [DispIdAttribute(10)]
        Microsoft.Office.Interop.Word.View View
        {
            [DispIdAttribute(10)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// A paragraph collection that exposes only its count besides enumeration.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Item")]
    [GuidAttribute("00020958-0000-0000-C000-000000000046")]
    public interface Paragraphs : System.Collections.IEnumerable
    {

        /// <summary>
        /// A read-only count that is fetched from the server on each access.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count
        {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// A span of document content. Text is its default member, so a late-bound read of the object
    /// yields its text.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Text")]
    [GuidAttribute("0002095E-0000-0000-C000-000000000046")]
    public interface Range
    {

        /// <summary>
        /// DispId 0 marks Text as the default value. Strings cross the COM boundary as BSTRs in
        /// both directions.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        string Text
        {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Returns the fields that lie inside this range, ready for Fields.Update.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(64)]
        Microsoft.Office.Interop.Word.Fields Fields
        {
            [System.Runtime.InteropServices.DispIdAttribute(64)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// The current selection in the active window, obtained from _Application.Selection. Text is
    /// its default member.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Text")]
    [GuidAttribute("00020975-0000-0000-C000-000000000046")]
    public interface Selection
    {

        /// <summary>
        /// Writing Text replaces the selected content with the given string. Reading it returns the
        /// selected content as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        string Text
        {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Moves the start of the selection. Unit and Count are optional ref objects that must be
        /// boxed when given.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(110)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int MoveStart([InAttribute()] [OptionalAttribute()] ref object Unit, [InAttribute()] [OptionalAttribute()] ref object Count);

        /// <summary>
        /// Deletes content at the selection. Both arguments are optional and are boxed in the same
        /// way as in MoveStart.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(127)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        int Delete([InAttribute()] [OptionalAttribute()] ref object Unit, [InAttribute()] [OptionalAttribute()] ref object Count);
    }

    /// <summary>
    /// The display mode of a pane. Type is its default member.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Type")]
    [GuidAttribute("000209A5-0000-0000-C000-000000000046")]
    public interface View
    {

        /// <summary>
        /// Setting Type switches the pane to another WdViewType, for example wdPrintView (3) or
        /// wdReadingView (7).
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.WdViewType Type
        {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }
    }

    /// <summary>
    /// A group of settable web-save flags. Each one is read from and written to the application on
    /// every access.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("000209E4-0000-0000-C000-000000000046")]
    public interface WebOptions
    {

        /// <summary>
        /// Like every property in this interface, the getter and setter share one DispId. Changing
        /// it breaks both directions.
        /// </summary>
        [DispIdAttribute(1)]
        bool OptimizeForBrowser
        {
            [DispIdAttribute(1)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(1)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        [DispIdAttribute(3)]
        bool RelyOnCSS
        {
            [DispIdAttribute(3)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(3)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        [DispIdAttribute(4)]
        bool OrganizeInFolder
        {
            [DispIdAttribute(4)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(4)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        [DispIdAttribute(5)]
        bool UseLongFileNames
        {
            [DispIdAttribute(5)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(5)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        [DispIdAttribute(6)]
        bool RelyOnVML
        {
            [DispIdAttribute(6)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(6)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        [DispIdAttribute(7)]
        bool AllowPNG
        {
            [DispIdAttribute(7)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(7)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        /// <summary>
        /// Uses an enum type from the Microsoft.Office.Core namespace, which is referenced by this
        /// assembly but not declared here.
        /// </summary>
        [DispIdAttribute(8)]
        Microsoft.Office.Core.MsoScreenSize ScreenSize
        {
            [DispIdAttribute(8)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(8)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        /// <summary>
        /// Also typed by a Microsoft.Office.Core enum rather than a local one.
        /// </summary>
        [DispIdAttribute(10)]
        Microsoft.Office.Core.MsoEncoding Encoding
        {
            [DispIdAttribute(10)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(10)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }
    }

    /// <summary>
    /// A window of the application. Caption is its default member.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [DefaultMemberAttribute("Caption")]
    [GuidAttribute("00020962-0000-0000-C000-000000000046")]
    public interface Window
    {

        /// <summary>
        /// The pane that has focus. Its View decides how the document is shown.
        /// </summary>
        [DispIdAttribute(1)]
        Microsoft.Office.Interop.Word.Pane ActivePane
        {
            [DispIdAttribute(1)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The window's title bar text, which can be both read and written.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        string Caption
        {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }
    }

    /// <summary>
    /// The application object and the root of every path into this model. Name is its default
    /// member.
    /// </summary>
    [ComImportAttribute()]
    [DefaultMemberAttribute("Name")]
    [TypeIdentifierAttribute()]
    [GuidAttribute("00020970-0000-0000-C000-000000000046")]
    public interface _Application
    {

        /// <summary>
        /// A read-only application name that is returned as a BSTR.
        /// </summary>
        [DispIdAttribute(0)]
        string Name
        {
            [DispIdAttribute(0)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Opening a document starts here, through Documents.Open.
        /// </summary>
        [DispIdAttribute(6)]
        Microsoft.Office.Interop.Word.Documents Documents
        {
            [DispIdAttribute(6)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The window that has focus. Its ActivePane reaches the view settings.
        /// </summary>
        [DispIdAttribute(4)]
        Microsoft.Office.Interop.Word.Window ActiveWindow
        {
            [DispIdAttribute(4)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The selection in the active window, used for text edits.
        /// </summary>
        [DispIdAttribute(5)]
        Microsoft.Office.Interop.Word.Selection Selection
        {
            [DispIdAttribute(5)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Controls whether the application window is shown on screen.
        /// </summary>
        [DispIdAttribute(23)]
        bool Visible
        {
            [DispIdAttribute(23)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(23)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        /// <summary>
        /// Takes a WdAlertLevel. wdAlertsNone (0) is the value to set when prompts must not block
        /// automation.
        /// </summary>
        [DispIdAttribute(94)]
        Microsoft.Office.Interop.Word.WdAlertLevel DisplayAlerts
        {
            [DispIdAttribute(94)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            get;
            [DispIdAttribute(94)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [param: InAttribute()]
            set;
        }

        /// <summary>
        /// Ends the application. SaveChanges takes a boxed WdSaveOptions value. All three arguments
        /// are optional ref objects that may be left out.
        /// </summary>
        [DispIdAttribute(1105)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Quit([InAttribute()] [OptionalAttribute()] ref object SaveChanges, [InAttribute()] [OptionalAttribute()] ref object OriginalFormat, [InAttribute()] [OptionalAttribute()] ref object RouteDocument);

        /// <summary>
        /// Declared here as a method rather than a property. Each call returns the application's
        /// DefaultWebOptions object.
        /// </summary>
        [DispIdAttribute(405)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAsAttribute(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.DefaultWebOptions DefaultWebOptions();
    }

   #pragma warning restore 1591
}

  #pragma warning disable 1591

namespace Microsoft.Office.Interop.Word
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;


    /// <summary>
    /// The unit by which Selection.MoveStart moves. The values are sent unchanged to the server.
    /// </summary>
    [TypeIdentifierAttribute("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdUnits")]
    public enum WdUnits
    {

        wdLine = 5,
    }

    /// <summary>
    /// The file format of Document.SaveAs2, passed boxed in an object as its FileFormat argument.
    /// </summary>
    [TypeIdentifierAttribute("00020905-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Word.WdSaveFormat")]
    public enum WdSaveFormat
    {

        wdFormatHTML = 8,
    }

    /// <summary>
    /// An open document, returned by Documents.Open.
    /// </summary>
    [ComImportAttribute()]
    [TypeIdentifierAttribute()]
    [GuidAttribute("0002096B-0000-0000-C000-000000000046")]
    public interface Document
    {

        /// <summary>
        /// The application that holds the document.
        /// </summary>
        [DispIdAttribute(1000)]
        Microsoft.Office.Interop.Word.Application Application
        {
            [DispIdAttribute(1000)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The document's paragraphs; Count tells how many there are.
        /// </summary>
        [DispIdAttribute(3)]
        Microsoft.Office.Interop.Word.Paragraphs Paragraphs
        {
            [DispIdAttribute(3)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The whole main text of the document as one Range.
        /// </summary>
        [DispIdAttribute(31)]
        Microsoft.Office.Interop.Word.Range Content
        {
            [DispIdAttribute(31)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The user's document properties, reached late-bound: an enumerable collection whose items have a Name and a
        /// settable Value.
        /// </summary>
        [DispIdAttribute(8)]
        dynamic CustomDocumentProperties
        {
            [DispIdAttribute(8)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// The web-save settings of this document.
        /// </summary>
        [DispIdAttribute(300)]
        Microsoft.Office.Interop.Word.WebOptions WebOptions
        {
            [DispIdAttribute(300)]
            [MethodImplAttribute(MethodImplOptions.InternalCall)]
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// A range between two character positions; both are optional, and left out they span the whole document.
        /// </summary>
        [DispIdAttribute(2000)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [return: MarshalAsAttribute(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Range Range([InAttribute()] [OptionalAttribute()] ref object Start, [InAttribute()] [OptionalAttribute()] ref object End);

        /// <summary>
        /// Selects the whole document, so that _Application.Selection spans it.
        /// </summary>
        [DispIdAttribute(65535)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Select();

        /// <summary>
        /// Saves the document under FileName in the boxed WdSaveFormat of FileFormat. Every other argument is
        /// optional and may be left out or passed as a missing value.
        /// </summary>
        [DispIdAttribute(429)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void SaveAs2([InAttribute()] [OptionalAttribute()] ref object FileName, [InAttribute()] [OptionalAttribute()] ref object FileFormat, [InAttribute()] [OptionalAttribute()] ref object LockComments, [InAttribute()] [OptionalAttribute()] ref object Password, [InAttribute()] [OptionalAttribute()] ref object AddToRecentFiles, [InAttribute()] [OptionalAttribute()] ref object WritePassword, [InAttribute()] [OptionalAttribute()] ref object ReadOnlyRecommended, [InAttribute()] [OptionalAttribute()] ref object EmbedTrueTypeFonts, [InAttribute()] [OptionalAttribute()] ref object SaveNativePictureFormat, [InAttribute()] [OptionalAttribute()] ref object SaveFormsData, [InAttribute()] [OptionalAttribute()] ref object SaveAsAOCELetter, [InAttribute()] [OptionalAttribute()] ref object Encoding, [InAttribute()] [OptionalAttribute()] ref object InsertLineBreaks, [InAttribute()] [OptionalAttribute()] ref object AllowSubstitutions, [InAttribute()] [OptionalAttribute()] ref object LineEnding, [InAttribute()] [OptionalAttribute()] ref object AddBiDiMarks, [InAttribute()] [OptionalAttribute()] ref object CompatibilityMode);

        /// <summary>
        /// Closes the document. SaveChanges takes a boxed WdSaveOptions value; all arguments are optional.
        /// </summary>
        [DispIdAttribute(1105)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void Close([InAttribute()] [OptionalAttribute()] ref object SaveChanges, [InAttribute()] [OptionalAttribute()] ref object OriginalFormat, [InAttribute()] [OptionalAttribute()] ref object RouteDocument);
    }

    /// <summary>
    /// The application object that `new Application()` creates through its coclass. COM would create Word here; the
    /// coclass is the Word stand-in (stubs/WordStandIn), a .NET class of this assembly, so that the creation works
    /// also where COM or Word is absent.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("00020970-0000-0000-C000-000000000046")]
    [CoClassAttribute(typeof(WordStandIn.WordApplication))]
    public interface Application : _Application
    {
    }

   #pragma warning restore 1591
}

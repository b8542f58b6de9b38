/*
 * Stand-in for Microsoft Word, the COM server behind Microsoft.Office.Interop.Word.Application: it is that interface's
 * coclass, so `new Application()` creates it. The interop types are assembly-local (embedded, [TypeIdentifier]) types
 * of the office helper, so only that assembly can implement them: its project compiles this folder. The classes are
 * internal, so that registering the office helper for COM registers nothing of them. It opens a document (.docx: paragraphs with their text and
 * fields, custom document properties; any other file: its lines as paragraphs), lets the caller select, delete lines,
 * update DOCPROPERTY fields and save the document as HTML. It has no window; a "line" is a paragraph.
 */
using System.Collections;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace WordStandIn
{
    internal class WordApplication : Word.Application
    {
        private readonly WordDocuments documents;

        public WordApplication()
        {
            this.documents = new WordDocuments(this);
        }

        public string Name => "Word (stand-in)";

        public Word.Documents Documents => this.documents;

        public Word.Window ActiveWindow { get; } = new WordWindow();

        public Word.Selection Selection => this.documents.Active?.Selection;

        public bool Visible { get; set; }

        public Word.WdAlertLevel DisplayAlerts { get; set; }

        internal WordWebOptions WebDefaults { get; } = new WordWebOptions();

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            this.documents.CloseAll();
        }

        public Word.DefaultWebOptions DefaultWebOptions()
        {
            return this.WebDefaults;
        }
    }

    internal class WordDocuments : Word.Documents
    {
        private readonly WordApplication application;

        private readonly List<WordDocument> documents = new List<WordDocument>();

        internal WordDocuments(WordApplication application)
        {
            this.application = application;
        }

        internal WordDocument Active => this.documents.Count == 0 ? null : this.documents[this.documents.Count - 1];

        public Word.Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            var document = WordDocument.Load(this.application, (string)FileName);
            document.Closed += () => this.documents.Remove(document);
            this.documents.Add(document);
            return document;
        }

        public IEnumerator GetEnumerator()
        {
            return this.documents.GetEnumerator();
        }

        internal void CloseAll()
        {
            this.documents.Clear();
        }
    }

    internal class WordWindow : Word.Window, Word.Pane, Word.View
    {
        public Word.Pane ActivePane => this;

        public string Caption { get; set; } = "Word (stand-in)";

        public Word.View View => this;

        public Word.WdViewType Type { get; set; } = Word.WdViewType.wdPrintView;
    }

    internal class WordWebOptions : Word.WebOptions, Word.DefaultWebOptions
    {
        public bool SaveNewWebPagesAsWebArchives { get; set; }

        public bool OptimizeForBrowser { get; set; }

        public bool RelyOnCSS { get; set; }

        public bool OrganizeInFolder { get; set; }

        public bool UseLongFileNames { get; set; }

        public bool RelyOnVML { get; set; }

        public bool AllowPNG { get; set; }

        public Microsoft.Office.Core.MsoScreenSize ScreenSize { get; set; }

        public Microsoft.Office.Core.MsoEncoding Encoding { get; set; } = Microsoft.Office.Core.MsoEncoding.msoEncodingUTF8;
    }
}

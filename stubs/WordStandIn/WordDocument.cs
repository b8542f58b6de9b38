/*
 * Stand-in for a Word document (see WordApplication.cs): paragraphs made of text and fields, the custom document
 * properties, the whole-document range and selection, and saving as HTML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Word = Microsoft.Office.Interop.Word;

namespace WordStandIn
{
    internal class WordDocument : Word.Document, Word.Paragraphs
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        private static readonly XNamespace CustomProperties = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";

        private readonly WordApplication application;

        private WordDocument(WordApplication application)
        {
            this.application = application;
            this.Selection = new WordSelection(this);
        }

        internal event Action Closed;

        /// <summary>
        /// The paragraphs; a run with a field code is a field whose text is its result.
        /// </summary>
        internal List<List<Run>> Body { get; } = new List<List<Run>>();

        internal List<DocumentProperty> Properties { get; } = new List<DocumentProperty>();

        internal WordSelection Selection { get; }

        public Word.Application Application => this.application;

        public Word.Paragraphs Paragraphs => this;

        public int Count => this.Body.Count;

        public Word.Range Content => new WordRange(this);

        public dynamic CustomDocumentProperties => this.Properties;

        public Word.WebOptions WebOptions { get; } = new WordWebOptions();

        internal static WordDocument Load(WordApplication application, string fileName)
        {
            var document = new WordDocument(application);
            if (!string.Equals(Path.GetExtension(fileName), ".docx", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(Path.GetExtension(fileName), ".dotx", StringComparison.OrdinalIgnoreCase))
            {
                document.Body.AddRange(File.ReadAllLines(fileName).Select(line => new List<Run> { new Run(line, null) }));
                return document;
            }

            using (var package = new ZipArchive(File.OpenRead(fileName), ZipArchiveMode.Read))
            {
                foreach (var paragraph in Read(package, "word/document.xml").Descendants(W + "p"))
                {
                    document.Body.Add(ReadParagraph(paragraph));
                }

                if (package.GetEntry("docProps/custom.xml") != null)
                {
                    document.Properties.AddRange(Read(package, "docProps/custom.xml").Descendants(CustomProperties + "property")
                        .Select(property => new DocumentProperty((string)property.Attribute("name"), property.Elements().FirstOrDefault()?.Value)));
                }
            }

            return document;
        }

        public Word.Range Range(ref object Start, ref object End)
        {
            return new WordRange(this);
        }

        public void Select()
        {
            this.Selection.Start = 0;
            this.Selection.End = this.Body.Count;
        }

        /// <summary>
        /// Saves the document as HTML in the code page of its web options; the stand-in knows no other format.
        /// </summary>
        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode)
        {
            if (!(FileFormat is Word.WdSaveFormat format) || format != Word.WdSaveFormat.wdFormatHTML)
            {
                throw new NotSupportedException("Der Word-Ersatz speichert nur HTML.");
            }

            var encoding = System.Text.Encoding.GetEncoding((int)this.WebOptions.Encoding);
            var html = new StringBuilder("<html>\r\n<head>\r\n<meta http-equiv=Content-Type content=\"text/html; charset=" + encoding.WebName + "\">\r\n</head>\r\n<body>\r\n");
            foreach (var text in this.Body.Select(TextOf))
            {
                html.Append("<p>").Append(text.Length == 0 ? "&nbsp;" : WebUtility.HtmlEncode(text).Replace("\v", "<br>")).Append("</p>\r\n");
            }

            File.WriteAllText((string)FileName, html.Append("</body>\r\n</html>\r\n").ToString(), encoding);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            this.Closed?.Invoke();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Body.Select(TextOf).GetEnumerator();
        }

        internal static string TextOf(List<Run> paragraph)
        {
            return string.Concat(paragraph.Select(run => run.Text));
        }

        private static XDocument Read(ZipArchive package, string entry)
        {
            using (var stream = package.GetEntry(entry).Open())
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// The text and the fields (simple, or complex from begin over separate to end) of a paragraph.
        /// </summary>
        private static List<Run> ReadParagraph(XElement paragraph)
        {
            var runs = new List<Run>();
            Run field = null;
            var inResult = false;
            foreach (var element in paragraph.Descendants().Where(element => !element.Ancestors(W + "fldSimple").Any()))
            {
                var fieldChar = (string)element.Attribute(W + "fldCharType");
                if (element.Name == W + "fldSimple")
                {
                    runs.Add(new Run(string.Concat(element.Descendants(W + "t").Select(text => text.Value)), (string)element.Attribute(W + "instr")));
                }
                else if (fieldChar == "begin")
                {
                    field = new Run(string.Empty, string.Empty);
                    inResult = false;
                }
                else if (fieldChar == "separate")
                {
                    inResult = true;
                }
                else if (fieldChar == "end" && field != null)
                {
                    runs.Add(field);
                    field = null;
                }
                else if (element.Name == W + "instrText" && field != null)
                {
                    field.FieldCode += element.Value;
                }
                else if (element.Name == W + "t" || element.Name == W + "tab" || element.Name == W + "br")
                {
                    var text = element.Name == W + "t" ? element.Value : element.Name == W + "tab" ? "\t" : "\v";
                    if (field == null)
                    {
                        runs.Add(new Run(text, null));
                    }
                    else if (inResult)
                    {
                        field.Text += text;
                    }
                }
            }

            return runs;
        }
    }

    internal class Run
    {
        public Run(string text, string fieldCode)
        {
            this.Text = text;
            this.FieldCode = fieldCode;
        }

        public string Text { get; set; }

        public string FieldCode { get; set; }
    }

    /// <summary>
    /// A custom document property.
    /// </summary>
    internal class DocumentProperty
    {
        public DocumentProperty(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public object Value { get; set; }
    }

    /// <summary>
    /// The whole document: its text, one paragraph each ending in '\r', and its fields.
    /// </summary>
    internal class WordRange : Word.Range, Word.Fields
    {
        private static readonly Regex DocPropertyField = new Regex(@"^\s*DOCPROPERTY\s+""?([^""\s]+)""?", RegexOptions.IgnoreCase);

        private readonly WordDocument document;

        internal WordRange(WordDocument document)
        {
            this.document = document;
        }

        public string Text
        {
            get { return string.Concat(this.document.Body.Select(paragraph => WordDocument.TextOf(paragraph) + "\r")); }
            set
            {
                this.document.Body.Clear();
                this.document.Body.AddRange(value.TrimEnd('\r').Split('\r').Select(text => new List<Run> { new Run(text, null) }));
            }
        }

        public Word.Fields Fields => this;

        /// <summary>
        /// Gives each DOCPROPERTY field the value of its property; answers the number of the first field whose property
        /// the document lacks, 0 when all were updated.
        /// </summary>
        public int Update()
        {
            var fields = this.document.Body.SelectMany(paragraph => paragraph).Where(run => run.FieldCode != null).ToList();
            var faultyField = 0;
            for (var index = 0; index < fields.Count; index++)
            {
                var match = DocPropertyField.Match(fields[index].FieldCode);
                if (!match.Success)
                {
                    continue;
                }

                var property = this.document.Properties.FirstOrDefault(candidate => string.Equals(candidate.Name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                if (property == null)
                {
                    faultyField = faultyField == 0 ? index + 1 : faultyField;
                }
                else
                {
                    fields[index].Text = Convert.ToString(property.Value);
                }
            }

            return faultyField;
        }

        public IEnumerator GetEnumerator()
        {
            return this.document.Body.SelectMany(paragraph => paragraph).Where(run => run.FieldCode != null).Select(run => run.FieldCode).GetEnumerator();
        }
    }

    /// <summary>
    /// The selection: the paragraphs from Start up to End.
    /// </summary>
    internal class WordSelection : Word.Selection
    {
        private readonly WordDocument document;

        internal WordSelection(WordDocument document)
        {
            this.document = document;
        }

        internal int Start { get; set; }

        internal int End { get; set; }

        public string Text
        {
            get { return string.Concat(this.document.Body.Skip(this.Start).Take(this.End - this.Start).Select(paragraph => WordDocument.TextOf(paragraph) + "\r")); }
            set
            {
                this.Delete();
                this.document.Body.Insert(this.Start, new List<Run> { new Run(value, null) });
                this.End = this.Start + 1;
            }
        }

        /// <summary>
        /// Moves the start by Count lines (paragraphs, 1 when left out), not beyond the end; answers how many it moved.
        /// </summary>
        public int MoveStart(ref object Unit, ref object Count)
        {
            var count = Count is int number ? number : 1;
            var start = Math.Max(0, Math.Min(this.End, this.Start + count));
            var moved = start - this.Start;
            this.Start = start;
            return moved;
        }

        /// <summary>
        /// Deletes the selected paragraphs; answers 1 when there were some.
        /// </summary>
        public int Delete(ref object Unit, ref object Count)
        {
            return this.Delete();
        }

        private int Delete()
        {
            var count = this.End - this.Start;
            this.document.Body.RemoveRange(this.Start, count);
            this.End = this.Start;
            return count > 0 ? 1 : 0;
        }
    }
}

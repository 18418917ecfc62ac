// Stand-in for Microsoft Word's COM interop (a host program, not rebuilt). A document holds the text
// of the file it opened; InsertBefore puts text in front of it; SaveAs writes that text to the path
// given, whatever the format asked for.
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatRTF = 6,
        wdFormatPDF = 17,
        wdFormatXPS = 18
    }

    public enum WdViewType
    {
        wdPrintView = 3
    }

    public enum WdAlertLevel
    {
        wdAlertsNone = 0
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }

    public class Application
    {
        public bool Visible { get; set; }

        public bool ScreenUpdating { get; set; }

        public WdAlertLevel DisplayAlerts { get; set; }

        public Documents Documents { get; } = new Documents();

        public void Quit()
        {
        }

        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }
    }

    public class Documents
    {
        public Document Add()
        {
            return new Document();
        }

        public Document Open(string fileName)
        {
            // Reads the file as plain text, while Word parses the document format.
            return new Document { text = File.ReadAllText(fileName) };
        }

        public Document Open(ref object fileName, ref object confirmConversions, ref object readOnly, ref object addToRecentFiles,
            ref object passwordDocument, ref object passwordTemplate, ref object revert, ref object writePasswordDocument,
            ref object writePasswordTemplate, ref object format, ref object encoding, ref object visible,
            ref object openAndRepair, ref object documentDirection, ref object noEncodingDialog, ref object xmlTransform)
        {
            return Open((string)fileName);
        }
    }

    public class Document
    {
        internal string text = "";

        public Range Content => new Range(this);

        public Window ActiveWindow { get; } = new Window();

        /// <summary>
        /// Always empty here, so loops over a document's pictures do nothing.
        /// </summary>
        public List<InlineShape> InlineShapes { get; } = new List<InlineShape>();

        public void Activate()
        {
        }

        /// <summary>
        /// The format is ignored and the text is written as it is, while Word converts to the
        /// format asked for, such as PDF or RTF.
        /// </summary>
        public void SaveAs(string fileName, WdSaveFormat fileFormat)
        {
            File.WriteAllText(fileName, text);
        }

        public void SaveAs(ref object fileName, ref object fileFormat, ref object lockComments, ref object password,
            ref object addToRecentFiles, ref object writePassword, ref object readOnlyRecommended, ref object embedTrueTypeFonts,
            ref object saveNativePictureFormat, ref object saveFormsData, ref object saveAsAOCELetter, ref object encoding,
            ref object insertLineBreaks, ref object allowSubstitutions, ref object lineEnding, ref object addBiDiMarks)
        {
            SaveAs((string)fileName, (WdSaveFormat)fileFormat);
        }

        public void Close(bool saveChanges)
        {
        }

        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument)
        {
        }
    }

    public class Range
    {
        private readonly Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        public void InsertBefore(string text)
        {
            document.text = text + document.text;
        }
    }

    public class Window
    {
        public View View { get; } = new View();
    }

    public class View
    {
        public WdViewType Type { get; set; }
    }

    public class InlineShape
    {
        public LinkFormat LinkFormat { get; }
    }

    public class LinkFormat
    {
        public bool SavePictureWithDocument { get; set; }

        public void BreakLink()
        {
        }
    }
}

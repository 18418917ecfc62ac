// Stand-in for Microsoft PowerPoint's COM interop and Office's MsoTriState (a host program, not
// rebuilt). A presentation holds the text of the file it opened; SaveAs writes that text to the path given.
using System.IO;

namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public enum PpAlertLevel
    {
        ppAlertsNone = 1
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPDF = 32
    }

    public class Application
    {
        public bool DisplayDocumentInformationPanel { get; set; }

        public PpAlertLevel DisplayAlerts { get; set; }

        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            return new Presentation { text = File.ReadAllText(fileName) };
        }
    }

    public class Presentation
    {
        internal string text = "";

        public void SaveAs(string fileName, PpSaveAsFileType fileFormat, MsoTriState embedTrueTypeFonts)
        {
            File.WriteAllText(fileName, text);
        }

        public void Close()
        {
        }
    }
}

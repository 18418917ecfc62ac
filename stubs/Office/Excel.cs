// Stand-in for Microsoft Excel's COM interop (a host program, not rebuilt). A workbook holds the text
// of the file it opened; ExportAsFixedFormat writes that text to the path given.
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType
    {
        xlTypePDF = 0
    }

    public enum XlFixedFormatQuality
    {
        xlQualityStandard = 0
    }

    public class Application
    {
        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string fileName, object updateLinks, bool readOnly)
        {
            return new Workbook(File.ReadAllText(fileName));
        }
    }

    public class Workbook
    {
        private readonly string text;

        internal Workbook(string text)
        {
            this.text = text;
        }

        public void ExportAsFixedFormat(XlFixedFormatType type, string fileName, XlFixedFormatQuality quality, bool includeDocProperties,
            bool ignorePrintAreas, object from, object to, object openAfterPublish, object fixedFormatExtClassPtr)
        {
            File.WriteAllText(fileName, text);
        }

        public void Close(object saveChanges, object fileName, object routeWorkbook)
        {
        }
    }
}

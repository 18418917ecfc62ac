/*
 * Checks the PDF format and its attachment options: saving attachments beside the PDFs, embedding
 * them, joining a folder into one PDF and converting attachments to PDF. The shared Convert helper
 * builds a two-message Inbox, sets the three flags after Prepare and returns the Inbox output
 * folder. iTextSharp reads the page counts.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text.pdf;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class PdfTests
    {
        private const string onePixelPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        /// <summary>
        /// Two messages in Inbox, the first carrying a .txt and a .png attachment; returns the Inbox output folder
        /// </summary>
        private static string Convert(bool embdAttch, bool snglPdf, bool pdfAttch)
        {
            // The PNG attachment's bytes come from the base64 constant onePixelPng.
            string store = Harness.Store(Harness.NewFolder(), "Mailbox.pst", Harness.Folder("Inbox", "IPF.Note",
                Harness.Mail("Quarterly report", "2024-03-01T10:00:00", "<p>Figures attached.</p>",
                    Harness.Attachment("figures.txt", "Figures"), Harness.Attachment("chart.png", System.Convert.FromBase64String(onePixelPng))),
                Harness.Mail("Lunch", "2024-03-04T12:30:00", "<p>At one.</p>")));
            Harness.Prepare("PDF", store, "/Inbox");
            globalVar.embdAttch = embdAttch;
            globalVar.snglPdf = snglPdf;
            globalVar.pdfAttch = pdfAttch;
            return Harness.RunToOutput() + "/PDF/Mailbox/Inbox";
        }

        [Fact]
        public void EachMessageBecomesAPdfOfItsPage()
        {
            string output = Convert(false, false, false);

            Assert.Equal(1, new PdfReader(output + "/Quarterly report.pdf").NumberOfPages);
            Assert.Equal(1, new PdfReader(output + "/Lunch.pdf").NumberOfPages);
            // With no option set, attachments are saved under an Attachments folder beside the
            // PDFs and keep their names.
            Assert.Equal(new[] { "chart.png", "figures.txt" }, Directory.GetFiles(output + "/Attachments").Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void ASubjectTooLongForAFileNameWithNoSpaceIsCutToFiftyCharacters()
        {
            // This gives a 300-character subject with no space to cut at: "Invoice" plus 293 X.
            // The expected name is its first 50 characters, "Invoice" and 43 X.
            string subject = "Invoice" + new string('X', 293);
            Harness.Prepare("PDF", Harness.Store(Harness.NewFolder(), "Mailbox.pst", Harness.Folder("Inbox", "IPF.Note", Harness.Mail(subject, "2024-03-01T10:00:00", "<p>Due.</p>"))), "/Inbox");
            string output = Harness.RunToOutput() + "/PDF/Mailbox/Inbox";

            Assert.Equal(1, new PdfReader(output + "/" + subject.Substring(0, 50) + ".pdf").NumberOfPages);
        }

        [Fact]
        public void EmbedAttachmentsPutsThemInsideTheMessagePdf()
        {
            string output = Convert(true, false, false);
            // The PDF bytes are searched as text for the embedded-file marker and the attachment
            // name. A missing Attachments folder shows nothing was also saved separately.
            string pdf = File.ReadAllText(output + "/Quarterly report.pdf");

            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("/EmbeddedFile", pdf);
            Assert.Contains("figures.txt", pdf);
            Assert.False(Directory.Exists(output + "/Attachments"));
        }

        [Fact]
        public void SinglePdfJoinsTheFolderIntoOnePdfWithTheEmbeddedAttachments()
        {
            string output = Convert(true, true, false);
            string pdf = File.ReadAllText(output + "/../Inbox.pdf");

            // The joined PDF sits beside the Inbox folder with one page per message, and the Inbox
            // folder itself is removed.
            Assert.Equal(2, new PdfReader(output + "/../Inbox.pdf").NumberOfPages);
            Assert.Contains("figures.txt", pdf);
            Assert.DoesNotContain("ushu.pdf", pdf);
            Assert.False(Directory.Exists(output));
        }

        [Fact]
        public void PdfAttachmentsTurnsImagesAndTextIntoPdfs()
        {
            string output = Convert(false, false, true) + "/pdfAttachments";

            Assert.Equal(new[] { "chart.pdf", "figures.pdf" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
            // Attachments keep their base names with a .pdf extension, and each becomes a one-page
            // PDF.
            Assert.All(Directory.GetFiles(output), pdf => Assert.Equal(1, new PdfReader(pdf).NumberOfPages));
        }
    }
}

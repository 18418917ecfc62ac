/*
 * Checks that DOC, RTF and XPS output, read back as text, begins with From, Sent, To and Subject
 * lines in "Label :value" form before the body, one file per message.
 */
using System;
using System.IO;
using Xunit;

namespace SelbeRel._0_.Tests
{
    public class WordTests
    {
        [Theory]
        [InlineData("DOC", ".doc")]
        [InlineData("RTF", ".rtf")]
        [InlineData("XPS", ".xps")]
        public void WordFormatsStartWithTheHeaderLinesBeforeTheMessage(string format, string extension)
        {
            Harness.Prepare(format, Harness.MailStore(Harness.NewFolder()), "/Inbox");
            string output = Harness.RunToOutput() + "/" + format + "/Mailbox/Inbox/";
            string text = File.ReadAllText(output + "Quarterly report" + extension);

            // The Sent value isn't compared; the check is only that it follows From on the next
            // line.
            Assert.StartsWith("From :alice@example.com" + Environment.NewLine + "Sent :", text);
            Assert.Contains(Environment.NewLine + "To :Bob Jones" + Environment.NewLine + "Subject :Quarterly report" + Environment.NewLine, text);
            Assert.Contains("<p>Figures attached.</p>", text);
            Assert.True(File.Exists(output + "Lunch" + extension));
        }
    }
}

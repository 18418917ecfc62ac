// Stand-in for NReco.PdfGenerator: hands the HTML to Debian's wkhtmltopdf (HTML on standard input,
// the PDF on standard output) and returns the PDF's bytes.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public byte[] GeneratePdf(string htmlContent)
        {
            // Runs whatever wkhtmltopdf the PATH finds, while NReco uses the copy it ships with.
            ProcessStartInfo startInfo = new ProcessStartInfo("wkhtmltopdf", "-q - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(startInfo))
            using (MemoryStream pdf = new MemoryStream())
            {
                Task copy = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                byte[] html = Encoding.UTF8.GetBytes(htmlContent);
                process.StandardInput.BaseStream.Write(html, 0, html.Length);
                process.StandardInput.Close();
                copy.Wait();
                process.WaitForExit();
                if (process.ExitCode != 0 || pdf.Length == 0)
                {
                    throw new InvalidOperationException("wkhtmltopdf could not convert the HTML.");
                }
                return pdf.ToArray();
            }
        }
    }
}

/*
 * Exports folders of Outlook storage files into many output formats. Each public conversion method
 * opens either the one PST named in globalVar.selectedNode or every PST listed in
 * globalVar.pstPath, then hands the top-level folders to a matching recursive sub-method. That
 * sub-method walks down to the folder whose full path equals the requested path, reads its
 * messages (optionally limited to a sent-date range), writes output, and updates the progress
 * counters in globalVar. Every loop checks globalVar.stop and waits on globalVar.pause. The PDF
 * helpers share the static tmpPath work folder, and Exchange uploads rely on fldrCreate setting
 * flderInfo first.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Win = Microsoft.Office.Interop.Word;
using FileInfo = System.IO.FileInfo;
using iTextSharp.text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Domino;

namespace SelbeRel._0_
{
    /// <summary>
    /// All members are static, so tmpPath, k and flderInfo keep their values from one conversion to
    /// the next. The methods also read and write many globalVar fields (counters, flags, paths), so
    /// two conversions running at once would overwrite each other's progress and selection state;
    /// they are meant to run one after another.
    /// </summary>
    class Conversion
    {
        /// <summary>
        /// Target Exchange folder for sbFolder uploads. fldrCreate assigns it when it reaches the
        /// last segment of a folder path, so fldrCreate has to run before any message, appointment
        /// or task is sent there. Contacts bypass it because CreateContact is called without a
        /// folder argument.
        /// </summary>
        public static Aspose.Email.Clients.Exchange.ExchangeFolderInfo flderInfo;
        /// <summary>
        /// Numeric suffix for split NSF databases. When the current database reaches the size
        /// limit, subNsf names the next one nsfFileName + k + ".nsf" and then increments k, giving
        /// N1.nsf, N2.nsf and so on for a base name N. Nothing in this class resets it to 1.
        /// </summary>
        public static int k = 1;
        /// <summary>
        /// Starts as the system temp folder, which ends with a separator. The HTML-based
        /// conversions (PDF, Word formats, NSF, mbox) create a pstHtml subfolder here and reassign
        /// the field to point into it. AddAttachment reads this field directly for its ushu.pdf
        /// working copy, while the sub-methods receive the folder as a parameter.
        /// </summary>
        public static string tmpPath = System.IO.Path.GetTempPath();
        /// <summary>
        /// PDF conversion code 
        /// </summary>
        public static void PdfConversion()
        {
            // Applies the Aspose.Email license file named Aspose.Email.lic before any storage is
            // opened, so the PST reading, rendering and saving calls below run under that license
            // instead of the library's evaluation behaviour.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            // The output root is globalVar.destPath, a fixed prefix, the current time formatted
            // dd-MM-yy HH-mm-ss-tt, and a subfolder named after globalVar.outputFormat.
            // Directory.CreateDirectory creates every missing level of that path in one call and
            // does nothing if it already exists.
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            // destPath always ends with a backslash, so later steps can append a PST name or a
            // folder path directly without inserting a separator of their own.
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";

            // Rendered HTML and per-message PDFs are staged in a pstHtml folder under tmpPath. A
            // new folder is simply created; an existing one is emptied first so files left from an
            // earlier run are not merged into this run's single PDF or embedded as attachments.
            if (!Directory.Exists(tmpPath + "pstHtml"))
            {
                Directory.CreateDirectory(tmpPath + "pstHtml");
                tmpPath = tmpPath + "pstHtml\\";
            }
            else
            {
                tmpPath = tmpPath + "pstHtml\\";
                // Only top-level files are removed; Directory.GetFiles does not recurse, so the
                // Attachments subfolder and its contents survive this cleanup and are cleared
                // later by subPdf.
                string[] file = Directory.GetFiles(tmpPath);
                foreach (string path in file)
                {
                    // Each delete is wrapped separately so one locked or read-only leftover file
                    // does not stop the conversion from starting.
                    try
                    {
                        File.Delete(path);
                    }
                    catch
                    {
                    }
                }
            }
            // totalMail counts processed items across the whole run. The per-folder counters
            // totMail and mailCount are reset inside subPdf each time a matching folder is found.
            globalVar.totalMail = 0;
            // isFile selects single-selection mode: selectedNode names one PST and one folder, and
            // pstPath then holds ClientSubmitTime strings of the individually chosen messages
            // instead of file and folder paths.
            if (globalVar.isFile)
            {
                // selectedNode is split at its first forward slash: the left part is the PST file
                // path and the right part the folder path. For "D:\m\box.pst/Inbox/Sub" path is
                // "D:\m\box.pst" and msgPath is "Inbox/Sub". A file path containing a forward
                // slash would split in the wrong place.
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                // str is the file name without its extension, found from the last backslash and
                // the last dot; for the example above it is "box". It names the per-PST output
                // subfolder and the file shown as currentFile.
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                // The storage is opened once, searched by subPdf, and disposed only after the
                // recursive walk has returned.
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                // subPdf gets the top-level folders of the PST and searches them for msgPath. The
                // tmpPath passed here is the pstHtml folder chosen above, and all temp HTML, PDF
                // and attachment files for this run go there.
                subPdf(folderInfoCollection, msgPath, destPath, pst, tmpPath);
                pst.Dispose();
            }
            else
            {
                // Multi-file mode: pstPath is an ordered list where an entry containing a
                // backslash is a PST file and every following entry without one is a folder path
                // inside that PST. The list has to begin with a file entry, because pst starts as
                // null and a folder entry dereferences it.
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                foreach (string msgPol in globalVar.pstPath)
                {
                    // stop ends the loop over list entries; the same flag also breaks every inner
                    // loop in subPdf, so a stop unwinds the whole walk and falls through to the
                    // completion message.
                    if (globalVar.stop)
                    {
                        break;
                    }
                    // While pause is set the thread stays here and calls Application.DoEvents,
                    // which processes pending Windows Forms messages so the form can react to
                    // input and clear the flag.
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    // A backslash marks a Windows file path, because folder paths in this list use
                    // forward slashes.
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        // destPathForPst stays set until the next file entry, so every folder
                        // entry that follows writes under that PST's own output subfolder.
                        destPathForPst = destPath + str + "\\";
                        // Opening a file entry replaces pst; the folder entries that follow are
                        // searched in this storage.
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        // Each folder entry restarts the search from the root of the current PST,
                        // so entries may appear in any order.
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subPdf(folderInfoCollection, msgPol, destPathForPst, pst, tmpPath);
                    }
                }
                // Disposes the storage that was opened last.
                pst.Dispose();
            }
            // Copies totMail into mailCount so the two per-folder counters agree once the run
            // ends, then shows the completion box and sets frmClose so the form knows the run is
            // over.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Recursively finds the folder whose path equals msgPath and converts its messages to PDF.
        /// Each message is saved as HTML in tmpPath and converted with NReco's HtmlToPdfConverter;
        /// the PDF goes to savePath + msgPath or, in snglPdf mode, to tmpPath for MergePdf to join
        /// into one file named after the folder. Attachments are saved beside the output, embedded
        /// through AddAttachment or MergeAttachment, or converted by SaveAttachPdf, depending on
        /// embdAttch and pdfAttch.
        /// </summary>
        public static void subPdf(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, string tmpPath)
        {
            // Only folders on the route to msgPath are opened; siblings that are not ancestors of
            // the target are skipped by the comparison at the end of the loop.
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                // stop breaks only this loop; callers and enclosing recursion levels check the
                // same flag, so the whole walk unwinds.
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // RetrieveFullPath separates folders with backslashes while selection paths use
                // forward slashes, so the folder path is converted before the exact comparison.
                // Only an exact match is exported.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    // Per-folder counters: totMail receives the message count below and mailCount
                    // rises with each converted message, so each folder's progress starts from
                    // zero.
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    // Creates savePath + msgPath. Windows path functions accept forward slashes as
                    // separators, so a nested path such as "Inbox/Sub" creates both levels in one
                    // call.
                    Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Clears attachment files left in the temp Attachments folder by an earlier
                    // folder, so they are not embedded into this folder's PDFs or converted again.
                    if (Directory.Exists(tmpPath + "Attachments"))
                    {
                        string[] file = Directory.GetFiles(tmpPath + "Attachments\\");
                        foreach (string path in file)
                        {
                            try
                            {
                                File.Delete(path);
                            }
                            catch
                            {
                            }
                        }
                    }
                    // With dateFltr the query keeps messages sent from the start of frmDate's day
                    // up to, but not including, the start of the day after toDate, so the whole of
                    // toDate is included. Without it every message in the folder is read.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    // totMail is the number of messages the query returned and serves as the
                    // progress total, even in isFile mode where only the selected messages are
                    // converted.
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        // When globalVar.lic equals either of the two compared values, at most 20
                        // messages per folder are converted: mailCount counts messages handled in
                        // this folder, so the loop breaks on the 21st.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // ExtractMessage loads the complete MAPI message, with body and properties
                        // needed for HTML rendering and for the naming formats.
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        // doit decides whether this message is converted. In isFile mode only
                        // messages whose ClientSubmitTime.ToString() text exactly equals an entry
                        // in pstPath pass; otherwise every message from the query is converted.
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // actualDate is the text of DeliveryTime.ToString() before its first
                            // space, which is the date part of the current culture's default
                            // format. It is split on '-' if present, otherwise on '/'; for "A/B/C"
                            // the array is [A, B, C], and the naming formats below reorder these
                            // parts.
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            // The subject is passed through StringExtention.clean before it
                            // becomes part of a file name.
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;

                            // If a temp HTML file with this name exists, the first free numbered
                            // name is used: with Note.html and Note(1).html already present, i
                            // stops at 2 and subject becomes "Note(2)".
                            if (File.Exists(tmpPath + subject + ".html"))
                            {
                                int i = 1;
                                while (File.Exists(tmpPath + subject + "(" + i.ToString() + ").html"))
                                {
                                    i++;
                                }
                                subject = subject + "(" + i.ToString() + ")";
                            }
                            // If saving under the full subject fails, the name is cut to its first
                            // word, or to at most 50 characters when it contains no space, and the
                            // save is retried; "Weekly status update" becomes "Weekly". The retry
                            // is not inside a try block in this method.
                            try
                            {
                                msg.Save(tmpPath + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                            }
                            catch
                            {
                                subject = subject.Substring(0, subject.Contains(" ") ? subject.IndexOf(" ") : Math.Min(subject.Length, 50));
                                msg.Save(tmpPath + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                            }
                            // The rendered HTML text is what NReco converts below; the HTML file
                            // itself stays in tmpPath until the folder is finished and the final
                            // cleanup runs.
                            string htmlText = File.ReadAllText(tmpPath + subject + ".html");
                            // ExtractAttachments reads the attachment list for the message
                            // directly from the storage, separately from the rendered body.
                            Aspose.Email.Mapi.MapiAttachmentCollection att = pst.ExtractAttachments(msgInfo);
                            if (att.Count != 0)
                            {
                                // For per-message PDFs with embedding, the temp Attachments folder
                                // is emptied before each message so AddAttachment embeds only this
                                // message's files. In snglPdf mode they are kept and accumulate
                                // across the folder for MergeAttachment.
                                if (!globalVar.snglPdf && globalVar.embdAttch)
                                {
                                    if (Directory.Exists(tmpPath + "Attachments"))
                                    {
                                        string[] file = Directory.GetFiles(tmpPath + "Attachments");
                                        foreach (string path in file)
                                        {
                                            try
                                            {
                                                File.Delete(path);
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                foreach (Aspose.Email.Mapi.MapiAttachment attchfldr in att)
                                {
                                    // Attachments without a long file name are skipped, and so is
                                    // any whose name contains ".msg".
                                    if (!string.IsNullOrEmpty(attchfldr.LongFileName))
                                    {
                                        if (attchfldr.LongFileName.Contains(".msg"))
                                        {
                                            continue;
                                        }
                                        // Without embedding, attachments are saved under savePath
                                        // + msgPath\Attachments; colons are removed from the name
                                        // because a colon cannot appear in a Windows file name.
                                        // With embedding they go to the temp Attachments folder,
                                        // and a failed save skips only that attachment.
                                        if (!globalVar.embdAttch)
                                        {
                                            Directory.CreateDirectory(savePath + msgPath + "\\Attachments");
                                            attchfldr.Save(savePath + msgPath + "\\Attachments\\" + attchfldr.LongFileName.Replace(":", ""));
                                        }
                                        else if (globalVar.embdAttch)
                                        {
                                            Directory.CreateDirectory(tmpPath + "Attachments");
                                            try
                                            {
                                                attchfldr.Save(tmpPath + "Attachments\\" + attchfldr.LongFileName.Replace(":", ""));
                                            }
                                            catch
                                            {

                                            }
                                        }
                                    }
                                }
                            }

                            try
                            {
                                // GeneratePdf converts the HTML string to PDF bytes. Any exception
                                // here or in the writes and attachment steps below is swallowed,
                                // and the message is still counted as processed.
                                var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                                var pdfBytes = htmlToPdf.GeneratePdf(htmlText);
                                // Per-message mode applies the chosen naming format and writes
                                // straight to the output folder. snglPdf mode keeps the plain
                                // subject, since these PDFs are merged and their names only need
                                // to be unique inside tmpPath.
                                if (!globalVar.snglPdf)
                                {
                                    // "Subject" leaves the name unchanged. Each other format
                                    // rebuilds the date from the split parts and joins it with the
                                    // sender name and subject without separators; with sender S,
                                    // subject T and parts [A, B, C], "Date(YYYY - MM - DD) +
                                    // Subject" gives "C-B-AT". Any unlisted format value also
                                    // leaves the name unchanged.
                                    if (globalVar.nameFormat == "Subject")
                                    {

                                    }
                                    else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                                    {
                                        actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                        subject = subject + actualDate;
                                    }
                                    else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                                    {
                                        // Reverses the part order: with parts [A, B, C] actualDate
                                        // becomes "C-B-A", and the name is sender + subject +
                                        // date.
                                        actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                        subject = fromAdrs + subject + actualDate;
                                    }
                                    else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                                    {
                                        actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                        subject = actualDate + fromAdrs + subject;
                                    }
                                    else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                                    {
                                        actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                        subject = actualDate + fromAdrs + subject;
                                    }
                                    else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                                    {
                                        // Swaps the first two parts: with [A, B, C] actualDate
                                        // becomes "B-A-C".
                                        actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                        subject = actualDate + fromAdrs + subject;
                                    }
                                    else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                                    {
                                        actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                        subject = actualDate + subject;
                                    }
                                    // The same numbering as for the temp HTML keeps an existing
                                    // PDF from being overwritten. subject takes the numbered name
                                    // so AddAttachment opens the file just written rather than the
                                    // earlier one.
                                    if (File.Exists(savePath + msgPath + "\\" + subject + ".pdf"))
                                    {
                                        int i = 1;
                                        while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").pdf"))
                                        {
                                            i++;
                                        }
                                        File.WriteAllBytes(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").pdf", pdfBytes);
                                        subject = subject + "(" + i.ToString() + ")";
                                    }
                                    else
                                    {
                                        File.WriteAllBytes(savePath + msgPath + "\\" + subject + ".pdf", pdfBytes);
                                    }
                                    // AddAttachment rewrites that PDF with every file in the temp
                                    // Attachments folder embedded; it receives the path without
                                    // the .pdf extension and appends it itself.
                                    if (globalVar.embdAttch)
                                    {
                                        AddAttachment(savePath + msgPath + "\\" + subject, tmpPath + "Attachments\\");
                                    }
                                }
                                else
                                {
                                    // In snglPdf mode the PDF goes to tmpPath, numbered on
                                    // collision, where MergePdf later reads all of them in the
                                    // order Directory.GetFiles returns.
                                    if (File.Exists(tmpPath + subject + ".pdf"))
                                    {
                                        int i = 1;
                                        while (File.Exists(tmpPath + subject + "(" + i.ToString() + ").pdf"))
                                        {
                                            i++;
                                        }
                                        File.WriteAllBytes(tmpPath + subject + "(" + i.ToString() + ").pdf", pdfBytes);
                                    }
                                    else
                                    {
                                        File.WriteAllBytes(tmpPath + subject + ".pdf", pdfBytes);
                                    }
                                }
                            }
                            catch
                            {
                            }

                            // Both counters advance even when the conversion failed inside the try
                            // block above.
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                    // After the loop, snglPdf mode merges every PDF in tmpPath into one file named
                    // after the folder's display name in the parent of msgPath: for msgPath
                    // "Inbox/Sub" and display name Sub the output is savePath + "Inbox" +
                    // "\Sub.pdf".
                    if (globalVar.snglPdf)
                    {
                        string[] final = Directory.GetFiles(tmpPath, "*.pdf");
                        if (final.Count() > 0)
                        {
                            MergePdf(tmpPath, fldr.DisplayName, savePath + msgPath.Substring(0, msgPath.LastIndexOf("/")));
                            if (globalVar.embdAttch)
                            {
                                // MergeAttachment embeds the attachments collected during the
                                // whole folder into that merged PDF.
                                MergeAttachment(savePath + msgPath.Substring(0, msgPath.LastIndexOf("/")), fldr.DisplayName, tmpPath + "Attachments\\");
                            }
                        }
                    }
                    // pdfAttch converts the saved attachments to PDF after merging, which is why
                    // MergeAttachment keeps the attachment files when pdfAttch is set.
                    if (globalVar.pdfAttch)
                    {
                        SaveAttachPdf(savePath, msgPath, tmpPath);
                    }
                    // Every top-level file in tmpPath is deleted, clearing the temp HTML and PDFs
                    // before the next folder; the Attachments subfolder is left for the next
                    // folder's cleanup.
                    string[] fileDelete = Directory.GetFiles(tmpPath);
                    foreach (string path in fileDelete)
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch
                        {

                        }
                    }
                }
                else
                {
                    // A non-matching folder is searched further only if its path occurs inside
                    // msgPath, so the walk descends along ancestors of the target and skips
                    // unrelated branches. For target "Inbox/Sub", folder "Inbox" matches this test
                    // and its subfolders are searched.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subPdf(infos, msgPath, savePath, pst, tmpPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// EML conversion code
        /// </summary>
        public static void EmlConversion()
        {
            // Same start as PdfConversion but without a temp folder, because EML files are written
            // straight from each message.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            // totalMail is reset for the whole run; per-folder counters are reset in subEml.
            globalVar.totalMail = 0;
            // Builds the timestamped output folder with the outputFormat subfolder, as the other
            // conversions do.
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Single mode takes the PST path and folder path from selectedNode split at its first
            // forward slash, creates a subfolder named after the PST file, and passes the
            // top-level folders to subEml.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subEml(folderInfoCollection, msgPath, destPath, pst);
                pst.Dispose();
            }
            else
            {
                // Multi-file entries are handled as in PdfConversion: entries with a backslash
                // open a PST and set its output folder, other entries are folder paths looked up
                // in the last PST opened.
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subEml(folderInfoCollection, msgPol, destPathForPst, pst);
                    }
                }
                pst.Dispose();
            }
            // Aligns the per-folder counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Recursive walk like subPdf, but each selected message is saved directly with
        /// SaveOptions.DefaultEml to savePath + msgPath under the chosen naming format. No temp
        /// files and no separate attachment handling are involved, since the EML carries the
        /// message as saved by the library.
        /// </summary>
        public static void subEml(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Only the folder whose normalised path equals msgPath is exported; others are
                // only searched for deeper matches.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    // Creates the output folder for this source folder, including any missing
                    // parent levels.
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Same sent-date window as subPdf: the start of frmDate's day is included and
                    // the start of the day after toDate is the exclusive upper bound.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // Same per-folder cap of 20 messages for the two compared lic values; here
                        // it is checked after the pause wait.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        // In isFile mode pstPath holds submit-time strings, so only messages whose
                        // ClientSubmitTime text matches one are written.
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // Date parts for the naming formats; for "A-B-C" or "A/B/C" the array
                            // is [A, B, C].
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;
                            // The formats concatenate without separators: with sender S, subject T
                            // and parts [A, B, C], "Date(DD - MM - YYYY) + From + Subject" yields
                            // "A-B-CST".
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject += actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            try
                            {
                                // On a name collision the first free "(n)" suffix is appended
                                // before the extension. A save failure is swallowed and the
                                // message is still counted.
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".eml"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").eml"))
                                    {
                                        i++;
                                    }
                                    msg.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").eml", Aspose.Email.SaveOptions.DefaultEml);
                                }
                                else
                                {
                                    msg.Save(savePath + msgPath + "\\" + subject + ".eml", Aspose.Email.SaveOptions.DefaultEml);
                                }
                            }
                            catch
                            {
                            }

                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Descends only into folders whose path is contained in msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subEml(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// EMLX conversion code
        /// </summary>
        public static void EmlxConversion()
        {
            // Same setup as EmlConversion; only the per-folder method differs.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Single mode reads the PST and folder from selectedNode and exports through subEmlx
            // into a subfolder named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subEmlx(folderInfoCollection, msgPath, destPath, pst);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subEmlx for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subEmlx(folderInfoCollection, msgPol, destPathForPst, pst);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Same walk as subEml. Files get an .emlx extension but are written with
        /// SaveOptions.DefaultEml, so their content is the same EML form that subEml produces.
        /// </summary>
        public static void subEmlx(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set, otherwise the full folder
                    // contents.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // Stops after 20 messages in this folder when lic holds either compared
                        // value.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // Takes the date text before the first space of
                            // DeliveryTime.ToString() and splits it into parts for the naming
                            // formats.
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml; the result becomes the .emlx file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject += actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            try
                            {
                                // The first free numbered name is used when the plain name exists;
                                // failures are ignored and still counted.
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".emlx"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").emlx"))
                                    {
                                        i++;
                                    }
                                    msg.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").emlx", Aspose.Email.SaveOptions.DefaultEml);
                                }
                                else
                                {
                                    msg.Save(savePath + msgPath + "\\" + subject + ".emlx", Aspose.Email.SaveOptions.DefaultEml);
                                }
                            }
                            catch
                            {
                            }

                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subEmlx(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// MSG conversion code
        /// </summary>
        public static void MsgConversion()
        {
            // Same setup as EmlConversion, exporting through subMsg.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Single mode: the PST comes from the part of selectedNode before the first forward
            // slash, the folder from the part after it.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subMsg(folderInfoCollection, msgPath, destPath, pst);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list: file entries open a PST and choose its output folder, folder
                // entries are exported from that PST.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subMsg(folderInfoCollection, msgPol, destPathForPst, pst);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Same walk as subEml, writing Outlook .msg files with SaveOptions.DefaultMsg, so each
        /// output keeps the message in MAPI form.
        /// </summary>
        public static void subMsg(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // Date parts for naming, split on '-' or '/'.
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, ending in a .msg file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject += actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            try
                            {
                                // Numbered name on collision; save errors are ignored and the
                                // message still counts.
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".msg"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").msg"))
                                    {
                                        i++;
                                    }
                                    msg.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").msg", Aspose.Email.SaveOptions.DefaultMsg);
                                }
                                else
                                {
                                    msg.Save(savePath + msgPath + "\\" + subject + ".msg", Aspose.Email.SaveOptions.DefaultMsg);
                                }
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subMsg(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// MBOX conversion code
        /// </summary>
        public static void MboxConversion()
        {
            // Mbox export: one .mbox file per selected folder instead of one file per message.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Creates or empties the pstHtml folder like the other temp-based conversions; subMbox
            // writes its temporary EML files under the tmpPath value passed to it.
            if (!Directory.Exists(tmpPath + "pstHtml"))
            {
                Directory.CreateDirectory(tmpPath + "pstHtml");
                tmpPath = tmpPath + "pstHtml\\";
            }
            else
            {
                string[] file = Directory.GetFiles(tmpPath + "pstHtml\\");
                foreach (string path in file)
                {
                    File.Delete(path);
                }

            }
            // Single mode reads the PST and folder from selectedNode and exports through subMbox
            // into a subfolder named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subMbox(folderInfoCollection, msgPath, destPath, pst, tmpPath);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subMbox for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subMbox(folderInfoCollection, msgPol, destPathForPst, pst, tmpPath);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Writes one mbox file per selected folder. The file is named after the folder's display
        /// name and placed in the parent of msgPath; an MboxrdStorageWriter appends each selected
        /// message after a round trip through a temporary EML file. Name formats and attachment
        /// options do not apply.
        /// </summary>
        public static void subMbox(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, string tmpPath)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    // path is msgPath without its last segment: for "Inbox/Sub" it is "Inbox", and
                    // with display name Sub the file becomes savePath + "Inbox\Sub.mbox". The
                    // folder itself is not created as a directory.
                    string path = msgPath.Substring(0, msgPath.LastIndexOf("/"));
                    Directory.CreateDirectory(savePath + path);
                    // The outer try covers opening the file and the whole message loop; any
                    // exception there ends this folder's export silently and the walk continues
                    // with the next folder.
                    try
                    {
                        // FileMode.Create truncates an existing mbox file of the same name, so a
                        // rerun into the same folder replaces it.
                        using (System.IO.Stream file = new System.IO.FileStream(savePath + path + "" + "\\" + fldr.DisplayName + ".mbox", System.IO.FileMode.Create))
                        {
                            // The writer wraps the open file stream; both are disposed by their
                            // using blocks when the message loop ends, including after a stop.
                            using (Aspose.Email.Storage.Mbox.MboxStorageWriter writer = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(file, true))
                            {
                                Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                                // Inclusive sent-date window when dateFltr is set, otherwise every
                                // message.
                                if (globalVar.dateFltr)
                                {
                                    Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                                    builder.SentDate.Since(globalVar.frmDate.Date);
                                    builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                                    messageInfoCollection = fldr.GetContents(builder.GetQuery());
                                }
                                else
                                {
                                    messageInfoCollection = fldr.GetContents();
                                }
                                // totMail is the count of messages the query returned.
                                globalVar.totMail = messageInfoCollection.Count;
                                foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                                {
                                    if (globalVar.stop)
                                    {
                                        break;
                                    }
                                    while (globalVar.pause)
                                    {
                                        Application.DoEvents();
                                    }
                                    // 20-message per-folder cap for the two compared lic values.
                                    if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                                    {
                                        if (globalVar.mailCount >= 20)
                                        {
                                            break;
                                        }
                                    }
                                    Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                                    bool doit = false;
                                    if (globalVar.isFile)
                                    {
                                        foreach (string fltr in globalVar.pstPath)
                                        {
                                            if (fltr == msg.ClientSubmitTime.ToString())
                                            {
                                                doit = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        doit = true;
                                    }
                                    if (doit)
                                    {
                                        // The MAPI message is saved as EML, loaded back as a
                                        // MailMessage and written to the mbox; the temp file is
                                        // deleted right away, so equal subjects do not clash
                                        // between messages. A failure skips only this message,
                                        // which is still counted.
                                        try
                                        {
                                            string subject = StringExtention.clean(msg.Subject);
                                            msg.Save(tmpPath + subject + ".eml", Aspose.Email.SaveOptions.DefaultEml);
                                            Aspose.Email.MailMessage email = Aspose.Email.MailMessage.Load(tmpPath + subject + ".eml");
                                            writer.WriteMessage(email);
                                            // The loaded message is disposed before its temp file
                                            // is deleted.
                                            email.Dispose();
                                            File.Delete(tmpPath + subject + ".eml");
                                        }
                                        catch
                                        {
                                        }

                                        globalVar.mailCount++;
                                        globalVar.totalMail++;
                                    }
                                }
                            }
                            // Flushes the file stream after the writer has been disposed and
                            // before the stream's own using block closes it.
                            file.Flush();
                        }
                    }

                    catch (Exception)
                    {
                    }

                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subMbox(infos, msgPath, savePath, pst, tmpPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// HTML conversion code
        /// </summary>
        public static void HtmlConversion()
        {
            // HTML export: each message is saved straight as an HTML file, so no temp folder is
            // prepared.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Single mode: PST path and folder path come from selectedNode split at its first
            // forward slash; output goes under a subfolder named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subHtml(folderInfoCollection, msgPath, destPath, pst);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subHtml for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subHtml(folderInfoCollection, msgPol, destPathForPst, pst);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Saves each selected message with SaveOptions.DefaultHtml under savePath + msgPath, using
        /// the shared naming formats and numbered names on collision. Unlike subPdf, attachments
        /// are not saved separately.
        /// </summary>
        public static void subHtml(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // Date parts for naming, taken from the text before the first space of
                            // DeliveryTime.ToString().
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, ending in an .html file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject += actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            try
                            {
                                // Numbered name on collision; save errors are ignored and the
                                // message still counts.
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".html"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").html"))
                                    {
                                        i++;
                                    }
                                    msg.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").html", Aspose.Email.SaveOptions.DefaultHtml);
                                }
                                else
                                {
                                    msg.Save(savePath + msgPath + "\\" + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                                }
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subHtml(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// NSF conversion code
        /// </summary>
        public static void NsfConversion()
        {
            // Notes export: messages are written as documents into one or more NSF databases
            // created from a Notes mail template.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                // NSF files go directly under the timestamped folder, without the outputFormat
                // subfolder the other conversions add.
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\";

            // Creates or empties pstHtml; subNsf renders each message to HTML there before
            // streaming it into the Notes document.
            if (!Directory.Exists(tmpPath + "pstHtml"))
            {
                Directory.CreateDirectory(tmpPath + "pstHtml");
                tmpPath = tmpPath + "pstHtml\\";
            }
            else
            {
                string[] file = Directory.GetFiles(tmpPath + "pstHtml\\");
                foreach (string path in file)
                {
                    File.Delete(path);
                }
            }

            string nsfFileName = null;
            string nsfName = null;
            // The Notes session is initialised with an empty string. Its database directory is
            // used to open a mail template and later to reopen each newly created NSF.
            NotesSession session = new NotesSession();
            session.Initialize("");
            NotesDbDirectory notesDbDirectory = session.GetDbDirectory("");
            NotesDatabase noteDB = null;
            NotesDatabase templateNDB = null;
            // Mail templates are tried from mail9.ntf down to mail4.ntf, and the first that opens
            // is used for every NSF created in this run. If none opens, an error box is shown,
            // frmClose is set and the method returns before any PST is read.
            try
            {
                templateNDB = notesDbDirectory.OpenDatabase("mail9.ntf", true);
            }
            catch
            {
                try
                {
                    templateNDB = notesDbDirectory.OpenDatabase("mail85.ntf", true);
                }
                catch
                {
                    try
                    {
                        templateNDB = notesDbDirectory.OpenDatabase("mail8.ntf", true);
                    }
                    catch
                    {
                        try
                        {
                            templateNDB = notesDbDirectory.OpenDatabase("mail7.ntf", true);
                        }
                        catch
                        {
                            try
                            {
                                templateNDB = notesDbDirectory.OpenDatabase("mail65.ntf", true);
                            }
                            catch
                            {
                                try
                                {
                                    templateNDB = notesDbDirectory.OpenDatabase("mail6.ntf", true);
                                }
                                catch
                                {
                                    try
                                    {
                                        templateNDB = notesDbDirectory.OpenDatabase("mail5.ntf", true);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            templateNDB = notesDbDirectory.OpenDatabase("mail45.ntf", true);
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                templateNDB = notesDbDirectory.OpenDatabase("mail4.ntf", true);
                                            }
                                            catch
                                            {
                                                MessageBox.Show("Lotus Notes is not properly configured or installed !!", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                globalVar.frmClose = true;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Single mode creates one NSF, named after the PST file when sprtFile is set,
            // otherwise "Converted NSF_" plus a yyyy_MM_dd_HH_mm_ss timestamp.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                // No per-PST output folder is created here; the NSF sits directly in destPath.
                globalVar.currentFile = str + ".pst";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();

                if (!globalVar.sprtFile)
                {
                    nsfFileName = "Converted NSF_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
                }
                else
                {
                    nsfFileName = str;
                }
                // CreateFromTemplate writes the new database at destPath + name + ".nsf". It is
                // titled, given reader access for the Default entry, then reopened through the
                // database directory, and that reopened handle is what subNsf writes to.
                noteDB = templateNDB.CreateFromTemplate("", destPath + nsfFileName + ".nsf", true, 0);
                noteDB.Title = "BelvoTo";
                noteDB.GrantAccess("Default", Domino.ACLLEVEL.ACLLEVEL_READER);
                noteDB = notesDbDirectory.OpenDatabase(destPath + nsfFileName + ".nsf", true);
                // noteDB is passed by reference because subNsf may replace it with a new split
                // database.
                subNsf(folderInfoCollection, msgPath, destPath, pst, session, ref noteDB, tmpPath, templateNDB, nsfFileName);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                // Without sprtFile, one shared NSF is created before the loop and receives the
                // folders of every listed PST.
                if (!globalVar.sprtFile)
                {
                    nsfFileName = "Converted NSF_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
                    noteDB = templateNDB.CreateFromTemplate("", destPath + nsfFileName + ".nsf", true, 0);
                    noteDB.Title = "BelvoTo";
                    noteDB.GrantAccess("Default", Domino.ACLLEVEL.ACLLEVEL_READER);
                    noteDB = notesDbDirectory.OpenDatabase(destPath + nsfFileName + ".nsf", true);
                }
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    // A backslash marks a PST file entry; other entries are folder paths in the
                    // last PST opened.
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        // With sprtFile, each PST entry creates its own NSF named after the PST
                        // file, and the following folder entries write into it.
                        if (globalVar.sprtFile)
                        {
                            nsfFileName = str;
                            nsfName = str;
                            noteDB = templateNDB.CreateFromTemplate("", destPath + nsfFileName + ".nsf", true, 0);
                            noteDB.Title = "BelvoTo";
                            noteDB.GrantAccess("Default", Domino.ACLLEVEL.ACLLEVEL_READER);
                            noteDB = notesDbDirectory.OpenDatabase(destPath + nsfFileName + ".nsf", true);
                        }
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        // ref noteDB lets a split database created while exporting one folder
                        // carry over to the next folder entry; all folder entries share destPath
                        // as the place for split files.
                        subNsf(folderInfoCollection, msgPol, destPath, pst, session, ref noteDB, tmpPath, templateNDB, nsfFileName);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Walks to the folder matching msgPath and stores each selected message as a Notes
        /// document in db. Each message is rendered to a temp HTML file and streamed into a MIME
        /// Body entity with Subject, SendTo and From headers; its attachments are embedded in a
        /// rich-text item, and the document is saved and filed into a Notes folder named after
        /// msgPath. With splitFile, db is replaced by a new numbered database once the current file
        /// reaches the size limit.
        /// </summary>
        public static void subNsf(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, NotesSession s, ref NotesDatabase db, string tmpPath, NotesDatabase template, string nsfFileName)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    NotesRichTextItem rti;
                    NotesMIMEHeader header;
                    NotesMIMEEntity entity = null;
                    NotesStream stream = null;
                    NotesEmbeddedObject obj;
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // The limit comes from splitSize text such as "500 MB" or "2 GB": 500
                            // × 1024 × 1024 = 524,288,000 bytes and 2 × 1024 × 1024 × 1024 =
                            // 2,147,483,648 bytes. The check runs before each message against the
                            // current NSF file length, so a database can pass the limit by the
                            // size of one message.
                            if (globalVar.splitFile)
                            {
                                double maxSize = 0;
                                FileInfo nsf = new FileInfo(db.FilePath);
                                if (globalVar.splitSize.Contains("MB"))
                                {
                                    maxSize = Convert.ToDouble(globalVar.splitSize.Replace(" MB", "")) * 1024 * 1024;

                                }
                                else if (globalVar.splitSize.Contains("GB"))
                                {
                                    maxSize = Convert.ToDouble(globalVar.splitSize.Replace(" GB", "")) * 1024 * 1024 * 1024;
                                }

                                // Reaching the limit creates nsfFileName + k + ".nsf" from the
                                // same template under savePath, sets title and access, reopens it
                                // and increments the shared counter k. Because db is a ref
                                // parameter, the caller and later folders continue in the new
                                // file.
                                if (Convert.ToDouble(nsf.Length) >= maxSize)
                                {
                                    NotesDbDirectory notesDbDirectory = s.GetDbDirectory("");
                                    db = template.CreateFromTemplate("", savePath + "\\" + nsfFileName + k + ".nsf", true, 0);
                                    db.Title = "BelvoTo";
                                    db.GrantAccess("Default", Domino.ACLLEVEL.ACLLEVEL_READER);
                                    db = notesDbDirectory.OpenDatabase(savePath + "\\" + nsfFileName + k + ".nsf", true);

                                    k = k + 1;
                                }
                            }

                            // The temp HTML name is made unique within tmpPath as in subPdf; the
                            // Notes Subject header uses the cleaned subject without that
                            // numbering.
                            string subject = StringExtention.clean(msg.Subject);
                            if (File.Exists(tmpPath + subject + ".html"))
                            {
                                int i = 1;
                                while (File.Exists(tmpPath + subject + "(" + i.ToString() + ").html"))
                                {
                                    i++;
                                }
                                subject = subject + "(" + i.ToString() + ")";
                            }
                            msg.Save(tmpPath + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                            string title = StringExtention.clean(msg.Subject);
                            // A new Notes stream is created per message and closed after the
                            // document is saved.
                            stream = s.CreateStream();
                            Domino.NotesDocument nsfdoc = db.CreateDocument();
                            // Form is set to Message so the document is treated as a mail memo,
                            // and Body is built as a MIME entity.
                            nsfdoc.ReplaceItemValue("Form", "Message");
                            entity = nsfdoc.CreateMIMEEntity("Body");
                            header = entity.CreateHeader("Subject");
                            header.SetHeaderVal(title);
                            header = entity.CreateHeader("SendTo");
                            header.SetHeaderVal(msg.DisplayTo);
                            header = entity.CreateHeader("From");
                            // If reading or setting SenderEmailAddress throws, a fixed address
                            // string is written as the From header instead.
                            try
                            {
                                header.SetHeaderVal(msg.SenderEmailAddress.ToString());
                            }
                            catch
                            {
                                header.SetHeaderVal("email@email.com");
                            }
                            // Everything from PostedDate to cleanup is in one try; a failure skips
                            // the remaining steps for this message, which is still counted.
                            try
                            {
                                // PostedDate takes the message's delivery time.
                                nsfdoc.ReplaceItemValue("PostedDate", msg.DeliveryTime);
                                // The stream reads the temp HTML file, and SetContentFromText
                                // places it in the Body entity as UTF-8 HTML.
                                stream.Open(tmpPath + subject + ".html", "");
                                Domino.MIME_ENCODING enc = 0;
                                entity.SetContentFromText(stream, "text/HTML;charset=UTF-8", enc);
                                s.ConvertMime = true;
                                // Attachments are saved to tmpPath\Attachments and embedded into a
                                // rich-text item named Attachment. Unnamed attachments and names
                                // containing ".msg" are skipped, and colons are removed from file
                                // names.
                                rti = nsfdoc.CreateRichTextItem("Attachment");
                                Aspose.Email.Mapi.MapiAttachmentCollection att = pst.ExtractAttachments(msgInfo);
                                if (att.Count != 0)
                                {
                                    foreach (Aspose.Email.Mapi.MapiAttachment attchfldr in att)
                                    {
                                        if (!string.IsNullOrEmpty(attchfldr.LongFileName))
                                        {
                                            if (attchfldr.LongFileName.Contains(".msg"))
                                            {
                                                continue;
                                            }
                                            Directory.CreateDirectory(tmpPath + "Attachments");
                                            attchfldr.Save(tmpPath + "Attachments\\" + attchfldr.LongFileName.Replace(":", ""));
                                            obj = rti.EmbedObject(EMBED_TYPE.EMBED_ATTACHMENT, "", tmpPath + "Attachments\\" + attchfldr.LongFileName.Replace(":", ""), "Attachment");
                                        }
                                    }
                                }
                                // The document is saved, then PutInFolder files it under msgPath
                                // with forward slashes turned into backslashes, which Notes uses
                                // to separate nested folder names; the true argument creates the
                                // folder when it is missing.
                                nsfdoc.Save(true, true, false);
                                nsfdoc.PutInFolder(msgPath.Replace("/", "\\"), true);
                                stream.Close();
                                // The temp HTML and the saved attachment files are deleted after
                                // saving, so the next message starts with an empty Attachments
                                // folder.
                                File.Delete(tmpPath + subject + ".html");
                                string[] array = Directory.GetFiles(tmpPath + "Attachments\\");
                                foreach (string path in array)
                                {
                                    File.Delete(path);
                                }
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath, passing db by reference so a
                    // split made deeper down is seen here.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subNsf(infos, msgPath, savePath, pst, s, ref db, tmpPath, template, nsfFileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Doc conversion code
        /// </summary>
        public static void DocConversion()
        {
            // Word .doc export: each message is rendered to HTML and converted by Word.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";

            // Creates or empties pstHtml and points tmpPath at it; subDoc renders each message
            // there before Word opens it.
            if (!Directory.Exists(tmpPath + "pstHtml"))
            {
                Directory.CreateDirectory(tmpPath + "pstHtml");
                tmpPath = tmpPath + "pstHtml\\";
            }
            else
            {
                string[] file = Directory.GetFiles(tmpPath + "pstHtml\\");
                foreach (string path in file)
                {
                    File.Delete(path);
                }
                tmpPath = tmpPath + "pstHtml\\";
            }
            // Single mode: PST path and folder path come from selectedNode; output goes under a
            // subfolder named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subDoc(folderInfoCollection, msgPath, destPath, pst, tmpPath);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subDoc for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subDoc(folderInfoCollection, msgPol, destPathForPst, pst, tmpPath);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Converts each selected message to a Word .doc: it is saved as HTML in tmpPath, opened in
        /// a new hidden Word instance, its linked pictures are stored in the document, a header
        /// block is inserted, and it is saved with wdFormatDocument under the naming format. Word
        /// is started and quit once per message.
        /// </summary>
        public static void subDoc(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, string tmpPath)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            string subject;
                            subject = StringExtention.clean(msg.Subject);
                            // The temp HTML name is made unique in tmpPath; the numbering added
                            // here stays in the subject used for the output name.
                            if (File.Exists(tmpPath + subject + ".html"))
                            {
                                int i = 1;
                                while (File.Exists(tmpPath + subject + "(" + i.ToString() + ").html"))
                                {
                                    i++;
                                }
                                subject = subject + "(" + i.ToString() + ")";
                            }
                            msg.Save(tmpPath + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                            // fileHTML keeps the temp path, because subject changes again below
                            // for the output name and can no longer be used to locate the HTML.
                            FileInfo fileHTML = new FileInfo(tmpPath + subject + ".html");
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, giving the .doc file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            // The output name gets "(1)", "(2)" and so on if a .doc with the
                            // formatted name already exists in savePath + msgPath.
                            FileInfo word = null;
                            if (File.Exists(savePath + msgPath + "\\" + subject + ".doc"))
                            {
                                int i = 1;
                                while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").doc"))
                                {
                                    i++;
                                }
                                word = new FileInfo(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").doc");
                            }
                            else
                            {
                                word = new FileInfo(savePath + msgPath + "\\" + subject + ".doc");
                            }

                            // A separate Word application is created per message and quit at the
                            // end, on both the success and the error path.
                            Win.Application wordApp = new Win.Application();
                            Win.Document wordDoc = new Win.Document();
                            try
                            {
                                wordDoc = wordApp.Documents.Add();
                                wordApp.Visible = false;
                                // Opening the HTML makes it the document that is edited and saved;
                                // wordDoc now refers to it.
                                wordDoc = wordApp.Documents.Open(fileHTML.FullName);
                                wordDoc.Activate();
                                try
                                {
                                    // Pictures in the HTML are linked to files next to it; setting
                                    // SavePictureWithDocument and breaking each link stores the
                                    // images inside the output so it no longer depends on the temp
                                    // folder. Errors for a single shape and for the whole loop are
                                    // ignored.
                                    foreach (Win.InlineShape s in wordDoc.InlineShapes)
                                    {
                                        if (s.LinkFormat != null)
                                        {
                                            try
                                            {
                                                s.LinkFormat.SavePictureWithDocument = true;
                                                s.LinkFormat.BreakLink();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // A plain header with From, Sent, To and Subject lines and a blank
                                // line is inserted at the start of the body.
                                wordDoc.Content.InsertBefore("From :" + msg.SenderEmailAddress + Environment.NewLine + "Sent :" + msg.DeliveryTime + Environment.NewLine + "To :" + msg.DisplayTo + Environment.NewLine + "Subject :" + msg.Subject + Environment.NewLine + Environment.NewLine);
                                wordDoc.ActiveWindow.View.Type = Win.WdViewType.wdPrintView;
                                // Saves as binary .doc, then closes without saving changes back to
                                // the HTML source and quits Word.
                                wordDoc.SaveAs(word.FullName, Win.WdSaveFormat.wdFormatDocument);
                                wordDoc.Close(false);
                                wordApp.Quit();
                            }
                            catch
                            {
                                // If any step fails, Word is still closed and quit so no hidden
                                // instance is left running; errors there are ignored and the
                                // message is still counted.
                                try
                                {
                                    wordDoc.Close(false);
                                    wordApp.Quit();
                                }
                                catch
                                {
                                }
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subDoc(infos, msgPath, savePath, pst, tmpPath);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Conversion to Rtf
        /// </summary>
        public static void RtfConversion()
        {
            // RTF export through Word, using the same HTML staging as DocConversion.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Creates or empties pstHtml and points tmpPath at it for the temp HTML files.
            if (!Directory.Exists(tmpPath + "pstHtml"))
            {
                Directory.CreateDirectory(tmpPath + "pstHtml");
                tmpPath = tmpPath + "pstHtml\\";
            }
            else
            {
                string[] file = Directory.GetFiles(tmpPath + "pstHtml\\");
                foreach (string path in file)
                {
                    File.Delete(path);
                }
                tmpPath = tmpPath + "pstHtml\\";
            }
            // Single mode: PST and folder come from selectedNode; output goes under a subfolder
            // named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subRtf(folderInfoCollection, msgPath, destPath, pst, tmpPath);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subRtf for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subRtf(folderInfoCollection, msgPol, destPathForPst, pst, tmpPath);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Same pipeline as subDoc, saving with wdFormatRTF and deleting each temp HTML file once
        /// Word has closed it.
        /// </summary>
        public static void subRtf(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, string tmpPath)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            string subject;
                            subject = StringExtention.clean(msg.Subject);
                            // Unique temp HTML name in tmpPath, numbered on collision.
                            if (File.Exists(tmpPath + subject + ".html"))
                            {
                                int i = 1;
                                while (File.Exists(tmpPath + subject + "(" + i.ToString() + ").html"))
                                {
                                    i++;
                                }
                                subject = subject + "(" + i.ToString() + ")";
                            }
                            msg.Save(tmpPath + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                            FileInfo fileHTML = new FileInfo(tmpPath + subject + ".html");
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, giving the .rtf file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            FileInfo word = null;
                            // Numbered output name when an .rtf with the formatted name already
                            // exists.
                            if (File.Exists(savePath + msgPath + "\\" + subject + ".rtf"))
                            {
                                int i = 1;
                                while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").rtf"))
                                {
                                    i++;
                                }
                                word = new FileInfo(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").rtf");
                            }
                            else
                            {
                                word = new FileInfo(savePath + msgPath + "\\" + subject + ".rtf");
                            }
                            // One hidden Word instance per message, quit at the end.
                            Win.Application wordApp = new Win.Application();
                            Win.Document wordDoc = new Win.Document();
                            try
                            {
                                wordDoc = wordApp.Documents.Add();
                                wordApp.Visible = false;
                                wordDoc = wordApp.Documents.Open(fileHTML.FullName);
                                wordDoc.Activate();
                                try
                                {
                                    // Linked pictures are stored in the document and their links
                                    // broken, so the RTF keeps the images after the temp HTML is
                                    // deleted.
                                    foreach (Win.InlineShape s in wordDoc.InlineShapes)
                                    {
                                        if (s.LinkFormat != null)
                                        {
                                            try
                                            {
                                                s.LinkFormat.SavePictureWithDocument = true;
                                                s.LinkFormat.BreakLink();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // Inserts the From, Sent, To and Subject header lines before the
                                // body.
                                wordDoc.Content.InsertBefore("From :" + msg.SenderEmailAddress + Environment.NewLine + "Sent :" + msg.DeliveryTime + Environment.NewLine + "To :" + msg.DisplayTo + Environment.NewLine + "Subject :" + msg.Subject + Environment.NewLine + Environment.NewLine);
                                wordDoc.ActiveWindow.View.Type = Win.WdViewType.wdPrintView;
                                // Saves as RTF, closes without saving the source and quits Word.
                                wordDoc.SaveAs(word.FullName, Win.WdSaveFormat.wdFormatRTF);
                                wordDoc.Close(false);
                                wordApp.Quit();
                            }
                            catch
                            {
                                // On failure Word is still closed and quit; errors there are
                                // ignored.
                                try
                                {
                                    wordDoc.Close(false);
                                    wordApp.Quit();
                                }
                                catch
                                {
                                }
                            }
                            // The temp HTML is deleted after Word has released it, on both the
                            // success and the failure path.
                            fileHTML.Delete();
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subRtf(infos, msgPath, savePath, pst, tmpPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Conversion to Xps
        /// </summary>
        public static void XpsConversion()
        {
            // XPS export through Word, using the same HTML staging as DocConversion.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Creates or empties pstHtml and points tmpPath at it.
            if (!Directory.Exists(tmpPath + "pstHtml"))
            {
                Directory.CreateDirectory(tmpPath + "pstHtml");
                tmpPath = tmpPath + "pstHtml\\";
            }
            else
            {
                string[] file = Directory.GetFiles(tmpPath + "pstHtml\\");
                foreach (string path in file)
                {
                    File.Delete(path);
                }
                tmpPath = tmpPath + "pstHtml\\";
            }
            // Single mode: PST and folder come from selectedNode; output goes under a subfolder
            // named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subXps(folderInfoCollection, msgPath, destPath, pst, tmpPath);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subXps for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subXps(folderInfoCollection, msgPol, destPathForPst, pst, tmpPath);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Same pipeline as subDoc, but Word saves with wdFormatXPS, producing a fixed-layout page
        /// file; the temp HTML is deleted afterwards.
        /// </summary>
        public static void subXps(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, string tmpPath)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            string subject;
                            subject = StringExtention.clean(msg.Subject);
                            // Unique temp HTML name in tmpPath, numbered on collision.
                            if (File.Exists(tmpPath + subject + ".html"))
                            {
                                int i = 1;
                                while (File.Exists(tmpPath + subject + "(" + i.ToString() + ").html"))
                                {
                                    i++;
                                }
                                subject = subject + "(" + i.ToString() + ")";
                            }
                            msg.Save(tmpPath + subject + ".html", Aspose.Email.SaveOptions.DefaultHtml);
                            FileInfo fileHTML = new FileInfo(tmpPath + subject + ".html");
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, giving the .xps file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            FileInfo word = null;
                            // Numbered output name when an .xps with the formatted name already
                            // exists.
                            if (File.Exists(savePath + msgPath + "\\" + subject + ".xps"))
                            {
                                int i = 1;
                                while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").xps"))
                                {
                                    i++;
                                }
                                word = new FileInfo(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").xps");
                            }
                            else
                            {
                                word = new FileInfo(savePath + msgPath + "\\" + subject + ".xps");
                            }
                            // One hidden Word instance per message, quit at the end.
                            Win.Application wordApp = new Win.Application();
                            Win.Document wordDoc = new Win.Document();
                            try
                            {
                                wordDoc = wordApp.Documents.Add();
                                wordApp.Visible = false;
                                wordDoc = wordApp.Documents.Open(fileHTML.FullName);
                                wordDoc.Activate();
                                try
                                {
                                    // Linked pictures are embedded and their links broken before
                                    // export so the XPS shows them.
                                    foreach (Win.InlineShape s in wordDoc.InlineShapes)
                                    {
                                        if (s.LinkFormat != null)
                                        {
                                            try
                                            {
                                                s.LinkFormat.SavePictureWithDocument = true;
                                                s.LinkFormat.BreakLink();
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // Inserts the From, Sent, To and Subject header lines before the
                                // body.
                                wordDoc.Content.InsertBefore("From :" + msg.SenderEmailAddress + Environment.NewLine + "Sent :" + msg.DeliveryTime + Environment.NewLine + "To :" + msg.DisplayTo + Environment.NewLine + "Subject :" + msg.Subject + Environment.NewLine + Environment.NewLine);
                                wordDoc.ActiveWindow.View.Type = Win.WdViewType.wdPrintView;
                                // Word exports the document as XPS, then closes without saving the
                                // source and quits.
                                wordDoc.SaveAs(word.FullName, Win.WdSaveFormat.wdFormatXPS);
                                wordDoc.Close(false);
                                wordApp.Quit();
                            }
                            catch
                            {
                                // On failure Word is still closed and quit; errors there are
                                // ignored.
                                try
                                {
                                    wordDoc.Close(false);
                                    wordApp.Quit();
                                }
                                catch
                                {
                                }
                            }
                            // The temp HTML is removed once Word has closed it.
                            fileHTML.Delete();
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subXps(infos, msgPath, savePath, pst, tmpPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Conversion to Mht
        /// </summary>
        public static void MhtConversion()
        {
            // MHT export: each message is saved directly, so no temp folder is prepared.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // Single mode: PST and folder come from selectedNode; output goes under a subfolder
            // named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subMht(folderInfoCollection, msgPath, destPath, pst);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subMht for each folder entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subMht(folderInfoCollection, msgPol, destPathForPst, pst);
                    }
                }
                pst.Dispose();
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Saves each selected message with SaveOptions.DefaultMhtml, which writes the body and its
        /// inline resources into one .mht file, using the shared naming formats and numbered names
        /// on collision.
        /// </summary>
        public static void subMht(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, giving the .mht file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject += actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            try
                            {
                                // Numbered name on collision; save errors are ignored and the
                                // message still counts.
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".mht"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").mht"))
                                    {
                                        i++;
                                    }
                                    msg.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").mht", Aspose.Email.SaveOptions.DefaultMhtml);
                                }
                                else
                                {
                                    msg.Save(savePath + msgPath + "\\" + subject + ".mht", Aspose.Email.SaveOptions.DefaultMhtml);
                                }
                            }
                            catch
                            {
                            }

                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subMht(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zimbra conversion code 
        /// </summary>
        public static void ZimbraConversion()
        {
            // Zimbra export: messages are written as EML files and then each PST's output folder
            // is packed into a .tgz archive.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // tgzTmpPath keeps the run's format folder, because destPath is extended with the PST
            // name in single mode and the packing step needs the level above.
            string tgzTmpPath = destPath;
            // Single mode: PST and folder come from selectedNode; output goes under a subfolder
            // named after the PST file.
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                subZimbra(folderInfoCollection, msgPath, destPath, pst);
                pst.Dispose();
            }
            else
            {
                Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                string destPathForPst = null;
                // Multi-file list handled as in PdfConversion, with subZimbra for each folder
                // entry.
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        globalVar.currentFile = str + ".pst";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                        subZimbra(folderInfoCollection, msgPol, destPathForPst, pst);
                    }
                }
                pst.Dispose();
            }
            // Each immediate subfolder of the format folder, one per PST, is packed into name.tgz
            // beside it and then deleted recursively, leaving only the archives. This runs even
            // after a stop, so partial exports are packed too.
            System.IO.DirectoryInfo dInfo = new DirectoryInfo(tgzTmpPath);
            System.IO.DirectoryInfo[] directories = dInfo.GetDirectories();
            foreach (DirectoryInfo info in directories)
            {
                CreateTarGZ(tgzTmpPath + info.Name + ".tgz", info.FullName);
                Directory.Delete(tgzTmpPath + info.Name, true);
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Writes EML files exactly as subEml does, under savePath + msgPath; packing into .tgz
        /// happens afterwards in ZimbraConversion.
        /// </summary>
        public static void subZimbra(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            string actualDate = msg.DeliveryTime.ToString().Substring(0, msg.DeliveryTime.ToString().IndexOf(" "));
                            string[] array;
                            if (actualDate.Contains("-"))
                            {
                                array = actualDate.Split('-');
                            }
                            else
                            {
                                array = actualDate.Split('/');
                            }
                            string subject = StringExtention.clean(msg.Subject);
                            string fromAdrs = msg.SenderName;
                            // Naming formats as in subEml, giving the .eml file name.
                            if (globalVar.nameFormat == "Subject")
                            {

                            }
                            else if (globalVar.nameFormat == "Subject + Date(DD - MM - YYYY)")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject += actualDate;
                            }
                            else if (globalVar.nameFormat == "From + Subject + Date(YYYY - MM - DD)")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = fromAdrs + subject + actualDate;
                            }
                            else if (globalVar.nameFormat == "Date(DD - MM - YYYY) + From + Subject")
                            {
                                actualDate = array[0] + "-" + array[1] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + From + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(MM - DD - YYYY) + From + Subject")
                            {
                                actualDate = array[1] + "-" + array[0] + "-" + array[2];
                                subject = actualDate + fromAdrs + subject;
                            }
                            else if (globalVar.nameFormat == "Date(YYYY - MM - DD) + Subject")
                            {
                                actualDate = array[2] + "-" + array[1] + "-" + array[0];
                                subject = actualDate + subject;
                            }
                            try
                            {
                                // Numbered name on collision; save errors are ignored and the
                                // message still counts.
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".eml"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").eml"))
                                    {
                                        i++;
                                    }
                                    msg.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").eml", Aspose.Email.SaveOptions.DefaultEml);
                                }
                                else
                                {
                                    msg.Save(savePath + msgPath + "\\" + subject + ".eml", Aspose.Email.SaveOptions.DefaultEml);
                                }
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subZimbra(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Packs a directory into a gzip-compressed tar file at destpath. The streams are nested
        /// file, gzip, tar, and the using blocks close them in reverse order, so the tar and gzip
        /// data are finished before the file is closed.
        /// </summary>
        public static void CreateTarGZ(string destpath, string sourcepath)
        {
            using (System.IO.FileStream fs = File.Create(destpath))
            {
                using (GZipOutputStream gzipOutput = new GZipOutputStream(fs))
                {
                    using (TarArchive tarArchive = TarArchive.CreateOutputTarArchive(gzipOutput))
                    {
                        // RootPath is the parent directory so stored paths are relative to it, and
                        // the top entry is named after the directory itself. WriteEntry with
                        // recurse set to true adds every file and subfolder below it.
                        tarArchive.RootPath = System.IO.Path.GetDirectoryName(sourcepath);
                        TarEntry tarEntry = TarEntry.CreateEntryFromFile(sourcepath);
                        tarEntry.Name = System.IO.Path.GetFileName(sourcepath);
                        tarArchive.WriteEntry(tarEntry, true);
                    }
                }
            }
        }

        /// <summary>
        /// OFFICE 365 conversion code
        /// </summary>

        public static void OfficeConversion()
        {
            // Exchange upload: each selected PST folder is recreated under a folder named after
            // the PST in the mailbox of globalVar.client, and its items are uploaded there.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            globalVar.totalMail = 0;
            // The whole upload is in one try; any exception stops the remaining work silently and
            // the completion message is still shown.
            try
            {
                if (globalVar.isFile)
                {
                    // Single mode: PST and folder come from selectedNode split at its first
                    // forward slash.
                    string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                    string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                    string str = path.Substring(path.LastIndexOf("\\") + 1);
                    str = str.Substring(0, str.LastIndexOf("."));
                    globalVar.currentFile = str + ".pst";
                    // A folder named after the PST is created under the mailbox root. An error is
                    // ignored, and the folder is then looked up by name below.
                    try
                    {
                        globalVar.client.CreateFolder(globalVar.client.MailboxInfo.RootUri, str);
                    }
                    catch
                    {

                    }
                    Aspose.Email.Storage.Pst.PersonalStorage pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                    Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                    // The root's subfolders are listed and the one whose display name equals the
                    // PST name becomes the root for sbFolder. If none matches, nothing is
                    // uploaded.
                    Aspose.Email.Clients.Exchange.ExchangeFolderInfoCollection folderInfoCollection1 = globalVar.client.ListSubFolders(globalVar.client.MailboxInfo.RootUri);
                    foreach (var folderInfo1 in folderInfoCollection1)
                    {
                        if (folderInfo1.DisplayName == str)
                        {
                            sbFolder(folderInfoCollection, msgPath, folderInfo1, pst, tmpPath);
                        }
                    }
                    pst.Dispose();
                }
                else
                {
                    // Multi-file list: file entries open a PST and create its mailbox folder,
                    // folder entries are uploaded from the last PST opened.
                    Aspose.Email.Storage.Pst.PersonalStorage pst = null;
                    string str = null;
                    foreach (string msgPol in globalVar.pstPath)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        if (msgPol.Contains("\\"))
                        {
                            str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                            str = str.Substring(0, str.LastIndexOf("."));
                            globalVar.currentFile = str + ".pst";
                            pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                            try
                            {
                                globalVar.client.CreateFolder(globalVar.client.MailboxInfo.RootUri, str);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                            // The mailbox root is listed again for every folder entry, so a folder
                            // created by an earlier entry is found.
                            Aspose.Email.Clients.Exchange.ExchangeFolderInfoCollection folderInfoCollection1 = globalVar.client.ListSubFolders(globalVar.client.MailboxInfo.RootUri);
                            foreach (var folderInfo1 in folderInfoCollection1)
                            {
                                if (folderInfo1.DisplayName == str)
                                {
                                    sbFolder(folderInfoCollection, msgPol, folderInfo1, pst, tmpPath);
                                }
                            }
                        }
                    }
                    pst.Dispose();
                }
            }
            catch
            {
            }
            // Aligns counters, reports completion and raises frmClose.
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Walks the PST to the folder matching msgPath, mirrors that path under rootFolder with
        /// fldrCreate, and uploads each selected item through globalVar.client. Items in folders
        /// whose display name contains Contact, Calendar or Tasks are converted to the matching
        /// MAPI item and created as contacts, appointments or tasks; all others are appended as
        /// messages to flderInfo.
        /// </summary>
        public static void sbFolder(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, Aspose.Email.Clients.Exchange.ExchangeFolderInfo rootFolder, Aspose.Email.Storage.Pst.PersonalStorage pst, string tmpPath)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to upload.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    int position = 0;
                    // Contact paths skip fldrCreate because CreateContact is called without a
                    // folder. Every other path runs it first so flderInfo points at the mirrored
                    // target before any item is sent.
                    if (!msgPath.Contains("Contact"))
                    {
                        fldrCreate(msgPath, rootFolder, position);
                    }
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = null;
                    // Inclusive sent-date window when dateFltr is set.
                    if (globalVar.dateFltr)
                    {
                        Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder builder = new Aspose.Email.Storage.Pst.PersonalStorageQueryBuilder();
                        builder.SentDate.Since(globalVar.frmDate.Date);
                        builder.SentDate.Before(globalVar.toDate.Date.AddDays(1));
                        messageInfoCollection = fldr.GetContents(builder.GetQuery());
                    }
                    else
                    {
                        messageInfoCollection = fldr.GetContents();
                    }
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-message per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == msg.ClientSubmitTime.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // The item type follows the source folder's display name, and the
                            // casts assume every item in it is of that kind. Any exception skips
                            // the item, which is still counted.
                            try
                            {
                                if (fldr.DisplayName.Contains("Contact"))
                                {
                                    Aspose.Email.Mapi.MapiContact mapiContact = (Aspose.Email.Mapi.MapiContact)msg.ToMapiMessageItem();
                                    Aspose.Email.PersonalInfo.Contact contact = (Aspose.Email.PersonalInfo.Contact)mapiContact;
                                    globalVar.client.CreateContact(contact);
                                }
                                else if (fldr.DisplayName.Contains("Calendar"))
                                {
                                    Aspose.Email.Mapi.MapiCalendar mapiCalendar = (Aspose.Email.Mapi.MapiCalendar)msg.ToMapiMessageItem();
                                    globalVar.client.CreateAppointment(mapiCalendar, flderInfo.Uri);
                                }
                                else if (fldr.DisplayName.Contains("Tasks"))
                                {
                                    Aspose.Email.Mapi.MapiTask mapiTask = (Aspose.Email.Mapi.MapiTask)msg.ToMapiMessageItem();
                                    globalVar.client.CreateTask(flderInfo.Uri, mapiTask);
                                }
                                else
                                {
                                    globalVar.client.AppendMessage(flderInfo.Uri, msg, true);
                                }
                                // The extracted message is disposed after a successful upload.
                                msg.Dispose();
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath, keeping the same mailbox root.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            sbFolder(infos, msgPath, rootFolder, pst, tmpPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the Exchange folder chain for msgPath one segment per call below rootFolder and
        /// leaves the last segment's folder in flderInfo. For "/Inbox/Projects" the segments are
        /// [Inbox, Projects]: pos 0 creates Inbox under rootFolder, finds it by name and recurses
        /// with pos 1, which creates Projects under it and stores it in flderInfo.
        /// </summary>
        public static void fldrCreate(string msgPath, Aspose.Email.Clients.Exchange.ExchangeFolderInfo rootFolder, int pos)
        {
            string h;
            // A leading slash is removed so Split does not produce an empty first segment.
            if (msgPath.Substring(0, 1) == "/")
            {
                h = msgPath.Remove(0, 1);
            }
            else
            {
                h = msgPath;
            }
            string[] pathSplt = h.Split('/');
            try
            {
                // The folder type follows keywords anywhere in the full path, so every segment of
                // a path containing Calendar is created as an appointment folder, and likewise for
                // Contact and Task.
                if (msgPath.Contains("Calendar"))
                {
                    globalVar.client.CreateFolder(rootFolder.Uri, pathSplt[pos], Aspose.Email.Clients.Exchange.ExchangeFolderType.Appointment);
                }
                else if (msgPath.Contains("Contact"))
                {
                    globalVar.client.CreateFolder(rootFolder.Uri, pathSplt[pos], Aspose.Email.Clients.Exchange.ExchangeFolderType.Contact);
                }
                else if (msgPath.Contains("Task"))
                {
                    globalVar.client.CreateFolder(rootFolder.Uri, pathSplt[pos], Aspose.Email.Clients.Exchange.ExchangeFolderType.Task);
                }
                else
                {
                    globalVar.client.CreateFolder(rootFolder.Uri, pathSplt[pos]);
                }
            }
            catch
            {
            }
            // Creation errors are ignored above, so an existing folder is found by this listing
            // and reused.
            Aspose.Email.Clients.Exchange.ExchangeFolderInfoCollection idCollection = globalVar.client.ListSubFolders(rootFolder.Uri);

            foreach (Aspose.Email.Clients.Exchange.ExchangeFolderInfo obj in idCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Matching is by display name among rootFolder's direct children.
                if (obj.DisplayName == pathSplt[pos])
                {
                    if (pos < (pathSplt.Length - 1))
                    {
                        pos++;
                        fldrCreate(msgPath, obj, pos);
                    }
                    else
                    {
                        flderInfo = obj;
                    }
                }
            }
        }

        /// <summary>
        /// Add Attachment to Pdf
        /// </summary>
        public static void AddAttachment(string filePath, string attchPath)
        {
            try
            {
                File.Copy(filePath + ".pdf", tmpPath + "ushu.pdf");
                iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(tmpPath + "ushu.pdf");
                Document document = new Document();
                System.IO.MemoryStream memory = new System.IO.MemoryStream();
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, memory);
                document.Open();
                // AddDocListener links the writer to the document, and the attachments are added
                // before any page is written.
                document.AddDocListener(writer);
                string[] array = Directory.GetFiles(attchPath);
                foreach (string path in array)
                {
                    // FileEmbedded uses the full path both as the file to read and as the name
                    // stored in the PDF.
                    iTextSharp.text.pdf.PdfFileSpecification pdfSpec = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(writer, path, path, null);
                    writer.AddFileAttachment(pdfSpec);
                }
                // Each source page is copied as a template onto a new page of the same size. For
                // pages rotated 90 or 270 degrees the matrix (0, -1, 1, 0, 0, h), with h the
                // rotated page height, turns the content to match; other pages use the identity
                // matrix.
                for (int i = 1; i <= reader.NumberOfPages; ++i)
                {
                    document.SetPageSize(reader.GetPageSize(i));
                    document.NewPage();
                    iTextSharp.text.pdf.PdfContentByte byt = writer.DirectContent;
                    iTextSharp.text.pdf.PdfImportedPage page = writer.GetImportedPage(reader, i);
                    int rotation = reader.GetPageRotation(i);
                    if (rotation == 90 || rotation == 270)
                        byt.AddTemplate(page, 0, -1f, 1f, 0, 0, reader.GetPageSizeWithRotation(i).Height);
                    else
                        byt.AddTemplate(page, 1f, 0, 0, 1f, 0, 0);
                }
                document.Close();
                // The memory buffer replaces the original PDF only after document.Close has
                // finished writing it.
                File.WriteAllBytes(filePath + ".pdf", memory.ToArray());
                reader.Close();
                memory.Close();
                // path1 is filePath up to its first forward slash and path2 the text after it up
                // to the last backslash; they are passed to SaveAttachPdf as its savePath and
                // msgPath.
                string path1 = filePath.Substring(0, filePath.IndexOf("/"));
                string path2 = filePath.Substring(filePath.IndexOf("/") + 1);
                path2 = path2.Substring(0, path2.LastIndexOf("\\"));
                if (globalVar.pdfAttch)
                {
                    SaveAttachPdf(path1, path2, tmpPath);
                }
                // The working copy and the embedded attachment files are deleted, so the next
                // message starts with an empty attachment folder.
                File.Delete(tmpPath + "ushu.pdf");
                foreach (string path in array)
                {
                    File.Delete(path);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Single PDF conversion 
        /// </summary>
        public static void MergePdf(string getPath, string fileName, string savePath)
        {
            // Joins every PDF in getPath into savePath\fileName.pdf in the order
            // Directory.GetFiles returns them. Nothing is written when there are none.
            string[] files = Directory.GetFiles(getPath, "*.pdf");
            if (files.Count() == 0)
            {
            }
            else
            {
                string outMergeFile = savePath + "\\" + fileName + ".pdf";
                Document document = new Document();
                System.IO.FileStream output = new System.IO.FileStream(outMergeFile, System.IO.FileMode.Create);
                // PdfCopy copies pages unchanged, keeping their content and size.
                iTextSharp.text.pdf.PdfCopy writer = new iTextSharp.text.pdf.PdfCopy(document, output);
                if (writer == null)
                {
                    return;
                }
                try
                {
                    document.Open();
                    foreach (var f in files) // Form a single file
                    {
                        iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(f);
                        // Named destinations in each source are resolved before its pages are
                        // copied.
                        reader.ConsolidateNamedDestinations();
                        for (int i = 1; i <= reader.NumberOfPages; i++)
                        {
                            iTextSharp.text.pdf.PdfImportedPage page = writer.GetImportedPage(reader, i);
                            writer.AddPage(page);
                        }
                        reader.Close();
                    }
                    // The writer, document and output stream are closed before the sources are
                    // deleted.
                    writer.Close();
                    document.Close();
                    output.Close();
                    // The source PDFs in getPath are deleted after merging so they are not merged
                    // again into the next folder's file.
                    if (Directory.Exists(getPath)) // Clear temporary directory files
                    {
                        DirectoryInfo F = new DirectoryInfo(getPath);
                        FileInfo[] fs = F.GetFiles("*.pdf");
                        foreach (var f in fs)
                        {
                            f.Delete();
                        }
                    }
                    // With embdAttch the folder savePath\fileName is removed; Directory.Delete
                    // without recursion succeeds only on an empty folder, and an exception ends in
                    // the catch below.
                    if (globalVar.embdAttch)
                    {
                        Directory.Delete(savePath + "\\" + fileName);
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Function to add attachment to pdf
        /// </summary>
        public static void MergeAttachment(string savePath, string fileName, string tmpPath)
        {
            // Embeds every file in tmpPath (the Attachments folder when called from subPdf) into
            // the merged folder PDF, using the same copy, embed and page-copy steps as
            // AddAttachment.
            try
            {
                string savePath1 = savePath.Substring(savePath.LastIndexOf(@"\") + 1);
                // The merged PDF is copied to ushu.pdf in the attachment folder; if the merged PDF
                // does not exist, the reader below fails and the catch ends the method.
                if (File.Exists(savePath + "\\" + fileName + ".pdf"))
                    File.Copy(savePath + "\\" + fileName + ".pdf", tmpPath + "ushu.pdf");

                iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(tmpPath + "ushu.pdf");
                Document document = new Document();
                System.IO.MemoryStream memory = new System.IO.MemoryStream();
                iTextSharp.text.pdf.PdfWriter writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, memory);
                document.Open();
                document.AddDocListener(writer);
                string[] array = Directory.GetFiles(tmpPath);
                foreach (string path in array)
                {
                    // The working copy lies in the same folder as the attachments, so it is
                    // excluded by name.
                    if (System.IO.Path.GetFileName(path) != "ushu.pdf")
                    {
                        iTextSharp.text.pdf.PdfFileSpecification pdfSpec = iTextSharp.text.pdf.PdfFileSpecification.FileEmbedded(writer, path, path, null);
                        writer.AddFileAttachment(pdfSpec);
                    }
                }
                // Pages are copied onto pages of the same size, with the rotation handling
                // described in AddAttachment.
                for (int i = 1; i <= reader.NumberOfPages; ++i)
                {
                    document.SetPageSize(reader.GetPageSize(i));
                    document.NewPage();
                    iTextSharp.text.pdf.PdfContentByte byt = writer.DirectContent;
                    iTextSharp.text.pdf.PdfImportedPage page = writer.GetImportedPage(reader, i);
                    int rotation = reader.GetPageRotation(i);
                    if (rotation == 90 || rotation == 270)
                        byt.AddTemplate(page, 0, -1f, 1f, 0, 0, reader.GetPageSizeWithRotation(i).Height);
                    else
                        byt.AddTemplate(page, 1f, 0, 0, 1f, 0, 0);
                }
                document.Close();
                reader.Close();
                // The memory buffer overwrites the merged PDF once the document is closed.
                File.WriteAllBytes(savePath + "\\" + fileName + ".pdf", memory.ToArray());
                memory.Close();
                // Attachment files are kept when pdfAttch is set, because subPdf calls
                // SaveAttachPdf next and it reads them from this folder.
                if (!globalVar.pdfAttch)
                {
                    foreach (string path in array)
                    {
                        File.Delete(path);
                    }
                }
                File.Delete(tmpPath + "ushu.pdf");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Function to save attachment as pdf
        /// </summary>
        public static void SaveAttachPdf(string savePath, string msgPath, string tmpPath)
        {
            // Converts saved attachments to PDF files in savePath + msgPath\pdfAttachments. The
            // source is the temp Attachments folder when attachments are embedded, otherwise the
            // Attachments folder beside the output. The extension chooses the converter: Word,
            // Excel or PowerPoint interop for Office files, NReco for HTML and text, PdfSharp for
            // images, and a move or copy for PDFs; other types are skipped.
            string[] snglPdf = null;
            if (globalVar.embdAttch)
            {
                if (Directory.Exists(tmpPath + "Attachments"))
                {
                    snglPdf = Directory.GetFiles(tmpPath + "Attachments\\");
                }
            }
            else
            {
                if (Directory.Exists(savePath + msgPath + "\\Attachments"))
                {
                    snglPdf = Directory.GetFiles(savePath + msgPath + "\\Attachments\\");
                }
            }
            // Nothing happens when the source folder was not found.
            if (snglPdf != null)
            {
                Directory.CreateDirectory(savePath + "\\" + msgPath + "\\pdfAttachments");
                foreach (string page in snglPdf)
                {
                    if (page.Contains("."))
                    {
                        // pageName is the extension from the last dot, so "a.b.docx" gives
                        // ".docx". Contains(".doc") therefore matches .doc, .docx and .docm, and
                        // likewise .xls and .ppt; the HTML, text, image and PDF checks need an
                        // exact extension.
                        string pageName = page.Substring(page.LastIndexOf("."));
                        if (pageName.Contains(".doc"))
                        {
                            try
                            {
                                Win.Application wordApp = new Win.Application();
                                object oMissing = System.Reflection.Missing.Value;
                                DirectoryInfo dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Html");
                                FileInfo file = new FileInfo(page);
                                wordApp.Visible = false;
                                wordApp.ScreenUpdating = false;
                                // Word runs hidden with screen updating and alerts off, so no
                                // dialog blocks the export.
                                wordApp.DisplayAlerts = Win.WdAlertLevel.wdAlertsNone;
                                object filename = file.FullName;
                                // Optional Open arguments are passed as Missing so Word uses its
                                // defaults.
                                Win.Document doc = wordApp.Documents.Open(ref filename, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
                                doc.Activate();
                                object outputFileName = null;
                                // The extension is replaced with ".pdf" and the source folder
                                // swapped for pdfAttachments. In embedded mode the whole temp
                                // Attachments prefix becomes savePath + msgPath\pdfAttachments;
                                // otherwise the text "Attachments" in the path becomes
                                // "pdfAttachments".
                                if (globalVar.embdAttch)
                                {
                                    outputFileName = file.FullName.Replace(pageName, ".pdf").Replace(tmpPath + "Attachments", savePath + msgPath + "\\pdfAttachments");
                                }
                                else
                                {
                                    outputFileName = file.FullName.Replace(pageName, ".pdf").Replace("Attachments", "pdfAttachments");
                                }
                                object fileFormat = Win.WdSaveFormat.wdFormatPDF;
                                doc.SaveAs(ref outputFileName, ref fileFormat, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
                                object donotSaveChanges = Win.WdSaveOptions.wdDoNotSaveChanges;
                                // Closes without saving changes to the attachment and quits Word.
                                // Any failure skips only this file.
                                doc.Close(ref donotSaveChanges, ref oMissing, ref oMissing);
                                doc = null;
                                wordApp.Quit(ref oMissing, ref oMissing, ref oMissing);
                                wordApp = null;
                            }
                            catch
                            {
                            }
                        }
                        else if (pageName.Contains(".xls"))
                        {
                            try
                            {
                                string inputFilePath = page;
                                string outputFilePath = null;
                                if (globalVar.embdAttch)
                                {
                                    outputFilePath = page.Replace(pageName, ".pdf").Replace(tmpPath + "Attachments", savePath + msgPath + "\\pdfAttachments");
                                }
                                else
                                {
                                    outputFilePath = page.Replace(pageName, ".pdf").Replace("Attachments", "pdfAttachments");
                                }
                                Microsoft.Office.Interop.Excel.Application excelApplication = new Microsoft.Office.Interop.Excel.Application();
                                excelApplication.DisplayAlerts = false;
                                Microsoft.Office.Interop.Excel.Workbook excelWorkbook = null;
                                // The workbook is opened read-only and exported at standard
                                // quality; the true argument includes document properties and the
                                // false one keeps defined print areas in effect.
                                excelWorkbook = excelApplication.Workbooks.Open(inputFilePath, Missing.Value, true);
                                excelWorkbook.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF, outputFilePath, Microsoft.Office.Interop.Excel.XlFixedFormatQuality.xlQualityStandard, true, false, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                                // Workbook and Excel are closed after the export.
                                if (excelWorkbook != null)
                                {
                                    excelWorkbook.Close(Missing.Value, Missing.Value, Missing.Value);
                                }
                                if (excelApplication != null)
                                {
                                    excelApplication.Quit();
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (pageName.Contains(".ppt"))
                        {
                            try
                            {
                                string inputFilePath = page;
                                string outputFilePath = null;
                                if (globalVar.embdAttch)
                                {
                                    outputFilePath = page.Replace(pageName, ".pdf").Replace(tmpPath + "Attachments", savePath + msgPath + "\\pdfAttachments");
                                }
                                else
                                {
                                    outputFilePath = page.Replace(pageName, ".pdf").Replace("Attachments", "pdfAttachments");
                                }
                                Object oMissing = Missing.Value;
                                Microsoft.Office.Interop.PowerPoint.Application powerPointApplication = new Microsoft.Office.Interop.PowerPoint.Application();
                                powerPointApplication.DisplayDocumentInformationPanel = false;
                                powerPointApplication.DisplayAlerts = Microsoft.Office.Interop.PowerPoint.PpAlertLevel.ppAlertsNone;
                                Microsoft.Office.Interop.PowerPoint.Presentation powerPointPresentation = new Microsoft.Office.Interop.PowerPoint.Presentation();
                                Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType pdfFormat = Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsPDF;
                                try
                                {
                                    // The presentation is opened read-only and without a window,
                                    // then saved as PDF.
                                    powerPointPresentation = powerPointApplication.Presentations.Open(inputFilePath, Microsoft.Office.Core.MsoTriState.msoTrue, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);
                                    powerPointPresentation.SaveAs(outputFilePath, pdfFormat, Microsoft.Office.Core.MsoTriState.msoTrue);
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    // finally closes the presentation and quits PowerPoint even
                                    // after a failure, then runs two collect-and-wait cycles so
                                    // the released COM wrappers are finalised and the PowerPoint
                                    // process can exit.
                                    if (powerPointPresentation != null)
                                    {
                                        powerPointPresentation.Close();
                                        powerPointPresentation = null;
                                    }
                                    if (powerPointApplication != null)
                                    {
                                        powerPointApplication.Quit();
                                        powerPointApplication = null;
                                    }
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                    GC.Collect();
                                    GC.WaitForPendingFinalizers();
                                }
                            }
                            catch
                            {
                            }
                        }
                        else if (pageName == ".html" || pageName == ".txt")
                        {
                            string inputFilePath = page;
                            string outputFilePath = null;
                            if (globalVar.embdAttch)
                            {
                                outputFilePath = page.Replace(pageName, ".pdf").Replace(tmpPath + "Attachments", savePath + msgPath + "\\pdfAttachments");
                            }
                            else
                            {
                                outputFilePath = page.Replace(pageName, ".pdf").Replace("Attachments", "pdfAttachments");
                            }
                            // HTML and text files are read as text and rendered to PDF by NReco.
                            string htmlText = File.ReadAllText(inputFilePath);
                            var htmlToPdf = new NReco.PdfGenerator.HtmlToPdfConverter();
                            var pdfBytes = htmlToPdf.GeneratePdf(htmlText);
                            File.WriteAllBytes(outputFilePath, pdfBytes);
                        }
                        else if (pageName == ".png" || pageName == ".jpg" || pageName == ".gif" || pageName == ".ico")
                        {
                            // An image becomes a one-page PDF with the image drawn at the top-left
                            // corner at its own size, on a page of PdfSharp's default size.
                            PdfDocument document = new PdfDocument();
                            document.Pages.Add(new PdfPage());
                            XGraphics xgr = XGraphics.FromPdfPage(document.Pages[0]);
                            XImage image = XImage.FromFile(page);
                            xgr.DrawImage(image, 0, 0);
                            if (globalVar.embdAttch)
                            {
                                document.Save(page.Replace(pageName, ".pdf").Replace(tmpPath + "Attachments", savePath + msgPath + "\\pdfAttachments"));
                            }
                            else
                            {
                                document.Save(page.Replace(pageName, ".pdf").Replace("Attachments", "pdfAttachments"));
                            }

                            // The document is closed and the image released after saving.
                            document.Close();
                            image.Dispose();
                        }
                        else if (pageName == ".pdf")
                        {
                            // A PDF attachment is moved out of the temp folder when embedded,
                            // otherwise copied, so the original stays in Attachments.
                            if (globalVar.embdAttch)
                            {
                                File.Move(page, page.Replace(tmpPath + "Attachments", savePath + msgPath + "\\pdfAttachments"));
                            }
                            else
                            {
                                File.Copy(page, page.Replace("Attachments", "pdfAttachments"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Conversion to Vcf
        /// </summary>
        public static void VcfConversion()
        {
            // vCard export of contact folders.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            // Output root with the outputFormat subfolder, as in the other conversions.
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // pst is declared outside both branches so one Dispose call covers either mode.
            Aspose.Email.Storage.Pst.PersonalStorage pst = null;
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                // Only folder paths containing Contact are exported; in single mode any other
                // selection writes nothing but still shows the completion message.
                if (msgPath.Contains("Contact"))
                {
                    subVcf(folderInfoCollection, msgPath, destPath, pst);
                }
            }
            else
            {
                string destPathForPst = null;
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        // In multi-file mode currentFile is reported with an .ost extension.
                        globalVar.currentFile = str + ".ost";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        // Folder entries without Contact in their path are skipped.
                        if (msgPol.Contains("Contact"))
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                            subVcf(folderInfoCollection, msgPol, destPathForPst, pst);
                        }
                    }
                }
            }
            // Disposes the storage opened last.
            pst.Dispose();
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Writes each contact in the matching folder as a vCard. No date filter is applied, and
        /// items that are not contacts are skipped without being counted.
        /// </summary>
        public static void subVcf(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = fldr.GetContents();
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-contact per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        // The as cast yields null for any item that is not a MapiContact, which is
                        // then skipped.
                        Aspose.Email.Mapi.MapiContact contact = pst.ExtractMessage(msgInfo).ToMapiMessageItem() as Aspose.Email.Mapi.MapiContact;
                        if (contact == null)
                        {
                            continue;
                        }
                        bool doit = false;
                        // In isFile mode pstPath holds contact display names, and only contacts
                        // whose display name matches one are written.
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == contact.NameInfo.DisplayName)
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            // The file name is the cleaned display name, numbered on collision;
                            // save errors are ignored and the contact still counts.
                            string subject = StringExtention.clean(contact.NameInfo.DisplayName);
                            try
                            {
                                if (File.Exists(savePath + msgPath + "\\" + subject + ".vcf"))
                                {
                                    int i = 1;
                                    while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").vcf"))
                                    {
                                        i++;
                                    }
                                    contact.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").vcf", Aspose.Email.Mapi.ContactSaveFormat.VCard);
                                }
                                else
                                {
                                    contact.Save(savePath + msgPath + "\\" + subject + ".vcf", Aspose.Email.Mapi.ContactSaveFormat.VCard);
                                }
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subVcf(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Conversion to Csv
        /// </summary>
        public static void CsvConversion()
        {
            // CSV export of contact folders.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // pst is declared outside both branches so one Dispose call covers either mode.
            Aspose.Email.Storage.Pst.PersonalStorage pst = null;
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                // Only folder paths containing Contact are exported.
                if (msgPath.Contains("Contact"))
                {
                    subCsv(folderInfoCollection, msgPath, destPath, pst);
                }
            }
            else
            {
                string destPathForPst = null;
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        // In multi-file mode currentFile is reported with an .ost extension.
                        globalVar.currentFile = str + ".ost";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        if (msgPol.Contains("Contact"))
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                            subCsv(folderInfoCollection, msgPol, destPathForPst, pst);
                        }
                    }
                }
            }
            // Disposes the storage opened last.
            pst.Dispose();
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Writes one CSV per contact folder, named after the folder and placed in the parent of
        /// msgPath, with a header row and one row per selected contact.
        /// </summary>
        public static void subCsv(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    // path is msgPath without its last segment, so "Contacts/Work" writes savePath
                    // + "Contacts\Work.csv" when the display name is Work.
                    string path = msgPath.Substring(0, msgPath.LastIndexOf("/"));
                    System.IO.Directory.CreateDirectory(savePath + path);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = fldr.GetContents();
                    globalVar.totMail = messageInfoCollection.Count;
                    // File.CreateText overwrites an existing CSV of that name; the using block
                    // flushes and closes it even when stop breaks the loop.
                    using (System.IO.StreamWriter writer = System.IO.File.CreateText(savePath + path + "\\" + fldr.DisplayName + ".csv"))
                    {
                        // Column order of the header matches the fields written for each contact
                        // below.
                        writer.WriteLine("Name,Phone,Home Phone,Email,Company,Job Title");
                        foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                        {
                            if (globalVar.stop)
                            {
                                break;
                            }
                            while (globalVar.pause)
                            {
                                Application.DoEvents();
                            }
                            // 20-contact per-folder cap for the two compared lic values.
                            if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                            {
                                if (globalVar.mailCount >= 20)
                                {
                                    break;
                                }
                            }
                            // Items that are not contacts give null and are skipped without being
                            // counted.
                            Aspose.Email.Mapi.MapiContact contact = pst.ExtractMessage(msgInfo).ToMapiMessageItem() as Aspose.Email.Mapi.MapiContact;
                            if (contact == null)
                            {
                                continue;
                            }
                            bool doit = false;
                            // In isFile mode only contacts whose display name matches a pstPath
                            // entry are written.
                            if (globalVar.isFile)
                            {
                                foreach (string fltr in globalVar.pstPath)
                                {
                                    if (fltr == contact.NameInfo.DisplayName)
                                    {
                                        doit = true;
                                    }
                                }
                            }
                            else
                            {
                                doit = true;
                            }
                            if (doit)
                            {
                                try
                                {
                                    // Each field goes through StringExtention.csvField and the
                                    // fields are joined with commas. The whole line is built
                                    // before WriteLine, so an exception while reading a field
                                    // writes nothing for that contact. mailCount rises only for a
                                    // written row, totalMail for every selected contact.
                                    writer.WriteLine(StringExtention.csvField(contact.NameInfo.DisplayName) + "," + StringExtention.csvField(contact.Telephones.MobileTelephoneNumber) + "," + StringExtention.csvField(contact.Telephones.HomeTelephoneNumber)
                                        + "," + StringExtention.csvField(contact.ElectronicAddresses.Email1.EmailAddress) + "," + StringExtention.csvField(contact.ProfessionalInfo.CompanyName) + "," + StringExtention.csvField(contact.ProfessionalInfo.Title));
                                    globalVar.mailCount++;
                                }
                                catch
                                {
                                }

                                globalVar.totalMail++;
                            }
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subCsv(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Conversion to Outlook Contact
        /// </summary>
        public static void OutlookConConversion()
        {
            // Copies contact folders into new PST files.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            Aspose.Email.Storage.Pst.PersonalStorage pst = null;
            // pstContact is the output PST; it stays null when nothing was created in single mode.
            Aspose.Email.Storage.Pst.PersonalStorage pstContact = null;
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                if (msgPath.Contains("Contact"))
                {
                    // In single mode the new PST is created in Unicode format inside the PST's
                    // output subfolder and named after the source file.
                    pstContact = Aspose.Email.Storage.Pst.PersonalStorage.Create(destPath + str + ".pst", Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    subOutlookCon(folderInfoCollection, msgPath, destPath, pst, pstContact);
                }
            }
            else
            {
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        // In multi-file mode currentFile keeps the full file name, and the output
                        // PST sits directly in destPath, named after the source file without its
                        // extension.
                        globalVar.currentFile = str;
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                        pstContact = Aspose.Email.Storage.Pst.PersonalStorage.Create(destPath + str.Substring(0, str.LastIndexOf(".")) + ".pst", Aspose.Email.Storage.Pst.FileFormatVersion.Unicode);
                    }
                    else
                    {
                        // Folder entries without Contact in their path are skipped.
                        if (msgPol.Contains("Contact"))
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                            subOutlookCon(folderInfoCollection, msgPol, destPath, pst, pstContact);
                        }
                    }
                }
            }
            // Only an output PST that was actually created is disposed.
            if (pstContact != null)
            {
                pstContact.Dispose();
            }
            pst.Dispose();
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Copies contacts from the matching source folder into pstContact, recreating the folder
        /// path there. A single-level Contacts path maps to the predefined Contacts folder; other
        /// single-level names become IPF.Contact folders; nested paths are built segment by
        /// segment, reusing existing folders and giving only the last segment the IPF.Contact
        /// class.
        /// </summary>
        public static void subOutlookCon(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst, Aspose.Email.Storage.Pst.PersonalStorage pstContact)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to copy.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = fldr.GetContents();
                    globalVar.totMail = messageInfoCollection.Count;
                    // Remove(0, 1) drops the first character; for "/Contacts/Work" this gives
                    // "Contacts/Work".
                    string subFldrName = msgPath.Remove(0, 1);
                    Aspose.Email.Storage.Pst.FolderInfo contactfldr = null;
                    if (!subFldrName.Contains("/"))
                    {
                        if (subFldrName == "Contacts")
                        {
                            // If the predefined folder cannot be created, the existing one is
                            // looked up by name instead.
                            try
                            {
                                contactfldr = pstContact.CreatePredefinedFolder("Contacts", Aspose.Email.Storage.Pst.StandardIpmFolder.Contacts);
                            }
                            catch
                            {
                                contactfldr = pstContact.RootFolder.GetSubFolder(subFldrName);
                            }
                        }
                        else
                        {
                            // Any other top-level name is added with the IPF.Contact container
                            // class, falling back to the existing folder when adding fails.
                            try
                            {
                                contactfldr = pstContact.RootFolder.AddSubFolder(subFldrName, "IPF.Contact");
                            }
                            catch
                            {
                                contactfldr = pstContact.RootFolder.GetSubFolder(subFldrName);
                            }
                        }
                    }
                    else
                    {
                        Aspose.Email.Storage.Pst.FolderInfo subFldr = null;
                        // For "Contacts/Work": Contacts is fetched or added under the root as a
                        // plain folder, then Work is fetched or added under it with class
                        // IPF.Contact, and contactfldr ends at Work.
                        string[] snglPath = subFldrName.Split('/');
                        foreach (string folderPath in snglPath)
                        {
                            if (folderPath == snglPath[0])
                            {
                                contactfldr = pstContact.RootFolder.GetSubFolder(folderPath);

                                if (contactfldr == null)
                                {
                                    contactfldr = pstContact.RootFolder.AddSubFolder(folderPath);
                                }
                            }
                            else
                            {
                                subFldr = contactfldr.GetSubFolder(folderPath);
                                if (subFldr == null)
                                {
                                    if (folderPath == snglPath[snglPath.Length - 1])
                                    {
                                        contactfldr = contactfldr.AddSubFolder(folderPath, "IPF.Contact");
                                    }
                                    else
                                    {
                                        contactfldr = contactfldr.AddSubFolder(folderPath);
                                    }
                                }
                                else
                                {
                                    contactfldr = subFldr;
                                }
                            }
                        }
                    }
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-contact per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        // Non-contact items give null and are skipped without being counted.
                        Aspose.Email.Mapi.MapiContact contact = pst.ExtractMessage(msgInfo).ToMapiMessageItem() as Aspose.Email.Mapi.MapiContact;
                        if (contact == null)
                        {
                            continue;
                        }
                        bool doit = false;
                        // In isFile mode only contacts whose display name matches a pstPath entry
                        // are copied.
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                if (fltr == contact.NameInfo.DisplayName)
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            try
                            {
                                // AddMapiMessageItem writes the contact into the output folder;
                                // failures are ignored but still counted.
                                contactfldr.AddMapiMessageItem(contact);
                            }
                            catch
                            {
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subOutlookCon(infos, msgPath, savePath, pst, pstContact);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Conversion to Ics
        /// </summary>
        public static void IcsConversion()
        {
            // ICS export of calendar folders.
            Aspose.Email.License license = new Aspose.Email.License();
            license.SetLicense("Aspose.Email.lic");
            string destPath = null;
            globalVar.totalMail = 0;
            if (!Directory.Exists(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt")))
            {
                Directory.CreateDirectory(globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\");
            }
            destPath = globalVar.destPath + "\\Belvoto" + DateTime.Now.ToString("dd-MM-yy HH-mm-ss-tt") + "\\" + globalVar.outputFormat + "\\";
            // pst is declared outside both branches so one Dispose call covers either mode.
            Aspose.Email.Storage.Pst.PersonalStorage pst = null;
            if (globalVar.isFile)
            {
                string path = globalVar.selectedNode.Substring(0, globalVar.selectedNode.IndexOf("/"));
                string msgPath = globalVar.selectedNode.Substring(globalVar.selectedNode.IndexOf("/") + 1);
                string str = path.Substring(path.LastIndexOf("\\") + 1);
                str = str.Substring(0, str.LastIndexOf("."));
                globalVar.currentFile = str + ".pst";
                Directory.CreateDirectory(destPath + str);
                destPath = destPath + str + "\\";
                pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(path);
                Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                // Only folder paths containing Calendar are exported.
                if (msgPath.Contains("Calendar"))
                {
                    subIcs(folderInfoCollection, msgPath, destPath, pst);
                }
            }
            else
            {
                string destPathForPst = null;
                foreach (string msgPol in globalVar.pstPath)
                {
                    if (globalVar.stop)
                    {
                        break;
                    }
                    while (globalVar.pause)
                    {
                        Application.DoEvents();
                    }
                    if (msgPol.Contains("\\"))
                    {
                        string str = msgPol.Substring(msgPol.LastIndexOf("\\") + 1);
                        str = str.Substring(0, str.LastIndexOf("."));
                        // In multi-file mode currentFile is reported with an .ost extension.
                        globalVar.currentFile = str + ".ost";
                        Directory.CreateDirectory(destPath + str);
                        destPathForPst = destPath + str + "\\";
                        pst = Aspose.Email.Storage.Pst.PersonalStorage.FromFile(msgPol);
                    }
                    else
                    {
                        if (msgPol.Contains("Calendar"))
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection = pst.RootFolder.GetSubFolders();
                            subIcs(folderInfoCollection, msgPol, destPathForPst, pst);
                        }
                    }
                }
            }
            // Disposes the storage opened last.
            pst.Dispose();
            globalVar.mailCount = globalVar.totMail;
            MessageBox.Show("Conversion Done Successfully!" + Environment.NewLine + "Your Output files are saved in your selected location", "BelvoTo Outlook Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
            globalVar.frmClose = true;
        }

        /// <summary>
        /// Writes each calendar item in the matching folder as an .ics file named after its
        /// subject. Unlike subVcf, every item is cast directly to MapiCalendar, and no try block
        /// surrounds the cast or the save.
        /// </summary>
        public static void subIcs(Aspose.Email.Storage.Pst.FolderInfoCollection folderInfoCollection, string msgPath, string savePath, Aspose.Email.Storage.Pst.PersonalStorage pst)
        {
            foreach (Aspose.Email.Storage.Pst.FolderInfo fldr in folderInfoCollection)
            {
                if (globalVar.stop)
                {
                    break;
                }
                while (globalVar.pause)
                {
                    Application.DoEvents();
                }
                // Exact path match selects the folder to export.
                if (msgPath == fldr.RetrieveFullPath().Replace("\\", "/"))
                {
                    globalVar.totMail = 0;
                    globalVar.mailCount = 0;
                    globalVar.currentFldr = fldr.DisplayName;
                    System.IO.Directory.CreateDirectory(savePath + msgPath);
                    Aspose.Email.Storage.Pst.MessageInfoCollection messageInfoCollection = fldr.GetContents();
                    globalVar.totMail = messageInfoCollection.Count;
                    foreach (Aspose.Email.Storage.Pst.MessageInfo msgInfo in messageInfoCollection)
                    {
                        if (globalVar.stop)
                        {
                            break;
                        }
                        while (globalVar.pause)
                        {
                            Application.DoEvents();
                        }
                        // 20-item per-folder cap for the two compared lic values.
                        if (globalVar.lic == "ZGVtbw" || globalVar.lic == "Expired")
                        {
                            if (globalVar.mailCount >= 20)
                            {
                                break;
                            }
                        }
                        Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)pst.ExtractMessage(msgInfo).ToMapiMessageItem();
                        bool doit = false;
                        if (globalVar.isFile)
                        {
                            foreach (string fltr in globalVar.pstPath)
                            {
                                // In isFile mode items are selected by matching
                                // StartDate.ToString() against the entries of pstPath.
                                if (fltr == calendar.StartDate.ToString())
                                {
                                    doit = true;
                                }
                            }
                        }
                        else
                        {
                            doit = true;
                        }
                        if (doit)
                        {
                            string subject = StringExtention.clean(calendar.Subject);
                            // On a name collision the first free numbered name is used; otherwise
                            // the forward slashes in msgPath are turned into backslashes before
                            // saving.
                            if (File.Exists(savePath + msgPath + "\\" + subject + ".ics"))
                            {
                                int i = 1;
                                while (File.Exists(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").ics"))
                                {
                                    i++;
                                }
                                calendar.Save(savePath + msgPath + "\\" + subject + "(" + i.ToString() + ").ics", Aspose.Email.Calendar.AppointmentSaveFormat.Ics);
                            }
                            else
                            {
                                calendar.Save(savePath + msgPath.Replace("/", "\\") + "\\" + subject + ".ics", Aspose.Email.Calendar.AppointmentSaveFormat.Ics);
                            }
                            globalVar.mailCount++;
                            globalVar.totalMail++;
                        }
                    }
                }
                else
                {
                    // Recursion follows only ancestors of msgPath.
                    if (msgPath.Contains(fldr.RetrieveFullPath().Replace("\\", "/")))
                    {
                        if (fldr.HasSubFolders)
                        {
                            Aspose.Email.Storage.Pst.FolderInfoCollection infos = fldr.GetSubFolders();
                            subIcs(infos, msgPath, savePath, pst);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Opens PST or OST files into a checkable folder tree and lists the items of whichever folder is
 * selected. On Convert, it copies every choice into the static globalVar fields and then starts
 * RunConversion on a background STA thread, while a modal frmProgress polls those same fields. The
 * conversion reads only globalVar, so all of it must be filled in before the thread starts.
 * globalVar.isFile tells which selection was made. If it is true, pstPath holds the keys of the
 * checked list items. Otherwise it holds each file path followed by the paths of that file's
 * checked folders.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Storage.Pst;

namespace SelbeRel._0_
{
    /// <summary>
    /// The window that picks the data files, their folders, a format and a destination
    /// </summary>
    class frmMain : Form
    {
        /// <summary>
        /// The keys serve both as the format combo's entries and as the values of
        /// globalVar.outputFormat. cmbFormat_SelectedIndexChanged and btnConvert_Click compare
        /// against "PDF", "NSF" and "Office 365" literally, so a renamed key has to be changed
        /// there too.
        /// </summary>
        public static readonly Dictionary<string, Action> conversions = new Dictionary<string, Action>
        {
            { "PDF", Conversion.PdfConversion },
            { "EML", Conversion.EmlConversion },
            { "EMLX", Conversion.EmlxConversion },
            { "MSG", Conversion.MsgConversion },
            { "MBOX", Conversion.MboxConversion },
            { "HTML", Conversion.HtmlConversion },
            { "NSF", Conversion.NsfConversion },
            { "DOC", Conversion.DocConversion },
            { "RTF", Conversion.RtfConversion },
            { "XPS", Conversion.XpsConversion },
            { "MHT", Conversion.MhtConversion },
            { "Zimbra", Conversion.ZimbraConversion },
            { "Office 365", Conversion.OfficeConversion },
            { "VCF", Conversion.VcfConversion },
            { "CSV", Conversion.CsvConversion },
            { "PST", Conversion.OutlookConConversion },
            { "ICS", Conversion.IcsConversion }
        };

        /// <summary>
        /// Root nodes carry the data file path in Text and have no Tag. Every folder node carries
        /// its folder path in Tag. FolderOf relies on child order matching GetSubFolders.
        /// </summary>
        private readonly TreeView treeFolders = new TreeView { CheckBoxes = true, HideSelection = false, Location = new Point(12, 41), Size = new Size(360, 250) };
        /// <summary>
        /// Each item's Tag is the key handed to the conversion: a contact's display name, or a date
        /// formatted with the current culture.
        /// </summary>
        private readonly ListView lstItems = new ListView { CheckBoxes = true, View = View.Details, FullRowSelect = true, Location = new Point(12, 300), Size = new Size(360, 250) };
        private readonly ComboBox cmbFormat = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320 };
        private readonly ComboBox cmbNaming = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 320 };
        /// <summary>
        /// These three only feed globalVar; no filtering by date happens in this window.
        /// </summary>
        private readonly CheckBox chkDate = new CheckBox { Text = "Only items sent from / before", AutoSize = true };
        private readonly DateTimePicker dtpFrom = new DateTimePicker { Width = 220 };
        private readonly DateTimePicker dtpTo = new DateTimePicker { Width = 220 };
        private readonly TextBox txtDest = new TextBox { Width = 320 };
        private readonly CheckBox chkEmbed = new CheckBox { Text = "Embed attachments in each PDF", AutoSize = true };
        private readonly CheckBox chkSingle = new CheckBox { Text = "One PDF a folder", AutoSize = true };
        private readonly CheckBox chkPdfAttach = new CheckBox { Text = "Also save attachments as PDF", AutoSize = true };
        private readonly CheckBox chkSeparate = new CheckBox { Text = "Separate NSF for each file", AutoSize = true };
        private readonly CheckBox chkSplit = new CheckBox { Text = "Split NSF at", AutoSize = true };
        private readonly ComboBox cmbSplitSize = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox txtMailbox = new TextBox { Width = 320 };
        private readonly TextBox txtUser = new TextBox { Width = 320 };
        private readonly TextBox txtPassword = new TextBox { Width = 320, UseSystemPasswordChar = true };
        /// <summary>
        /// At most one of these three option panels is visible, chosen by
        /// cmbFormat_SelectedIndexChanged.
        /// </summary>
        private readonly FlowLayoutPanel pnlPdf = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
        private readonly FlowLayoutPanel pnlNsf = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
        private readonly FlowLayoutPanel pnlOffice = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };

        public frmMain()
        {
            Text = "Outlook Data File Export";
            ClientSize = new Size(740, 562);
            Button btnAdd = new Button { Text = "Add File", Location = new Point(12, 12) };
            Button btnBrowse = new Button { Text = "Browse" };
            Button btnConvert = new Button { Text = "Convert" };
            FlowLayoutPanel pnlOptions = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, Location = new Point(390, 12), Size = new Size(340, 540) };
            lstItems.Columns.Add("Subject / Name", 150);
            lstItems.Columns.Add("From", 100);
            lstItems.Columns.Add("Date", 100);
            // The combo lists the formats in the order the dictionary enumerates its keys.
            cmbFormat.Items.AddRange(new List<string>(conversions.Keys).ToArray());
            cmbNaming.Items.AddRange(new object[] { "Subject", "Subject + Date(DD - MM - YYYY)", "From + Subject + Date(YYYY - MM - DD)", "Date(DD - MM - YYYY) + From + Subject", "Date(YYYY - MM - DD) + From + Subject", "Date(MM - DD - YYYY) + From + Subject", "Date(YYYY - MM - DD) + Subject" });
            cmbSplitSize.Items.AddRange(new object[] { "500 MB", "1 GB", "2 GB", "5 GB" });
            // Starting at index 0 means the naming and split-size combos never hand an empty Text
            // to globalVar.
            cmbNaming.SelectedIndex = 0;
            cmbSplitSize.SelectedIndex = 0;
            pnlPdf.Controls.AddRange(new Control[] { chkEmbed, chkSingle, chkPdfAttach });
            pnlNsf.Controls.AddRange(new Control[] { chkSeparate, chkSplit, cmbSplitSize });
            pnlOffice.Controls.AddRange(new Control[] { new Label { Text = "Mailbox (a local folder)", AutoSize = true }, txtMailbox, new Label { Text = "User", AutoSize = true }, txtUser, new Label { Text = "Password", AutoSize = true }, txtPassword });
            pnlOptions.Controls.AddRange(new Control[] { new Label { Text = "Output format", AutoSize = true }, cmbFormat, new Label { Text = "File names", AutoSize = true }, cmbNaming, chkDate, dtpFrom, dtpTo, new Label { Text = "Destination", AutoSize = true }, txtDest, btnBrowse, pnlPdf, pnlNsf, pnlOffice, btnConvert });
            Controls.AddRange(new Control[] { btnAdd, treeFolders, lstItems, pnlOptions });
            btnAdd.Click += btnAdd_Click;
            btnBrowse.Click += btnBrowse_Click;
            btnConvert.Click += btnConvert_Click;
            cmbFormat.SelectedIndexChanged += cmbFormat_SelectedIndexChanged;
            treeFolders.AfterSelect += treeFolders_AfterSelect;
            cmbFormat.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs the conversion named by globalVar.outputFormat
        /// </summary>
        public static void RunConversion()
        {
            // This runs on the conversion thread. Any exception, including KeyNotFoundException
            // for an unknown format, is caught and reported here, and frmClose is set so the
            // progress window's timer closes it. An exception left unhandled on this thread would
            // end the whole process.
            try
            {
                conversions[globalVar.outputFormat]();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Conversion failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                globalVar.frmClose = true;
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true, Filter = "Outlook data files (*.pst;*.ost)|*.pst;*.ost" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                foreach (string fileName in dialog.FileNames)
                {
                    // The root node's Text is this normalized path. treeFolders_AfterSelect
                    // reopens the file through it, and it becomes the prefix of
                    // globalVar.selectedNode.
                    string path = fileName.Replace('/', '\\');
                    try
                    {
                        // The file is open only while its folder tree is read. Every later folder
                        // selection opens it again.
                        using (PersonalStorage pst = PersonalStorage.FromFile(path))
                        {
                            TreeNode root = treeFolders.Nodes.Add(path);
                            AddFolders(root.Nodes, pst.RootFolder.GetSubFolders());
                            root.Expand();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is reported per file, and the remaining selected files are
                        // still loaded.
                        MessageBox.Show(path + " could not be opened: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the folders depth-first, adding child nodes in the order GetSubFolders returns
        /// them. FolderOf later finds a folder by that same index.
        /// </summary>
        private static void AddFolders(TreeNodeCollection nodes, FolderInfoCollection folders)
        {
            foreach (FolderInfo folder in folders)
            {
                TreeNode node = nodes.Add(folder.DisplayName);
                // Backslashes become forward slashes, so a path \A\B is stored as /A/B.
                node.Tag = folder.RetrieveFullPath().Replace("\\", "/");
                AddFolders(node.Nodes, folder.GetSubFolders());
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtDest.Text = dialog.SelectedPath.Replace('/', '\\');
                }
            }
        }

        private void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For any format other than these three, all the option panels are hidden.
            pnlPdf.Visible = cmbFormat.Text == "PDF";
            pnlNsf.Visible = cmbFormat.Text == "NSF";
            pnlOffice.Visible = cmbFormat.Text == "Office 365";
        }

        /// <summary>
        /// Lists the items of the selected folder, each holding the key the conversions compare
        /// </summary>
        private void treeFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The list is cleared first, so selecting a file's root node leaves it empty. Every
            // checked item therefore always belongs to the node that is currently selected.
            lstItems.Items.Clear();
            if (e.Node.Parent == null)
            {
                return;
            }
            string folderPath = (string)e.Node.Tag;
            // The data file is reopened from the path held by this node's root.
            using (PersonalStorage pst = PersonalStorage.FromFile(RootOf(e.Node).Text))
            {
                foreach (MessageInfo msgInfo in FolderOf(pst, e.Node).GetContents())
                {
                    Aspose.Email.Mapi.MapiMessage msg = pst.ExtractMessage(msgInfo);
                    ListViewItem item;
                    // The folder kind is decided by a case-sensitive substring of the path. For
                    // example, "/Contacts" matches the first branch, and any folder whose path
                    // contains "Calendar" takes the second.
                    if (folderPath.Contains("Contact"))
                    {
                        Aspose.Email.Mapi.MapiContact contact = msg.ToMapiMessageItem() as Aspose.Email.Mapi.MapiContact;
                        // An item that does not convert to a contact is left out of the list.
                        if (contact == null)
                        {
                            continue;
                        }
                        string name = contact.NameInfo.DisplayName;
                        item = new ListViewItem(new[] { name, "", "" }) { Tag = name };
                    }
                    else if (folderPath.Contains("Calendar"))
                    {
                        Aspose.Email.Mapi.MapiCalendar calendar = (Aspose.Email.Mapi.MapiCalendar)msg.ToMapiMessageItem();
                        // The start date's culture-dependent text serves as both the shown date
                        // and the key.
                        item = new ListViewItem(new[] { calendar.Subject, "", calendar.StartDate.ToString() }) { Tag = calendar.StartDate.ToString() };
                    }
                    else
                    {
                        // The send time's text is the key, so two messages submitted within the
                        // same second get equal keys.
                        item = new ListViewItem(new[] { msg.Subject, msg.SenderName, msg.ClientSubmitTime.ToString() }) { Tag = msg.ClientSubmitTime.ToString() };
                    }
                    lstItems.Items.Add(item);
                }
            }
        }

        private static TreeNode RootOf(TreeNode node)
        {
            // Climbs parent links until it reaches the node that has no parent, which is the
            // file's root.
            return node.Parent == null ? node : RootOf(node.Parent);
        }

        private static FolderInfo FolderOf(PersonalStorage pst, TreeNode node)
        {
            // Rebuilds the folder from child indexes. For example, the node at index 2 under the
            // node at index 0 resolves to RootFolder.GetSubFolders()[0].GetSubFolders()[2]. If the
            // file's folders have changed since it was added, this can pick another folder or
            // throw ArgumentOutOfRangeException.
            return node.Parent == null ? pst.RootFolder : FolderOf(pst, node.Parent).GetSubFolders()[node.Index];
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            if (treeFolders.Nodes.Count == 0)
            {
                MessageBox.Show("Add a data file first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Office 365 needs the mailbox, user and password but no destination. Every other
            // format needs the destination instead.
            if (cmbFormat.Text == "Office 365")
            {
                if (txtMailbox.Text == "" || txtUser.Text == "" || txtPassword.Text == "")
                {
                    MessageBox.Show("Enter the mailbox, the user and the password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The client is created before any globals are set. It is the only setting that
                // exists only for this format.
                globalVar.client = Aspose.Email.Clients.Exchange.WebService.EWSClient.GetEWSClient(txtMailbox.Text.Replace('/', '\\'), txtUser.Text, txtPassword.Text);
            }
            else if (txtDest.Text == "")
            {
                MessageBox.Show("Choose a destination folder.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            globalVar.outputFormat = cmbFormat.Text;
            globalVar.nameFormat = cmbNaming.Text;
            // When Office 365 runs with no destination, destPath stays an empty string.
            globalVar.destPath = txtDest.Text.Replace('/', '\\');
            globalVar.dateFltr = chkDate.Checked;
            globalVar.frmDate = dtpFrom.Value;
            globalVar.toDate = dtpTo.Value;
            globalVar.embdAttch = chkEmbed.Checked;
            globalVar.snglPdf = chkSingle.Checked;
            globalVar.pdfAttch = chkPdfAttach.Checked;
            globalVar.sprtFile = chkSeparate.Checked;
            globalVar.splitFile = chkSplit.Checked;
            // The text shown, such as "500 MB", is passed on unparsed.
            globalVar.splitSize = cmbSplitSize.Text;
            // Any checked list item switches to item mode, and the folder checkboxes are then
            // ignored.
            globalVar.isFile = lstItems.CheckedItems.Count > 0;
            // A fresh list on every run keeps the paths of an earlier run from being carried over.
            globalVar.pstPath = new List<string>();
            if (globalVar.isFile)
            {
                // Items can only be listed after a non-root folder has been selected, so in this
                // branch SelectedNode is set and has a Tag. The result is the file path, then "/",
                // then the folder's Tag.
                globalVar.selectedNode = RootOf(treeFolders.SelectedNode).Text + "/" + treeFolders.SelectedNode.Tag;
                foreach (ListViewItem item in lstItems.CheckedItems)
                {
                    globalVar.pstPath.Add((string)item.Tag);
                }
            }
            else
            {
                // Each file path is followed by that file's checked folders in tree order, so file
                // and folder paths alternate in the list, for example A, A's folders, B, B's
                // folders.
                foreach (TreeNode root in treeFolders.Nodes)
                {
                    globalVar.pstPath.Add(root.Text);
                    AddChecked(root.Nodes);
                }
            }
            // These flags are reset so that a Stop, Pause or close left over from an earlier run
            // does not affect this one at once.
            globalVar.stop = false;
            globalVar.pause = false;
            globalVar.frmClose = false;
            // Being a background thread, it does not keep the process alive after the main window
            // closes.
            Thread thread = new Thread(RunConversion) { IsBackground = true };
            // The apartment state can only be set before Start; calling SetApartmentState after
            // the thread has started throws ThreadStateException.
            thread.SetApartmentState(ApartmentState.STA);
            using (frmProgress progress = new frmProgress())
            {
                // Started once the progress window is up: under Mono, a dialog disables every open form, even another thread's
                progress.Shown += (s, a) => thread.Start();
                // This blocks until the progress window closes, which happens only once frmClose
                // becomes true.
                progress.ShowDialog(this);
            }
        }

        /// <summary>
        /// Each checked folder is added on its own. Checking a parent does not add its subfolders,
        /// but the recursion still visits them so that their own checks count. Root nodes are never
        /// passed in, so a file's checkbox is never read.
        /// </summary>
        private static void AddChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Checked)
                {
                    globalVar.pstPath.Add((string)node.Tag);
                }
                AddChecked(node.Nodes);
            }
        }
    }
}

/*
 * Modal window that every 200 ms shows the progress figures the conversion thread writes to
 * globalVar, and sets the pause and stop flags for that thread to read. The window has no control
 * box and Stop does not close it. It closes only when globalVar.frmClose turns true, which
 * RunConversion sets on failure.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelbeRel._0_
{
    /// <summary>
    /// Shows a running conversion, with Pause/Resume and Stop; closes itself once it is done
    /// </summary>
    class frmProgress : Form
    {
        private readonly Label lblFile = new Label { AutoSize = true, Location = new Point(12, 12) };
        private readonly Label lblFolder = new Label { AutoSize = true, Location = new Point(12, 36) };
        private readonly Label lblCount = new Label { AutoSize = true, Location = new Point(12, 60) };
        private readonly Label lblTotal = new Label { AutoSize = true, Location = new Point(12, 84) };
        private readonly Button btnPause = new Button { Text = "Pause", Location = new Point(12, 115) };
        private readonly Button btnStop = new Button { Text = "Stop", Location = new Point(100, 115) };
        /// <summary>
        /// This is the Windows Forms timer, so Tick runs on the UI thread and may set the labels
        /// directly. It is started in the constructor, and ticks arrive once the dialog's message
        /// loop is running.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 200 };

        public frmProgress()
        {
            Text = "Converting";
            ClientSize = new Size(400, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ControlBox = false;
            Controls.AddRange(new Control[] { lblFile, lblFolder, lblCount, lblTotal, btnPause, btnStop });
            btnPause.Click += btnPause_Click;
            btnStop.Click += btnStop_Click;
            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void btnPause_Click(object sender, EventArgs e)
        {
            globalVar.pause = !globalVar.pause;
            // The button text follows the flag, so it reads Resume while paused.
            btnPause.Text = globalVar.pause ? "Resume" : "Pause";
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            globalVar.stop = true;
            // Clearing pause as well means a run that was paused is no longer marked paused once
            // Stop is pressed.
            globalVar.pause = false;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            lblFile.Text = "File: " + globalVar.currentFile;
            lblFolder.Text = "Folder: " + globalVar.currentFldr;
            lblCount.Text = "Items: " + globalVar.mailCount + " of " + globalVar.totMail;
            lblTotal.Text = "Converted in all: " + globalVar.totalMail;
            // The labels are refreshed once more on the closing tick before the timer stops.
            if (globalVar.frmClose)
            {
                timer.Stop();
                Close();
            }
        }
    }
}

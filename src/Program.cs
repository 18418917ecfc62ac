/*
 * Turns on visual styles and runs the export window until it is closed.
 */
using System;
using System.Windows.Forms;

namespace SelbeRel._0_
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmMain());
        }
    }
}

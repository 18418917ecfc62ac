/*
 * Static fields shared between the UI thread and the conversion thread, with no locking. frmMain
 * sets the options before the thread starts, the conversion updates the progress figures and
 * current names, and frmProgress reads those and sets pause, stop and frmClose.
 */
using System;
using System.Collections.Generic;

namespace SelbeRel._0_
{
    /// <summary>
    /// State shared by the start and the conversions
    /// </summary>
    static class globalVar
    {
        public static Aspose.Email.Clients.Exchange.WebService.IEWSClient client;
        public static string currentFile;
        public static string currentFldr;
        public static string destPath;
        public static string lic = "ZGVtbw";
        public static string nameFormat;
        public static string outputFormat;
        public static string selectedNode;
        public static string splitSize;
        public static bool dateFltr;
        public static bool embdAttch;
        /// <summary>
        /// frmClose is the only signal that closes frmProgress.
        /// </summary>
        public static bool frmClose;
        public static bool isFile;
        public static bool pause;
        public static bool pdfAttch;
        public static bool snglPdf;
        public static bool splitFile;
        public static bool sprtFile;
        public static bool stop;
        public static DateTime frmDate;
        public static DateTime toDate;
        /// <summary>
        /// frmProgress shows mailCount "of" totMail, and totalMail as the count converted in all.
        /// </summary>
        public static int mailCount;
        public static int totMail;
        public static int totalMail;
        /// <summary>
        /// frmMain replaces this list on every Convert.
        /// </summary>
        public static List<string> pstPath = new List<string>();
    }
}

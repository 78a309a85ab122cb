// Stand-in for the printer: there is none here, so what a report engine prints is filed
// as a PDF into the folder the settings name.
using System;
using System.IO;
using System.Linq;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Files printed reports into a folder.
    /// </summary>
    public class FolderPrinter : IReportPrinter
    {
        /// <summary>
        /// Creates the printer filing into a folder
        /// </summary>
        public FolderPrinter(string folder)
        {
            Folder = folder;
        }

        /// <summary>
        /// Folder the printed reports are filed into
        /// </summary>
        public string Folder { get; private set; }

        /// <summary>
        /// Files the PDF under the document's name and the time it was printed
        /// </summary>
        public bool Print(string pdffile, string documentname)
        {
            Directory.CreateDirectory(Folder);
            string name = new string((string.IsNullOrEmpty(documentname) ? "Report" : documentname).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            File.Copy(pdffile, Path.Combine(Folder, string.Format("{0} {1:yyyyMMdd-HHmmss-fff}.pdf", name, DateTime.Now)), true);
            return true;
        }
    }
}

// Stand-in for the print preview's PDF renderer, which can't be had here: the window names
// the PDF the report engine wrote, shows its size and pages, and opens it in the system's viewer.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Shows a report written as PDF.
    /// </summary>
    public class PdfPreviewForm : Form
    {
        /// <summary>
        /// Creates the preview of a PDF file
        /// </summary>
        public PdfPreviewForm(string pdffile)
        {
            Text = "Print Preview - " + Path.GetFileName(pdffile);
            Width = 520;
            Height = 180;
            StartPosition = FormStartPosition.CenterParent;
            FileInfo file = new FileInfo(pdffile);
            int pages = file.Exists ? Regex.Matches(File.ReadAllText(pdffile), @"/Type\s*/Page[^s]").Count : 0;
            Label label = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                Text = file.Exists ? string.Format("{0}\n{1:N0} bytes, {2} page(s)", file.FullName, file.Length, pages) : pdffile + " was not written.",
            };
            Button open = new Button { Text = "&Open", Dock = DockStyle.Bottom, Enabled = file.Exists };
            open.Click += (s, e) => Genlib.OpenInShell(file.FullName);
            Controls.Add(label);
            Controls.Add(open);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DradaVia.ED.Gov.Stubs;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.Content;
using PdfSharpCore.Pdf.Content.Objects;
using PdfSharpCore.Pdf.IO;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// Answers the windows a menu item shows modally, as the user would: once the window of the type is shown,
    /// the answer sets its choices and presses its buttons. A window left unanswered is closed after a while.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Answers the next window of a type shown
        /// </summary>
        public static void Answer<T>(Action<T> answer) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it still runs while the modal
            // window's message loop runs.
            Timer timer = new Timer { Interval = 50 };
            DateTime limit = DateTime.Now.AddSeconds(60);
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // The timer is disposed before answering, so later ticks cannot answer a
                    // window the answer itself opens.
                    timer.Dispose();
                    answer(form);
                }
                else if (DateTime.Now > limit)
                {
                    timer.Dispose();
                    // Copied to an array first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        open.Close();
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// A control of a window by its name
        /// </summary>
        public static T Find<T>(Control form, string name) where T : Control
        {
            // Searches nested controls. Single throws when the name is missing or used twice.
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// The first control of a type in a window
        /// </summary>
        public static T First<T>(Control form) where T : Control
        {
            foreach (Control child in form.Controls)
            {
                // Depth first: a child's own controls are searched before its later siblings.
                T found = child as T ?? First<T>(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Presses a button of a window
        /// </summary>
        public static void Press(Control form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        /// <summary>
        /// Answers the selection criteria window with a saved query
        /// </summary>
        public static Action<FrmSelectionCriteria> ChooseQuery(string title)
        {
            return form =>
            {
                Find<RadioButton>(form, "radioQuery").Checked = true;
                Find<ComboBox>(form, "comboQuery").SelectedValue = title;
                Press(form, "buttonOK");
            };
        }

        /// <summary>
        /// Number of reports printed so far
        /// </summary>
        public static int PrintedCount()
        {
            string folder = ((FolderPrinter)ReportFactory.Printer).Folder;
            // 0 when nothing has been printed yet and the folder does not exist.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").Length : 0;
        }

        /// <summary>
        /// Text of the report printed last
        /// </summary>
        public static string LastPrinted()
        {
            // Files with equal write times are ordered by name, so the same file is always picked.
            return PdfText(Directory.GetFiles(((FolderPrinter)ReportFactory.Printer).Folder, "*.pdf").OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f, StringComparer.Ordinal).Last());
        }

        /// <summary>
        /// Text of a PDF file, its runs of white space made one space
        /// </summary>
        public static string PdfText(string file)
        {
            StringBuilder text = new StringBuilder();
            foreach (PdfPage page in PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly).Pages)
            {
                Collect(ContentReader.ReadContent(page), text);
            }

            // Non-breaking spaces are collapsed too, so the report text can be compared with plain
            // spaces.
            return Regex.Replace(text.ToString(), @"[\s\u00a0]+", " ");
        }

        /// <summary>
        /// Clicks a menu item of the program: the item the module's menu entry makes
        /// </summary>
        public static void Click(IMenuItem item)
        {
            // The menu item exists only to carry the module's click handler and is disposed after
            // the click.
            using (ToolStripMenuItem menuitem = new ToolStripMenuItem(item.MenuPath.Last()))
            {
                item.Initialize(menuitem);
                menuitem.PerformClick();
            }
        }

        private static void Collect(CObject item, StringBuilder text)
        {
            // Tj and TJ draw text. A space after each keeps separate runs from running together.
            if (item is COperator op && (op.Name == "Tj" || op.Name == "TJ"))
            {
                Collect(op.Operands, text);
                text.Append(' ');
            }
            else if (item is CString value)
            {
                text.Append(value.Value);
            }
            else if (item is CSequence sequence)
            {
                foreach (CObject child in sequence)
                {
                    Collect(child, text);
                }
            }
        }
    }
}

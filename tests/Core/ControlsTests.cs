/*
 * Tests GEditBox date and number editing, its field-size limit under typed keys, and the
 * FrmFindInField window on a GDBGrid. xUnit builds a new instance for each test, so the
 * constructor sets en-US culture before every one. The expected texts, such as 03/05/2024 and
 * ($1,234.50), depend on that culture.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DradaVia.ED.Gov.Tests
{
    /// <summary>
    /// The entry box and the grid Find window of the core.
    /// </summary>
    [Collection("ApplicationObjects")]
    public class ControlsTests
    {
        public ControlsTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
        }

        [Fact]
        public void DateBoxShowsDatesAndRejectsInvalidOnes()
        {
            var box = new GEditBox { DateEdit = true };

            box.Data = new DateTime(2024, 3, 5);
            Assert.Equal("03/05/2024", box.Text);

            box.Text = "12/31/2023";
            box.SetDataModified();
            Assert.Equal(new DateTime(2023, 12, 31), box.Data);

            // February 30 does not exist, so the box reads back null data instead of throwing.
            box.Text = "02/30/2023";
            box.SetDataModified();
            Assert.Null(box.Data);
        }

        [Fact]
        public void NumberBoxFormatsAndReadsBackNumbers()
        {
            // With NegParanDollar, commas and two places, -1234.5 shows as ($1,234.50), and Data
            // still returns the number.
            var box = new GEditBox { Numeric = true, DecimalPlaces = 2, ShowCommas = true, NumberFormat = GEditBox.NumberFormats.NegParanDollar };

            box.Data = -1234.5;
            Assert.Equal("($1,234.50)", box.Text);
            Assert.Equal(-1234.5, box.Data);

            // Text typed with a dollar sign and a comma reads back as 2000.25. "12a" below is not
            // a number and reads as null.
            box.Text = "$2,000.25";
            box.SetDataModified();
            Assert.Equal(2000.25, box.Data);

            box.Text = "12a";
            box.SetDataModified();
            Assert.Null(box.Data);
        }

        [Fact]
        public void TextBoxStopsTypingAtItsFieldSize()
        {
            var box = new GEditBox { MaxLength = 1 };
            // CreateControl gives the box a window handle, which Message.Create needs.
            box.CreateControl();
            // WndProc is protected, so it is called through reflection to feed keystrokes the way
            // a window receives them.
            var wndProc = typeof(GEditBox).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (char key in "Zed")
            {
                // 0x0102 is the Win32 WM_CHAR message, with the character in wParam. With
                // MaxLength 1, only the first key, 'Z', is kept.
                wndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x0102, (IntPtr)key, IntPtr.Zero) });
            }

            Assert.Equal("Z", box.Text);
        }

        [Fact]
        public void FindInFieldSelectsTheMatchingCellOfTheGrid()
        {
            var table = new DataTable();
            table.Columns.Add("CODE");
            table.Columns.Add("TITLE");
            table.Rows.Add("A1", "Alpha");
            table.Rows.Add("B2", "Beta");
            table.Rows.Add("C3", "Gamma");

            Assert.NotNull(TestProgram.Startup);
            using (var owner = new Form())
            {
                var grid = new GDBGrid();
                owner.Controls.Add(grid);
                owner.Show();
                grid.Data = table;

                // Column index 1 is TITLE. Searching "amm" in any part of the field matches only
                // Gamma, at row index 2.
                using (var find = new FrmFindInField(grid, table, 1))
                {
                    var where = (GComboBox)find.Controls.Find("gComboBox1", true)[0];
                    find.Show();

                    where.SelectedValue = "Any Part of Field";
                    find.Controls.Find("textBoxFindWhat", true)[0].Text = "amm";
                    ((Button)find.Controls.Find("buttonFindFirst", true)[0]).PerformClick();

                    Assert.Equal(2, grid.CurrentCell.RowIndex);
                    Assert.Equal("Gamma", grid.CurrentCell.Value);

                    ((Button)find.Controls.Find("buttonFilter", true)[0]).PerformClick();

                    // After Filter, only the matching row is left in the grid.
                    Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                }
            }
        }
    }
}

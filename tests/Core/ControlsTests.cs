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

            box.Text = "02/30/2023";
            box.SetDataModified();
            Assert.Null(box.Data);
        }

        [Fact]
        public void NumberBoxFormatsAndReadsBackNumbers()
        {
            var box = new GEditBox { Numeric = true, DecimalPlaces = 2, ShowCommas = true, NumberFormat = GEditBox.NumberFormats.NegParanDollar };

            box.Data = -1234.5;
            Assert.Equal("($1,234.50)", box.Text);
            Assert.Equal(-1234.5, box.Data);

            box.Text = "$2,000.25";
            box.SetDataModified();
            Assert.Equal(2000.25, box.Data);

            box.Text = "12a";
            box.SetDataModified();
            Assert.Null(box.Data);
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

            WithDataDictionary(new TextOnlyDictionary(), () =>
            {
                using (var owner = new Form())
                {
                    var grid = new GDBGrid();
                    owner.Controls.Add(grid);
                    owner.Show();
                    grid.Data = table;

                    using (var find = new FrmFindInField(grid, table, 1))
                    {
                        var where = (GComboBox)find.Controls.Find("gComboBox1", true)[0];
                        var modes = new DataTable();
                        modes.Columns.Add("Value");
                        modes.Rows.Add("Match Whole Field");
                        modes.Rows.Add("Any Part of Field");
                        modes.Rows.Add("Start of Field");
                        where.ValueMember = where.DisplayMember = "Value";
                        where.DataSource = modes;
                        find.Show();

                        where.SelectedValue = "Any Part of Field";
                        find.Controls.Find("textBoxFindWhat", true)[0].Text = "amm";
                        ((Button)find.Controls.Find("buttonFindFirst", true)[0]).PerformClick();

                        Assert.Equal(2, grid.CurrentCell.RowIndex);
                        Assert.Equal("Gamma", grid.CurrentCell.Value);

                        ((Button)find.Controls.Find("buttonFilter", true)[0]).PerformClick();

                        Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                    }
                }
            });
        }

        private static void WithDataDictionary(IDataDictionary dictionary, Action action)
        {
            try
            {
                ApplicationObjects.AllowReset = true;
            }
            catch (InvalidOperationException)
            {
                // Already decided by an earlier test.
            }

            IDataDictionary previous = ApplicationObjects.DataDictionary;
            ApplicationObjects.DataDictionary = dictionary;

            try
            {
                action();
            }
            finally
            {
                ApplicationObjects.DataDictionary = previous;
            }
        }

        /// <summary>
        /// A data dictionary that answers every text with its item.
        /// </summary>
        private sealed class TextOnlyDictionary : IDataDictionary
        {
            public string GetText(string id) => id;

            public DialogResult MessageBox(string id, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None, bool translate = true) => DialogResult.OK;

            public DialogResult MessageBox(string id, object[] args, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None) => DialogResult.OK;

            public DialogResult MessageBox(string id, object arg, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None) => DialogResult.OK;

            public string GetTableName(string id) => id;

            public object GetItemPart(string id, DataDictionaryEnum.DataPart part) => null;

            public string GetFieldItem(string tablefield, string module) => tablefield;

            public DataTable GetListItems(string listname) => new DataTable();

            public string GetCaption(string id, DataDictionaryEnum.DDElementType type, string module, bool alternate) => id;

            public string GetFieldCaption(string tablefield, string module) => tablefield;

            public DataTable GetEntryList(string id, DataDictionaryEnum.DDElementType type, string module) => new DataTable();

            public object GetEntryRestrictionValue(string id, DataDictionaryEnum.DDElementType type, string module) => null;

            public DataDictionaryEnum.EntryRestritionType GetEntryRestritionType(string id, DataDictionaryEnum.DDElementType type, string module) => DataDictionaryEnum.EntryRestritionType.Free;

            public void PrepDataTable(DataTable table, string module, string[] tables)
            {
            }

            public void SetDataTableValidators(DataTable table, string module, string[] tables)
            {
            }

            public void InitAllFields(Control control, bool setrequired = true, bool setdefaults = true)
            {
            }

            public void InitField(object control, bool setrequired, bool setdefaults = true)
            {
            }
        }
    }
}

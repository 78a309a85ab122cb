/*
 * Tests the data dictionary the program loads: texts, table names and field items looked up by
 * item code; a message formatted with arguments; and entry rules and captions applied to
 * GEditBoxes and DataTable columns.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace DradaVia.ED.Gov.Tests
{
    /// <summary>
    /// The data dictionary the program reads from the application database.
    /// </summary>
    public class DataDictionaryTests
    {
        [Fact]
        public void TextsComeFromTheSeededItemsWithCaptionIndexAndSuffix()
        {
            Assert.NotNull(TestProgram.Startup);
            IDataDictionary dictionary = ApplicationObjects.DataDictionary;

            Assert.Equal("Original SSN", dictionary.GetText("B.F.SSNORIG"));
            // The (1) index picks a shorter caption and the [:] suffix is appended to it, giving
            // "SSN:" instead of "Original SSN".
            Assert.Equal("SSN:", dictionary.GetText("B.F.SSNORIG(1)[:]"));
            // An unknown item returns its own code rather than null or an empty text.
            Assert.Equal("X.L.NOSUCHITEM", dictionary.GetText("X.L.NOSUCHITEM"));
            Assert.Equal("tbl_A_Demographic.SSNORIG", dictionary.GetTableName("B.F.SSNORIG"));
            // GetFieldItem maps back from table.column and the letter B to the item code.
            Assert.Equal("B.F.SSNORIG", dictionary.GetFieldItem("tbl_A_Demographic.SSNORIG", "B"));
        }

        [Fact]
        public void MessagesAreFormattedWithTheirArguments()
        {
            Assert.NotNull(TestProgram.Startup);
            // Counting first makes Messages[shown] the message shown by this call.
            int shown = TestProgram.Messages.Count;

            // The two arguments fill the message in order, 10 as the file length and 4 as the
            // record length.
            ApplicationObjects.DataDictionary.MessageBox("*.M.INVALID_RECORD_LENGTH(2)", new object[] { 10, 4 }, MessageBoxButtons.OK, MessageBoxIcon.None);

            Assert.Equal("The file length (10) is not a multiple of the record length (4).", TestProgram.Messages[shown]);
        }

        [Fact]
        public void FieldsGetTheirEntryRulesAndColumnsTheirCaptions()
        {
            Assert.NotNull(TestProgram.Startup);
            var ssn = new GEditBox { Tag = "B.F.SSNORIG" };
            var birth = new GEditBox { Tag = "B.F.DOB" };

            // InitField reads each box's Tag as its item code.
            ApplicationObjects.DataDictionary.InitField(ssn, true);
            ApplicationObjects.DataDictionary.InitField(birth, true);

            Assert.Equal("999-99-9999", ssn.Mask);
            Assert.True(ssn.Required);
            Assert.True(birth.DateEdit);

            var table = new DataTable();
            table.Columns.Add("SSNORIG", typeof(string));
            table.Columns.Add("DOB", typeof(DateTime));
            ApplicationObjects.DataDictionary.PrepDataTable(table, "B", "tbl_A_Demographic");

            Assert.Equal("Original SSN", table.Columns["SSNORIG"].Caption);
            // MaxLength 9 is the SSN's nine digits without dashes.
            Assert.Equal(9, table.Columns["SSNORIG"].MaxLength);
        }
    }
}

/*
 * Drives the File Formats page of Packaging through its buttons and grid. A format is added or
 * found with MoveTo, given a code and description through Type, has fields toggled with Pick, and
 * is then saved or deleted. Leave deactivates the page after each test, as the desktop does when
 * the page is left. The checks read tbl_A_UserLayout and, through LayoutFields, the field rows
 * joined to a format by ID as RECORDTYPE SEQUENCE FIELDID strings; these show that sequences start
 * again at 1 for each record type.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static DradaVia.ED.Gov.Tests.Packaging.Screens;

namespace DradaVia.ED.Gov.Tests.Packaging
{
    /// <summary>
    /// The File Formats page of Packaging: user file formats of query fields defined, edited and deleted
    /// </summary>
    public class ScreensFileFormatsTests
    {
        private static readonly string[][] Fields =
        {
            new[] { "A", "tbl_A_Demographic.SSNCURR", "tbl_A_Demographic.DOB" },
            new[] { "P", "tbl_P_Student.EFC", "tbl_P_Student.BUDTITLE" }
        };

        [Fact]
        public void NewFormatIsSavedWithItsFieldsNumberedByRecordType()
        {
            FileFormats screen = Open();
            using (Show(screen))
            {
                // The page starts on a new format when there is none
                if (!Find<GDBControl>(screen, "gdbControl1").AddMode)
                {
                    Click(screen, "buttonAdd");
                }

                Type(screen, "gEditBoxFormatCode", "4FF1");
                Type(screen, "gEditBoxFormatDescription", "Screen layout");
                foreach (string field in new[] { "Current SSN", "EFC", "Budget Title", "Fund Code" })
                {
                    Pick(screen, field);
                }

                Click(screen, "buttonSave");
                Leave(screen);
            }

            Assert.Equal("Screen layout", Rows("SELECT TITLE FROM tbl_A_UserLayout WHERE [CODE] = '4FF1' AND [SYSTEM] = 'P'").Rows[0][0]);
            // Current SSN falls under record type A, EFC and Budget Title under P as 1 and 2, and
            // Fund Code under R, each type numbered from 1.
            Assert.Equal(new[] { "A 1 " + QueryField("tbl_A_Demographic.SSNCURR"), "P 1 " + QueryField("tbl_P_Student.EFC"), "P 2 " + QueryField("tbl_P_Student.BUDTITLE"), "R 1 " + QueryField("tbl_P_StudentFund.CODE") }, LayoutFields("4FF1"));
        }

        [Fact]
        public void FieldTakenOutOfAFormatRenumbersItsRecordTypeOnly()
        {
            AddLayout("4FF2", Fields);
            FileFormats screen = Open();
            using (Show(screen))
            {
                MoveTo(screen, "4FF2");
                Type(screen, "gEditBoxFormatDescription", "Edited layout");
                // Current SSN is already in 4FF2, so picking it again takes it out; DOB moves up
                // to A 1 and the P fields keep their numbers.
                Pick(screen, "Current SSN");
                Click(screen, "buttonSave");
                Leave(screen);
            }

            Assert.Equal("Edited layout", Rows("SELECT TITLE FROM tbl_A_UserLayout WHERE [CODE] = '4FF2'").Rows[0][0]);
            Assert.Equal(new[] { "A 1 " + QueryField("tbl_A_Demographic.DOB"), "P 1 " + QueryField("tbl_P_Student.EFC"), "P 2 " + QueryField("tbl_P_Student.BUDTITLE") }, LayoutFields("4FF2"));
        }

        [Fact]
        public void FieldAddedToAJustCreatedFormatIsSavedWithTheOthers()
        {
            FileFormats screen = Open();
            using (Show(screen))
            {
                Click(screen, "buttonAdd");
                Type(screen, "gEditBoxFormatCode", "4FF5");
                Type(screen, "gEditBoxFormatDescription", "Grown layout");
                Pick(screen, "EFC");
                // The first save creates the format; a field picked after it must go in with the
                // next save as P 2.
                Click(screen, "buttonSave");
                Pick(screen, "Budget Title");
                Click(screen, "buttonSave");
                Leave(screen);
            }

            Assert.Equal(new[] { "P 1 " + QueryField("tbl_P_Student.EFC"), "P 2 " + QueryField("tbl_P_Student.BUDTITLE") }, LayoutFields("4FF5"));
        }

        [Fact]
        public void DeletedFormatLosesItsFields()
        {
            AddLayout("4FF3", Fields);
            // The ID is read before the delete, since the field rows are found by it once the
            // format row is gone.
            object id = Rows("SELECT [ID] FROM tbl_A_UserLayout WHERE [CODE] = '4FF3'").Rows[0][0];
            FileFormats screen = Open();
            using (Show(screen))
            {
                MoveTo(screen, "4FF3");
                Click(screen, "buttonDelete");
                Leave(screen);
            }

            Assert.Equal(0, Rows("SELECT * FROM tbl_A_UserLayout WHERE [CODE] = '4FF3'").Rows.Count);
            Assert.Equal(0, Rows("SELECT * FROM tbl_A_UserLayoutFields WHERE [ID] = ?", id).Rows.Count);
        }

        [Fact]
        public void FormatCodeIsNotTakenTwice()
        {
            AddLayout("4FF4", Fields);
            FileFormats screen = Open();
            using (Show(screen))
            {
                MoveTo(screen, "4FF4");
                // Add while 4FF4 is shown, then give the new format that same code.
                Click(screen, "buttonAdd");
                Type(screen, "gEditBoxFormatCode", "4FF4");
                Type(screen, "gEditBoxFormatDescription", "Same code");
                Pick(screen, "EFC");
                Click(screen, "buttonSave");
                Assert.Equal("The records were not saved.", TestProgram.Messages.Last());
                // Leaving with the refused format pending asks a question; No discards it, and
                // Clear drops the answer if none was asked.
                TestProgram.Answers.Enqueue(DialogResult.No);
                Leave(screen);
                TestProgram.Answers.Clear();
            }

            Assert.Equal(1, Rows("SELECT * FROM tbl_A_UserLayout WHERE [CODE] = '4FF4'").Rows.Count);
        }

        private static FileFormats Open()
        {
            return (FileFormats)Loaded.GetVisualComponent(ModuleEnum.VisualComponent.FormatData).Single();
        }

        /// <summary>
        /// Shows a format, moving through the formats as the navigator's next button does
        /// </summary>
        private static void MoveTo(FileFormats screen, string code)
        {
            Click(screen, "buttonFirst");
            // Stops at the first format with that code, so the code must be among the formats.
            while (Find<GEditBox>(screen, "gEditBoxFormatCode").Text != code)
            {
                Click(screen, "buttonNext");
            }
        }

        /// <summary>
        /// Types into a box of the format and leaves it, which writes it into the format
        /// </summary>
        private static void Type(FileFormats screen, string box, string text)
        {
            GEditBox edit = Find<GEditBox>(screen, box);
            edit.Data = text;
            foreach (Binding binding in edit.DataBindings)
            {
                // WriteValue pushes the box's value into the bound format at once instead of
                // waiting for validation.
                binding.WriteValue();
            }
        }

        /// <summary>
        /// Selects or deselects a field as the Select button does
        /// </summary>
        private static void Pick(FileFormats screen, string description)
        {
            DataGridView grid = Find<DataGridView>(screen, "dataGridView1");
            // First throws when no row has that description; the current cell is the row the
            // Select button acts on.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => Equals(r.Cells["Field Description"].Value, description)).Cells[0];
            Click(screen, "buttonSelect");
        }

        /// <summary>
        /// Leaves the page as the desktop does, which lets the format go
        /// </summary>
        private static void Leave(FileFormats screen)
        {
            // The page must accept going inactive.
            Assert.True(((IVisualComponent)screen).ActiveStateChanged(VisualComponentEnum.ActivationState.Inactive));
        }

        private static string[] LayoutFields(string code)
        {
            // One string per field, ordered by record type and then sequence.
            return Rows("SELECT f.RECORDTYPE, f.SEQUENCE, f.FIELDID FROM tbl_A_UserLayoutFields f INNER JOIN tbl_A_UserLayout l ON f.[ID] = l.[ID] WHERE l.[CODE] = ? ORDER BY f.RECORDTYPE, f.SEQUENCE", code)
                .Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray();
        }
    }
}

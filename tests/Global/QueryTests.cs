/*
 * Covers the Global query from both ends. The query tool on the Queries page loads saved
 * statements into a grid, where they are extended, saved and run. GlobalQuery itself turns a saved
 * list of QueryStatement into the students it selects. CriteriaOf reaches BuildCriteria so that
 * the WHERE text and its parameters can be compared exactly, and Statement is a shorthand for one
 * statement, with no parentheses unless given.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DradaVia.ED.Gov.Global;
using Xunit;

namespace DradaVia.ED.Gov.Tests.Global
{
    /// <summary>
    /// The query tool of the Queries page, and the Global query turning statements into the students selected.
    /// </summary>
    public class QueryTests
    {
        private const int QueriesPage = 6;

        [Fact]
        public void QueryToolSavesTheStatementsBuiltAndListsTheStudentsTheQuerySelects()
        {
            GlobalData.Student("100050001", "Cobb", "Cara");
            GlobalData.Student("100050002", "Cobbler", "Cole");
            GlobalData.Student("100050003", "Dunn", "Cara");
            new GlobalQuery().SaveQuery(string.Empty, "Global test Cobb", new[] { Statement(108, "B.F.NAMEL", "=", "Cobb", string.Empty) });

            TestProgram.Desktop.ShowPage(QueriesPage);
            Control tool = TestProgram.Desktop.Components.OfType<QueryEntryComponent>().Single().GetInterface();
            ((ComboBox)tool.Controls.Find("comboQuery", true)[0]).SelectedValue = "Global test Cobb";
            DataGridView criteria = (DataGridView)tool.Controls.Find("gridCriteria", true)[0];
            Assert.Equal("Cobb", criteria.Rows[0].Cells["Value"].Value);

            // a second statement in the empty statement offered: last name is Cobb OR first name is Cara
            criteria.Rows[0].Cells["Join"].Value = "OR";
            // Only FieldID is set; the saved XML is expected to carry the field name B.F.NAMEF, so
            // the name is filled in from the ID.
            criteria.Rows[1].Cells["FieldID"].Value = 106;
            criteria.Rows[1].Cells["Value"].Value = "Cara";
            GlobalData.Press(tool, "buttonSave");
            GlobalData.Press(tool, "buttonRun");

            string saved = (string)GlobalData.Scalar("SELECT Criteria FROM tbl_A_DatabaseQuery WHERE Title = 'Global test Cobb'");
            Assert.Contains("<Field ID=\"106\">B.F.NAMEF</Field>", saved);
            Assert.Contains("Join=\"OR\"", saved);
            DataTable found = ((GDBGrid)tool.Controls.Find("gridResults", true)[0]).Data;
            // Cobb matches by last name and Dunn by the first name Cara; Cobbler is left out
            // because = is an exact match. Only SSNs starting with 10005 are compared.
            Assert.Equal(new[] { "100050001", "100050003" }, found.Rows.Cast<DataRow>().Select(r => (string)r["SSNORIG"]).Where(s => s.StartsWith("10005")).OrderBy(s => s).ToArray());
            TestProgram.Desktop.ShowPage(0);
        }

        [Fact]
        public void GlobalQuerySelectsTheStudentsOfItsParenthesesJoinsAndTrackedDocuments()
        {
            GlobalData.Student("100050011", "Ember", "Eve");
            GlobalData.Student("100050012", "Emberly", "Eli");
            GlobalData.Student("100050013", "Frost", "Eve");
            GlobalData.Execute("INSERT INTO tbl_A_DocTracking (SSNORIG, DOCCODE, DOCSTATUS) VALUES ('100050012', 'TAXTRN', 'N')");
            GlobalQuery query = new GlobalQuery();
            // Read as (last name LIKE Ember AND first name Eve OR document TAXTRN) AND last name
            // IS NOT NULL, with each statement's join linking it to the next: Ember Eve passes on
            // the first two, Emberly Eli on the document, and Frost Eve on neither.
            query.SaveQuery(string.Empty, "Global test Ember", new[]
            {
                Statement(108, "B.F.NAMEL", "LIKE", "Ember", "AND", begin: 1),
                Statement(106, "B.F.NAMEF", "=", "Eve", "OR"),
                Statement(172, "*.F.DOCTRACKINGDOCCODE", "=", "TAXTRN", "AND", end: 1),
                Statement(108, "B.F.NAMEL", "IS NOT", "NULL", string.Empty)
            });

            DataTable found = query.RunQuery("Global test Ember", QueryBase.RecordType.Demographic, true);

            Assert.Equal(new[] { "100050011", "100050012" }, found.Rows.Cast<DataRow>().Select(r => (string)r["SSNORIG"]).Where(s => s.StartsWith("10005001")).OrderBy(s => s).ToArray());
        }

        [Fact]
        public void QueryBaseTurnsStatementsIntoTheWhereClauseAndItsParameters()
        {
            Assert.NotNull(TestProgram.Startup);
            CriteriaOf query = new CriteriaOf();
            query.SaveQuery(string.Empty, "Global test criteria", new[]
            {
                Statement(108, "B.F.NAMEL", "LIKE", "mb", "OR", begin: 2),
                Statement(106, "B.F.NAMEF", "=", "Eve", "AND", end: 1),
                Statement(104, "B.F.DOB", "IS", "NULL", string.Empty, end: 1)
            });
            Assert.True(query.LoadQuery("Global test criteria"));

            // With begin 2 on the first statement and end 1 on the other two, the text comes out
            // as ((A OR B) AND C ); LIKE values are wrapped in % on both sides, and IS NULL takes
            // no parameter, so two parameters remain.
            string where = query.Where(out List<IDbDataParameter> parameters);

            Assert.Equal("((tbl_A_Demographic.NAMEL LIKE ? OR tbl_A_Demographic.NAMEF = ?) AND tbl_A_Demographic.DOB IS NULL )", where);
            Assert.Equal(new object[] { "%mb%", "Eve" }, parameters.Select(p => p.Value).ToArray());
        }

        private static QueryStatement Statement(int fieldid, string field, string op, string value, string join, int begin = 0, int end = 0)
        {
            return new QueryStatement { FieldID = fieldid, Field = field, Operator = op, Value = value, StatementJoin = join, NumberOfBeginParen = begin, NumberOfEndParen = end };
        }

        /// <summary>
        /// The Global query, showing the criteria it builds
        /// </summary>
        private class CriteriaOf : GlobalQuery
        {
            /// <summary>
            /// Returns BuildCriteria's WHERE text and fills parameters in the order of their ?
            /// marks.
            /// </summary>
            public string Where(out List<IDbDataParameter> parameters)
            {
                return this.BuildCriteria(out parameters);
            }
        }
    }
}

using System;
using System.Data;

namespace DradaVia.ED.Gov.Global.Reports
{
    /// <summary>
    /// Prints a user-defined letter for each student: the date, the student's name and permanent address (the local
    /// address when there is no permanent one), the greeting when the letter has one, and the letter's text.
    /// </summary>
    public class UserDefinedLetterCtrl : GlobalReportCtrlBase
    {
        /// <summary>
        /// The students of the report.
        /// </summary>
        private DataTable students = new DataTable("tbl_A_Demographic");

        /// <summary>
        /// Gets or sets the text of the letter; "\n" starts a new paragraph.
        /// </summary>
        public string LetterText { protected get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the letter opens with a greeting.
        /// </summary>
        public bool Greeting { protected get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the greeting names the student in full (else by first name).
        /// </summary>
        public bool NameType { protected get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether one student is reported.
        /// </summary>
        public bool IsSingle { protected get; set; }

        /// <summary>
        /// Gets or sets the SSN of the student when one is reported.
        /// </summary>
        public string SSN { protected get; set; }

        /// <summary>
        /// Gets or sets the sort order of several students: SSN or LastName.
        /// </summary>
        public string SortOrder { protected get; set; }

        /// <summary>
        /// Gets or sets the students chosen by selection criteria or SSN file; all when null.
        /// </summary>
        public DataTable Filter { protected get; set; }

        /// <summary>
        /// Gets or sets the query that merges the filter with the students.
        /// </summary>
        public QueryBase Query { protected get; set; }

        /// <summary>
        /// Queries the students.
        /// </summary>
        /// <returns>The number of letters.</returns>
        protected override int QueryData()
        {
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SSNORIG, NAMEF, NAMEM, NAMEL, PADDRESS, PCITY, PSTATE, PZIP, LADDRESS, LCITY, LSTATE, LZIP FROM tbl_A_Demographic";
                    if (this.IsSingle)
                    {
                        cmd.CommandText += " WHERE SSNORIG = ?";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSN", this.SSN));
                    }

                    this.students.Load(cmd.ExecuteReader());
                }
            }

            if (this.Filter != null && !this.IsSingle)
            {
                this.students = (this.Query ?? new GlobalQuery()).Merge(this.Filter, this.students) ?? this.students.Clone();
            }

            this.students.DefaultView.Sort = this.SortOrder == "SSN" ? "SSNORIG" : "NAMEL, NAMEF, NAMEM, SSNORIG";

            return this.students.DefaultView.Count;
        }

        /// <summary>
        /// Creates the engine of the letters.
        /// </summary>
        /// <returns>True: the report can print.</returns>
        protected override bool SetupEngine()
        {
            IFixedFormatReportEngine engine = ReportFactory.Create(ReportFactory.EngineType.FixedFormat);
            engine.NewReport(1);
            this.LoadReportText("GblUserDefinedLetter");
            this.Report = engine;

            return true;
        }

        /// <summary>
        /// Prints the letter of one student; a page break follows every letter but the last.
        /// </summary>
        /// <returns>True if more letters follow.</returns>
        protected override bool PrintRecord()
        {
            IFixedFormatReportEngine engine = (IFixedFormatReportEngine)this.Report;
            DataRowView student = this.students.DefaultView[this.RecordsPrinted];

            string name = Genlib.FormatName(student["NAMEF"].ToString(), student["NAMEM"].ToString(), student["NAMEL"].ToString(), true);
            bool permanent = !DBNull.Value.Equals(student["PADDRESS"]) && !string.IsNullOrWhiteSpace(student["PADDRESS"].ToString());
            string prefix = permanent ? "P" : "L";

            IFixedFormatReportTable table = engine.InsertTable(1);
            table.SetColumnStats(0, 80, PrintingEnum.Justification.Left, 0, PrintingEnum.WrappingMode.WordWrap);
            int i = 0;
            table.InsertText(i++, 0, Genlib.Now.ToString("MMMM d, yyyy"));
            table.InsertText(i++, 0, string.Empty);
            table.InsertText(i++, 0, string.Empty);
            table.InsertText(i++, 0, name);
            table.InsertText(i++, 0, student[prefix + "ADDRESS"].ToString());
            string place = string.Format("{0}, {1} {2}", student[prefix + "CITY"], student[prefix + "STATE"], student[prefix + "ZIP"]);
            table.InsertText(i++, 0, place.Trim() == "," ? string.Empty : place);
            table.InsertText(i++, 0, string.Empty);
            table.InsertText(i++, 0, string.Empty);
            table.WriteToReport();

            if (this.Greeting)
            {
                string greetingName = this.NameType ? name : student["NAMEF"].ToString();
                engine.WriteLineWrap(string.Format("{0} {1},", this.GetText("B.R.Dear", "Dear"), greetingName));
                engine.WriteLine(string.Empty);
            }

            foreach (string paragraph in (this.LetterText ?? string.Empty).Replace("\\n", "\n").Replace("\r\n", "\n").Split('\n'))
            {
                engine.WriteLineWrap(paragraph);
            }

            bool more = this.RecordsPrinted < this.students.DefaultView.Count - 1;
            if (more)
            {
                engine.NextPage(true, true);
            }

            return more;
        }
    }
}

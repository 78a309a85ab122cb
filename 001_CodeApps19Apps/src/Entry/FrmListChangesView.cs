/*
 * Shows, for one student record, a grid of every form field with its highlighted flag, corrected
 * flag and assumed value. The caller sets OriginalSSN, NameID, Active_Transaction and
 * CurrentStudent before the form loads. On Load, GetData runs two queries keyed on those values
 * into a shared DataSet. The Labels table supplies one grid row per result column. The
 * AssumedValsCorrectionHighlightFlags table supplies the flag strings and assumed values.
 * LoadDialog then walks the Labels columns and, for each field, uses GetSarNum to find its
 * position in the flag strings before asking GetHighlightedFlag, GetCorrectedFlag and GetAssumed
 * for the cell texts.
 */
using DradaVia.ED.Gov.ApplicationProcessing.Entry;
using System;
using System.Data;
using System.Windows.Forms;
using static DradaVia.ED.Gov.ExceptionLoggingEnum;
using static DradaVia.ED.Gov.GridEnum;

namespace DradaVia.ED.Gov.ApplicationProcessing.Entry
{
    public partial class FrmListChangesView : Form
    {
        
        #region Class Level Variables

        /// <summary>
        /// Read only by LoadDialog for the title's SSN and name, so it must be set before the form
        /// loads.
        /// </summary>
        IStudent currentStudent;
        private string nameID = string.Empty;
        private string activeTransaction = string.Empty;
        private string originalSSN = string.Empty;
        /// <summary>
        /// Copied from CORRFLAGS in LoadDialog; each character is the corrected flag of the field
        /// whose SAR number is that 1-based position.
        /// </summary>
        private string correctedFlags = string.Empty;
        /// <summary>
        /// Copied from HIGHFLAGS in LoadDialog and indexed the same way as correctedFlags.
        /// </summary>
        private string highlightedFlags = string.Empty;
        
        /// <summary>
        /// Created by the constructor but opened lazily by GetData.
        /// </summary>
        IDbConnection schoolConnection;
        /// <summary>
        /// Built by GetData and kept for the life of the form; holds the tables "Labels" and
        /// "AssumedValsCorrectionHighlightFlags", which LoadDialog and GetAssumed read by those
        /// names.
        /// </summary>
        DataSet listChangesDataSets;
        #endregion

        public FrmListChangesView()
        {            
            InitializeComponent();

            // Runs after InitializeComponent because it works on the controls that call creates.
            ApplicationObjects.DataDictionary.InitAllFields((Control)this, false, false);

            schoolConnection = ApplicationObjects.SchoolDatabase.CreateConnection();
        }

        #region Public Properties ***********************************

        public IStudent CurrentStudent
        {
            get { return currentStudent; }
            set { currentStudent = value; }
        }

        public string Active_Transaction
        {
            get { return activeTransaction; }
            set { activeTransaction = value; }
        }

        /// <summary>
        /// Together with NameID and Active_Transaction, this value is bound in GetData as the
        /// SSNORIG, NAMEID and TRANS parameters of both queries.
        /// </summary>
        public string OriginalSSN
        {
            get { return originalSSN; }
            set { originalSSN = value; }
        }
        public string NameID
        {
            get { return nameID; }
            set { nameID = value; }
        }
        #endregion

        #region Dialog Controls
        /// <summary>
        /// The grid is filled only when both queries succeed; on failure the exception is already
        /// logged and the dialog stays empty.
        /// </summary>
        private void FrmListChangesView_Load(object sender, EventArgs e)
        {
            if (GetData())
            {
                LoadDialog();
            }
        }

        /// <summary>
        /// Builds the grid from the tables GetData loaded, so it must not run before GetData has
        /// returned true.
        /// </summary>
        private void LoadDialog()
        {
            // Example of the shape: "<ListChanges text> [(<formatted SSN> <nameID> <transaction>)
            // <formatted name>]".
            Text = string.Format("{0} [({1} {2} {3}) {4}]", ApplicationObjects.DataDictionary.GetText("*.L.ListChanges"), Genlib.FormatSSN(CurrentStudent.OriginalSSN), nameID, activeTransaction, Genlib.FormatName(CurrentStudent.FirstName, CurrentStudent.MiddleName, CurrentStudent.LastName, true));
            textBoxCorrected1.Text = ApplicationObjects.DataDictionary.GetText("A.L.Corrected[:]");
            textBoxCorrected2.Text = ApplicationObjects.DataDictionary.GetText("A.L.Corrected(1)");
            textBoxCorrected3.Text = ApplicationObjects.DataDictionary.GetText("A.L.Corrected(2)");

            // Only the first flag row is used; a null value becomes empty, so every later length
            // check fails and the flag cells stay blank.
            correctedFlags = listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows[0].Field<string>("CORRFLAGS") ?? string.Empty;
            highlightedFlags = listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows[0].Field<string>("HIGHFLAGS") ?? string.Empty;

            // Clearing first keeps rows from an earlier load from being added to.
            dataGridViewListChanges.Rows.Clear();
            int rowIdx = -1;
            for (int i = 0; i < listChangesDataSets.Tables["Labels"].Columns.Count; i++)
            {
                // The cap is the final row count: one row per column plus two for each result row
                // after the first. With two result rows the cap is the column count plus 2. With
                // no result rows it is the column count minus 2, so the last two columns get no
                // grid row.
                if (dataGridViewListChanges.Rows.Count < listChangesDataSets.Tables["Labels"].Columns.Count + ((listChangesDataSets.Tables["Labels"].Rows.Count - 1) * 2))
                {
                    dataGridViewListChanges.Rows.Add();
                    rowIdx++;

                    int sarNum = -1;
                    // Column 12 is tbl_A_Demographic.EMAIL, which takes its label from the data
                    // dictionary and not from the column caption.
                    if (i.Equals(12))
                    {
                        dataGridViewListChanges.Rows[rowIdx].Cells[0].Value = ApplicationObjects.DataDictionary.GetText("*.L.EmailAddress");
                    }
                    else if (i.Equals(137) || i.Equals(138))
                    {
                        // Columns 137 and 138 are VENDOR and HOUSINGCODE; the first result row's
                        // pair is numbered 1 so it matches the extra pairs added below.
                        dataGridViewListChanges.Rows[rowIdx].Cells[0].Value = string.Format("{0} 1", listChangesDataSets.Tables["Labels"].Columns[i].Caption);
                    }
                    else if (!string.IsNullOrWhiteSpace(listChangesDataSets.Tables["Labels"].Columns[i].Caption))
                    {
                        dataGridViewListChanges.Rows[rowIdx].Cells[0].Value = listChangesDataSets.Tables["Labels"].Columns[i].Caption;
                    }

                    // A column's ToString is its ColumnName, so the SAR lookup uses the field name
                    // as the query returned it.
                    sarNum = GetSarNum(listChangesDataSets.Tables["Labels"].Columns[i].ToString());
                    dataGridViewListChanges.Rows[rowIdx].Cells[1].Value = GetHighlightedFlag(sarNum);
                    dataGridViewListChanges.Rows[rowIdx].Cells[2].Value = GetCorrectedFlag(sarNum);
                    dataGridViewListChanges.Rows[rowIdx].Cells[3].Value = GetAssumed(listChangesDataSets.Tables["Labels"].Columns[i].ToString());

                    // Each result row after the first carries another vendor and housing code
                    // pair. Those pairs are inserted right after HOUSINGCODE, so they sit next to
                    // the first pair in the grid.
                    if (i.Equals(138) && listChangesDataSets.Tables["Labels"].Rows.Count > 1)
                    {
                        for (int j = 1; j < listChangesDataSets.Tables["Labels"].Rows.Count; j++)
                        {
                            // k takes the values 137 and 138, adding one VENDOR row and one
                            // HOUSINGCODE row for result row j.
                            for (int k = 137; k < 139; k++)
                            {
                                dataGridViewListChanges.Rows.Add();
                                rowIdx++;
                                dataGridViewListChanges.Rows[rowIdx].Cells[0].Value = string.Format("{0} {1}", listChangesDataSets.Tables["Labels"].Columns[k].Caption, (j + 1).ToString());
                                if (k.Equals(137))
                                {
                                    // For the second result row this looks up "VENDOR2"; the name
                                    // carries the suffix directly, unlike the first row, which
                                    // GetSarNum maps from VENDOR to VENDOR1.
                                    sarNum = GetSarNum(string.Format("{0}{1}", listChangesDataSets.Tables["Labels"].Columns[k], (j + 1).ToString()));
                                    dataGridViewListChanges.Rows[rowIdx].Cells[1].Value = GetHighlightedFlag(sarNum);
                                    dataGridViewListChanges.Rows[rowIdx].Cells[2].Value = GetCorrectedFlag(sarNum);
                                    dataGridViewListChanges.Rows[rowIdx].Cells[3].Value = GetAssumed(string.Format("{0}{1}", listChangesDataSets.Tables["Labels"].Columns[k], (j + 1).ToString()));
                                }
                                else
                                {
                                    // The housing code's SAR name is built from "HSECODE", not the
                                    // column name, so row j gives "HSECODE" followed by j+1.
                                    sarNum = GetSarNum(string.Format("{0}{1}", "HSECODE", (j + 1).ToString()));
                                    dataGridViewListChanges.Rows[rowIdx].Cells[1].Value = GetHighlightedFlag(sarNum);
                                    dataGridViewListChanges.Rows[rowIdx].Cells[2].Value = GetCorrectedFlag(sarNum);
                                    dataGridViewListChanges.Rows[rowIdx].Cells[3].Value = GetAssumed(string.Format("{0}{1}", "HSECODE", (j + 1).ToString()));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the assumed-value text for a field, or empty when it has no assumed column. It
        /// may return null from the PARMARITAL branch, because Field&lt;string&gt; passes a
        /// database null through.
        /// </summary>
        private string GetAssumed(string fieldName)
        {
            string assumed = string.Empty;
            // Names of the assumed columns selected by the second query in GetData; most are "A"
            // plus the field's name.
            string[] assumedNameArray = new string[] { "AMARITAL", "ACITIZEN", "ASTUDAGI", "ASTUDFIT", "ASTUDINCOME", "ASPINCOME", "ASTUDWORKA", "ADOBPRIOR", "AISMARRIED", "ACHILDREN", "ALEGDEP", "APARMAR", "AFATHERSSN", "AMOTHERSSN", "APARHOUSE", "APARPOSTHIGH", "APARAGI", "APARFIT", "AFATHINCOME", "AMOTHINCOME", "APARWORKA", "ASTUDHOUSE", "ASTUDPOSTHIGH", "APARTHRESHOLD", "ASTUDTHRESHOLD" };

            // These three fields have assumed columns that do not follow the "A" + name rule, so
            // they are mapped by hand.
            if (fieldName.Equals("PARMARITAL"))
            {
                assumed = listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows[0].Field<string>("APARMAR");
            }
            else if (fieldName.Equals("PWORKSHEETA"))
            {
                // Convert.ToString turns a null from Field<Object> into an empty string.
                assumed = Convert.ToString(listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows[0].Field<Object>("APARWORKA"));
            }
            else if (fieldName.Equals("SWORKSHEETA"))
            {
                assumed = Convert.ToString(listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows[0].Field<Object>("ASTUDWORKA"));
            }
            else if (Array.IndexOf(assumedNameArray, string.Format("A{0}", fieldName)) > -1)
            {
                // For example, STUDAGI matches ASTUDAGI and reads that column from the first flag
                // row, but only if the flag table exists and has a row.
                if (listChangesDataSets.Tables.Contains("AssumedValsCorrectionHighlightFlags") && listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows.Count > 0)
                    assumed = Convert.ToString(listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Rows[0].Field<Object>(string.Format("A{0}", fieldName)));
            }

            // For these four fields an assumed value of "Y" is shown as "(blank)"; any other value
            // is shown as read.
            if (fieldName.Equals("FATHERSSN") || fieldName.Equals("MOTHERSSN") || fieldName.Equals("PARTHRESHOLD") || fieldName.Equals("STUDTHRESHOLD"))
            {
                if (assumed.Equals("Y"))
                    assumed = "(blank)";
            }

            return assumed;
        }

        /// <summary>
        /// Returns "1" or "2" from the corrected flag string at the field's 1-based SAR position,
        /// and empty for any other character, for -1, or when the string is too short.
        /// </summary>
        private string GetCorrectedFlag(int sarNum)
        {
            string correctedFlag = string.Empty;
            // For example, sarNum 5 reads character index 4 and needs a string of at least 5
            // characters; with 3 characters the flag stays empty.
            if (sarNum > -1 && correctedFlags.Length >= sarNum)
                correctedFlag = correctedFlags.Substring(sarNum - 1, 1).Equals("1") || correctedFlags.Substring(sarNum - 1, 1).Equals("2") ? correctedFlags.Substring(sarNum - 1, 1) : string.Empty;
            return correctedFlag;
        }

        /// <summary>
        /// Uses the same 1-based indexing as GetCorrectedFlag, but turns a "1" into "Y" and
        /// anything else into empty.
        /// </summary>
        private string GetHighlightedFlag(int sarNum)
        {
            string highlightedFlag = string.Empty;
            if (sarNum > -1 && highlightedFlags.Length >= sarNum)
                highlightedFlag = highlightedFlags.Substring(sarNum - 1, 1).Equals("1") ? "Y" : string.Empty;
            return highlightedFlag;
        }

        /// <summary>
        /// Maps a field name to its SAR position by parsing it as a name of SarNumber.Number,
        /// ignoring case, and returns -1 when there is no position.
        /// </summary>
        private int GetSarNum(string fieldName)
        {
            int sarNum = -1;
            // These names skip the lookup and return -1 at once, so they get blank flags and no
            // exception is logged.
            if (Array.IndexOf(new string[] { "EFCCALCREQ", "MODEL", "STG0REJA", "STG0REJB", "STG0REJC", "STG0REJG", "STG0REJJ", "STG0REJK", "STG0REJN", "STG0REJW", "STG0REJ3", "STG0REJ12", "STG0REJ20", "STG0REJ21", "STG0ASM1", "STG0ASM2", "STG0ASM3", "STG0ASM4", "STG0ASM5", "STG0ASM6" }, fieldName) < 0)
            {
                // Column names whose SAR name differs are renamed first, including the two
                // table-qualified EMAIL columns and the first vendor and housing code pair.
                if (fieldName.Equals("tbl_A_Demographic.EMAIL"))
                {
                    fieldName = "STUDEMAIL";
                }
                else if (fieldName.Equals("tbl_E_Parent.EMAIL"))
                {
                    fieldName = "PAREMAIL";
                }
                else if (fieldName.Equals("MARITAL"))
                {
                    fieldName = "STUDMARITAL";
                }
                else if (fieldName.Equals("MARITALDATE"))
                {
                    fieldName = "STUDMARITALDATE";
                }
                else if (fieldName.Equals("VENDOR"))
                {
                    fieldName = "VENDOR1";
                }
                else if (fieldName.Equals("HOUSINGCODE"))
                {
                    fieldName = "HSECODE1";
                }
                try
                {
                    // A name that is not in the enumeration throws here; the exception is logged
                    // and -1 is returned, so that row's flags are blank.
                    sarNum = (int)Enum.Parse(typeof(SarNumber.Number), fieldName, true);
                }
                catch (Exception ex)
                {
                    ApplicationObjects.Logger.LogException(ex, true, ExceptionType.Memory, LoggingVerbosity.Normal);
                }
            }
            return sarNum;
        }


        /// <summary>
        /// Returns true only when both queries complete. retValue is set after the first query, but
        /// the catch resets it to false if the second query fails.
        /// </summary>
        private bool GetData()
        {
            bool retValue = false;

            // The DataSet is created once and reused, so a second call refreshes the same tables
            // rather than adding new ones.
            if (listChangesDataSets == null)
            {
                listChangesDataSets = new DataSet();
            }

            try
            {
                // The connection is reused across calls and opened only if it is not already open.
                if (schoolConnection.State != ConnectionState.Open)
                {
                    schoolConnection.Open();
                }
                using (IDbCommand dbCmd = schoolConnection.CreateCommand())
                {
                    if (!listChangesDataSets.Tables.Count.Equals(0) && listChangesDataSets.Tables.Contains("Labels"))
                    {
                        // DataTable.Reset drops columns as well as rows, so the column layout is
                        // rebuilt from each query result.
                        listChangesDataSets.Tables["Labels"].Reset();
                    }
                    else
                    {                        
                        listChangesDataSets.Tables.Add(new DataTable("Labels"));
                    }

                    // Joins the demographic, history, parent, student, vendor and ISIR tables on
                    // SSNORIG, NAMEID and TRANS. The select list fixes the column positions
                    // LoadDialog depends on: 12 is the demographic EMAIL, 137 is VENDOR and 138 is
                    // HOUSINGCODE. Adding or reordering columns shifts those indexes.
                    dbCmd.CommandText = "SELECT tbl_E_Demo_History.NAMEL, tbl_E_Demo_History.NAMEF, tbl_E_Demo_History.NAMEM, tbl_E_Demo_History.PADDRESS, tbl_E_Demo_History.PCITY, tbl_E_Demo_History.PSTATE, tbl_E_Demo_History.PZIP, tbl_E_Demo_History.SSNCURR, tbl_E_Demo_History.DOB, tbl_E_Demo_History.PPHONE, tbl_E_Demo_History.LICNUM, tbl_E_Demo_History.LICSTATE, tbl_A_Demographic.EMAIL, tbl_E_Demo_History.CITIZEN, tbl_E_Demo_History.ARN, tbl_E_Student.[MARITAL], tbl_E_Student.[MARITALDATE], tbl_E_Demo_History.STATELEGAL, tbl_E_Student.STUDRESPRIOR, tbl_E_Demo_History.STATEDATE, tbl_E_Student.MALE, tbl_E_EntryISIR.SELSERVREG, tbl_E_Student.DRUGOFFENSE, tbl_E_Student.FATHEDLEVEL, tbl_E_Student.MOTHEDLEVEL, tbl_E_Student.GRADFLAG, tbl_E_ISIR.HSNAME, tbl_E_ISIR.HSCITY, tbl_E_ISIR.HSSTATE, tbl_E_ISIR.HSCODE, tbl_E_Student.DEGREE, tbl_E_Student.YRCOLL, tbl_E_Student.PROGDEGREE, tbl_E_Student.STUDWORKLOAN, tbl_E_Student.STUDTAXSTATUS, tbl_E_Student.STUDTAXFIG, tbl_E_Student.STUDTAXRETFILINGSTAT, tbl_E_Student.STUD1040, tbl_E_Student.STUDAGI, tbl_E_Student.STUDFIT, tbl_E_Student.STUDEXEMP, tbl_E_Student.STUDINCOME, tbl_E_Student.SPINCOME, tbl_E_Student.STUDCASH, tbl_E_Student.STUDINVNET, tbl_E_Student.STUDBUSNET, tbl_E_Student.SWORKSHEETA, tbl_E_Student.STUDEDCREDITS, tbl_E_Student.STUDCHILDPAID, tbl_E_Student.STUDNEEDEMPLOY, tbl_E_Student.STUDAID, tbl_E_Student.STUDCOMBAT, tbl_E_Student.STUDCOOP, tbl_E_Student.SWORKSHEETB, tbl_E_Student.STUDPENSION, tbl_E_Student.STUDIRAPAY, tbl_E_Student.STUDCHILDREC, tbl_E_Student.STUDINTINCOME, tbl_E_Student.STUDIRADIST, tbl_E_Student.STUDUTPENSION, tbl_E_Student.STUDMCALLOW, tbl_E_Student.STUDVETBENEFITS, tbl_E_Student.STUDUNTAX, tbl_E_Student.STUDMONEYREC, tbl_E_Student.DOBPRIOR, tbl_E_Student.ISMARRIED, tbl_E_Student.STATGRAD, tbl_E_Student.ACTIVEDUTY, tbl_E_Student.VETERAN, tbl_E_Student.CHILDREN, tbl_E_Student.LEGDEP, tbl_E_Student.ORPHAN, tbl_E_Student.STUDEMANMINOR, tbl_E_Student.STUDLEGALGRD, tbl_E_Student.STUDHLYOUTH, tbl_E_Student.STUDHLYOUTHHUD, tbl_E_Student.STUDHLRISK, tbl_E_Demo_History.MODEL, tbl_E_Parent.PARMARITAL, tbl_E_Parent.PARMARITALDATE, tbl_E_Parent.FATHERSSN, tbl_E_Parent.FATHERLASTNAME, tbl_E_Parent.FATHERFIRSTINITIAL, tbl_E_Parent.FATHERDOB, tbl_E_Parent.MOTHERSSN, tbl_E_Parent.MOTHERLASTNAME, tbl_E_Parent.MOTHERFIRSTINITIAL, tbl_E_Parent.MOTHERDOB, tbl_E_Parent.[EMAIL], tbl_E_Parent.PARSTLEGAL, tbl_E_Parent.PARRESPRIOR, tbl_E_Parent.PARSTDATE, tbl_E_Parent.PARHOUSE, tbl_E_Parent.PARPOSTHIGH, tbl_E_Parent.PARSSI, tbl_E_Parent.PARFOODSTAMP, tbl_E_Parent.PARLUNCH, tbl_E_Parent.PARTANF, tbl_E_Parent.PARWIC, tbl_E_Parent.PARTAXSTATUS, tbl_E_Parent.PARTAXFIG, tbl_E_Parent.PARTAXRETFILINGSTAT, tbl_E_Parent.PAR1040, tbl_E_Parent.PARDISLOCATED, tbl_E_Parent.PARAGI, tbl_E_Parent.PARFIT, tbl_E_Parent.PAREXEMP, tbl_E_Parent.FATHINCOME, tbl_E_Parent.MOTHINCOME, tbl_E_Parent.PARCASH, tbl_E_Parent.PARINVNET, tbl_E_Parent.PARBUSNET, tbl_E_Parent.PWORKSHEETA, tbl_E_Parent.PAREDCREDITS, tbl_E_Parent.PARCHILDPAID, tbl_E_Parent.PARNEEDEMPLOY, tbl_E_Parent.PARAID, tbl_E_Parent.PARCOMBAT, tbl_E_Parent.PARCOOP, tbl_E_Parent.PWORKSHEETB, tbl_E_Parent.PARPENSION, tbl_E_Parent.PARIRAPAY, tbl_E_Parent.PARCHILDREC, tbl_E_Parent.PARINTINCOME, tbl_E_Parent.PARIRADIST, tbl_E_Parent.PARUTPENSION, tbl_E_Parent.PARMCALLOW, tbl_E_Parent.PARVETBENEFITS, tbl_E_Parent.PARUNTAX, tbl_E_Student.STUDHOUSE, tbl_E_Student.STUDPOSTHIGH, tbl_E_Student.STUDSSI, tbl_E_Student.STUDFOODSTAMP, tbl_E_Student.STUDLUNCH, tbl_E_Student.STUDTANF, tbl_E_Student.STUDWIC, tbl_E_Student.STUDDISLOCATED, tbl_E_Vendor.VENDOR, tbl_E_Vendor.HOUSINGCODE, tbl_E_Student.DATESIGNED, tbl_E_ISIR.SIGNEDBY, tbl_E_Student.PREPSSN, tbl_E_Student.PREPEIN, tbl_E_Student.PREPSIGN, tbl_E_Student.RECEIPTDATE, tbl_E_EntryISIR.DEPOVER, tbl_E_ISIR.EFCCALCREQ, tbl_E_Parent.PARTHRESHOLD, tbl_E_Student.STUDTHRESHOLD, tbl_E_EntryISIR.STG0REJA, tbl_E_EntryISIR.STG0REJB, tbl_E_EntryISIR.STG0REJC, tbl_E_EntryISIR.STG0REJG, tbl_E_EntryISIR.STG0REJJ, tbl_E_EntryISIR.STG0REJK, tbl_E_EntryISIR.STG0REJN, tbl_E_EntryISIR.STG0REJW, tbl_E_EntryISIR.STG0REJ3, tbl_E_EntryISIR.STG0REJ12, tbl_E_EntryISIR.STG0REJ20, tbl_E_EntryISIR.STG0REJ21, tbl_E_EntryISIR.STG0ASM1, tbl_E_EntryISIR.STG0ASM2, tbl_E_EntryISIR.STG0ASM3, tbl_E_EntryISIR.STG0ASM4, tbl_E_EntryISIR.STG0ASM5, tbl_E_EntryISIR.STG0ASM6 FROM tbl_A_Demographic INNER JOIN(tbl_E_EntryISIR INNER JOIN((((tbl_E_Demo_History INNER JOIN tbl_E_Parent ON(tbl_E_Demo_History.SSNORIG = tbl_E_Parent.SSNORIG) AND(tbl_E_Demo_History.NAMEID = tbl_E_Parent.NAMEID) AND(tbl_E_Demo_History.TRANS = tbl_E_Parent.TRANS)) INNER JOIN tbl_E_Student ON(tbl_E_Demo_History.SSNORIG = tbl_E_Student.SSNORIG) AND(tbl_E_Demo_History.NAMEID = tbl_E_Student.NAMEID) AND(tbl_E_Demo_History.TRANS = tbl_E_Student.TRANS)) INNER JOIN tbl_E_Vendor ON (tbl_E_Demo_History.SSNORIG = tbl_E_Vendor.SSNORIG) AND(tbl_E_Demo_History.NAMEID = tbl_E_Vendor.NAMEID) AND(tbl_E_Demo_History.TRANS = tbl_E_Vendor.TRANS)) INNER JOIN tbl_E_ISIR ON (tbl_E_Demo_History.TRANS = tbl_E_ISIR.TRANS) AND(tbl_E_Demo_History.NAMEID = tbl_E_ISIR.NAMEID) AND(tbl_E_Demo_History.SSNORIG = tbl_E_ISIR.SSNORIG)) ON(tbl_E_EntryISIR.TRANS = tbl_E_Demo_History.TRANS) AND(tbl_E_EntryISIR.NAMEID = tbl_E_Demo_History.NAMEID) AND(tbl_E_EntryISIR.SSNORIG = tbl_E_Demo_History.SSNORIG)) ON tbl_A_Demographic.SSNORIG = tbl_E_Student.SSNORIG WHERE tbl_E_Demo_History.SSNORIG = ? AND tbl_E_Demo_History.NAMEID = ? AND tbl_E_Demo_History.TRANS = ? ";

                    dbCmd.Parameters.Clear();
                    // The placeholders are "?" and bind by position, so the parameters must be
                    // added in SSNORIG, NAMEID, TRANS order. Parameters.Clear above matters
                    // because the same command is reused for the second query.
                    dbCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", originalSSN, null, -1, null));
                    dbCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameID, null, -1, null));
                    dbCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", activeTransaction, null, -1, null));

                    // DataTable.Load adds one row per matching record, so several vendor records
                    // give several rows.
                    listChangesDataSets.Tables["Labels"].Load(dbCmd.ExecuteReader());

                    // Runs after Load because it works on the columns the reader has just created.
                    ApplicationObjects.DataDictionary.PrepDataTable(listChangesDataSets.Tables["Labels"], "A",
                        "tbl_E_Parent",
                        "tbl_E_ISIR",
                        "tbl_E_Demo_History",
                        "tbl_E_EntryISIR",
                        "tbl_E_Student",
                        "tbl_E_Vendor"
                        );

                    listChangesDataSets.Tables["Labels"].Columns["GradFlag"].DisplayOptions("A.F.GRADFLAG", ApplicationObjects.DataDictionary.GetText("A.F.GRADFLAG"), typeof(DataGridViewGEditBoxColumn), GridEnum.StandardFormat.DefaultFormat);
                    retValue = true;

                    // Refreshed the same way as Labels, so stale flag columns from an earlier call
                    // do not remain.
                    if (!listChangesDataSets.Tables.Count.Equals(0) && listChangesDataSets.Tables.Contains("AssumedValsCorrectionHighlightFlags"))
                    {
                        listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Reset();
                    }
                    else
                    {
                        listChangesDataSets.Tables.Add(new DataTable("AssumedValsCorrectionHighlightFlags"));
                    }

                    // Fetches the highlight and correction flag strings and the assumed-value
                    // columns that LoadDialog and GetAssumed read from the first row.
                    dbCmd.CommandText = "SELECT tbl_E_ISIR.HIGHFLAGS, tbl_E_ISIR.CORRFLAGS, tbl_E_ISIR.AMARITAL, tbl_E_ISIR.ACITIZEN, tbl_E_ISIR.ASTUDAGI, tbl_E_ISIR.ASTUDFIT, tbl_E_ISIR.ASTUDINCOME, tbl_E_ISIR.ASPINCOME, tbl_E_ISIR.ASTUDWORKA, tbl_E_ISIR.ADOBPRIOR, tbl_E_ISIR.AISMARRIED, tbl_E_ISIR.ACHILDREN, tbl_E_ISIR.ALEGDEP, tbl_E_ISIR.APARMAR, tbl_E_ISIR.AFATHERSSN, tbl_E_ISIR.AMOTHERSSN, tbl_E_ISIR.APARHOUSE, tbl_E_ISIR.APARPOSTHIGH, tbl_E_ISIR.APARAGI, tbl_E_ISIR.APARFIT, tbl_E_ISIR.AFATHINCOME, tbl_E_ISIR.AMOTHINCOME, tbl_E_ISIR.APARWORKA, tbl_E_ISIR.ASTUDHOUSE, tbl_E_ISIR.ASTUDPOSTHIGH, tbl_E_ISIR.APARTHRESHOLD, tbl_E_ISIR.ASTUDTHRESHOLD FROM tbl_E_ISIR WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ";

                    dbCmd.Parameters.Clear();
                    dbCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", originalSSN, null, -1, null));
                    dbCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", nameID, null, -1, null));
                    dbCmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", activeTransaction, null, -1, null));

                    listChangesDataSets.Tables["AssumedValsCorrectionHighlightFlags"].Load(dbCmd.ExecuteReader());
                }
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex, true, ExceptionType.Memory, LoggingVerbosity.Normal);
                // The failure is logged with the same settings as GetSarNum uses before the form
                // gives up on filling the grid.
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        /// Opens the help topic through the shared helper with the arguments shown.
        /// </summary>
        private void FrmListChangesView_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Genlib.ShowHelp(this, "A", 4021);
        }
        #endregion
    }
}

/*
 * Packages financial aid for one student record after another. Each student's existing fund rows
 * are summed into running totals, then Pell is tried, then methodologies are tried in priority
 * order until one adds funds, and the domain is saved. Counters held in fields carry amounts
 * between the Pell step, the regular-fund and loan calculations and the final need figures, so
 * InitCounters and CalculateOutsideResources must run before any award step. Methodology, fund and
 * remaining-need tables are loaded once and cached, along with the students each methodology or
 * fund query returns. Unpackaging removes funds, recomputes totals and resets the student's status
 * fields, while rejections are written as rows in the failed-funds table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace DradaVia.ED.Gov.Packaging.ProblemDomain
{
    /// <summary>
    /// Works on one PkgDomain, one student at a time. The per-student counters below are only
    /// meaningful between InitCounters or CalculateOutsideResources and the end of PackageStudent
    /// or UnpackageStudent. Disposing releases the cached methodology DataSet.
    /// </summary>
    internal sealed class PackageAlgorithm : IDisposable
    {
        private PkgDomain domain;

        /// <summary>
        /// Each step sets this to the text of its latest outcome, so after a batch run it describes
        /// the last student processed or why processing stopped. Starts empty.
        /// </summary>
        public string PackagingResultMessge { get; set; } = string.Empty;

        /// <summary>
        /// Running whole-dollar totals for the current student. CalculateOutsideResources seeds the
        /// outside, self-help, gift and VA totals from the student's existing fund rows, and they
        /// grow as funds are added. totalFundsAwarded includes outside resources but not VA
        /// benefits.
        /// </summary>
        private int totalOutsideResources = 0;
        private int totalSubAwardedSoFar = 0;
        private int totalDirectUnsubsizedAwardedSoFar = 0;
        private int totalSelfHelpAwaredSoFar = 0;
        private int totalGiftAidAwardedSoFar = 0;
        private int totalFundsAwarded = 0;
        private int totalVABenefits = 0;
        /// <summary>
        /// Budget minus EFC minus VA, floored at 0, set in AwardNonPell. The S and D loan path
        /// overwrites it with a value that also subtracts outside resources and is not floored, and
        /// that value stays for the remaining funds of the methodology.
        /// </summary>
        private int financialNeed = 0;
        /// <summary>
        /// Null means no Pell for this run. ProcessMethodologies uses a non-null value to mark the
        /// student packaged even when no methodology awards anything.
        /// </summary>
        private int? pellGrantAward = null;
        /// <summary>
        /// Budget minus outside resources and VA, floored at 0. IsFundValid uses it to refuse U and
        /// P funds, and it bounds the NonNeed caps.
        /// </summary>
        private int unsubPlusNeed = 0;
        /// <summary>
        /// Per-methodology caps recomputed by AwardNonPell. The Need pair is bounded by
        /// financialNeed and the NonNeed pair by unsubPlusNeed.
        /// </summary>
        private double maxSelfNeed = 0.0;
        private double maxSelfNonNeed = 0.0;
        private double maxGiftNeed = 0.0;
        private double maxGiftNonNeed = 0.0;
        /// <summary>
        /// Split sets this when a BARRBASED loan is allowed beyond the annual limit, up to twice
        /// it. CalcSubUnsubPlus then posts the amount as two awards and clears the flag.
        /// </summary>
        private bool split = false;
        /// <summary>
        /// Cache built once by LoadMethodologies: the methodology, methodology-fund and
        /// remaining-need tables plus the MethodStudents and FundStudents query caches.
        /// </summary>
        private DataSet methdologies = null;

        public PackageAlgorithm(PkgDomain d)
        {
            this.domain = d;
        }

        #region Package Methods
        /// <summary>
        /// Packages the current student and each following one
        /// </summary>
        public bool Package()
        {
            bool issuccess = false;
            // Setup is checked once before the loop and again for every student, including the
            // first, because the document and SAP checks read the current student's fields. The
            // loop stops at the first student that fails, leaving the domain on that student, and
            // returns false. It returns true only if the last student reached was packaged and
            // MoveNext returned false.
            if (this.ValidateSetup())
            {
                do
                {
                    issuccess = this.ValidateSetup() && this.PackageStudent();
                } while (issuccess && this.domain.MoveNext("tbl_P_Student"));
            }

            return issuccess;
        }

        /// <summary>
        /// Unpackages the current student and each following one
        /// </summary>
        public bool UnPackage()
        {
            bool issuccess = false;
            do
            {
                // Each student is unpackaged and saved on its own. A failed save stops the loop
                // with false, and later students stay untouched.
                issuccess = this.UnpackageStudent(true);
            } while (issuccess && this.domain.MoveNext("tbl_P_Student"));

            return issuccess;
        }

        /// <summary>
        /// Repackages the current student and each following one
        /// </summary>
        public bool RePackage()
        {
            bool issuccess = false;
            do
            {
                // The student is unpackaged and saved before packaging starts, so if packaging
                // then fails, the stored state is the unpackaged one and the loop stops. Unlike
                // Package, ValidateSetup is not called here.
                issuccess = this.UnpackageStudent(true);
                if (issuccess)
                    issuccess = this.PackageStudent();
                if (issuccess)
                {
                    // Replaces the unpackaged message that UnpackageStudent set.
                    PackagingResultMessge = ApplicationObjects.DataDictionary.GetText("P.M.StudentRepackaged");
                }

            } while (issuccess && this.domain.MoveNext("tbl_P_Student"));

            return issuccess;
        }

        private bool PackageStudent()
        {
            bool issaved = false;

            // Order matters. Counters are zeroed so nothing carries over from the previous
            // student, and stale rejections are removed. Only then are totals re-seeded from the
            // student's existing fund rows, which AwardPell and the methodology calculations add
            // to.
            this.InitCounters();
            this.ClearFailedFunds();
            this.CalculateOutsideResources();

            this.AwardPell();
            // ProcessMethodologies returns true on every path, so the result here comes from
            // domain.Save.
            if (this.ProcessMethodologies())
            {
                new DBInterface();
                issaved = domain.Save();
            }
            return issaved;
        }


        /// <summary>
        /// Resets every per-student counter and the Pell marker. The split flag and the methodology
        /// cache are left as they are.
        /// </summary>
        private void InitCounters()
        {
            this.totalOutsideResources = 0;
            this.totalSubAwardedSoFar = 0;
            this.totalDirectUnsubsizedAwardedSoFar = 0;
            this.totalSelfHelpAwaredSoFar = 0;
            this.totalGiftAidAwardedSoFar = 0;
            this.totalFundsAwarded = 0;
            this.financialNeed = 0;
            this.pellGrantAward = null;
            this.totalVABenefits = 0;
            this.unsubPlusNeed = 0;
            this.maxSelfNeed = 0.0;
            this.maxSelfNonNeed = 0.0;
            this.maxGiftNeed = 0.0;
            this.maxGiftNonNeed = 0.0;
        }


        /// <summary>
        /// Records one rejection for the current student. The reason argument is a data-dictionary
        /// key turned into display text, and an empty fund code is stored as "N/A".
        /// </summary>
        private void AddFailedFund(string code, string reason, string methodcode)
        {
            DataTable tbl = domain.GetTable("Tbl_P_StudentFailedFunds");
            DataRow dr = tbl.NewRow();
            dr["SSNORIG"] = domain.GetField<string>("Tbl_P_Student", "SSNORIG");
            dr["NAMEID"] = domain.GetField<string>("Tbl_P_Student", "NAMEID");
            dr["TRANS"] = domain.GetField<string>("Tbl_P_Student", "TRANS");
            // SEQ continues the student's numbering. Compute returns 0 when the student has no
            // rows yet, so the first rejection gets 1, and with existing SEQ values 1 to 3 the
            // next gets 4. Apostrophes in NAMEID are doubled so the filter expression parses.
            dr["SEQ"] = Compute(tbl, "MAX(SEQ)", string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'",
                dr["SSNORIG"], ((string)dr["NAMEID"]).Replace("'", "''"), dr["Trans"])) + 1;
            dr["FundCode"] = string.IsNullOrEmpty(code) ? "N/A" : code;
            dr["RejectReason"] = ApplicationObjects.DataDictionary.GetText(reason);
            dr["MethodCode"] = methodcode;
            tbl.Rows.Add(dr);
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure sets the message and returns false:
        /// no funds, methodologies that cannot be loaded, no methodologies, documents still needed,
        /// then a SAP code whose row has PKGFLAG set. LoadMethodologies sets its own message on
        /// failure. A missing SAP table, an empty SAP code or a SAP code with no matching row all
        /// count as valid.
        /// </summary>
        private bool ValidateSetup()
        {
            bool success = false;

            DataTable tblfund = this.domain.GetTable("Tbl_P_Fund");
            DataTable tblsap = this.domain.GetTable("Tbl_P_SAP");

            if (tblfund == null || tblfund.DefaultView.Count == 0)
            {
                this.PackagingResultMessge = string.Format(ApplicationObjects.DataDictionary.GetText("P.M.UnableToPackage"), ApplicationObjects.DataDictionary.GetText("P.L.NoFundsOrMethodologies"));
                success = false;
            }
            else if (!LoadMethodologies())
            {
                success = false;
            }
            else if (this.methdologies.Tables["tbl_P_Methodology"].DefaultView.Count == 0)
            {
                this.PackagingResultMessge = string.Format(ApplicationObjects.DataDictionary.GetText("P.M.UnableToPackage"), ApplicationObjects.DataDictionary.GetText("P.L.NoFundsOrMethodologies(1)"));
                success = false;
            }
            else if (this.domain.NeedsDocuments())
            {
                this.PackagingResultMessge = string.Format(ApplicationObjects.DataDictionary.GetText("P.M.NeedDocumentsToPackage(2)"));
                success = false;
            }
            else if (!string.IsNullOrEmpty(this.domain.GetField<string>("Tbl_P_Student", "SAP")) && tblsap != null)
            {
                // Rows.Find looks up the SAP table by its primary key, and a DBNull PKGFLAG counts
                // as not set.
                DataRow drsap = tblsap.Rows.Find(this.domain.GetField<string>("Tbl_P_Student", "SAP"));
                if (drsap != null && !DBNull.Value.Equals(drsap["Pkgflag"]) && drsap.Field<bool>("PKGFLAG"))
                {
                    this.PackagingResultMessge = string.Format(ApplicationObjects.DataDictionary.GetText("P.M.NoPackagePerSAP(2)"));
                }
                else
                {
                    success = true;
                }
            }
            else
            {
                success = true;
            }
            return success;
        }
        /// <summary>
        /// Pell is awarded before any methodology. Ineligibility or default status each record a
        /// failed fund and stop. An eligible student gets the first fund whose AidType is F, and
        /// the resulting PELLTOTAL is added to both the overall and gift totals. With no F fund in
        /// the table, nothing is recorded and pellGrantAward keeps whatever
        /// CalculateOutsideResources set.
        /// </summary>
        private void AwardPell()
        {
            if (!this.domain.GetField<bool>("Tbl_P_Student", "Pell_Eligible"))
            {
                this.AddFailedFund("PELL", "P.M.StudentNotPellEligible", "N/A");
                return;
            }

            if (string.Equals(this.domain.GetField<string>("Tbl_P_Student", "DEFAULTSTATUS"), "Y", StringComparison.OrdinalIgnoreCase))
            {
                this.AddFailedFund("Pell", "P.M.StudentInDefault", "N/A");
                return;
            }
            DataTable pfunds = this.domain.GetTable("Tbl_P_Fund");
            DataRow[] rows = pfunds.Select("AidType = 'F'");

            if (rows != null && rows.Length > 0)
            {
                if (this.domain.AddPellFund(rows[0].Field<string>("Code")))
                {
                    // The amount is read back from the student's PELLTOTAL field after
                    // AddPellFund, not from the fund row.
                    this.pellGrantAward = this.domain.GetField<int>("Tbl_P_Student", "PELLTOTAL");
                    this.totalFundsAwarded += this.pellGrantAward.Value;
                    this.totalGiftAidAwardedSoFar += this.pellGrantAward.Value;
                }
                else
                {
                    // When AddPellFund returns false, NoFundsAwarded is logged against the Pell
                    // fund code.
                    this.AddFailedFund(rows[0].Field<string>("Code"), "P.M.NoFundsAwarded", " ");
                }
            }


        }

        /// <summary>
        /// Methodologies are visited in Priority order, set on the DefaultView by
        /// LoadMethodologies. The first one whose funds change the domain's awarded total marks the
        /// student packaged and ends the loop. A methodology that matches but adds nothing records
        /// a failed fund, and the next one is tried.
        /// </summary>
        private bool ProcessMethodologies()
        {
            bool issaved = false;

            new PackagingQuery();
            foreach (DataRowView method in this.methdologies.Tables["Tbl_P_Methodology"].DefaultView)
            {
                // A methodology with a query has its matching students loaded only the first time
                // it is seen. After that its MethodToQuery child rows exist, even if only as a
                // placeholder, so later students reuse the cache. If the query cannot run, the
                // methodology is skipped.
                if (!DBNull.Value.Equals(method["QUERY"]) && method.Row.GetChildRows("MethodToQuery").Length == 0 &&
                    !this.LoadQueryStudents("MethodStudents", new string[] { "Code" }, (string)method["Query"], method.Row))
                {
                    continue;
                }

                // The domain total is sampled before awarding so that any fund AwardNonPell adds,
                // of any size, shows up in the comparison afterwards.
                int awarded = this.domain.TotalFundsAwarded();
                // A methodology applies when it has no query, or when MethodStudents holds the
                // four-part key of its code plus the current student's SSNORIG, NAMEID and TRANS.
                if ((DBNull.Value.Equals(method["Query"]) || this.methdologies.Tables["MethodStudents"].Rows.Find(new object[] {
                    method["Code"],this.domain.GetField<string>("Tbl_P_Student", "SSNORIG"),
                    this.domain.GetField<string>("Tbl_P_Student", "NAMEID"),
                    this.domain.GetField<string>("Tbl_P_Student", "TRANS")}) != null))
                {
                    this.AwardNonPell(method);
                    if (this.domain.TotalFundsAwarded() != awarded)
                    {
                        this.SetStudentPackaged(method);
                        issaved = true;
                        this.PackagingResultMessge = ApplicationObjects.DataDictionary.GetText("P.M.StudentPackaged");
                        break;
                    }
                    else
                    {
                        this.AddFailedFund(string.Empty, "P.M.NoFundsAwarded(1)", (string)method["Code"]);
                    }
                }
            }

            // When no methodology added funds, the student is still marked packaged. If Pell was
            // awarded, METHODCODE is left empty; otherwise PKGSTAT is P and the message says no
            // methodologies matched. Either way this method returns true.
            if (!issaved)
            {
                if (this.pellGrantAward != null)
                {
                    SetStudentPackaged(null);
                    this.PackagingResultMessge = ApplicationObjects.DataDictionary.GetText("P.M.StudentPackaged");
                    issaved = true;
                }
                else
                {
                    this.domain.SetField("Tbl_P_Student", "PKGSTAT", "P");
                    this.domain.SetField("Tbl_P_Student", "PKGRSLT", this.domain.GetTable("Tbl_P_Student").Columns["PKGRSLT"].DefaultValue);
                    this.domain.SetField("Tbl_P_Student", "PACKDATE", Genlib.Now);
                    this.PackagingResultMessge = string.Format(ApplicationObjects.DataDictionary.GetText("P.M.NoMethodologiesMatched(2)"), Environment.NewLine);
                    issaved = true;
                }
            }
            return issaved;
        }



        /// <summary>
        /// Marks the current student packaged. A given methodology row has its Students count
        /// raised by one and its code stored, while null clears METHODCODE.
        /// </summary>
        private void SetStudentPackaged(DataRowView methodology)
        {
            if (methodology != null)
            {
                methodology["Students"] = methodology.Row.Field<int>("Students") + 1;
                domain.SetField("Tbl_P_Student", "METHODCODE", (string)methodology["Code"]);
            }
            else
            {
                domain.SetField("Tbl_P_Student", "METHODCODE", null);
            }

            domain.SetField("Tbl_P_Student", "PKGSTAT", "P");
            domain.SetField("Tbl_P_Student", "PKGRSLT", domain.GetTable("Tbl_P_Student").Columns["PKGRSLT"].DefaultValue);
            domain.SetField("Tbl_P_Student", "PACKDATE", Genlib.Now);
            // RemainNeed is Budget minus EFC minus the awarded, VA and outside totals, and
            // OverAward is true when that figure is negative. Example: Budget 20000, EFC 5000,
            // awarded 8000, VA 0 and outside 1000 give 6000, with OverAward false.
            domain.SetField("Tbl_P_Student", "RemainNeed", domain.GetField<int>("Tbl_P_Student", "Budget") -
                domain.GetField<int>("Tbl_P_Student", "EFC") - this.totalFundsAwarded - this.totalVABenefits - this.totalOutsideResources);
            domain.SetField("tbl_P_Student", "OverAward", domain.GetField<int>("Tbl_P_Student", "Budget") - domain.GetField<int>("Tbl_P_Student", "EFC") - this.totalFundsAwarded - this.totalVABenefits - this.totalOutsideResources < 0);
            // CHANGEDFIELDS is reset to thirty '0' characters.
            domain.SetField("Tbl_P_Student", "CHANGEDFIELDS", new string('0', 30));

        }

        /// <summary>
        /// Recomputes the two need figures and the four caps for this methodology, then runs each
        /// of its fund rows through IsFundValid and the calculation for the fund's type.
        /// </summary>
        private void AwardNonPell(DataRowView methodology)
        {
            // Example: Budget 20000, EFC 6000, VA 0 and outside 2000 give financialNeed 14000 and
            // unsubPlusNeed 18000, since only the second subtracts outside resources.
            this.financialNeed = Math.Max(0, domain.GetField<int>("Tbl_P_Student", "Budget") -
                domain.GetField<int>("Tbl_P_Student", "EFC") - totalVABenefits);
            this.unsubPlusNeed = Math.Max(0, domain.GetField<int>("Tbl_P_Student", "Budget") -
                this.totalOutsideResources - this.totalVABenefits);

            // With USEAMOUNTS, the SELF and GIFT columns are dollar caps limited by need;
            // otherwise they are percentages. For example, SELF 40 with financialNeed 14000 gives
            // maxSelfNeed 5600.0, while a SELF amount of 3000 gives 3000.
            if ((bool)methodology["USEAMOUNTS"])
            {
                this.maxSelfNeed = Math.Min((int)methodology["SELF"], this.financialNeed);
                this.maxSelfNonNeed = Math.Min((int)methodology["SELF"], this.unsubPlusNeed);
                this.maxGiftNeed = Math.Min((int)methodology["GIFT"], this.financialNeed);
                this.maxGiftNonNeed = Math.Min((int)methodology["GIFT"], this.unsubPlusNeed);
            }
            else
            {
                this.maxSelfNeed = this.financialNeed * (methodology.Row.Field<int>("SELF") / 100.0);
                this.maxSelfNonNeed = this.unsubPlusNeed * (methodology.Row.Field<int>("SELF") / 100.0);
                this.maxGiftNeed = this.financialNeed * (methodology.Row.Field<int>("GIFT") / 100.0);
                this.maxGiftNonNeed = this.unsubPlusNeed * (methodology.Row.Field<int>("GIFT") / 100.0);
            }

            foreach (DataRow methodfund in methodology.Row.GetChildRows("MethodToFund"))
            {
                if (IsFundValid(methodfund))
                {
                    DataRow rowfund = domain.GetTable("Tbl_P_Fund").Rows.Find(methodfund["FundCode"]);
                    if (rowfund != null)
                    {
                        // Loan types S, U, P and D go through the loan-limit calculation. Every
                        // other type, including O, goes through CalcRegularFunds.
                        if (rowfund.Field<string>("AidType").InIgnoreCase("S", "U", "P", "D"))
                        {
                            this.CalcSubUnsubPlus(methodfund, rowfund);
                        }
                        else
                        {
                            this.CalcRegularFunds(methodfund, rowfund);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Every failing check records its own failed fund, so one fund can collect several
        /// rejection rows. The limit, default and year checks at the end run only when all earlier
        /// checks passed, and at most one of them records. Returns false early, with no rejection
        /// row, when the fund query cannot run or the fund code is not in Tbl_P_Fund.
        /// </summary>
        private bool IsFundValid(DataRow methodfund)
        {
            bool efcvalid = true;

            // EFC must lie within the inclusive FUNDEFCMIN to FUNDEFCMAX range. With a range of 0
            // to 5000, EFC 5000 passes and 5001 fails.
            if (domain.GetField<int>("Tbl_P_Student", "EFC") < methodfund.Field<int>("FUNDEFCMIN") ||
                domain.GetField<int>("Tbl_P_Student", "EFC") > methodfund.Field<int>("FUNDEFCMAX"))
            {
                this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.BadEFCRange(2)", methodfund.Field<string>("Code"));
                efcvalid = false;
            }

            DataRow fundrow = domain.GetTable("Tbl_P_Fund").Rows.Find(methodfund["FundCode"]);
            // The fund-level query is cached per methodology fund row, keyed by Sequential_Index,
            // the same way methodology queries are cached.
            if (fundrow != null && !DBNull.Value.Equals(fundrow["QUERY"]) && methodfund.GetChildRows("FundToQuery").Length == 0 &&
                !this.LoadQueryStudents("FundStudents", new string[] { "Sequential_Index" }, (string)fundrow["Query"], methodfund))
            {
                return false;
            }

            if (fundrow == null)
            {
                return false;
            }

            if (!DBNull.Value.Equals(fundrow["Query"]) && this.methdologies.Tables["FundStudents"].Rows.Find(new object[] {
                    methodfund["Sequential_Index"],this.domain.GetField<string>("Tbl_P_Student", "SSNORIG"),
                    this.domain.GetField<string>("Tbl_P_Student", "NAMEID"),
                    this.domain.GetField<string>("Tbl_P_Student", "TRANS")}) == null)
            {
                this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.DoesNotMatchCriteria", methodfund.Field<string>("Code"));
                efcvalid = false;
            }


            if (string.Equals(fundrow.Field<string>("AidType"), "P", StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(this.domain.GetField<string>("Tbl_A_Demographic", "DependencyStatus"), "I", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(this.domain.GetField<string>("Tbl_A_Demographic", "DependencyStatus"), "P", StringComparison.OrdinalIgnoreCase))
                {
                    this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.FundNotAvailableForStudent", methodfund.Field<string>("Code"));
                    efcvalid = false;
                }
            }

            // U and P are checked against unsubPlusNeed. Other types are checked against
            // financialNeed, but S, P, U, R and N are exempt from that test.
            if (fundrow.Field<string>("AidType").InIgnoreCase("U", "P") && this.unsubPlusNeed <= 0)
            {
                this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.COAMet", methodfund.Field<string>("Code"));
                efcvalid = false;
            }
            else if (financialNeed <= 0 && !fundrow.Field<string>("AidType").InIgnoreCase("S", "P", "U", "R", "N"))
            {
                this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.NotEnoughNeed", methodfund.Field<string>("Code"));
                efcvalid = false;
            }

            if (efcvalid)
            {
                // The fund limit is checked first, against the count of Tbl_P_StudentFund records
                // the domain reports.
                if (this.domain.GetNumberOfRecords("Tbl_P_StudentFund") >= PackagingConstants.MaximumNumberOfFunds)
                {
                    this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.FundLimit", methodfund.Field<string>("Code"));
                    efcvalid = false;
                }
                else if(string.Equals(this.domain.GetField<string>("Tbl_P_Student", "DEFAULTSTATUS"), "Y", StringComparison.OrdinalIgnoreCase) &&
                    fundrow.Field<string>("AidType").InIgnoreCase("S", "U", "P", "D", "W", "Y", "K", "E"))
                {
                    this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.StudentInDefault", methodfund.Field<string>("Code"));
                    efcvalid = false;
                }
                else if(string.Equals(fundrow.Field<string>("AidType"), "E", StringComparison.OrdinalIgnoreCase))
                {
                    if(this.domain.GetField<int>("Tbl_P_Student","YRCOLL").In(6,7))
                    {
                        this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.FundNotAvailableForStudent(1)", methodfund.Field<string>("Code"));
                        efcvalid = false;
                    }
                }
            }
            return efcvalid;

        }

        /// <summary>
        /// Runs a stored student query and copies its result into one of the cache tables. A null
        /// result returns false so the caller skips. An empty result adds one placeholder row
        /// carrying the parent's key columns, so the parent's relation has a child and the query is
        /// not run again for later students.
        /// </summary>
        private bool LoadQueryStudents(string tablename ,string[] codemember, string queryname, DataRow parent)
        {
            bool success = true;
            DataTable tbl = new PackagingQuery().RunQuery(queryname, QueryBase.RecordType.Student, true);
            if (tbl == null)
            {
                success = false;
            }
            else if (tbl.Rows.Count == 0)
            {
                DataRow dr = methdologies.Tables[tablename].NewRow();
                foreach (string code in codemember)
                {
                    dr[code] = parent[code];
                }
                dr["SSNORIG"] = "000000000";
                dr["NAMEID"] = "  ";
                dr["TRANS"] = "00";
                methdologies.Tables[tablename].Rows.Add(dr);
            }
            else
            {
                // Each key column from the parent is added with the parent's value as its default,
                // so every returned row is stamped with that code or index. Together with SSNORIG,
                // NAMEID and TRANS, which the query result must contain, they form the four-part
                // key that Rows.Find later uses against the cache.
                List<DataColumn> pkeys = new List<DataColumn>();

                foreach (string code in codemember)
                {
                    DataColumn dc = new DataColumn(code, parent.Table.Columns[code].DataType);
                    dc.DefaultValue = parent[code];
                    tbl.Columns.Add(dc);
                    pkeys.Add(dc);
                }
                pkeys.Add(tbl.Columns["SSNORIG"]);
                pkeys.Add(tbl.Columns["NAMEID"]);
                pkeys.Add(tbl.Columns["TRANS"]);

                tbl.PrimaryKey = pkeys.ToArray();
                // Merge with preserveChanges false adds these rows into the shared cache table.
                methdologies.Tables[tablename].Merge(tbl, false);
            }
            return success;
        }

        /// <summary>
        /// Computes the award for a non-loan fund from the methodology cap for its type, minus what
        /// that category already received. The amount is then narrowed by the year limits, fund
        /// balance, FUNDAWARDMAX, remaining need, the remaining-need bracket and the budget before
        /// posting.
        /// </summary>
        private void CalcRegularFunds(DataRow methodfund, DataRow fund)
        {
            double calcaward = 0.0;
            int award = 0;

            // G and E use the need-based gift cap and R the non-need gift cap. N uses the non-need
            // self-help cap, O gets 0, and anything else uses the need-based self-help cap.
            if (fund.Field<string>("AidType").InIgnoreCase("G", "E"))
            {
                calcaward = this.maxGiftNeed - totalGiftAidAwardedSoFar;
            }
            else if (fund.Field<string>("AidType").Equals("R", StringComparison.OrdinalIgnoreCase))
            {
                calcaward = this.maxGiftNonNeed - totalGiftAidAwardedSoFar;
            }
            else if (fund.Field<string>("AidType").Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                calcaward = this.maxSelfNonNeed - totalSelfHelpAwaredSoFar;
            }
            else if(!fund.Field<string>("AidType").Equals("O", StringComparison.OrdinalIgnoreCase))
            {
                calcaward = this.maxSelfNeed - totalSelfHelpAwaredSoFar;
            }

            // Rounded away from zero and floored at 0. For example, maxGiftNeed 4000.5 minus 1500
            // gift so far gives 2500.5, which becomes 2501.
            award = Math.Max(0, (int)Math.Round(calcaward, MidpointRounding.AwayFromZero));


            // E and K use their first-to-fifth-year limits unless YRCOLL is 6 or 7, in which case
            // K uses its sixth-to-seventh limit.
            if (fund.Field<string>("AidType").Equals("E", StringComparison.OrdinalIgnoreCase) && !this.domain.GetField<int>("Tbl_P_Student", "YRCOLL").In(6,7))
            {
                award = Math.Min(award, PackagingConstants.MaxFSEOGAward);
            }
            else if(fund.Field<string>("AidType").Equals("K", StringComparison.OrdinalIgnoreCase)&& !this.domain.GetField<int>("Tbl_P_Student", "YRCOLL").In(6, 7))
            {
                award = Math.Min(award, PackagingConstants.MaxPerkinsAwardFirstToFifthYear);
            }
            else if (fund.Field<string>("AidType").Equals("K", StringComparison.OrdinalIgnoreCase))
            {
                award = Math.Min(award, PackagingConstants.MaxPerkinsAwardSixthToSeventhYear);
            }

            award = Math.Min(award, fund.Field<int>("CurrBalance"));
            award = Math.Min(award, methodfund.Field<int>("FUNDAWARDMAX"));
            int remainingneed =0;

            // N and R measure remaining need against the full Budget, other types against
            // financialNeed. Both subtract everything awarded so far, so the result can go
            // negative and lead to no award.
            if (!fund.Field<string>("AidType").InIgnoreCase("N", "R"))
            {
                remainingneed = this.financialNeed - this.totalFundsAwarded;
            }
            else
            {
                remainingneed = domain.GetField<int>("Tbl_P_Student", "Budget") - this.totalFundsAwarded;
            }

            // A bracket row for this methodology and fund whose MIN to MAX range holds the
            // remaining need caps it at its Award value. When several rows match, the first
            // returned is used.
            DataRow[] remrows = this.methdologies.Tables["tbl_P_Award_RemNeed"].Select(
                string.Format("Code = '{0}' and FundCode = '{1}'and [MIN] <= {2} AND [MAX] >= {3}", methodfund.Field<string>("Code"), fund.Field<string>("Code"), remainingneed, remainingneed)
                );
            if (remrows.Length > 0)
            {
                remainingneed = Math.Min(remrows[0].Field<int>("Award"), remainingneed);
            }
            // Example: maxSelfNeed 5000 less 1000 so far gives 4000, CurrBalance 3000 and
            // FUNDAWARDMAX 2500 cut it to 2500, and a remaining need of 14000 minus 13000 awarded
            // cuts it to 1000.
            award = Math.Min(remainingneed, award);

            // E awards below 100 are dropped to 0.
            if (fund.Field<string>("AidType").Equals("E", StringComparison.OrdinalIgnoreCase) && award < 100)
            {
                award = 0;
            }

            // Total awards may not pass Budget. With Budget 20000 and 19500 already awarded, an
            // award of 1000 becomes 500.
            if (this.totalFundsAwarded + award > domain.GetField<int>("Tbl_P_Student", "Budget"))
            {
                award = Math.Max(0, domain.GetField<int>("Tbl_P_Student", "Budget") - this.totalFundsAwarded);
            }

            if (award > 0)
            {
                if (award >= methodfund.Field<int>("FUNDAWARDMIN"))
                {
                    // AddFund returns the amount actually added, and that amount, not the
                    // calculated one, goes into the totals. R counts as gift aid, while N, O and
                    // every other non-gift type count as self-help.
                    award = this.domain.AddFund(fund.Field<string>("Code"), award, "");
                    if (fund.Field<string>("AidType").InIgnoreCase("G", "E", "R"))
                    {
                        totalGiftAidAwardedSoFar += award;
                    }
                    else
                    {
                        totalSelfHelpAwaredSoFar += award;
                    }
                    totalFundsAwarded += award;
                }
                else
                {
                    // A positive award below FUNDAWARDMIN is rejected rather than raised.
                    this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.BadSchoolRange", methodfund.Field<string>("Code"));
                }
            }
            else
            {
                this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.NoFundsAwarded", methodfund.Field<string>("Code"));
            }

        }

        /// <summary>
        /// Loan calculation for S, D, U and P funds. It starts from the need or budget left and
        /// applies the annual loan limits through Calc_SubStaff or Calc_UssubStaff. It then applies
        /// the fund balance, the methodology's self-help cap and bracket, FUNDAWARDMIN and
        /// FUNDAWARDMAX, and Budget, and posts one award, or two when the split flag is set.
        /// </summary>
        private void CalcSubUnsubPlus(DataRow methodfund, DataRow fund)
        {
            double calcaward = 0.0;
            int award = 0;
            int maxaward = 0;
            int calcawardmax = 0;
            int maxfundmin = 0;

            // S and D recompute financialNeed with outside resources subtracted, replacing the
            // AwardNonPell value for later funds. S adds VA back before subtracting awards.
            // Example: Budget 20000, EFC 5000, outside 1000, VA 500 and 6000 awarded give need
            // 13500 and an S base of 8000.
            if (string.Equals(fund.Field<string>("AidType"), "S", StringComparison.OrdinalIgnoreCase))
            {
                this.financialNeed = domain.GetField<int>("Tbl_P_Student", "Budget") - domain.GetField<int>("Tbl_P_Student", "EFC") - this.totalOutsideResources - this.totalVABenefits;
                calcaward = this.financialNeed + totalVABenefits - this.totalFundsAwarded;
            }
            else if (string.Equals(fund.Field<string>("AidType"), "D", StringComparison.OrdinalIgnoreCase))
            {
                this.financialNeed = domain.GetField<int>("Tbl_P_Student", "Budget") - domain.GetField<int>("Tbl_P_Student", "EFC") - this.totalOutsideResources - this.totalVABenefits;
                calcaward = this.financialNeed - this.totalFundsAwarded;
            }
            else
            {
                calcaward = domain.GetField<int>("Tbl_P_Student", "Budget") - this.totalFundsAwarded;
            }

            // A zero or negative base leaves award at 0.
            if (calcaward > 0)
            {
                award = (int)Math.Round(calcaward, MidpointRounding.AwayFromZero);
            }

            // Nothing is calculated when the fund balance is already below FUNDAWARDMIN.
            if (fund.Field<int>("CurrBalance") >= methodfund.Field<int>("FUNDAWARDMIN"))
            {
                if (string.Equals(fund.Field<string>("AidType"), "S", StringComparison.OrdinalIgnoreCase))
                {
                    award = Calc_SubStaff(award, methodfund, out maxaward);
                }
                else if (calcaward >= methodfund.Field<int>("FUNDAWARDMIN") && fund.Field<string>("AidType").InIgnoreCase("U", "D"))
                {
                    award = Calc_UssubStaff(award, methodfund, fund.Field<string>("AidType"), out maxaward);
                }


                calcawardmax = Math.Min(award, fund.Field<int>("CurrBalance"));

                if (string.Equals(fund.Field<string>("AidType"), "S", StringComparison.OrdinalIgnoreCase))
                {
                    // For S the self-help cap is raised by VA benefits, matching the VA added back
                    // above, and the result is floored at 0. The other types are not floored here,
                    // so a negative value goes on to the FUNDAWARDMIN test below.
                    maxfundmin = (int)Math.Round(this.maxSelfNeed + this.totalVABenefits, MidpointRounding.AwayFromZero) - this.totalSelfHelpAwaredSoFar;
                    DataRow[] remrows = this.methdologies.Tables["tbl_P_Award_RemNeed"].Select(
                        string.Format("Code = '{0}' and FundCode = '{1}' and [MIN] <= {2} AND [MAX] >= {3}", methodfund.Field<string>("Code"), fund.Field<string>("Code"), maxfundmin, maxfundmin)
                        );
                    if (remrows.Length > 0)
                    {
                        maxfundmin = Math.Min(remrows[0].Field<int>("Award"), maxfundmin);
                    }
                    calcawardmax = Math.Max(0, Math.Min(Math.Min(calcawardmax, maxfundmin), award));

                }
                else if (string.Equals(fund.Field<string>("AidType"), "U", StringComparison.OrdinalIgnoreCase))
                {
                    maxfundmin = (int)Math.Round(this.maxSelfNonNeed, MidpointRounding.AwayFromZero) - this.totalSelfHelpAwaredSoFar;
                    DataRow[] remrows = this.methdologies.Tables["tbl_P_Award_RemNeed"].Select(
                        string.Format("Code = '{0}' and Fundcode = '{1}' and [MIN] <= {2} AND [MAX] >= {3}", methodfund.Field<string>("Code"), fund.Field<string>("Code"), maxfundmin, maxfundmin)
                        );
                    if (remrows.Length > 0)
                    {
                        maxfundmin = Math.Min(remrows[0].Field<int>("Award"), maxfundmin);
                    }
                    calcawardmax = Math.Min(maxfundmin, calcawardmax);
                    calcawardmax = Math.Min(award, calcawardmax);
                }
                else if (string.Equals(fund.Field<string>("AidType"), "D", StringComparison.OrdinalIgnoreCase))
                {
                    maxfundmin = (int)Math.Round(this.maxSelfNeed, MidpointRounding.AwayFromZero) - this.totalSelfHelpAwaredSoFar;
                    DataRow[] remrows = this.methdologies.Tables["tbl_P_Award_RemNeed"].Select(
                        string.Format("Code = '{0}' and FundCode = '{1}' and [MIN] <= {2} AND [MAX] >= {3}", methodfund.Field<string>("Code"), fund.Field<string>("Code"), maxfundmin, maxfundmin)
                        );
                    if (remrows.Length > 0)
                    {
                        maxfundmin = Math.Min(remrows[0].Field<int>("Award"), maxfundmin);
                    }
                    calcawardmax = Math.Min(maxfundmin, calcawardmax);
                    calcawardmax = Math.Min(award, calcawardmax);

                }
                else if (string.Equals(fund.Field<string>("AidType"), "P", StringComparison.OrdinalIgnoreCase))
                {
                    maxfundmin = (int)Math.Round(this.maxSelfNonNeed, MidpointRounding.AwayFromZero) - this.totalSelfHelpAwaredSoFar;
                    DataRow[] remrows = this.methdologies.Tables["tbl_P_Award_RemNeed"].Select(
                        string.Format("Code = '{0}' and FundCode = '{1}' and [MIN] <= {2} AND [MAX] >= {3}", methodfund.Field<string>("Code"), fund.Field<string>("Code"), maxfundmin, maxfundmin)
                        );
                    if (remrows.Length > 0)
                    {
                        maxfundmin = Math.Min(remrows[0].Field<int>("Award"), maxfundmin);
                    }
                    calcawardmax = Math.Min(maxfundmin, calcawardmax);
                    // P is capped by FUNDAWARDMAX here, while the other types are capped by the
                    // award from the limit step.
                    calcawardmax = Math.Min(methodfund.Field<int>("FUNDAWARDMAX"), calcawardmax);
                }
                award = calcawardmax;
                if (award >= methodfund.Field<int>("FUNDAWARDMIN") && award <= methodfund.Field<int>("FUNDAWARDMAX"))
                {
                    calcawardmax = totalFundsAwarded + award;
                    if (calcawardmax > domain.GetField<int>("Tbl_P_Student", "Budget"))
                    {
                        // An award that would push the total past Budget is cut to what is left.
                        // With Budget 20000 and 18000 awarded, 3000 becomes 2000, and with 20000
                        // or more already awarded it becomes 0. The cut amount must still be
                        // within FUNDAWARDMIN to FUNDAWARDMAX.
                        calcawardmax = totalFundsAwarded - domain.GetField<int>("Tbl_P_Student", "Budget");
                        if (calcawardmax < 0)
                        {
                            calcawardmax = -calcawardmax;
                        }
                        else
                        {
                            calcawardmax = 0;
                        }
                        award = calcawardmax;
                        if (award < methodfund.Field<int>("FUNDAWARDMIN") || award > methodfund.Field<int>("FUNDAWARDMAX"))
                        {
                            // A cut award outside the range is logged here and logged again as no
                            // funds awarded by the branch below, since award is then 0.
                            this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.BadSchoolRange", methodfund.Field<string>("Code"));
                            award = 0;
                        }
                    }

                    if (award > 0)
                    {
                        int award2 = 0;
                        // In split mode the first award is the annual limit and the excess goes
                        // into a second award of the same fund. For example, award 6000 with
                        // maxaward 3500 posts 3500 and then 2500. The excess is taken from the
                        // calculated amount, before AddFund runs.
                        if (split)
                        {
                            award2 = award - maxaward;
                            award = domain.AddFund(fund.Field<string>("Code"), Math.Min(award, maxaward), "");
                        }
                        else
                        {
                            // Without a split, S and U are held to the annual limit from the limit
                            // step; D and P are not capped by it here.
                            if (fund.Field<string>("AidType").InIgnoreCase("S", "U"))
                            {
                                award = Math.Min(award, maxaward);
                            }
                            if (award > 0)
                            {
                                award = domain.AddFund(fund.Field<string>("Code"), award, "");
                                // A non-positive amount from AddFund is logged as the fund not
                                // matching criteria.
                                if (award <= 0)
                                {
                                    this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.DoesNotMatchCriteria", methodfund.Field<string>("Code"));
                                    award = 0;
                                }
                            }
                        }

                        // The sub and direct-unsub totals feed the combined limits in
                        // Calc_UssubStaff, and every loan award also counts as self-help.
                        if (string.Equals(fund.Field<string>("AidType"), "S", StringComparison.OrdinalIgnoreCase))
                        {
                            this.totalSubAwardedSoFar += award;
                        }
                        else if (string.Equals(fund.Field<string>("AidType"), "D", StringComparison.OrdinalIgnoreCase))
                        {
                            this.totalDirectUnsubsizedAwardedSoFar += award;
                        }
                        this.totalFundsAwarded += award;
                        this.totalSelfHelpAwaredSoFar += award;

                        if (split)
                        {
                            if (award2 > 0)
                            {
                                award2 = domain.AddFund(fund.Field<string>("Code"), award2, "");
                            }

                            if (string.Equals(fund.Field<string>("AidType"), "S", StringComparison.OrdinalIgnoreCase))
                            {
                                this.totalSubAwardedSoFar += award2;
                            }
                            this.totalFundsAwarded += award2;
                            this.totalSelfHelpAwaredSoFar += award2;
                            // The flag is cleared only here, after the second award is posted.
                            this.split = false;
                        }

                    }
                    else
                    {
                        this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.NoFundsAwarded", methodfund.Field<string>("Code"));
                        award = 0;
                    }
                }
                else
                {
                    this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.BadSchoolRange", methodfund.Field<string>("Code"));
                    award = 0;
                }
            }
            else
            {
                this.AddFailedFund(methodfund.Field<string>("FUNDCODE"), "P.M.BadSchoolRange", methodfund.Field<string>("Code"));
                return;
            }
        }

        /// <summary>
        /// Computes the annual limit for S by YRCOLL. maxaward is that year's LoanAmountMax
        /// constant minus the sub already awarded, and Split applies it to the requested award.
        /// With a year limit of 3500 and 1000 already awarded, maxaward is 2500. YRCOLL outside 0
        /// to 7 gives 0 for both.
        /// </summary>
        private int Calc_SubStaff(int currentaward, DataRow methodfund, out int maxaward)
        {
            int calcawardmax = 0;
            maxaward = 0;
            int remainingaward = 0;

            switch (domain.GetField<int>("Tbl_P_Student", "YRCOLL"))
            {
                case 0:
                case 1:
                    remainingaward = PackagingConstants.LoanAmountMaxFirstYear - totalSubAwardedSoFar;
                    calcawardmax = Split(domain.GetField<bool>("tbl_P_Student", "BARRBASED"), remainingaward,currentaward,methodfund.Field<int>("FUNDAWARDMAX")); 
                    maxaward =  (PackagingConstants.LoanAmountMaxFirstYear - totalSubAwardedSoFar);
                    break;

                case 2:
                    remainingaward = PackagingConstants.LoanAmountMaxSecondYear - totalSubAwardedSoFar;
                    calcawardmax = Split(domain.GetField<bool>("tbl_P_Student", "BARRBASED"), remainingaward, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward =(PackagingConstants.LoanAmountMaxSecondYear - totalSubAwardedSoFar);
                    break;

                case 3:
                case 4:
                case 5:
                    remainingaward = PackagingConstants.LoanAmountMaxThridToFifthYear - totalSubAwardedSoFar;
                    calcawardmax = Split(domain.GetField<bool>("tbl_P_Student", "BARRBASED"), remainingaward, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward= (PackagingConstants.LoanAmountMaxThridToFifthYear - totalSubAwardedSoFar);
                    break;

                case 6:
                case 7:
                    remainingaward = PackagingConstants.LoanAmountMaxSixToSeventhYear - totalSubAwardedSoFar;
                    calcawardmax = Split(domain.GetField<bool>("tbl_P_Student", "BARRBASED"), remainingaward, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward = PackagingConstants.LoanAmountMaxSixToSeventhYear - totalSubAwardedSoFar;
                    break;

                default:
                    calcawardmax = 0;
                    break;
            }
            return calcawardmax;

        }

        private int Calc_UssubStaff(int currentaward, DataRow methodfund, String aidtype, out int maxaward)
        {
            maxaward = 0;
            int calcawardmax = 0;
            int barr = domain.GetField<bool>("Tbl_P_Student", "BARRBASED") ? 2 : 1;

            int firstYearUnsub = PackagingConstants.LoanAmountMaxFirstYear * barr + PackagingConstants.ECASLAAdjustment;
            int secondYearUnsub = PackagingConstants.LoanAmountMaxSecondYear * barr + PackagingConstants.ECASLAAdjustment;
            int thirdtofifthYearUnsub = PackagingConstants.LoanAmountMaxThridToFifthYear * barr + PackagingConstants.ECASLAAdjustment;
            int sixthtoseventhunsub = PackagingConstants.LoanAmountMaxSixToSeventhYear * barr;

            switch (domain.GetField<int>("Tbl_P_Student", "YRCOLL"))
            {
                case 0:
                case 1:
                    calcawardmax = firstYearUnsub - this.totalSubAwardedSoFar - this.totalDirectUnsubsizedAwardedSoFar;
                    if(domain.GetField<string>("Tbl_A_Demographic", "DependencyStatus").InIgnoreCase("I","P"))
                    {
                        calcawardmax += PackagingConstants.IndependentLoanAdjFirstToSecondYear;
                    }
                    calcawardmax = Math.Max(0, calcawardmax);

                    currentaward = Split(this.domain.GetField<bool>("Tbl_P_Student", "BARRBASED"), calcawardmax, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward = calcawardmax;
                    break;

                case 2:
                    calcawardmax = secondYearUnsub - this.totalSubAwardedSoFar - this.totalDirectUnsubsizedAwardedSoFar;
                    if (domain.GetField<string>("Tbl_A_Demographic", "DependencyStatus").InIgnoreCase("I", "P"))
                    {
                        calcawardmax += PackagingConstants.IndependentLoanAdjFirstToSecondYear;
                    }
                    calcawardmax = Math.Max(0, calcawardmax);

                    currentaward = Split(this.domain.GetField<bool>("Tbl_P_Student", "BARRBASED"), calcawardmax, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward = calcawardmax;
                    break;

                case 3:
                case 4:
                case 5:
                    calcawardmax = thirdtofifthYearUnsub - this.totalSubAwardedSoFar - this.totalDirectUnsubsizedAwardedSoFar;
                    if (domain.GetField<string>("Tbl_A_Demographic", "DependencyStatus").InIgnoreCase("I", "P"))
                    {
                        calcawardmax += PackagingConstants.IndependentLoanAdjThridToSixthYear;
                    }
                    calcawardmax = Math.Max(0, calcawardmax);

                    currentaward = Split(this.domain.GetField<bool>("Tbl_P_Student", "BARRBASED"), calcawardmax, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward = calcawardmax;
                    break;

                case 6:
                case 7:
                    calcawardmax = Math.Max(0, (sixthtoseventhunsub - this.totalSubAwardedSoFar - this.totalDirectUnsubsizedAwardedSoFar) + 12000);
                    currentaward = Split(this.domain.GetField<bool>("Tbl_P_Student", "BARRBASED"), calcawardmax, currentaward, methodfund.Field<int>("FUNDAWARDMAX"));
                    maxaward = calcawardmax;
                    break;
            }

            // Clipped to maxaward after Split, which can return up to twice that amount for
            // BARRBASED students.
            currentaward = Math.Min(currentaward, maxaward);

            // A second cap is the budget left after VA, loans and gift aid, and D also subtracts
            // EFC. Example: Budget 20000, VA 0, sub 3500, direct unsub 0 and gift 6000 give 10500
            // for U, or 6500 for D with EFC 4000.
            calcawardmax = domain.GetField<int>("Tbl_P_Student", "Budget") - this.totalVABenefits
                - this.totalSubAwardedSoFar - this.totalDirectUnsubsizedAwardedSoFar - this.totalGiftAidAwardedSoFar;

            if (string.Equals(aidtype, "D", StringComparison.OrdinalIgnoreCase))
            {
                calcawardmax -= domain.GetField<int>("tbl_P_Student", "EFC");
            }

            return Math.Min(currentaward, calcawardmax);
        }

        /// <summary>
        /// Caps the request at fundmax first. BARRBASED students whose domain holds fewer than 17
        /// student fund records may go up to twice maxaward, which sets split when the amount
        /// exceeds maxaward; everyone else is held to maxaward. Example: maxaward 3500, request
        /// 9000 and fundmax 8000 give 7000 with split set, or 3500 otherwise.
        /// </summary>
        private int Split(bool barrbased, int maxaward, int currentaward, int fundmax)
        {
            if(fundmax < currentaward)
            {
                currentaward = fundmax;
            }
            if (barrbased && domain.GetNumberOfRecords("Tbl_P_StudentFund") < 17)
            {
                if (currentaward > maxaward * 2)
                {
                    currentaward = maxaward * 2;
                }
                if (fundmax < currentaward)
                {
                    currentaward = maxaward;
                }

                if (currentaward > maxaward)
                {
                    this.split = true;
                }
            }
            else if (currentaward > maxaward)
            {
                currentaward = maxaward;
            }
            return currentaward;
        }

        /// <summary>
        /// Wraps DataTable.Compute for integer aggregates. An aggregate over no matching rows
        /// yields DBNull, which is returned as 0.
        /// </summary>
        private int Compute(DataTable tbl, string expression, string filter)
        {
            int returnvalue = 0;
            object obj = tbl.Compute(expression, filter);
            if (!DBNull.Value.Equals(obj))
            {
                returnvalue = Convert.ToInt32(obj);
            }
            return returnvalue;
        }

        #endregion Package Methods

        #region UnPackaging
        /// <summary>
        /// Funds are removed first, so the totals CalculateOutsideResources rebuilds reflect only
        /// the fund rows left, and ResetStudent uses those totals for REMAINNEED. With
        /// saveonsuccess false, nothing is saved and the result is true.
        /// </summary>
        private bool UnpackageStudent(bool saveonsuccess)
        {
            bool issaved = false;

            this.domain.RemoveFunds();
            this.CalculateOutsideResources();
            this.ResetStudent();
            this.ClearFailedFunds();

            new DBInterface();
            if (saveonsuccess)
            {
                if (domain.Save())
                {
                    PackagingResultMessge = ApplicationObjects.DataDictionary.GetText("P.M.StudentUnpackaged");
                    issaved = true;
                }
            }
            else
            {
                issaved = true;
            }
            return issaved;
        }

        /// <summary>
        /// Puts the student back to unpackaged. UNMETAMOUNT is Budget minus EFC, and REMAINNEED
        /// subtracts the current totals from it, so Budget 20000 and EFC 5000 with no funds left
        /// give 15000 for both.
        /// </summary>
        private void ResetStudent()
        {
            // Loads the methodology cache if it has not been loaded yet.
            if (this.methdologies == null)
            {
                LoadMethodologies();
            }
            domain.SetField("Tbl_P_Student", "PKGSTAT", "U");
            domain.SetField("Tbl_P_Student", "PACKDATE", null);
            domain.SetField("Tbl_P_Student", "METHODCODE", null);
            domain.SetField("Tbl_P_Student", "AWARDLTR", false);
            domain.SetField("Tbl_P_Student", "AWARDLTRDATE", null);
            domain.SetField("Tbl_P_Student", "PELLTOTAL", 0);
            domain.SetField("Tbl_P_Student", "NEXTBATCH", false);
            domain.SetField("Tbl_P_Student", "UNMETAMOUNT", domain.GetField<int>("Tbl_P_student", "Budget") - domain.GetField<int>("Tbl_P_Student", "EFC"));
            domain.SetField("Tbl_P_Student", "REMAINNEED", domain.GetField<int>("Tbl_P_Student", "UNMETAMOUNT") - this.totalOutsideResources - this.totalVABenefits
                - this.totalFundsAwarded);
            domain.SetField("Tbl_P_Student", "PKGRSLT", domain.GetTable("Tbl_P_Student").Columns["PKGRSLT"].DefaultValue);
            domain.SetField("Tbl_P_Student", "CHANGEDFIELDS", new string('0', 30));
        }

        /// <summary>
        /// Sums REV over the current student's fund rows by AidType group: O as outside resources;
        /// W, L, S, P, U, N, K, Y and D as self-help; G, E, F, R and T as gift; and V as VA
        /// benefits. Pell is summed again into pellGrantAward when the domain reports it awarded.
        /// When the table is missing, the counters are left unchanged.
        /// </summary>
        private void CalculateOutsideResources()
        {
            DataTable funds = domain.GetTable("tbl_P_StudentFund");
            if (funds != null)
            {
                // Apostrophes in NAMEID are doubled so the DataTable filter expression parses.
                string filter = string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'", domain.GetField<string>("Tbl_P_Student", "SSNORIG"),
                    domain.GetField<string>("Tbl_P_Student", "NAMEID").Replace("'", "''"),
                    domain.GetField<string>("Tbl_P_Student", "TRANS"));

                totalOutsideResources = this.Compute(funds, "SUM(REV)", string.Format("({0}) AND AidType = 'O'", filter));
                totalSelfHelpAwaredSoFar = this.Compute(funds, "SUM(REV)", string.Format("({0}) AND AidType in ('W','L','S','P','U','N','K','Y','D')", filter));
                totalGiftAidAwardedSoFar = this.Compute(funds, "SUM(REV)", string.Format("({0}) AND AidType in ('G','E','F','R','T')", filter));
                totalVABenefits = this.Compute(funds, "SUM(REV)", string.Format("({0}) AND AidType = 'V'", filter));
                // VA benefits are kept separate and left out of totalFundsAwarded.
                totalFundsAwarded = totalSelfHelpAwaredSoFar + totalGiftAidAwardedSoFar + totalOutsideResources;

                if (this.domain.IsPellAwarded())
                {
                    this.pellGrantAward = this.Compute(funds, "SUM(REV)", string.Format("({0}) AND AidType = 'F'", filter));
                }
            }
        }

        /// <summary>
        /// Deletes the current student's failed-fund rows through the default view, then restores
        /// the view's previous RowFilter so other filtering of that view is unchanged.
        /// </summary>
        private void ClearFailedFunds()
        {
            DataTable failed = domain.GetTable("Tbl_P_StudentFailedFunds");
            string savefilter = failed.DefaultView.RowFilter;
            failed.DefaultView.RowFilter = string.Format("SSNORIG = '{0}' AND NAMEID = '{1}' AND TRANS = '{2}'", domain.GetField<string>("Tbl_P_Student", "SSNORIG"),
                domain.GetField<string>("Tbl_P_Student", "NAMEID").Replace("'", "''"),
                domain.GetField<string>("Tbl_P_Student", "TRANS"));

            // A deleted row drops out of the view, so row 0 is deleted repeatedly until the view
            // is empty.
            while (failed.DefaultView.Count > 0)
            {
                failed.DefaultView[0].Delete();
            }

            failed.DefaultView.RowFilter = savefilter;

        }
        #endregion Unpackage 


        #region PackagingMethodology
        /// <summary>
        /// Builds the methodology cache on the first call and returns true on later calls without
        /// reloading. On error the exception is logged, its message becomes the result message, and
        /// false is returned.
        /// </summary>
        private bool LoadMethodologies()
        {
            bool isloaded = false;
            if (this.methdologies == null)
            {
                try
                {
                    using (IDbConnection cn = ApplicationObjects.SchoolDatabase.CreateConnection())
                    {
                        cn.Open();
                        DBInterface dba = new DBInterface();

                        methdologies = new DataSet();
                        methdologies.Tables.Add(dba.LoadMethdologies(cn));
                        // Sorting this view by Priority sets the order in which
                        // ProcessMethodologies tries methodologies.
                        methdologies.Tables["tbl_P_Methodology"].DefaultView.Sort = "Priority";

                        //Set Table Column Attribute
                        foreach (DataColumn dc in methdologies.Tables["tbl_P_Methodology"].Columns)
                        {
                            dc.SetInsertUpdateValue(false, true);
                        }
                        // Students, the column SetStudentPackaged increments, gets a different
                        // flag pair from the other columns.
                        methdologies.Tables["tbl_P_Methodology"].Columns["Students"].SetInsertUpdateValue(false, false);

                        methdologies.Tables.Add(dba.LoadMethdologyFunds(cn));
                        methdologies.Tables["tbl_P_MethodologyFunds"].DefaultView.Sort = "Sequence";
                        methdologies.Tables.Add(dba.LoadMethdologyRemainingNeed(cn));

                        // Caches which students each methodology query returned. Its key of Code
                        // plus SSNORIG, NAMEID and TRANS is what ProcessMethodologies looks up
                        // with Rows.Find.
                        DataTable tbl = new DataTable("MethodStudents");
                        tbl.Columns.Add(new DataColumn("Code", typeof(string)));
                        tbl.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
                        tbl.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
                        tbl.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
                        tbl.PrimaryKey = new DataColumn[] { tbl.Columns["Code"], tbl.Columns["SSNORIG"], tbl.Columns["NAMEID"],
                        tbl.Columns["TRANS"]};
                        methdologies.Tables.Add(tbl);

                        // Does the same for fund queries, keyed by the methodology fund row's
                        // Sequential_Index.
                        tbl = new DataTable("FundStudents");
                        tbl.Columns.Add(new DataColumn("Sequential_Index", typeof(int)));
                        tbl.Columns.Add("SSNORIG", typeof(string)).MaxLength = 9;
                        tbl.Columns.Add("NAMEID", typeof(string)).MaxLength = 2;
                        tbl.Columns.Add("TRANS", typeof(string)).MaxLength = 2;
                        tbl.PrimaryKey = new DataColumn[] { tbl.Columns["Sequential_Index"], tbl.Columns["SSNORIG"], tbl.Columns["NAMEID"],
                        tbl.Columns["TRANS"]};
                        methdologies.Tables.Add(tbl);

                        // These relations let GetChildRows find a methodology's funds and tell
                        // whether a methodology or fund query is already cached. Some table names
                        // here differ from the loaded ones only by case, which DataSet lookup
                        // accepts when just one table matches.
                        methdologies.Relations.Add(new DataRelation("MethodToFund", methdologies.Tables["Tbl_P_Methodology"].Columns["Code"],
                            methdologies.Tables["tbl_P_MethodologyFunds"].Columns["Code"]));
                        methdologies.Relations.Add(new DataRelation("MethodToQuery", methdologies.Tables["Tbl_P_Methodology"].Columns["Code"],
                            methdologies.Tables["MethodStudents"].Columns["Code"]));
                        methdologies.Relations.Add(new DataRelation("FundToQuery", methdologies.Tables["tbl_P_MethodologyFunds"].Columns["Sequential_Index"],
                            methdologies.Tables["FundStudents"].Columns["Sequential_Index"]));

                    }
                    isloaded = true;
                }
                catch (Exception error)
                {
                    ApplicationObjects.Logger.LogException(error, false);
                    isloaded = false;
                    PackagingResultMessge = error.Message;
                }
            }
            else
            {
                isloaded = true;
            }

            return isloaded;
        }
        #endregion PackagingMethodology

        #region IDisposable Support
        /// <summary>
        /// Set on the first Dispose so later calls do nothing.
        /// </summary>
        private bool disposedValue = false; // To detect redundant calls

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (methdologies != null)
                    {
                        methdologies.Dispose();
                        methdologies = null;
                    }
                }

                disposedValue = true;
            }
        }
        /// <summary>
        /// Releases the cached methodology DataSet. The class has no finalizer, so this runs only
        /// when called.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion IDisposable Support
    }
}

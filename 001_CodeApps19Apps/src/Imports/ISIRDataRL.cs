/*
 * Describes one fixed-length ISIR line for the FileHelpers engine, holds extra facts about the
 * student that other code assigns, and writes that record's lines of the import edit report. The
 * engine fills the visible fields strictly in declaration order, each taking the width its
 * FieldFixedLength gives. Dates and most numbers pass through DataDictionaryImportFieldConverter;
 * the rest stay raw text. FieldHidden members take no part in parsing and are filled by other code
 * through the public properties. GetReportData reads HasFlags and, from the base class,
 * FieldErrors, Status and RecordError, so its output reflects whatever outcome has been recorded
 * on the object when it is called.
 */
using System;
using System.Collections.Generic;
using FileHelpers;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Data record of an ISIR file (2,476 characters). Each field names through DatabaseField the columns it is written to:
    /// tbl_A_Demographic (by the field's own name), tbl_E_Student, tbl_E_Parent, tbl_E_EntryISIR, tbl_E_Demo_History, tbl_E_ISIR
    /// and tbl_E_NSLDS; the school codes go to tbl_E_Vendor and the NSLDS details to tbl_E_NSLDSPell, tbl_E_NSLDSLoan and
    /// tbl_E_NSLDSTEACH. Text fields keep their blanks (the domain worker trims them); numbers and dates are checked
    /// against the data dictionary, a field that fails rejects the record.
    /// </summary>
    [FixedLengthRecord]
    class ISIRDataRL : AppsRecordLayoutBase
    {
        /// <summary>
        /// Day the transaction was entered: the day of the import
        /// </summary>
        [FieldHidden]
        [DatabaseField("tbl_E_EntryISIR", "ENTRYDATE")]
        public DateTime? ENTRYDATE = DateTime.Today;

        /// <summary>
        /// A new transaction is not yet pulled into packaging
        /// </summary>
        [FieldHidden]
        [DatabaseField("tbl_E_ISIR", "PACKAGEPULLED")]
        public bool PACKAGEPULLED = false;

        /// <summary>
        /// Backing store for DemoExists. Nothing in this class assigns it, so it stays false until
        /// other code sets the property.
        /// </summary>
        [FieldHidden]
        private bool demoExists;

        /// <summary>
        /// Backing store for NewVendorOnly; false until assigned from outside.
        /// </summary>
        [FieldHidden]
        private bool newVendorOnly;

        /// <summary>
        /// Backing store for NSLDSTrans; null until assigned. It is separate from the NSLDSTRANNUM
        /// field parsed from the line, so assigning it never changes what the line supplied.
        /// </summary>
        [FieldHidden]
        private string nsldsTrans;

        /// <summary>
        /// Read by GetReportData when the record's status is Imported. If it is null or empty,
        /// nothing is added to the accepted line; any other text is appended after two spaces.
        /// </summary>
        [FieldHidden]
        private string hasFlags;

        /// <summary>
        /// This and the hidden strings down to permanentPhone hold the student's values on file.
        /// They are kept apart from the parsed NAMEL to PPHONE fields, so setting them never
        /// overwrites what the line supplied. All of them stay null until assigned.
        /// </summary>
        [FieldHidden]
        private string lastName;

        [FieldHidden]
        private string firstName;

        [FieldHidden]
        private string middleInitial;

        /// <summary>
        /// Counterpart on file of the 35-character PADDRESS parsed from the line.
        /// </summary>
        [FieldHidden]
        private string permanentAddress;

        [FieldHidden]
        private string permanentCity;

        [FieldHidden]
        private string permanentState;

        /// <summary>
        /// Counterpart on file of the five-character PZIP.
        /// </summary>
        [FieldHidden]
        private string permanentZip;

        [FieldHidden]
        private string permanentPhone;

        /// <summary>
        /// Counterpart on file, set from outside. Parsing fills only SSNORIG and SSNCURR, never
        /// this field.
        /// </summary>
        [FieldHidden]
        private string currentSSN;

        /// <summary>
        /// A non-nullable DateTime, unlike the parsed DOB. Until assigned it reads as
        /// DateTime.MinValue rather than null, so a test for a missing birth date on file has to
        /// compare against that value.
        /// </summary>
        [FieldHidden]
        private DateTime dateOfBirth;

        /// <summary>
        /// Counterpart on file of the 20-character LICNUM.
        /// </summary>
        [FieldHidden]
        private string licenseNumber;

        [FieldHidden]
        private string licenseState;

        /// <summary>
        /// Counterpart on file of the one-character CITIZEN field.
        /// </summary>
        [FieldHidden]
        private string citizenshipStatus;

        [FieldHidden]
        private string alienRegistrationNumber;

        /// <summary>
        /// Counterpart on file of DEPENDENCYSTATUS, which the line sends to the demographic and
        /// history tables.
        /// </summary>
        [FieldHidden]
        private string dependencyStatus;

        /// <summary>
        /// Starts as an empty string rather than null, so string calls on CurrentActiveTransaction
        /// work before anything is assigned. The setter has no check, so an assigned null replaces
        /// this default.
        /// </summary>
        [FieldHidden]
        private string currentActiveTransaction = string.Empty;

        /// <summary>
        /// Nullable, so "no EFC assigned" (null) stays distinct from an EFC of zero.
        /// </summary>
        [FieldHidden]
        private int? currentEFC;

        /// <summary>
        /// Like currentActiveTransaction, starts empty rather than null, and the setter accepts
        /// null.
        /// </summary>
        [FieldHidden]
        private string currentNSLDSMatchFlag = string.Empty;


        /// <summary>
        /// True if the student is already in the demographic table
        /// </summary>
        public bool DemoExists
        {
            get { return demoExists; }
            set { demoExists = value; }
        }

        /// <summary>
        /// True if the transaction is on file and only the school code is new
        /// </summary>
        public bool NewVendorOnly
        {
            get { return newVendorOnly; }
            set { newVendorOnly = value; }
        }

        /// <summary>
        /// Transaction of the NSLDS data on file for the student, if any
        /// </summary>
        public string NSLDSTrans
        {
            get { return nsldsTrans; }
            set { nsldsTrans = value; }
        }

        /// <summary>
        /// Packaging, Direct Loan, Pell and TEACH records the student has (e.g. PKG/DL)
        /// </summary>
        public string HasFlags
        {
            get { return hasFlags; }
            set { hasFlags = value; }
        }

        /// <summary>
        /// Last name in the demographic table
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }

        /// <summary>
        /// First name in the demographic table
        /// </summary>
        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        /// <summary>
        /// Middle initial in the demographic table
        /// </summary>
        public string MiddleInitial
        {
            get { return middleInitial; }
            set { middleInitial = value; }
        }

        /// <summary>
        /// Permanent address in the demographic table
        /// </summary>
        public string PermanentAddress
        {
            get { return permanentAddress; }
            set { permanentAddress = value; }
        }

        /// <summary>
        /// Permanent city in the demographic table
        /// </summary>
        public string PermanentCity
        {
            get { return permanentCity; }
            set { permanentCity = value; }
        }

        /// <summary>
        /// Permanent state in the demographic table
        /// </summary>
        public string PermanentState
        {
            get { return permanentState; }
            set { permanentState = value; }
        }

        /// <summary>
        /// Permanent zip code in the demographic table
        /// </summary>
        public string PermanentZip
        {
            get { return permanentZip; }
            set { permanentZip = value; }
        }

        /// <summary>
        /// Permanent phone in the demographic table
        /// </summary>
        public string PermanentPhone
        {
            get { return permanentPhone; }
            set { permanentPhone = value; }
        }

        /// <summary>
        /// Current SSN in the demographic table
        /// </summary>
        public string CurrentSSN
        {
            get { return currentSSN; }
            set { currentSSN = value; }
        }

        /// <summary>
        /// Date of birth in the demographic table
        /// </summary>
        public DateTime DateOfBirth
        {
            // Returns DateTime.MinValue if nothing has been assigned, because the backing field
            // cannot hold null.
            get { return dateOfBirth; }
            set { dateOfBirth = value; }
        }

        /// <summary>
        /// Driver's license number in the demographic table
        /// </summary>
        public string LicenseNumber
        {
            get { return licenseNumber; }
            set { licenseNumber = value; }
        }

        /// <summary>
        /// Driver's license state in the demographic table
        /// </summary>
        public string LicenseState
        {
            get { return licenseState; }
            set { licenseState = value; }
        }

        /// <summary>
        /// Citizenship status in the demographic table
        /// </summary>
        public string CitizenshipStatus
        {
            get { return citizenshipStatus; }
            set { citizenshipStatus = value; }
        }

        /// <summary>
        /// Alien registration number in the demographic table
        /// </summary>
        public string AlienRegistrationNumber
        {
            get { return alienRegistrationNumber; }
            set { alienRegistrationNumber = value; }
        }

        /// <summary>
        /// Dependency status in the demographic table
        /// </summary>
        public string DependencyStatus
        {
            get { return dependencyStatus; }
            set { dependencyStatus = value; }
        }

        /// <summary>
        /// Active transaction in the demographic table
        /// </summary>
        public string CurrentActiveTransaction
        {
            // Plain pass-through with no trimming. Values compared with the untrimmed fixed-width
            // fields keep whatever blanks the caller stored.
            get { return currentActiveTransaction; }
            set { currentActiveTransaction = value; }
        }

        /// <summary>
        /// EFC of the active transaction
        /// </summary>
        public int? CurrentEFC
        {
            get { return currentEFC; }
            set { currentEFC = value; }
        }

        /// <summary>
        /// NSLDS match flag of the active transaction
        /// </summary>
        public string CurrentNSLDSMatchFlag
        {
            get { return currentNSLDSMatchFlag; }
            set { currentNSLDSMatchFlag = value; }
        }

        // Identification of the record

        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.BATCHYEAR")]
        public int? BATCHYEAR;

        /// <summary>
        /// Takes nine characters right after the one-character BATCHYEAR, which places it at
        /// positions 2 to 10 of the line, counting from 1. It is written under the same column name
        /// to all six tables listed.
        /// </summary>
        [FieldFixedLength(9)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.SSNORIG", true)]
        [DatabaseField("tbl_A_Demographic", "SSNORIG")]
        [DatabaseField("tbl_E_Student", "SSNORIG")]
        [DatabaseField("tbl_E_Parent", "SSNORIG")]
        [DatabaseField("tbl_E_EntryISIR", "SSNORIG")]
        [DatabaseField("tbl_E_Demo_History", "SSNORIG")]
        [DatabaseField("tbl_E_ISIR", "SSNORIG")]
        public string SSNORIG;

        /// <summary>
        /// Positions 11 to 12. It goes to the same six tables as SSNORIG. Like SSNORIG and TRANS,
        /// it passes true as the converter's extra argument, which no other field in the record
        /// does.
        /// </summary>
        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.NAMEID", true)]
        [DatabaseField("tbl_A_Demographic", "NAMEID")]
        [DatabaseField("tbl_E_Student", "NAMEID")]
        [DatabaseField("tbl_E_Parent", "NAMEID")]
        [DatabaseField("tbl_E_EntryISIR", "NAMEID")]
        [DatabaseField("tbl_E_Demo_History", "NAMEID")]
        [DatabaseField("tbl_E_ISIR", "NAMEID")]
        public string NAMEID;

        /// <summary>
        /// Positions 13 to 14. It reaches every table SSNORIG reaches except tbl_A_Demographic, so
        /// the demographic row gets no transaction number from this field.
        /// </summary>
        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.TRANS", true)]
        [DatabaseField("tbl_E_Student", "TRANS")]
        [DatabaseField("tbl_E_Parent", "TRANS")]
        [DatabaseField("tbl_E_EntryISIR", "TRANS")]
        [DatabaseField("tbl_E_Demo_History", "TRANS")]
        [DatabaseField("tbl_E_ISIR", "TRANS")]
        public string TRANS;

        // Student identification

        [FieldFixedLength(16)]
        [DatabaseField("tbl_A_Demographic", "NAMEL")]
        [DatabaseField("tbl_E_Demo_History", "NAMEL")]
        public string NAMEL;

        /// <summary>
        /// Positions 31 to 42, after the 16-character NAMEL at 15 to 30. It has no converter and is
        /// stored untrimmed. GetReportData trims it, together with NAMEM and NAMEL, before
        /// formatting the name.
        /// </summary>
        [FieldFixedLength(12)]
        [DatabaseField("tbl_A_Demographic", "NAMEF")]
        [DatabaseField("tbl_E_Demo_History", "NAMEF")]
        public string NAMEF;

        /// <summary>
        /// One character at position 43. GetReportData passes it through Trim, so a blank initial
        /// reaches FormatName as an empty string.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_A_Demographic", "NAMEM")]
        [DatabaseField("tbl_E_Demo_History", "NAMEM")]
        public string NAMEM;

        /// <summary>
        /// Positions 44 to 78. Like the other address fields, it goes to both the demographic and
        /// the history table unconverted.
        /// </summary>
        [FieldFixedLength(35)]
        [DatabaseField("tbl_A_Demographic", "PADDRESS")]
        [DatabaseField("tbl_E_Demo_History", "PADDRESS")]
        public string PADDRESS;

        [FieldFixedLength(16)]
        [DatabaseField("tbl_A_Demographic", "PCITY")]
        [DatabaseField("tbl_E_Demo_History", "PCITY")]
        public string PCITY;

        [FieldFixedLength(2)]
        [DatabaseField("tbl_A_Demographic", "PSTATE")]
        [DatabaseField("tbl_E_Demo_History", "PSTATE")]
        public string PSTATE;

        /// <summary>
        /// Five characters at positions 97 to 101, kept as text, so leading zeros survive.
        /// </summary>
        [FieldFixedLength(5)]
        [DatabaseField("tbl_A_Demographic", "PZIP")]
        [DatabaseField("tbl_E_Demo_History", "PZIP")]
        public string PZIP;

        /// <summary>
        /// A second nine-character SSN at positions 102 to 110. It is written only to SSNCURR
        /// columns and never to the SSNORIG columns the record is identified by.
        /// </summary>
        [FieldFixedLength(9)]
        [DatabaseField("tbl_A_Demographic", "SSNCURR")]
        [DatabaseField("tbl_E_Demo_History", "SSNCURR")]
        public string SSNCURR;

        /// <summary>
        /// Eight characters at positions 111 to 118, read with the pattern yyyyMMdd. The converter
        /// checks the text through the named data dictionary entry, and the resulting date goes to
        /// both the demographic and history tables.
        /// </summary>
        [FieldFixedLength(8)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.DOB", false, "yyyyMMdd", "", false)]
        [DatabaseField("tbl_A_Demographic", "DOB")]
        [DatabaseField("tbl_E_Demo_History", "DOB")]
        public DateTime? DOB;

        /// <summary>
        /// Ten characters kept as text, so any formatting of the phone number happens elsewhere.
        /// </summary>
        [FieldFixedLength(10)]
        [DatabaseField("tbl_A_Demographic", "PPHONE")]
        [DatabaseField("tbl_E_Demo_History", "PPHONE")]
        public string PPHONE;

        [FieldFixedLength(20)]
        [DatabaseField("tbl_A_Demographic", "LICNUM")]
        [DatabaseField("tbl_E_Demo_History", "LICNUM")]
        public string LICNUM;

        [FieldFixedLength(2)]
        [DatabaseField("tbl_A_Demographic", "LICSTATE")]
        [DatabaseField("tbl_E_Demo_History", "LICSTATE")]
        public string LICSTATE;

        /// <summary>
        /// Fifty characters at positions 151 to 200. Unlike its neighbours, it has no
        /// tbl_E_Demo_History column, so history rows do not receive the e-mail.
        /// </summary>
        [FieldFixedLength(50)]
        [DatabaseField("tbl_A_Demographic", "EMAIL")]
        public string EMAIL;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_A_Demographic", "CITIZEN")]
        [DatabaseField("tbl_E_Demo_History", "CITIZEN")]
        public string CITIZEN;

        /// <summary>
        /// Nine characters at positions 202 to 210, written to demographic and history tables as
        /// raw text.
        /// </summary>
        [FieldFixedLength(9)]
        [DatabaseField("tbl_A_Demographic", "ARN")]
        [DatabaseField("tbl_E_Demo_History", "ARN")]
        public string ARN;

        /// <summary>
        /// One of the fields that fill tbl_E_Student only. The record mixes tables freely, so the
        /// table a field goes to says nothing about its position on the line.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "MARITAL")]
        public string MARITAL;

        /// <summary>
        /// Six characters kept as a string, unlike STATELEGALDATE, so no date check is made and an
        /// odd value cannot reject the record.
        /// </summary>
        [FieldFixedLength(6)]
        [DatabaseField("tbl_E_Student", "MARITALDATE")]
        public string MARITALDATE;

        [FieldFixedLength(2)]
        [DatabaseField("tbl_A_Demographic", "STATELEGAL")]
        [DatabaseField("tbl_E_Demo_History", "STATELEGAL")]
        public string STATELEGAL;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDRESPRIOR")]
        public string STUDRESPRIOR;

        /// <summary>
        /// Six characters parsed with the pattern yyyyMM. Its dictionary key begins with B. where
        /// the others here begin with A. The column is STATELEGALDATE in the demographic table but
        /// STATEDATE in the history table.
        /// </summary>
        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "B.F.STATELEGALDATE", false, "yyyyMM", "", false)]
        [DatabaseField("tbl_A_Demographic", "STATELEGALDATE")]
        [DatabaseField("tbl_E_Demo_History", "STATEDATE")]
        public DateTime? STATELEGALDATE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "MALE")]
        public string MALE;

        /// <summary>
        /// Written to tbl_E_EntryISIR, not to tbl_E_Student like the surrounding one-character
        /// student answers.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "SELSERVREG")]
        public string SELSERVREG;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "DRUGOFFENSE")]
        public string DRUGOFFENSE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "FATHEDLEVEL")]
        public string FATHEDLEVEL;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "MOTHEDLEVEL")]
        public string MOTHEDLEVEL;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "GRADFLAG")]
        public string GRADFLAG;

        /// <summary>
        /// The HSNAME to HSCODE group goes to tbl_E_ISIR. The widths are 50, 28, 2 and 12, so the
        /// group spans 92 characters of the line.
        /// </summary>
        [FieldFixedLength(50)]
        [DatabaseField("tbl_E_ISIR", "HSNAME")]
        public string HSNAME;

        [FieldFixedLength(28)]
        [DatabaseField("tbl_E_ISIR", "HSCITY")]
        public string HSCITY;

        [FieldFixedLength(2)]
        [DatabaseField("tbl_E_ISIR", "HSSTATE")]
        public string HSSTATE;

        /// <summary>
        /// Twelve characters kept as text; the code is not validated here.
        /// </summary>
        [FieldFixedLength(12)]
        [DatabaseField("tbl_E_ISIR", "HSCODE")]
        public string HSCODE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "DEGREE")]
        public string DEGREE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "YRCOLL")]
        public string YRCOLL;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "PROGDEGREE")]
        public string PROGDEGREE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDWORKLOAN")]
        public string STUDWORKLOAN;

        // Student finances

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDTAXSTATUS")]
        public string STUDTAXSTATUS;

        /// <summary>
        /// Each one-character tax answer is stored as text without conversion, so any character in
        /// the file is accepted.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDTAXFIG")]
        public string STUDTAXFIG;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDTAXRETFILINGSTAT")]
        public string STUDTAXRETFILINGSTAT;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUD1040")]
        public string STUD1040;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDDISLOCATED")]
        public string STUDDISLOCATED;

        /// <summary>
        /// First of the converted student amounts, each with its own data dictionary entry. The
        /// width limits the text the converter sees: seven characters here, six for STUDFIT and two
        /// for STUDEXEMP.
        /// </summary>
        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDAGI")]
        [DatabaseField("tbl_E_Student", "STUDAGI")]
        public int? STUDAGI;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDFIT")]
        [DatabaseField("tbl_E_Student", "STUDFIT")]
        public int? STUDFIT;

        /// <summary>
        /// Only two characters wide, the narrowest amount in the student block.
        /// </summary>
        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDEXEMP")]
        [DatabaseField("tbl_E_Student", "STUDEXEMP")]
        public int? STUDEXEMP;

        /// <summary>
        /// Seven characters. Together with SPINCOME it sits where the parent block has FATHINCOME
        /// and MOTHINCOME.
        /// </summary>
        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDINCOME")]
        [DatabaseField("tbl_E_Student", "STUDINCOME")]
        public int? STUDINCOME;

        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.SPINCOME")]
        [DatabaseField("tbl_E_Student", "SPINCOME")]
        public int? SPINCOME;

        /// <summary>
        /// STUDCASH, STUDINVNET and STUDBUSNET are six characters each. A seventh character would
        /// shift every later field.
        /// </summary>
        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDCASH")]
        [DatabaseField("tbl_E_Student", "STUDCASH")]
        public int? STUDCASH;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDINVNET")]
        [DatabaseField("tbl_E_Student", "STUDINVNET")]
        public int? STUDINVNET;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDBUSNET")]
        [DatabaseField("tbl_E_Student", "STUDBUSNET")]
        public int? STUDBUSNET;

        /// <summary>
        /// Start of a run of five-character converted amounts that continues to STUDMONEYREC. Each
        /// one adds exactly five characters to the offset of everything after it.
        /// </summary>
        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.SWORKSHEETA")]
        [DatabaseField("tbl_E_Student", "SWORKSHEETA")]
        public int? SWORKSHEETA;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDEDCREDITS")]
        [DatabaseField("tbl_E_Student", "STUDEDCREDITS")]
        public int? STUDEDCREDITS;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDCHILDPAID")]
        [DatabaseField("tbl_E_Student", "STUDCHILDPAID")]
        public int? STUDCHILDPAID;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDNEEDEMPLOY")]
        [DatabaseField("tbl_E_Student", "STUDNEEDEMPLOY")]
        public int? STUDNEEDEMPLOY;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDAID")]
        [DatabaseField("tbl_E_Student", "STUDAID")]
        public int? STUDAID;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDCOMBAT")]
        [DatabaseField("tbl_E_Student", "STUDCOMBAT")]
        public int? STUDCOMBAT;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDCOOP")]
        [DatabaseField("tbl_E_Student", "STUDCOOP")]
        public int? STUDCOOP;

        /// <summary>
        /// Same five-character width as SWORKSHEETA. The two are separate fields, each with its own
        /// dictionary entry.
        /// </summary>
        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.SWORKSHEETB")]
        [DatabaseField("tbl_E_Student", "SWORKSHEETB")]
        public int? SWORKSHEETB;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDPENSION")]
        [DatabaseField("tbl_E_Student", "STUDPENSION")]
        public int? STUDPENSION;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDIRAPAY")]
        [DatabaseField("tbl_E_Student", "STUDIRAPAY")]
        public int? STUDIRAPAY;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDCHILDREC")]
        [DatabaseField("tbl_E_Student", "STUDCHILDREC")]
        public int? STUDCHILDREC;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDINTINCOME")]
        [DatabaseField("tbl_E_Student", "STUDINTINCOME")]
        public int? STUDINTINCOME;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDIRADIST")]
        [DatabaseField("tbl_E_Student", "STUDIRADIST")]
        public int? STUDIRADIST;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDUTPENSION")]
        [DatabaseField("tbl_E_Student", "STUDUTPENSION")]
        public int? STUDUTPENSION;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDMCALLOW")]
        [DatabaseField("tbl_E_Student", "STUDMCALLOW")]
        public int? STUDMCALLOW;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDVETBENEFITS")]
        [DatabaseField("tbl_E_Student", "STUDVETBENEFITS")]
        public int? STUDVETBENEFITS;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDUNTAX")]
        [DatabaseField("tbl_E_Student", "STUDUNTAX")]
        public int? STUDUNTAX;

        /// <summary>
        /// Last student amount. The parent block has no counterpart to it, so the two blocks are
        /// not the same length.
        /// </summary>
        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDMONEYREC")]
        [DatabaseField("tbl_E_Student", "STUDMONEYREC")]
        public int? STUDMONEYREC;

        // Student dependency status

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "DOBPRIOR")]
        public string DOBPRIOR;

        /// <summary>
        /// The dependency answers from here to STUDHLRISK are single characters stored as text in
        /// tbl_E_Student, with no conversion.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "ISMARRIED")]
        public string ISMARRIED;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STATGRAD")]
        public string STATGRAD;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "ACTIVEDUTY")]
        public string ACTIVEDUTY;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "VETERAN")]
        public string VETERAN;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "CHILDREN")]
        public string CHILDREN;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "LEGDEP")]
        public string LEGDEP;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "ORPHAN")]
        public string ORPHAN;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDEMANMINOR")]
        public string STUDEMANMINOR;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDLEGALGRD")]
        public string STUDLEGALGRD;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDHLYOUTH")]
        public string STUDHLYOUTH;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDHLYOUTHHUD")]
        public string STUDHLYOUTHHUD;

        /// <summary>
        /// Last one-character dependency answer; the parent block follows directly.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDHLRISK")]
        public string STUDHLRISK;

        // Parents

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARMARITAL")]
        public string PARMARITAL;

        /// <summary>
        /// Six characters stored as text. Like PARSTDATE, it is not parsed, unlike the student's
        /// STATELEGALDATE.
        /// </summary>
        [FieldFixedLength(6)]
        [DatabaseField("tbl_E_Parent", "PARMARITALDATE")]
        public string PARMARITALDATE;

        /// <summary>
        /// Nine characters of raw text in tbl_E_Parent. It is not one of the identifying SSN fields
        /// and goes through no converter.
        /// </summary>
        [FieldFixedLength(9)]
        [DatabaseField("tbl_E_Parent", "FATHERSSN")]
        public string FATHERSSN;

        [FieldFixedLength(16)]
        [DatabaseField("tbl_E_Parent", "FATHERLASTNAME")]
        public string FATHERLASTNAME;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "FATHERFIRSTINITIAL")]
        public string FATHERFIRSTINITIAL;

        /// <summary>
        /// Eight characters kept as a string, unlike the student's DOB. It is therefore not checked
        /// as a date, and a malformed value cannot reject the record.
        /// </summary>
        [FieldFixedLength(8)]
        [DatabaseField("tbl_E_Parent", "FATHERDOB")]
        public string FATHERDOB;

        [FieldFixedLength(9)]
        [DatabaseField("tbl_E_Parent", "MOTHERSSN")]
        public string MOTHERSSN;

        [FieldFixedLength(16)]
        [DatabaseField("tbl_E_Parent", "MOTHERLASTNAME")]
        public string MOTHERLASTNAME;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "MOTHERFIRSTINITIAL")]
        public string MOTHERFIRSTINITIAL;

        /// <summary>
        /// Same treatment as FATHERDOB: raw eight-character text, no date check.
        /// </summary>
        [FieldFixedLength(8)]
        [DatabaseField("tbl_E_Parent", "MOTHERDOB")]
        public string MOTHERDOB;

        /// <summary>
        /// The C# name differs from the column because the class already has an EMAIL field for the
        /// student. The tbl_E_Parent column is therefore named explicitly as EMAIL here.
        /// </summary>
        [FieldFixedLength(50)]
        [DatabaseField("tbl_E_Parent", "EMAIL")]
        public string PAREMAIL;

        [FieldFixedLength(2)]
        [DatabaseField("tbl_E_Parent", "PARSTLEGAL")]
        public string PARSTLEGAL;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARRESPRIOR")]
        public string PARRESPRIOR;

        /// <summary>
        /// Six characters kept as text, while the matching student date is parsed.
        /// </summary>
        [FieldFixedLength(6)]
        [DatabaseField("tbl_E_Parent", "PARSTDATE")]
        public string PARSTDATE;

        /// <summary>
        /// Two characters converted to int? through the dictionary, like STUDHOUSE later.
        /// </summary>
        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARHOUSE")]
        [DatabaseField("tbl_E_Parent", "PARHOUSE")]
        public int? PARHOUSE;

        /// <summary>
        /// Converted to int?, while the one-character STUDPOSTHIGH is kept as a string. The same
        /// width is handled in two different ways.
        /// </summary>
        [FieldFixedLength(1)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARPOSTHIGH")]
        [DatabaseField("tbl_E_Parent", "PARPOSTHIGH")]
        public int? PARPOSTHIGH;

        /// <summary>
        /// The PARSSI to PARWIC benefit answers are single characters stored as text in
        /// tbl_E_Parent.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARSSI")]
        public string PARSSI;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARFOODSTAMP")]
        public string PARFOODSTAMP;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARLUNCH")]
        public string PARLUNCH;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARTANF")]
        public string PARTANF;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARWIC")]
        public string PARWIC;

        /// <summary>
        /// Parent tax answers mirror the student ones (STUDTAXSTATUS onward) in order and width.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARTAXSTATUS")]
        public string PARTAXSTATUS;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARTAXFIG")]
        public string PARTAXFIG;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARTAXRETFILINGSTAT")]
        public string PARTAXRETFILINGSTAT;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PAR1040")]
        public string PAR1040;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARDISLOCATED")]
        public string PARDISLOCATED;

        /// <summary>
        /// Parent amounts follow the student block's widths and order (7, 6, 2, 7, 7, then three of
        /// 6, then fives). FATHINCOME and MOTHINCOME take the places of STUDINCOME and SPINCOME.
        /// </summary>
        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARAGI")]
        [DatabaseField("tbl_E_Parent", "PARAGI")]
        public int? PARAGI;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARFIT")]
        [DatabaseField("tbl_E_Parent", "PARFIT")]
        public int? PARFIT;

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PAREXEMP")]
        [DatabaseField("tbl_E_Parent", "PAREXEMP")]
        public int? PAREXEMP;

        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.FATHINCOME")]
        [DatabaseField("tbl_E_Parent", "FATHINCOME")]
        public int? FATHINCOME;

        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.MOTHINCOME")]
        [DatabaseField("tbl_E_Parent", "MOTHINCOME")]
        public int? MOTHINCOME;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARCASH")]
        [DatabaseField("tbl_E_Parent", "PARCASH")]
        public int? PARCASH;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARINVNET")]
        [DatabaseField("tbl_E_Parent", "PARINVNET")]
        public int? PARINVNET;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARBUSNET")]
        [DatabaseField("tbl_E_Parent", "PARBUSNET")]
        public int? PARBUSNET;

        /// <summary>
        /// Start of the parent's five-character converted amounts, which run to PARUNTAX.
        /// </summary>
        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PWORKSHEETA")]
        [DatabaseField("tbl_E_Parent", "PWORKSHEETA")]
        public int? PWORKSHEETA;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PAREDCREDITS")]
        [DatabaseField("tbl_E_Parent", "PAREDCREDITS")]
        public int? PAREDCREDITS;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARCHILDPAID")]
        [DatabaseField("tbl_E_Parent", "PARCHILDPAID")]
        public int? PARCHILDPAID;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARNEEDEMPLOY")]
        [DatabaseField("tbl_E_Parent", "PARNEEDEMPLOY")]
        public int? PARNEEDEMPLOY;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARAID")]
        [DatabaseField("tbl_E_Parent", "PARAID")]
        public int? PARAID;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARCOMBAT")]
        [DatabaseField("tbl_E_Parent", "PARCOMBAT")]
        public int? PARCOMBAT;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARCOOP")]
        [DatabaseField("tbl_E_Parent", "PARCOOP")]
        public int? PARCOOP;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PWORKSHEETB")]
        [DatabaseField("tbl_E_Parent", "PWORKSHEETB")]
        public int? PWORKSHEETB;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARPENSION")]
        [DatabaseField("tbl_E_Parent", "PARPENSION")]
        public int? PARPENSION;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARIRAPAY")]
        [DatabaseField("tbl_E_Parent", "PARIRAPAY")]
        public int? PARIRAPAY;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARCHILDREC")]
        [DatabaseField("tbl_E_Parent", "PARCHILDREC")]
        public int? PARCHILDREC;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARINTINCOME")]
        [DatabaseField("tbl_E_Parent", "PARINTINCOME")]
        public int? PARINTINCOME;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARIRADIST")]
        [DatabaseField("tbl_E_Parent", "PARIRADIST")]
        public int? PARIRADIST;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARUTPENSION")]
        [DatabaseField("tbl_E_Parent", "PARUTPENSION")]
        public int? PARUTPENSION;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARMCALLOW")]
        [DatabaseField("tbl_E_Parent", "PARMCALLOW")]
        public int? PARMCALLOW;

        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARVETBENEFITS")]
        [DatabaseField("tbl_E_Parent", "PARVETBENEFITS")]
        public int? PARVETBENEFITS;

        /// <summary>
        /// Last parent amount. The student household block follows, so the parent block has one
        /// five-character field fewer than the student amounts.
        /// </summary>
        [FieldFixedLength(5)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PARUNTAX")]
        [DatabaseField("tbl_E_Parent", "PARUNTAX")]
        public int? PARUNTAX;

        // Student household

        [FieldFixedLength(2)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.STUDHOUSE")]
        [DatabaseField("tbl_E_Student", "STUDHOUSE")]
        public int? STUDHOUSE;

        /// <summary>
        /// Kept as text, unlike PARPOSTHIGH, so a non-digit here cannot reject the record.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDPOSTHIGH")]
        public string STUDPOSTHIGH;

        /// <summary>
        /// STUDSSI to STUDWIC are single-character text flags for tbl_E_Student.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDSSI")]
        public string STUDSSI;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDFOODSTAMP")]
        public string STUDFOODSTAMP;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDLUNCH")]
        public string STUDLUNCH;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDTANF")]
        public string STUDTANF;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDWIC")]
        public string STUDWIC;

        // Schools: the first federal school code and housing plan, then the nine others

        [FieldFixedLength(6)]
        [FieldTrim(TrimMode.Both)]
        public string VENDOR;

        /// <summary>
        /// Read from the line, but it carries no DatabaseField, so this record's attributes map it
        /// to no column. Together with the trimmed six-character VENDOR, it makes seven characters.
        /// </summary>
        [FieldFixedLength(1)]
        public string HOUSINGCODE;

        /// <summary>
        /// FieldArrayLength fixes nine entries, and SubRecordConverter turns the text into
        /// VendorDataRecordLayout objects. The width of seven matches VENDOR plus HOUSINGCODE (6 +
        /// 1). With VENDOR, the record carries ten school codes. The array itself has no
        /// DatabaseField.
        /// </summary>
        [FieldFixedLength(7)]
        [FieldArrayLength(9)]
        [FieldConverter(typeof(SubRecordConverter<VendorDataRecordLayout>))]
        public VendorDataRecordLayout[] VENDORS;

        // Signatures

        [FieldFixedLength(8)]
        [DatabaseField("tbl_E_Student", "DATESIGNED")]
        public string DATESIGNED;

        /// <summary>
        /// Goes to tbl_E_ISIR, while the other signature fields go to tbl_E_Student.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "SIGNEDBY")]
        public string SIGNEDBY;

        /// <summary>
        /// PREPSSN and PREPEIN are nine-character text fields with no converter, so they are not
        /// validated here.
        /// </summary>
        [FieldFixedLength(9)]
        [DatabaseField("tbl_E_Student", "PREPSSN")]
        public string PREPSSN;

        [FieldFixedLength(9)]
        [DatabaseField("tbl_E_Student", "PREPEIN")]
        public string PREPEIN;

        /// <summary>
        /// One character of text; it is the last signature field before the processing dates.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "PREPSIGN")]
        public string PREPSIGN;

        // Processing

        [FieldFixedLength(8)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.RECEIPTDATE", false, "yyyyMMdd", "", false)]
        [DatabaseField("tbl_E_Student", "RECEIPTDATE")]
        public DateTime? RECEIPTDATE;

        /// <summary>
        /// Same yyyyMMdd parsing as RECEIPTDATE, but it is stored in tbl_E_ISIR rather than
        /// tbl_E_Student.
        /// </summary>
        [FieldFixedLength(8)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.PROCDATE", false, "yyyyMMdd", "", false)]
        [DatabaseField("tbl_E_ISIR", "PROCDATE")]
        public DateTime? PROCDATE;

        /// <summary>
        /// Written to tbl_E_EntryISIR as one character of text.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "DEPOVER")]
        public string DEPOVER;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "EFCCALCREQ")]
        public string EFCCALCREQ;

        /// <summary>
        /// The two threshold flags split by table: the parent one goes to tbl_E_Parent and the
        /// student one to tbl_E_Student.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Parent", "PARTHRESHOLD")]
        public string PARTHRESHOLD;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_Student", "STUDTHRESHOLD")]
        public string STUDTHRESHOLD;

        /// <summary>
        /// Start of eighteen one-character flags, twelve named REJ and six named ASM, each in its
        /// own tbl_E_EntryISIR column. Adding or removing one shifts every later field by one
        /// character.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJA")]
        public string STG0REJA;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJB")]
        public string STG0REJB;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJC")]
        public string STG0REJC;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJG")]
        public string STG0REJG;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJJ")]
        public string STG0REJJ;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJK")]
        public string STG0REJK;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJN")]
        public string STG0REJN;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJW")]
        public string STG0REJW;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJ3")]
        public string STG0REJ3;

        /// <summary>
        /// Multi-digit suffixes such as 12, 20 and 21 still take one character each on the line.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJ12")]
        public string STG0REJ12;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJ20")]
        public string STG0REJ20;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0REJ21")]
        public string STG0REJ21;

        /// <summary>
        /// The six ASM flags follow the last REJ flag with no gap.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0ASM1")]
        public string STG0ASM1;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0ASM2")]
        public string STG0ASM2;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0ASM3")]
        public string STG0ASM3;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0ASM4")]
        public string STG0ASM4;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0ASM5")]
        public string STG0ASM5;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_EntryISIR", "STG0ASM6")]
        public string STG0ASM6;

        // Results of the need analysis

        [FieldFixedLength(1)]
        [DatabaseField("tbl_A_Demographic", "DEPENDENCYSTATUS")]
        [DatabaseField("tbl_E_Demo_History", "MODEL")]
        public string DEPENDENCYSTATUS;

        /// <summary>
        /// Six characters converted to int?. A blank or refused value is handled by the converter,
        /// not by this class.
        /// </summary>
        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFC")]
        [DatabaseField("tbl_E_ISIR", "EFC")]
        public int? EFC;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.SECEFC")]
        [DatabaseField("tbl_E_ISIR", "SECEFC")]
        public int? SECEFC;

        /// <summary>
        /// Seven characters wide, one more than EFC and SECEFC, so its offset depends on both
        /// preceding widths.
        /// </summary>
        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFC_FTI")]
        [DatabaseField("tbl_E_ISIR", "EFC_FTI")]
        public int? EFC_FTI;

        [FieldFixedLength(7)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFC_PC")]
        [DatabaseField("tbl_E_ISIR", "EFC_PC")]
        public int? EFC_PC;

        /// <summary>
        /// AUTO0EFC to SARCFLAG are single-character text columns in tbl_E_ISIR.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "AUTO0EFC")]
        public string AUTO0EFC;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "FORMULATYPEP")]
        public string FORMULATYPEP;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "PELLFLAG")]
        public string PELLFLAG;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "VERIFFLAG")]
        public string VERIFFLAG;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "SARCFLAG")]
        public string SARCFLAG;

        /// <summary>
        /// Twenty-eight characters stored as one string; individual codes inside it are not split
        /// here.
        /// </summary>
        [FieldFixedLength(28)]
        [DatabaseField("tbl_E_ISIR", "REJECTS")]
        public string REJECTS;

        /// <summary>
        /// Sixty characters stored as one string in tbl_E_ISIR.
        /// </summary>
        [FieldFixedLength(60)]
        [DatabaseField("tbl_E_ISIR", "COMMENTS")]
        public string COMMENTS;

        /// <summary>
        /// Start of a run of six-character converted amounts, each with its own dictionary entry.
        /// The run ends at EFCPRIM12, just before the assumed values.
        /// </summary>
        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM01")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM01")]
        public int? EFCPRIM01;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM02")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM02")]
        public int? EFCPRIM02;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM03")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM03")]
        public int? EFCPRIM03;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM04")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM04")]
        public int? EFCPRIM04;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM05")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM05")]
        public int? EFCPRIM05;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM06")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM06")]
        public int? EFCPRIM06;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM07")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM07")]
        public int? EFCPRIM07;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM08")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM08")]
        public int? EFCPRIM08;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM10")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM10")]
        public int? EFCPRIM10;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM11")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM11")]
        public int? EFCPRIM11;

        [FieldFixedLength(6)]
        [FieldConverter(typeof(DataDictionaryImportFieldConverter), "A.F.EFCPRIM12")]
        [DatabaseField("tbl_E_ISIR", "EFCPRIM12")]
        public int? EFCPRIM12;

        // Values the need analysis assumed

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "AMARITAL")]
        public string AMARITAL;

        /// <summary>
        /// The assumed values are kept as raw text even where the matching input field is
        /// converted.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "ACITIZEN")]
        public string ACITIZEN;

        /// <summary>
        /// Seven characters with no converter, unlike STUDAGI. Whatever the line holds lands in the
        /// column as is and cannot reject the record.
        /// </summary>
        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "ASTUDAGI")]
        public string ASTUDAGI;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "ASTUDFIT")]
        public string ASTUDFIT;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "ASTUDINCOME")]
        public string ASTUDINCOME;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "ASPINCOME")]
        public string ASPINCOME;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "ASTUDWORKA")]
        public string ASTUDWORKA;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "ADOBPRIOR")]
        public string ADOBPRIOR;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "AISMARRIED")]
        public string AISMARRIED;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "ACHILDREN")]
        public string ACHILDREN;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "ALEGDEP")]
        public string ALEGDEP;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "APARMAR")]
        public string APARMAR;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "AFATHERSSN")]
        public string AFATHERSSN;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "AMOTHERSSN")]
        public string AMOTHERSSN;

        /// <summary>
        /// Two-character text, while the input PARHOUSE of the same width is converted to int?.
        /// </summary>
        [FieldFixedLength(2)]
        [DatabaseField("tbl_E_ISIR", "APARHOUSE")]
        public string APARHOUSE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "APARPOSTHIGH")]
        public string APARPOSTHIGH;

        /// <summary>
        /// APARAGI through APARWORKA are seven-character text fields with no number check.
        /// </summary>
        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "APARAGI")]
        public string APARAGI;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "APARFIT")]
        public string APARFIT;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "AFATHINCOME")]
        public string AFATHINCOME;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "AMOTHINCOME")]
        public string AMOTHINCOME;

        [FieldFixedLength(7)]
        [DatabaseField("tbl_E_ISIR", "APARWORKA")]
        public string APARWORKA;

        [FieldFixedLength(2)]
        [DatabaseField("tbl_E_ISIR", "ASTUDHOUSE")]
        public string ASTUDHOUSE;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "ASTUDPOSTHIGH")]
        public string ASTUDPOSTHIGH;

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "APARTHRESHOLD")]
        public string APARTHRESHOLD;

        /// <summary>
        /// Last assumed value; the 165-character flag strings follow.
        /// </summary>
        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "ASTUDTHRESHOLD")]
        public string ASTUDTHRESHOLD;

        // Highlighted and corrected items: one character per SAR item number (SarNumber.Number), 1 (or 2 for a correction) when set, 0 otherwise

        [FieldFixedLength(165)]
        [DatabaseField("tbl_E_ISIR", "HIGHFLAGS")]
        public string HIGHFLAGS;

        /// <summary>
        /// Same width as HIGHFLAGS, so the two strings line up item for item.
        /// </summary>
        [FieldFixedLength(165)]
        [DatabaseField("tbl_E_ISIR", "CORRFLAGS")]
        public string CORRFLAGS;

        // NSLDS match: summary, then the Pell, loan and TEACH details

        [FieldFixedLength(1)]
        [DatabaseField("tbl_E_ISIR", "NSLDSMATCH")]
        public string NSLDSMATCH;

        /// <summary>
        /// Read but not mapped by this record's attributes.
        /// </summary>
        [FieldFixedLength(1)]
        public string RESULTSFLAG;

        /// <summary>
        /// Two characters read but carrying no DatabaseField, unlike REASONCODE next to it.
        /// </summary>
        [FieldFixedLength(2)]
        public string NSLDSTRANNUM;

        /// <summary>
        /// The only NSLDS summary field mapped to tbl_E_NSLDS directly on this record.
        /// </summary>
        [FieldFixedLength(2)]
        [DatabaseField("tbl_E_NSLDS", "REASONCODE")]
        public string REASONCODE;

        /// <summary>
        /// An array of exactly one entry, parsed into NSLDSDataRecordLayout by SubRecordConverter,
        /// with a width attribute of 21.
        /// </summary>
        [FieldFixedLength(21)]
        [FieldArrayLength(1)]
        [FieldConverter(typeof(SubRecordConverter<NSLDSDataRecordLayout>))]
        public NSLDSDataRecordLayout[] NSLDSData;

        /// <summary>
        /// Three Pell entries from SubRecordConverter, with a width attribute of 62. None of the
        /// NSLDS arrays has a DatabaseField on the array itself.
        /// </summary>
        [FieldFixedLength(62)]
        [FieldArrayLength(3)]
        [FieldConverter(typeof(SubRecordConverter<NSLDSPellDataRecordLayout>))]
        public NSLDSPellDataRecordLayout[] NSLDSPellData;

        /// <summary>
        /// Six loan entries with a width attribute of 102, the largest sub-record block in the
        /// record.
        /// </summary>
        [FieldFixedLength(102)]
        [FieldArrayLength(6)]
        [FieldConverter(typeof(SubRecordConverter<NSLDSLoanDataRecordLayout>))]
        public NSLDSLoanDataRecordLayout[] NSLDSLoanData;

        /// <summary>
        /// Three TEACH entries with a width attribute of 47. Only the one-character ETI follows
        /// them on the line.
        /// </summary>
        [FieldFixedLength(47)]
        [FieldArrayLength(3)]
        [FieldConverter(typeof(SubRecordConverter<NSLDSTEACHDataRecordLayout>))]
        public NSLDSTEACHDataRecordLayout[] NSLDSTEACHData;

        // Destination of the record

        [FieldFixedLength(1)]
        public string ETI;
        /// <summary>
        /// Lines of the import edit report for the record: SSN, name ID, transaction and name, then the fields in error and the status
        /// </summary>
        /// <returns>The lines</returns>
        public override string[] GetReportData()
        {
            // Collects the report lines in order: one heading, two lines per field error, at most
            // one status line, and a blank separator.
            List<string> results = new List<string>();
            // Thirteen spaces, the same width as the SSN column of the heading. Every detail line
            // therefore starts under the NAMEID column.
            string indent = string.Empty.PadRight(13);

            // SSN left-aligned in 13 characters, NAMEID in 9, TRANS in 7, then the name. For
            // example, NAMEID "01" becomes "01" plus seven spaces. Longer values are not cut, so
            // they push the later columns right. A null SSNORIG is passed to FormatSSN as an empty
            // string, and null name parts reach FormatName as null.
            results.Add(string.Format("{0,-13}{1,-9}{2,-7}{3}", Genlib.FormatSSN(SSNORIG ?? string.Empty), NAMEID, TRANS, Genlib.FormatName(NAMEF?.Trim(), NAMEM?.Trim(), NAMEL?.Trim(), false)));

            // Each error in the base class's FieldErrors yields exactly two lines, so a record
            // with three errors adds six lines.
            foreach (FieldError error in FieldErrors)
            {
                // The field name is padded to 47 characters, so with the 13-character indent the
                // value starts at the 61st character. A field named STUDAGI with the value ABC
                // gives 13 spaces, STUDAGI, 40 spaces, then ABC.
                results.Add(string.Format("{0}{1,-47}{2}", indent, error.Field, error.Value));
                // Warnings and rejections share the same layout and differ only in the dictionary
                // label placed before the error's message.
                results.Add(string.Format("{0}{1} - {2}", indent, ApplicationObjects.DataDictionary.GetText(error.IsWarning ? "*.L.RECORD_WARNING" : "*.L.RECORD_REJECTED"), error.Message));
            }

            // Status is compared with ImportStatus members cast to int. Any status other than the
            // three handled adds no status line, only the heading, the error lines and the blank
            // separator.
            switch (Status)
            {
                case (int)ImportStatus.Imported:
                    // The accepted label, followed by two spaces and HasFlags when it has text,
                    // such as "PKG/DL"; otherwise the label stands alone.
                    results.Add(string.Format("{0}{1}{2}", indent, ApplicationObjects.DataDictionary.GetText("A.L.ISIRACCEPTED"), string.IsNullOrEmpty(HasFlags) ? string.Empty : "  " + HasFlags));
                    break;
                // A valid record reaches this report without having been imported. With no
                // RecordError it is reported as a skipped duplicate; with one, it is reported as
                // skipped together with that reason.
                case (int)ImportStatus.Valid:
                    if (string.IsNullOrEmpty(RecordError))
                    {
                        results.Add(indent + ApplicationObjects.DataDictionary.GetText("*.L.DUPLICATESKIP"));
                    }
                    else
                    {
                        results.Add(string.Format("{0}{1} - {2}", indent, ApplicationObjects.DataDictionary.GetText("*.L.SKIPPED"), RecordError));
                    }

                    break;
                // Rejected records get a line here only when RecordError has text. Field-level
                // rejections were already listed in the loop above, so nothing further is added
                // for them.
                case (int)ImportStatus.Error:
                    if (!string.IsNullOrEmpty(RecordError))
                    {
                        results.Add(string.Format("{0}{1} - {2}", indent, ApplicationObjects.DataDictionary.GetText("*.L.RECORD_REJECTED"), RecordError));
                    }

                    break;
            }

            // The blank line separates this record's block from the next in the report.
            results.Add(string.Empty);
            return results.ToArray();
        }
    }
}

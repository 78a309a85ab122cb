/*
 * Gathers static helpers for the program. They cover a clock that applies a configured day offset,
 * help lookup by module code, opening files or addresses in the shell, and display formatting for
 * SSNs, names, phones and ZIP codes. They also cover input checks, file delete and move with
 * user-facing failure messages, length checks and previews for fixed-width files, and
 * recalculation of a student's packaging and document statuses. The database routines take a
 * caller-owned IDbCommand, so the caller chooses the connection and any transaction. Before each
 * statement they clear its parameters, replace its text and add "?" parameters in the order they
 * appear in the SQL. UpdateDocumentStatus gets its rule from the private CalculateDocumentStatus;
 * ApplicationObjects.Overrides is null-checked, while its other members are used without checks.
 */
using System;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;

using FileHelpers;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// General public method case class.
    /// </summary>
    public static class Genlib
    {
        /// <summary>
        /// Help file names, joined to ApplicationObjects.Constants.ExecutablePath by the three help
        /// methods below; a module code picks which one is opened.
        /// </summary>
        private static readonly string GlobalHelp = "global.chm";
        private static readonly string AppsHelp = "appsexp.chm";
        private static readonly string DLHelp = "direct.chm";
        private static readonly string PackagingHelp = "package.chm";
        private static readonly string PellHelp = "pell.chm";
        private static readonly string CODHelp = "COD.chm";
        private static readonly string TEACHHelp = "TEACH.chm";
        private static readonly string DLToolsHelp = "DLTools.chm";
        private static readonly string QueryHelp = "QueryExp.chm";
        private static readonly string HowHelp = "how.chm";
        private static readonly string ExpHelp = "winexp.chm";

        /// <summary>
        /// Gets the current system date and time due to overrides.
        /// </summary>
        /// <returns>The current DateTime</returns>
        public static DateTime Now
        {
            get
            {
                DateTime returndatetime = DateTime.Now;

                // With no overrides, or no offset set, the real local clock is returned; an offset
                // of -30, for example, gives a date thirty days before today.
                if (ApplicationObjects.Overrides != null)
                {
                    if (ApplicationObjects.Overrides.SystemDateOffset.HasValue)
                    {
                        returndatetime = returndatetime.AddDays(ApplicationObjects.Overrides.SystemDateOffset.Value);
                    }
                }

                return returndatetime;
            }
        }

        /// <summary>
        /// Shows the topic help ID.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <param name="module">The module.</param>
        /// <param name="helpid">The help id.</param>
        public static void ShowHelp(Control c, string module, int helpid)
        {
            // Module codes are compared case-insensitively, so "a" and "A" both pick the
            // applications help, and "*" and "B" share the global file; a null or unknown code
            // leaves the path empty and nothing opens.
            string helpfile = string.Empty;

            if (string.Compare(module, "*", true) == 0 || string.Compare(module, "B", true) == 0) //Global
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, GlobalHelp);
            }
            else if (string.Compare(module, "A", true) == 0) //Apps
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, AppsHelp);
            }
            else if (string.Compare(module, "P", true) == 0) //Packaging
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, PackagingHelp);
            }
            else if (string.Compare(module, "D", true) == 0) //Direct Loan
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, DLHelp);
            }
            else if (string.Compare(module, "L", true) == 0) //Pell
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, PellHelp);
            }
            else if (string.Compare(module, "H", true) == 0) //TEACH
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, TEACHHelp);
            }
            else if (string.Compare(module, "C", true) == 0) //COD
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, CODHelp);
            }
            else if (string.Compare(module, "T", true) == 0) //Direct Loan Tools
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, DLToolsHelp);
            }
            else if (string.Compare(module, "QRY", true) == 0) //QBE
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, QueryHelp);
            }
            else if (string.Compare(module, "how", true) == 0) //how
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, HowHelp);
            }
            else if (string.Compare(module, "exp", true) == 0) //exp
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, ExpHelp);
            }
            
            if (!string.IsNullOrEmpty(helpfile))
            {
                // With the ShowHelpIDs override on, a modal box shows the topic ID and file first,
                // and the help opens after it is closed.
                if(ApplicationObjects.Overrides != null && ApplicationObjects.Overrides.ShowHelpIDs)
                {
                    MessageBox.Show(string.Format("Help ID: {0}\nHelp File: {1}", helpid, helpfile), Application.ProductName);
                }

                // The integer ID is passed as text with HelpNavigator.TopicId, which looks the
                // topic up by its numeric ID inside the help file.
                Help.ShowHelp(c, helpfile, HelpNavigator.TopicId, helpid.ToString());
            }
        }

        /// <summary>
        /// Shows the topic help.
        /// </summary>
        /// <param name="c">The control that is requesting the help.</param>
        /// <param name="module">The module.</param>
        public static void ShowHelp(Control c, string module)
        {
            // Same module-code mapping as the overload above, but no topic ID is given; the file
            // is opened with HelpNavigator.Topic and no topic name.
            string helpfile = string.Empty;

            if (string.Compare(module, "*", true) == 0 || string.Compare(module, "B", true) == 0) //Global
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, GlobalHelp);
            }
            else if (string.Compare(module, "A", true) == 0) //Apps
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, AppsHelp);
            }
            else if (string.Compare(module, "P", true) == 0) //Packaging
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, PackagingHelp);
            }
            else if (string.Compare(module, "D", true) == 0) //Direct Loan
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, DLHelp);
            }
            else if (string.Compare(module, "L", true) == 0) //Pell
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, PellHelp);
            }
            else if (string.Compare(module, "H", true) == 0) //TEACH
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, TEACHHelp);
            }
            else if (string.Compare(module, "C", true) == 0) //COD
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, CODHelp);
            }
            else if (string.Compare(module, "T", true) == 0) //Direct Loan Tools
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, DLToolsHelp);
            }
            else if (string.Compare(module, "QRY", true) == 0) //QBE Wizard
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, QueryHelp);
            }
            else if( string.Compare(module,"how", true) == 0) //how to wizard
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, HowHelp);
            }
            else if (string.Compare(module, "exp", true) == 0) //expansion wizard
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, ExpHelp);
            }

            if (!string.IsNullOrEmpty(helpfile))
            {
                if (ApplicationObjects.Overrides != null && ApplicationObjects.Overrides.ShowHelpIDs)
                {
                    MessageBox.Show(string.Format("Help Topic Only\nHelp File: {0}", helpfile), Application.ProductName);
                }

                Help.ShowHelp(c, helpfile, HelpNavigator.Topic, null);
            }
        }

        /// <summary>
        /// Third copy of the module-code mapping, used when only the help file itself is to be
        /// opened.
        /// </summary>
        public static void ShowHelpTopic(Control c, string module)
        {
            string helpfile = string.Empty;

            if (string.Compare(module, "*", true) == 0 || string.Compare(module, "B", true) == 0) //Global
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, GlobalHelp);
            }
            else if (string.Compare(module, "A", true) == 0) //Apps
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, AppsHelp);
            }
            else if (string.Compare(module, "P", true) == 0) //Packaging
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, PackagingHelp);
            }
            else if (string.Compare(module, "D", true) == 0) //Direct Loan
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, DLHelp);
            }
            else if (string.Compare(module, "L", true) == 0) //Pell
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, PellHelp);
            }
            else if (string.Compare(module, "H", true) == 0) //TEACH
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, TEACHHelp);
            }
            else if (string.Compare(module, "C", true) == 0) //COD
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, CODHelp);
            }
            else if (string.Compare(module, "T", true) == 0) //Direct Loan Tools
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, DLToolsHelp);
            }
            else if (string.Compare(module, "QRY", true) == 0) //QBE Wizard
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, QueryHelp);
            }
            else if (string.Compare(module, "how", true) == 0) //how to wizard
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, HowHelp);
            }
            else if (string.Compare(module, "exp", true) == 0) //expansion wizard
            {
                helpfile = Path.Combine(ApplicationObjects.Constants.ExecutablePath, ExpHelp);
            }

            // No empty-path check or override message here; the mapped path, empty when no code
            // matched, goes straight to Help.ShowHelp.
            Help.ShowHelp(c, helpfile);
        }

        /// <summary>
        /// Opens an address or a file in the program the computer has for it (xdg-open on Unix).
        /// A relative path is taken from the current folder, the folder of the settings.
        /// </summary>
        /// <param name="address">The address or file.</param>
        public static void OpenInShell(string address)
        {
            Uri uri;
            // Text that is not an absolute URI, such as "reports\out.txt", is treated as a
            // relative path and made absolute against the process's current directory.
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
            {
                address = Path.GetFullPath(address);
            }
            else if (uri.IsFile)
            {
                address = uri.LocalPath;
            }

            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // The address is quoted so a path with spaces reaches xdg-open as one argument,
                // and the process is started directly rather than through a shell.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + address + "\"") { UseShellExecute = false });
            }
            else
            {
                // Elsewhere the address alone is given to Process.Start, leaving the choice of
                // program to the system's file and protocol associations.
                System.Diagnostics.Process.Start(address);
            }
        }

        /// <summary>
        /// Formats the SSN.
        /// </summary>
        /// <param name="ssn">The SSN.</param>
        /// <returns>Formatted ssn</returns>
        public static string FormatSSN(string ssn)
        {
            var returnssn = ssn;

            // Only a string of exactly nine characters is reformatted; any other length, including
            // one that already has dashes, comes back unchanged, and null throws on Length.
            if(returnssn.Length == 9)
            {
                // The dash at index 5 goes in first so the one at index 3 does not shift it:
                // "123456789" becomes "12345-6789", then "123-45-6789".
                returnssn = returnssn.Insert(5, "-").Insert(3, "-");
            }

            return returnssn;
        }

        /// <summary>
        /// Formats the name.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="middle">The middle.</param>
        /// <param name="last">The last.</param>
        /// <param name="firstorder">if set to <c>true</c> [firstorder].</param>
        /// <returns>Formatted Name</returns>
        public static string FormatName(string first, string middle, string last, bool firstorder = true)
        {
            var formattedname = string.Empty;

            if (!string.IsNullOrWhiteSpace(middle))
            {
                // A middle name or initial gets a trailing period, so "Q" becomes "Q.".
                middle += ".";
            }

            string[] FirstOrderNameParts = null;

            if (firstorder)
            {
                FirstOrderNameParts = new[] { first, middle, last };
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(last))
                {
                    // In last-name-first order the surname gets a comma, unless it is blank.
                    last += ",";
                }

                FirstOrderNameParts = new[] { last, first, middle };
            }

            // Null, empty or whitespace parts are dropped before joining with single spaces, so
            // "John", "Q", "Smith" gives "John Q. Smith", or "Smith, John Q." with firstorder
            // false, and a missing middle name leaves no double space.
            formattedname = string.Join(" ", FirstOrderNameParts.Where(s => !string.IsNullOrWhiteSpace(s)));

            return formattedname;
        }

        /// <summary>
        /// Formats the phone.
        /// </summary>
        /// <param name="phone">The phone.</param>
        /// <returns>Formatted phone</returns>
        public static string FormatPhone(string phone)
        {
            var returnphone = new StringBuilder(phone);
            
            // More than seven characters means an area code is present; "(" goes in front, and
            // after that shift ")" at phone.Length - 6 lands right after the area code.
            if(phone.Length > 7)
            {
                returnphone.Insert(0, "(");
                returnphone.Insert(phone.Length - 6, ")");
            }

            if(phone.Length > 4)
            {
                // The dash goes four characters from the end of the built text, so "5551234567"
                // becomes "(5551234567", then "(555)1234567", then "(555)123-4567"; "5551234" only
                // gets the dash, "555-1234"; four or fewer characters stay as given.
                returnphone.Insert(returnphone.Length - 4, "-");
            }

            return returnphone.ToString();
        }

        /// <summary>
        /// Formats the zip.
        /// </summary>
        /// <param name="zip">The zip.</param>
        /// <returns>Formatted zip</returns>
        public static string FormatZip(string zip)
        {
            string returnZip = string.Empty;
            

            // More than five characters are split after the fifth with a dash, "123456789" giving
            // "12345-6789"; five or fewer are returned as given, and null throws on Length.
            if(zip.Length > 5)
            {
                returnZip = string.Format("{0}-{1}", zip.Substring(0, 5), zip.Substring(5));
            }
            else
            {
                returnZip = zip;
            }

            return returnZip;
        }

        /// <summary>
        /// Determines whether [is canadian province] [the specified province].
        /// </summary>
        /// <param name="province">The province.</param>
        /// <returns>
        ///   <c>true</c> if [is canadian province] [the specified province]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsCanadianProvince(string province)
        {
            bool canadianprovince = false;

            // Exact, case-sensitive match against the listed two-letter codes, so "on", " ON" and
            // null give false; Newfoundland and Quebec each have two accepted codes.
            if( province == "CN" || //Canada
                province == "AB" || //Alberta
                province == "BC" || //British Columbia
                province == "MB" || //Manitoba
                province == "NB" || //New Brunswick
                province == "NF" || //Newfoundland
                province == "NL" || //Newfoundland and Labrador
                province == "NS" || //Nova Scotia
                province == "NT" || //Northwest Territories
                province == "NU" || //Nunavut
                province == "ON" || //Ontario
                province == "PE" || //Prince Edward Island
                province == "PQ" || //Quebec
                province == "QC" || //Quebec
                province == "SK" || //Saskatchewan
                province == "YT")  //Yukon
            {
                canadianprovince = true;
            }
            
            return canadianprovince;
        }


        /// <summary>
        /// Tries to delete the file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>True when the file was successfully deleted</returns>
        public static bool TryFileDelete(string filename)
        {
            var success = true;

            try
            {
                // File.Delete raises no error for a file that does not exist, so a missing file is
                // reported as deleted.
                File.Delete(filename);
            }
            catch (Exception ex)
            {
                // On any failure, such as a locked file or denied access, the exception is logged
                // and the data dictionary message "*.M.FileDeleteFailed" is shown before false is
                // returned, so the user has already been told.
                ApplicationObjects.Logger.LogException(ex);
                ApplicationObjects.DataDictionary.MessageBox("*.M.FileDeleteFailed");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Tries to move the file.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <returns>True when the file was successfully moved.</returns>
        public static bool TryMoveFile(string source, string destination)
        {
            var success = true;

            try
            {
                // File.Move also serves as a rename; it fails when the destination already exists,
                // and that failure, like any other, is logged and shown through
                // "*.M.FileRenameFailed".
                File.Move(source, destination);
                success = true;
            }
            catch (Exception ex)
            {
                ApplicationObjects.Logger.LogException(ex);
                ApplicationObjects.DataDictionary.MessageBox("*.M.FileRenameFailed");
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Determines whether [is valid SSN] [the specified SSN].
        /// </summary>
        /// <param name="ssn">The SSN.</param>
        /// <returns>True when the SSN is valid</returns>
        public static bool IsValidSSN(string ssn)
        {
            bool valid = false;

            // The pattern is the validation expression of the data dictionary entry "B.F.SSNORIG",
            // cast to Regex; whether text with extra characters passes depends on that pattern's
            // anchors.
            if(((Regex)ApplicationObjects.DataDictionary.GetItemPart("B.F.SSNORIG", DataDictionaryEnum.DataPart.ValidationExpression)).IsMatch(ssn))
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Determines whether [is valid email] [the specified email].
        /// </summary>
        /// <param name="email">The email.</param>
        /// <returns>True when the email is valid</returns>
        public static bool IsValidEmail(string email)
        {
            bool valid = false;

            // Same approach as IsValidSSN, using the validation expression of the entry
            // "B.F.EMAIL".
            if (((Regex)ApplicationObjects.DataDictionary.GetItemPart("B.F.EMAIL", DataDictionaryEnum.DataPart.ValidationExpression)).IsMatch(email))
            {
                valid = true;
            }

            return valid;
        }

        /// <summary>
        /// Validates to record layout, checks length only
        /// </summary>
        /// <param name="recordlayout">The recordlayout.</param>
        /// <param name="filelength">Length of the file.</param>
        /// <param name="recordlength">Length of the record, row length + two</param>
        /// <param name="numberofrecords">The number of records.</param>
        /// <returns>true when the file passes validation</returns>
        public static bool ValidateToRecordLayout(Type recordlayout, long filelength, out int recordlength, out int numberofrecords)
        {
            bool validated = false;
            recordlength = 0;
            numberofrecords = 0;

            // Each public field adds its FieldFixedLength width times its FieldArrayLength
            // maximum, or times 1 when that attribute is absent; a field with no fixed length adds
            // nothing.
            foreach (var field in recordlayout.GetFields())
            {
                int fieldlength = 0, arraylength = 1;

                foreach (var attrib in Attribute.GetCustomAttributes(field))
                {
                    if (attrib is FieldFixedLengthAttribute)
                    {
                        fieldlength = (attrib as FieldFixedLengthAttribute).Length;
                    }

                    if (attrib is FieldArrayLengthAttribute)
                    {
                        arraylength = (attrib as FieldArrayLengthAttribute).MaxLength;
                    }
                }

                // For example, a field of width 10 and a field of width 5 with array length 3 give
                // 10 + 15 = 25; the recordlength returned excludes the line terminator.
                recordlength = recordlength + (fieldlength * arraylength);
            }


            // Each line is taken as the record plus two terminator characters (CR LF), so with 25
            // a line is 27 bytes and a 270-byte file passes with 10 records.
            if (filelength % (recordlength + 2) == 0)
            {
                validated = true;
                numberofrecords = (int)(filelength / (recordlength + 2));
            }
            else if((filelength - 1) % (recordlength + 2) == 0)
            {
                //Some of these files are created slightly different.
                //As long as the trailer is under the maximum length and there are no empty lines at the end of the file.
                //we should be able to process without an issue
                validated = true;
                // One extra byte is also accepted: a 271-byte file gives (271 - 1) / 27 = 10
                // records; any other remainder fails, with numberofrecords left at 0.
                numberofrecords = (int)((filelength - 1) / (recordlength + 2));
            }
            else
            {
                validated = false;
            }

            return validated;
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="directorypath">The directorypath.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <param name="searchOption">The search option.</param>
        /// <returns>IEnumerable of String</returns>
        public static IEnumerable<string> GetFiles(string directorypath, string searchPattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // A directory that does not exist yields an empty sequence rather than an exception.
            IEnumerable<string> files = Enumerable.Empty<string>();
             
            if (Directory.Exists(directorypath))
            {
                // The pattern is split on ';', so "*.txt;*.dat" searches both; the parallel query
                // is lazy, so nothing is read until the result is iterated, the order of names is
                // not fixed, and a file matching two patterns appears twice.
                files = searchPattern.Split(';')
                            .AsParallel()
                            .SelectMany(pat => Directory.EnumerateFiles(directorypath, pat, searchOption));
            }

            return files;
        }

        /// <summary>
        /// Sets the packaging status.
        /// Only the SSN is the key.
        /// </summary>
        /// <param name="ssn">The SSN.</param>
        /// <param name="cmd">The command.</param>
        public static bool SetPackagingStatus(string ssn, IDbCommand cmd)
        {
            // actionpackage becomes true when something still blocks packaging; docsapplied is the
            // result and turns true only when a status update runs.
            bool actionpackage = false;
            bool docsapplied = false;

            DataTable studentrecord = new DataTable("tbl_P_Student");

            cmd.Parameters.Clear();
            // Only the first row for the SSN is used; with no row nothing changes and false is
            // returned.
            cmd.CommandText = "SELECT SSNORIG, NAMEID, TRANS, PKGSTAT, SAP, YRCOLL, AYPROFILE, BUDCODE FROM tbl_P_Student WHERE SSNORIG = ?";
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
            studentrecord.Load(cmd.ExecuteReader());

            if (studentrecord.Rows.Count > 0)
            {
                DataRow drow = studentrecord.Rows[0];
                string packagestatus = drow.Field<string>("PKGSTAT");

                //If the student package is NOT denefited, banned, or bypassed and the student is not in A C or V status then
                //we need to Deactivate the package
                if (packagestatus != "P" && packagestatus != "H" & packagestatus != "M")
                {
                    // Students in status P, H or M skip every check; actionpackage stays false
                    // and, since those statuses are neither N nor U, no update follows, so they
                    // are never changed here.
                    DataTable requiredpkgdocs = new DataTable("tbl_A_DocTracking");

                    cmd.Parameters.Clear();
                    // Rows with DOCPKGREQ of -1 and status I, N, D or no status count as
                    // outstanding required documents, and any one of them blocks packaging.
                    cmd.CommandText = "SELECT [SSNORIG], [DOCCODE], [DOCPKGREQ], [DOCSTATUS] FROM tbl_A_DocTracking WHERE [SSNORIG] = ? AND DOCPKGREQ = -1 AND (DOCSTATUS in ('I','N','D') OR DOCSTATUS IS NULL)";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));

                    requiredpkgdocs.Load(cmd.ExecuteReader());

                    actionpackage = (requiredpkgdocs.Rows.Count > 0);


                    // Each later check runs only while nothing has been found, in this order:
                    // outstanding documents, SAP code, missing profile data, unset term
                    // enrollment.
                    if (!actionpackage && !string.IsNullOrWhiteSpace(drow.Field<string>("SAP")))
                    {
                        DataTable SAP = new DataTable("tbl_P_SAP");
                        cmd.Parameters.Clear();
                        cmd.CommandText = "SELECT [SAPCODE], [PKGFLAG] from tbl_P_SAP WHERE SAPCODE = ?";
                        // The student's SAP code is looked up and its PKGFLAG decides; an unknown
                        // code leaves actionpackage false.
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SAPCODE", drow.Field<string>("SAP")));

                        SAP.Load(cmd.ExecuteReader());
                        SAP.DefaultView.Sort = "SAPCODE";
                        SAP.PrimaryKey = new DataColumn[] { SAP.Columns["SAPCODE"] };

                        if (SAP.Rows.Count > 0)
                        {
                            actionpackage = SAP.Rows[0].Field<bool>("PKGFLAG");
                        }
                    }

                    if (!actionpackage)
                    {
                        // A missing year in college, or a blank AY profile or budget code, also
                        // blocks packaging.
                        actionpackage = !drow.Field<short?>("YRCOLL").HasValue ||
                        string.IsNullOrWhiteSpace(drow.Field<string>("AYPROFILE")) ||
                        string.IsNullOrWhiteSpace(drow.Field<string>("BUDCODE"));
                    }

                    if (!actionpackage) //Check The Terms
                    {
                        DataTable terms = new DataTable("tbl_P_StudentAwardTerms");

                        cmd.Parameters.Clear();
                        // Award terms other than -1 whose ENROLLSTAT is a single space or null
                        // count as unresolved enrollment.
                        cmd.CommandText = "SELECT [SSNORIG] FROM tbl_P_StudentAwardTerms WHERE [SSNORIG] = ? AND TERM <> -1 AND (ENROLLSTAT= ' ' OR ENROLLSTAT IS NULL)";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));

                        terms.Load(cmd.ExecuteReader());

                        actionpackage = terms.Rows.Count > 0;
                    }
                }

                if (actionpackage && packagestatus != "N")
                {
                    cmd.Parameters.Clear();
                    // The update is keyed by SSNORIG, NAMEID and TRANS from the loaded row; a
                    // blocked student not already in N moves to N and loses READYDATE.
                    cmd.CommandText = "Update tbl_P_Student SET PKGSTAT = ?, READYDATE = null WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ";
                    // Placeholders are positional, so these parameters must be added in the same
                    // order as the "?" marks in the statement.
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("PKGSTAT", "N"));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", drow.Field<string>("SSNORIG")));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", drow.Field<string>("NAMEID")));
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", drow.Field<string>("TRANS")));
                    cmd.ExecuteNonQuery();
                    docsapplied = true;
                }
                else if (!actionpackage )
                {
                    // An unblocked student moves to R only from N or U, with READYDATE stamped by
                    // the database's Now(); a U student with nothing blocking goes to R, and a
                    // second call then finds R and changes nothing.
                    if (packagestatus == "N" || packagestatus == "U")
                    {
                        cmd.Parameters.Clear();
                        cmd.CommandText = "Update tbl_P_Student SET PKGSTAT = ?, READYDATE = Now() WHERE SSNORIG = ? AND NAMEID = ? AND TRANS = ? ";
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("PKGSTAT", "R"));
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", drow.Field<string>("SSNORIG")));
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("NAMEID", drow.Field<string>("NAMEID")));
                        cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("TRANS", drow.Field<string>("TRANS")));
                        cmd.ExecuteNonQuery();
                        docsapplied = true;
                    }
                }
            }

            return docsapplied;
        }

        /// <summary>
        /// Updates the document status.
        /// </summary>
        /// <param name="ssn">The SSN.</param>
        /// <param name="cmd">The CMD.</param>
        /// <returns>True when the document status has been updated</returns>
        public static bool UpdateDocumentStatus(string ssn, IDbCommand cmd)
        {
            bool success = false;
            string currentdocstatus = string.Empty, docstatus = string.Empty;
            
            cmd.Parameters.Clear();
            cmd.CommandText = "SELECT DOCSTAT from tbl_A_Demographic WHERE SSNORIG = ?";
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));

            DataTable current = new DataTable();
            current.Load(cmd.ExecuteReader());

            if(current.Rows.Count > 0)
            {
                // With no demographic row the current status stays empty; a null DOCSTAT is read
                // as null, which differs from every computed value, so it is always rewritten.
                currentdocstatus = current.Rows[0].Field<string>("DOCSTAT");
            }

            cmd.Parameters.Clear();
            // All tracking rows are loaded whatever their status, because the rule also looks at
            // received documents (R, W).
            cmd.CommandText = "SELECT SSNORIG, DOCCODE, DOCSTATUS, DOCVERREQ, DOCPKGREQ from tbl_A_DocTracking WHERE SSNORIG = ?";
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));

            DataTable tracking = new DataTable();
            tracking.Load(cmd.ExecuteReader());

            //Calculate the Document Status
            docstatus = CalculateDocumentStatus(ssn, tracking);

            // Only a change of DOCSTAT makes the method return true.
            if (currentdocstatus != docstatus)
            {
                cmd.Parameters.Clear();
                cmd.CommandText = "UPDATE tbl_A_Demographic set DOCSTAT = ? WHERE SSNORIG = ?";
                cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("DOCSTAT", docstatus));
                cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                cmd.ExecuteNonQuery();
                success = true;
            }

            cmd.Parameters.Clear();
            // HAS_DOCUTRACK is rewritten on every call, even when DOCSTAT was unchanged, and is
            // true when the student has any tracking row.
            cmd.CommandText = "UPDATE tbl_A_Demographic set HAS_DOCUTRACK = ? WHERE SSNORIG = ?";
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("HAS_DOCUTRACK", tracking.Rows.Count > 0));
            cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
            cmd.ExecuteNonQuery();

            return success;
        }

        /// <summary>
        /// Previews the file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="recordlayout">The recordlayout.</param>
        /// <param name="query">The query.</param>
        /// <returns>DataTable of Records</returns>
        public static DataTable PreviewFile(string filename, Type recordlayout, QueryBase query)
        {
            var preview = new DataTable();
            var fileconverter = new FileHelperEngine(recordlayout);
            // FileHelpers parses the file using the given layout type into a table with one column
            // per layout field.
            preview = fileconverter.ReadFileAsDT(filename);

            var validfields = query.GetQueryFields();
            // A computed ItemID column (module of the field, ".F.", field ID) is added and made
            // the sort key, so DefaultView.Find can look up a data dictionary item name.
            validfields.Columns.Add(new DataColumn("ItemID", typeof(string), "ModuleOfField+'.F.'+ID"));
            validfields.DefaultView.Sort = "ItemID";

            foreach (var field in recordlayout.GetFields())
            {
                // Only layout fields that became preview columns get display options.
                if (preview.Columns.Contains(field.Name))
                {
                    var databasefieldname = string.Empty;

                    //Determine Key fileld
                    foreach (var fieldattributes in field.CustomAttributes)
                    {
                        if(fieldattributes.AttributeType == typeof(DataDictionaryImportFieldConverter))
                        {
                            // For an import converter attribute, the database field name is the
                            // first element of the array passed as its second constructor
                            // argument.
                            var datadictionaryfieldname = (Type)fieldattributes.ConstructorArguments[0].Value;
                            var fieldmapperargs = new List<CustomAttributeTypedArgument>();
                            fieldmapperargs.AddRange(fieldattributes.ConstructorArguments);

                            foreach(var arg in (ReadOnlyCollection<CustomAttributeTypedArgument>)fieldmapperargs[1].Value)
                            {
                                databasefieldname = arg.Value.ToString();
                                break;
                            }          
                        }
                        else if(fieldattributes.AttributeType == typeof(DatabaseFieldAttribute))
                        {
                            // For a DatabaseFieldAttribute, its first two constructor arguments
                            // are joined as "a.b" and resolved through the data dictionary for the
                            // query's module; if a field has both attributes, the later one wins.
                            databasefieldname = ApplicationObjects.DataDictionary.GetFieldItem(string.Format ("{0}.{1}", fieldattributes.ConstructorArguments[0].Value.ToString(), fieldattributes.ConstructorArguments[1].Value.ToString()), query.Module);
                        }
                    }

                    if (!string.IsNullOrEmpty(databasefieldname))
                    {
                        var caption = string.Empty;
                        var primitivetype = (Type)ApplicationObjects.DataDictionary.GetItemPart(databasefieldname, DataDictionaryEnum.DataPart.PrimitiveType);
                        var displayformat = (GridEnum.StandardFormat)ApplicationObjects.DataDictionary.GetItemPart(databasefieldname, DataDictionaryEnum.DataPart.DisplayFormat);
                        var restrictiontype = (DataDictionaryEnum.EntryRestritionType)ApplicationObjects.DataDictionary.GetItemPart(databasefieldname, DataDictionaryEnum.DataPart.EntryRestritionType);
                        
                        Type gridcolumntype = null;
                        int foundrekey = validfields.DefaultView.Find(databasefieldname);
                        // The caption comes from the query's field list when the item is found
                        // there, otherwise from the data dictionary text.
                        caption = (foundrekey > -1) ? (string)validfields.DefaultView[foundrekey]["Caption"] : ApplicationObjects.DataDictionary.GetText(databasefieldname);

                        // Grid column choice: a boolean field gets a check box, a List or SQLQuery
                        // restriction a combo box, any other non-Free restriction an edit box, and
                        // a Free field a plain text box.
                        if (primitivetype == typeof(bool))
                        {
                            gridcolumntype = typeof(DataGridViewCheckBoxColumn);
                        }
                        else if (restrictiontype != DataDictionaryEnum.EntryRestritionType.Free)
                        {
                            if (restrictiontype.In(DataDictionaryEnum.EntryRestritionType.List, DataDictionaryEnum.EntryRestritionType.SQLQuery))
                            {
                                gridcolumntype = typeof(DataGridViewGComboBoxColumn);
                            }
                            else
                            {
                                gridcolumntype = typeof(DataGridViewGEditBoxColumn);
                            }
                        }
                        else
                        {
                            gridcolumntype = typeof(DataGridViewTextBoxColumn);
                        }

                        // The dictionary name, caption, column type and display format are
                        // attached to the preview column through the DisplayOptions extension.
                        preview.Columns[field.Name].DisplayOptions(databasefieldname, caption, gridcolumntype, displayformat);
                    }
                }
            }

            return preview;
        }


        /// <summary>
        /// Queues a file with an external COM component when the user's "ExportToED" system setting
        /// is on; the result is true whenever that setting is on, even if the component is not
        /// registered and nothing was queued.
        /// </summary>
        public static bool ExportToEDConnect(string messageclass, string exportfile, string documentid)
        {
            bool success = false;

            if ((bool)((Thread.CurrentPrincipal as SecurityAccess).Preferences.GetSystemSpecificSetting("ExportToED")))
            {
                // The ProgID lookup returns null when the component is not registered, and the
                // export is then skipped.
                Type _ConnectExport = Type.GetTypeFromProgID("T4API.Application");


                if (_ConnectExport != null)
                {
                    // The component is created and called late-bound through dynamic, so its
                    // member names and arguments are only checked at run time.
                    dynamic itemToExport = Activator.CreateInstance(_ConnectExport);

                    itemToExport.AddToTQ(exportfile, messageclass, (Thread.CurrentPrincipal as SecurityAccess)?.UserId, documentid, true);

                    if ((bool)((Thread.CurrentPrincipal as SecurityAccess).Preferences.GetSystemSpecificSetting("AutoTransmit")))
                    {
                        // With "AutoTransmit" also on, the queued item is transmitted at once.
                        itemToExport.Transmit(true);
                    }

                }

                success = true;
            }

            return success;
        }
        #region Private


        private static string CalculateDocumentStatus(string ssn, DataTable data)  
        {
            bool packagerequired = (int)(data.Compute("count(DocStatus)", "DOCPKGREQ = true and docstatus in ('N', 'I', 'D')")) > 0, verificationrequired = (int)(data.Compute("count(DocStatus)", "DOCVERREQ = true and docstatus in ('N', 'I', 'D')")) > 0;

            string returnstatus = string.Empty;

            if( verificationrequired && packagerequired)
            {
                returnstatus = "B"; //Both Required
            }
            else if(packagerequired)
            {
                returnstatus = "P"; //Required for Packaging
            }
            else if(verificationrequired)
            {
                returnstatus = "V"; //Required for verification
            }
            else if((int)(data.Compute("count(DocStatus)", "DocStatus = 'D'")) > 0)
            {
                // Nothing required remains, but a document in D still waits, so "D" wins over the
                // later rules.
                returnstatus = "D"; //Waiting for denial
            }
            else if ((int)(data.Compute("count(DocStatus)", "DocStatus in ('N', 'I')")) > 0)
            {
                returnstatus = "O"; //Another document is required
            }
            else if ((int)(data.Compute("count(DocStatus)", "DocStatus in ('R', 'W')")) > 0)
            {
                // Only received documents (R or W) remain; with no rows, or only other statuses,
                // the result stays an empty string.
                returnstatus = "C"; //Complete
            }


            return returnstatus;
        }
        #endregion
    }
}

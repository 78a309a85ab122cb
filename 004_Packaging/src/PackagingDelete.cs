using System.Data;
using System.Windows.Forms;

namespace DradaVia.ED.Gov.Packaging
{
    /// <summary>
    /// Deletes the packaging records of the open student (File | Delete Student Records), as the Delete item of the
    /// Awards tab does: a packaged student must be unpackaged first.
    /// </summary>
    internal class PackagingDelete : IDeleteRecord
    {
        /// <summary>
        /// Gets the name of the records deleted.
        /// </summary>
        public string Name
        {
            get { return ApplicationObjects.DataDictionary.GetText("P.L.PACKAGINGRECORDS"); }
        }

        /// <summary>
        /// Deletes the student's packaging records, marks the student's ISIRs as not pulled into packaging
        /// and, once no record is left, the student as having no packaging record.
        /// </summary>
        /// <param name="student">The open student</param>
        /// <returns>True if records were deleted</returns>
        public bool Delete(IStudent student)
        {
            bool deleted = false;

            if (student != null)
            {
                using (PkgDomain domain = new PkgDomain(PkgDomain.Mode.Single))
                {
                    // A student who cannot be loaded and one with no awards get the same message.
                    if (!domain.LoadStudent(student.OriginalSSN, string.Empty, string.Empty, false) || domain.NumberOfAwards == 0)
                    {
                        ApplicationObjects.DataDictionary.MessageBox("P.M.RecordNotExist", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (IsPackaged(domain))
                    {
                        ApplicationObjects.DataDictionary.MessageBox("P.M.UnpackageBeforeDelete", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // a student may have a packaging record per name ID and transaction: delete each one not packaged
                        bool remaining = true;
                        // Bounded by the award count read before the first delete, so it cannot
                        // loop past it. It stops at the first packaged record or failed delete.
                        // The student is reloaded after each delete to reach the next record.
                        for (int records = domain.NumberOfAwards; records > 0 && !IsPackaged(domain) && domain.DeleteStudent(); records--)
                        {
                            deleted = true;
                            if (!domain.LoadStudent(student.OriginalSSN, string.Empty, string.Empty, false) || domain.NumberOfAwards == 0)
                            {
                                remaining = false;
                                break;
                            }
                        }

                        // HAS_PACKAGE is cleared only once no record is left; if a packaged record
                        // stopped the loop, the flag stays set.
                        if (!remaining)
                        {
                            ResetHasPackage(student.OriginalSSN);
                        }
                    }
                }
            }

            return deleted;
        }

        /// <summary>
        /// Marks the student as having no packaging record
        /// </summary>
        private static void ResetHasPackage(string ssn)
        {
            using (IDbConnection connection = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    // HAS_PACKAGE is a Yes/No column, set here with the SQL literal No.
                    command.CommandText = "UPDATE tbl_A_Demographic SET HAS_PACKAGE = No WHERE SSNORIG = ?";
                    command.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("1", ssn));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// True if the current packaging record is packaged (status P, H or M)
        /// </summary>
        private static bool IsPackaged(PkgDomain domain)
        {
            // Compared ignoring case, so a lower-case status also counts as packaged.
            return ComparisonExtensions.InIgnoreCase(domain.GetField<string>("Tbl_P_Student", "PkgStat"), new string[] { "P", "H", "M" });
        }
    }
}

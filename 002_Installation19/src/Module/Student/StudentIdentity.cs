using System;
using System.Data;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// A student of the student database (tbl_A_Demographic) as the desktop opens it.
    /// </summary>
    public class StudentIdentity : IStudent
    {
        /// <summary>
        /// Creates the student of a social security number and name
        /// </summary>
        /// <param name="ssn">The student's original social security number</param>
        /// <param name="first">First name</param>
        /// <param name="middle">Middle initial</param>
        /// <param name="last">Last name</param>
        public StudentIdentity(string ssn, string first, string middle, string last)
        {
            this.OriginalSSN = ssn;
            this.FirstName = first ?? string.Empty;
            this.MiddleName = middle ?? string.Empty;
            this.LastName = last ?? string.Empty;
        }

        /// <summary>
        /// The student's original social security number
        /// </summary>
        public string OriginalSSN { get; private set; }

        /// <summary>
        /// First name
        /// </summary>
        public string FirstName { get; private set; }

        /// <summary>
        /// Middle initial
        /// </summary>
        public string MiddleName { get; private set; }

        /// <summary>
        /// Last name
        /// </summary>
        public string LastName { get; private set; }

        /// <summary>
        /// Reads a student from tbl_A_Demographic
        /// </summary>
        /// <param name="ssn">The student's original social security number</param>
        /// <returns>The student, null when none has that number</returns>
        public static StudentIdentity Load(string ssn)
        {
            StudentIdentity student = null;
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT SSNORIG, NAMEF, NAMEM, NAMEL FROM tbl_A_Demographic WHERE SSNORIG = ?";
                    cmd.Parameters.Add(ApplicationObjects.SchoolDatabase.CreateParameter("SSNORIG", ssn));
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            student = new StudentIdentity(
                                reader.GetString(0),
                                reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
                                reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                reader.IsDBNull(3) ? string.Empty : reader.GetString(3));
                        }
                    }
                }
            }

            return student;
        }

        /// <summary>
        /// The student as the student bar lists it: formatted SSN and name
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}  {1}", Genlib.FormatSSN(this.OriginalSSN), Genlib.FormatName(this.FirstName, this.MiddleName, this.LastName, false)).TrimEnd();
        }
    }
}

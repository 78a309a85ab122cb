using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Archive of imported files: an imported file is moved, compressed, into the folder of its module and
    /// message class under Archive in the default import folder (tbl_A_Filenames), named
    /// yyyyMMddHHmmss_original name.gz. The time a file was last imported is the archive's write time.
    /// </summary>
    public class ImportFileArchive
    {
        private const string DateFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// Moves an imported file into the archive
        /// </summary>
        /// <param name="filename">The file imported</param>
        /// <param name="messageclass">Class of the import</param>
        /// <param name="moduleid">Identity code of the module</param>
        /// <returns>True if the file was archived</returns>
        public bool ArchiveFile(string filename, string messageclass, string moduleid)
        {
            string folder = GetArchiveFolder(messageclass, moduleid);
            if (string.IsNullOrEmpty(folder) || !File.Exists(filename))
            {
                return false;
            }

            Directory.CreateDirectory(folder);
            string archive = Path.Combine(folder, string.Format("{0}_{1}.gz", Genlib.Now.ToString(DateFormat, CultureInfo.InvariantCulture), Path.GetFileName(filename)));
            using (FileStream source = File.OpenRead(filename))
            using (FileStream target = File.Create(archive))
            using (GZipStream zip = new GZipStream(target, CompressionMode.Compress))
            {
                source.CopyTo(zip);
            }

            File.Delete(filename);
            return true;
        }

        /// <summary>
        /// Records that an archived file was imported again
        /// </summary>
        /// <param name="archivefile">The archived file</param>
        /// <returns>True if the archived file exists</returns>
        public bool Reimport(string archivefile)
        {
            bool exists = File.Exists(archivefile);
            if (exists)
            {
                File.SetLastWriteTime(archivefile, Genlib.Now);
            }

            return exists;
        }

        /// <summary>
        /// Opens an archived file for import; the file opened is a temporary copy that the caller deletes
        /// </summary>
        /// <param name="archivefile">The archived file</param>
        /// <returns>Reader of the temporary copy</returns>
        public StreamReader GetFileFromArchive(string archivefile)
        {
            string copy = Path.Combine(Path.GetTempPath(), string.Format("{0}_{1}", Guid.NewGuid().ToString("N"), OriginalName(archivefile)));
            using (FileStream source = File.OpenRead(archivefile))
            using (GZipStream zip = new GZipStream(source, CompressionMode.Decompress))
            using (FileStream target = File.Create(copy))
            {
                zip.CopyTo(target);
            }

            return new StreamReader(copy);
        }

        /// <summary>
        /// Lists the archived files of an import, newest first
        /// </summary>
        /// <param name="messageclass">Class of the import</param>
        /// <param name="moduleid">Identity code of the module</param>
        /// <returns>FileName, ArchiveDate, LastImported and ArchiveFile (the path) of each archived file</returns>
        public DataTable GetArchivedFiles(string messageclass, string moduleid)
        {
            DataTable files = new DataTable("ArchivedFiles");
            files.Columns.Add("FileName", typeof(string));
            files.Columns.Add("ArchiveDate", typeof(DateTime));
            files.Columns.Add("LastImported", typeof(DateTime));
            files.Columns.Add("ArchiveFile", typeof(string));

            string folder = GetArchiveFolder(messageclass, moduleid);
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                foreach (string archive in Directory.GetFiles(folder, "*.gz"))
                {
                    string name = Path.GetFileName(archive);
                    if (name.Length > DateFormat.Length + 1
                        && DateTime.TryParseExact(name.Substring(0, DateFormat.Length), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime archived))
                    {
                        files.Rows.Add(OriginalName(archive), archived, File.GetLastWriteTime(archive), archive);
                    }
                }
            }

            files.DefaultView.Sort = "ArchiveDate DESC";
            return files.DefaultView.ToTable();
        }

        private static string OriginalName(string archivefile)
        {
            string name = Path.GetFileNameWithoutExtension(archivefile);
            return name.Length > DateFormat.Length + 1 ? name.Substring(DateFormat.Length + 1) : name;
        }

        private static string GetArchiveFolder(string messageclass, string moduleid)
        {
            string folder = string.Empty;
            using (IDbConnection conn = ApplicationObjects.SchoolDatabase.CreateConnection())
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT FileDir FROM tbl_A_Filenames WHERE FileTitle = 'DEFAULT' AND FileGroup = 'Imports'";
                    object directory = cmd.ExecuteScalar();
                    if (directory != null && !DBNull.Value.Equals(directory) && !string.IsNullOrEmpty(directory.ToString()))
                    {
                        folder = Path.Combine(directory.ToString(), "Archive", moduleid ?? string.Empty, messageclass ?? string.Empty);
                    }
                }
            }

            return folder;
        }
    }
}

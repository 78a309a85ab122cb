using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DradaVia.ED.Gov.Packaging.Exports
{
    /// <summary>
    /// A zip archive, optionally protected by a password, that files are added to in a transaction.
    /// </summary>
    public class ZipArchive : IDisposable
    {
        private ZipFile archive;
        private readonly List<Stream> pendingStreams = new List<Stream>();
        private bool disposedValue;

        /// <summary>
        /// Extension of an archive file, without the dot
        /// </summary>
        public string ArchiveFileExtension
        {
            get { return "zip"; }
        }

        /// <summary>
        /// Filter of the file dialogs choosing an archive
        /// </summary>
        public string FileFilter
        {
            get
            {
                return string.Format("{0} (*.{1})|*.{1}|All Files (*.*)|*.*", ApplicationObjects.DataDictionary.GetText("*.L.ZipArchive"), ArchiveFileExtension);
            }
        }

        /// <summary>
        /// Opens an archive
        /// </summary>
        /// <param name="filename">The archive file</param>
        /// <param name="password">Password of the files in the archive; empty for none</param>
        /// <param name="create">True to create a new archive, false to open an existing one</param>
        public void Open(string filename, string password, bool create)
        {
            Close();
            archive = create ? ZipFile.Create(filename) : new ZipFile(filename);
            if (!string.IsNullOrEmpty(password))
            {
                archive.Password = password;
            }
        }

        /// <summary>
        /// Starts adding files; they are written by Commit
        /// </summary>
        public void BeginTransactions()
        {
            archive.BeginUpdate();
        }

        /// <summary>
        /// Adds the content of a stream, from its current position, as a file of the archive
        /// </summary>
        /// <param name="stream">The content</param>
        /// <param name="name">Name of the file in the archive</param>
        /// <param name="closestream">True to close the stream once it is read</param>
        public void AddStream(Stream stream, string name, bool closestream)
        {
            MemoryStream content = new MemoryStream();
            stream.CopyTo(content);
            content.Position = 0;
            if (closestream)
            {
                stream.Dispose();
            }

            pendingStreams.Add(content);
            archive.Add(new StreamDataSource(content), name);
        }

        /// <summary>
        /// Writes the files added since BeginTransactions into the archive
        /// </summary>
        public void Commit()
        {
            archive.CommitUpdate();
            pendingStreams.ForEach(s => s.Dispose());
            pendingStreams.Clear();
        }

        /// <summary>
        /// Closes the archive; files added and not committed are left out
        /// </summary>
        public void Close()
        {
            if (archive != null)
            {
                if (archive.IsUpdating)
                {
                    archive.AbortUpdate();
                }

                archive.Close();
                archive = null;
            }

            pendingStreams.ForEach(s => s.Dispose());
            pendingStreams.Clear();
        }

        /// <summary>
        /// Closes the archive
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Closes the archive
        /// </summary>
        /// <param name="disposing">True when called from Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Close();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Hands the content of a file to the archive when it is written
        /// </summary>
        private class StreamDataSource : IStaticDataSource
        {
            private readonly Stream source;

            public StreamDataSource(Stream source)
            {
                this.source = source;
            }

            public Stream GetSource()
            {
                return source;
            }
        }
    }
}

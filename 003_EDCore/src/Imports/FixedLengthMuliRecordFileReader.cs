using System;
using System.IO;
using System.Linq;
using FileHelpers;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// First worker of a file import whose lines are of several fixed-length layouts (e.g. a header, then data records).
    /// </summary>
    public class FixedLengthMuliRecordFileReader : FixedLengthFileReader
    {
        private readonly Type[] recordLayouts;
        private readonly Func<string, Type> recordSelector;

        /// <summary>
        /// Reads a file of several record layouts
        /// </summary>
        /// <param name="importfile">The file</param>
        /// <param name="recordlayouts">FileHelpers fixed-length layouts of the records, derived from ImportRecordLayoutBase</param>
        /// <param name="selector">Gives the layout of a line, called once per line in file order</param>
        public FixedLengthMuliRecordFileReader(StreamReader importfile, Type[] recordlayouts, Func<string, Type> selector)
            : base(importfile, recordlayouts[0])
        {
            recordLayouts = recordlayouts;
            recordSelector = selector;
        }

        /// <summary>
        /// Checks that each line of the file is as long as one of the layouts
        /// </summary>
        /// <param name="invalidlength">Length expected (the longest layout's) when a line fits none</param>
        /// <param name="numberofrecords">Lines in the file</param>
        /// <returns>True if every line fits a layout</returns>
        public bool ValidateFile(ref int invalidlength, ref int numberofrecords)
        {
            int[] lengths = recordLayouts.Select(layout =>
            {
                Genlib.ValidateToRecordLayout(layout, 0, out int length, out int records);
                return length;
            }).ToArray();

            ImportFile.BaseStream.Position = 0;
            ImportFile.DiscardBufferedData();
            numberofrecords = 0;
            bool valid = true;
            string line;
            while (valid && (line = ImportFile.ReadLine()) != null)
            {
                numberofrecords++;
                if (!lengths.Contains(line.Length))
                {
                    invalidlength = lengths.Max();
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Opens the file for reading, choosing each line's layout through the selector
        /// </summary>
        /// <returns>Reads the next record; null at the end of the file</returns>
        protected override Func<object> BeginRead()
        {
            MultiRecordEngine engine = new MultiRecordEngine((sender, line) => recordSelector(line), recordLayouts);
            engine.BeginReadStream(ImportFile);
            return engine.ReadNext;
        }
    }
}

/*
 * Requires each packaging record layout to supply its own report lines.
 */
using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    abstract class PackagingRecordLayoutBase : ImportRecordLayoutBase
    {
        public abstract string[] GetReportData();
    }
}

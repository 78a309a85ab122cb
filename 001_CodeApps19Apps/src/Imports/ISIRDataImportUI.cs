using System.Windows.Forms;

namespace DradaVia.ED.Gov.ApplicationProcessing.Imports
{
    /// <summary>
    /// Options of the ISIR import.
    /// </summary>
    public partial class ISIRDataImportUI : UserControl
    {
        /// <summary>
        /// Creates the options
        /// </summary>
        public ISIRDataImportUI()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the check boxes whose Text holds
            // the data dictionary keys.
            ApplicationObjects.DataDictionary.InitAllFields(this, false, false);
        }

        /// <summary>
        /// Ask what to do with a transaction already on file (otherwise every record is imported)
        /// </summary>
        public bool PromptForDuplicates
        {
            // Each option is read live from its check box, with no stored copy. Prompt for
            // duplicates and import NSLDS data start checked, and the other four options start
            // unchecked.
            get { return checkBoxPromptForDuplicates.Checked; }
            // Setting the value ticks or clears the box the user sees, as every setter here does,
            // so a caller can preset the options.
            set { checkBoxPromptForDuplicates.Checked = value; }
        }

        /// <summary>
        /// Replace the student's NSLDS data with that of a newer transaction
        /// </summary>
        public bool ImportNSLDSData
        {
            get { return checkBoxImportNSLDSData.Checked; }
            set { checkBoxImportNSLDSData.Checked = value; }
        }

        /// <summary>
        /// List where the ISIR differs from the demographic data on file
        /// </summary>
        public bool CompareWithDemo
        {
            get { return checkBoxCompareWithDemo.Checked; }
            set { checkBoxCompareWithDemo.Checked = value; }
        }

        /// <summary>
        /// Update the demographic data on file from the ISIR
        /// </summary>
        public bool UpdateDemo
        {
            get { return checkBoxUpdateDemo.Checked; }
            set { checkBoxUpdateDemo.Checked = value; }
        }

        /// <summary>
        /// List where the ISIR differs from the active transaction (transaction, EFC, NSLDS match)
        /// </summary>
        public bool IdentifyActivatedTransactions
        {
            get { return checkBoxIdentifyActivatedTransactions.Checked; }
            set { checkBoxIdentifyActivatedTransactions.Checked = value; }
        }

        /// <summary>
        /// Mark the ISIRs of students with packaging, Direct Loan, Pell or TEACH records
        /// </summary>
        public bool IdentifyISIRsWithExistingPkgDlPellTEACHRecords
        {
            get { return checkBoxIdentifyExistingRecords.Checked; }
            set { checkBoxIdentifyExistingRecords.Checked = value; }
        }
    }
}

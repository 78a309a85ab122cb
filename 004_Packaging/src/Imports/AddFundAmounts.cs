/*
 * Wires the add-fund-amounts import into the packaging import framework. It supplies the options
 * panel and checks the file against the AddFundAmountsRL layout. Each run builds a fresh
 * AddFundAmountsCtl carrying the panel's print choice, and the report comes from the worker with
 * ID 999.
 */
using System.IO;

namespace DradaVia.ED.Gov.Packaging.Imports {
	public class AddFundAmounts : PackagingImportBase<AddFundAmountsCtl, AddFundAmountsUI>, IImportOptions, IVisualComponent {

		public AddFundAmounts() {
			MessageClass = "AddFundAmounts";
		}

		public string DefaultFileName {
			get { return GetDefaultImportFile(); }
		}

		public string Name {
			get { return ApplicationObjects.DataDictionary.GetText("P.L.AddFundAmounts"); }
			set { ; }
		}
		
		public System.Windows.Forms.UserControl GetInterface() {
			if (this.UserInterface == null) {
				this.UserInterface = new AddFundAmountsUI();
			}
			return this.UserInterface;
		}

		/// <summary>
		/// Relies on GetInterface having already created UserInterface, because the checkbox is
		/// read here before base.Run starts the import.
		/// </summary>
		public override bool Run() {
			ImportController = new AddFundAmountsCtl();
			((AddFundAmountsCtl)ImportController).PrintImported = UserInterface.checkBox1.Checked;
			ProgressBar = new FrmProgressBar(true, this.Name);
			return base.Run();
		}

		public override bool VerifyFile(string filename) {
			int numProcessed = 0;
			int numRecords = 0;

			// Only the file length is checked against the layout; the processed and record counts
			// are discarded.
			return Genlib.ValidateToRecordLayout(typeof(AddFundAmountsRL), new FileInfo(filename).Length, out numProcessed, out numRecords);
		}

		protected override IReportEngine GetReportEngine() {
			IReportEngine retval = null;
			// Returns null when there is no worker with ID 999, so the caller gets no report
			// engine.
			var worker = ImportController.GetWorker(999);
			if(worker != null){
				retval = (worker as PrintRecordWorker).Report;
			}
			return retval;
		}

		protected override void DoReportSummary() {
			var worker = ImportController.GetWorker(999) as AddFundAmountsPrintRecordWorker;
			if (worker != null) {
				worker.PrintSummary(this.ImportController);
				if (((AddFundAmountsCtl)ImportController).PrintImported) {
					worker.PrintRecordsImported(this.ImportController);
				}
			}
		}
	}
}

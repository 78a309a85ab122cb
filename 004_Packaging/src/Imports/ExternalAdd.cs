/*
 * Wires the external add import into the import screen: it supplies the options control, creates a
 * fresh controller on each run with the print-added choice taken from that control, checks a
 * file's length against the record layout, and hands back the report built by the print worker.
 */
using System.Windows.Forms;

using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
	public class ExternalAdd : PackagingImportBase<ExternalAddCtl, ExternalAddUI>, IImportOptions, IVisualComponent
	{
		public ExternalAdd()
		{
			MessageClass = "ExternalAdd";
		}

		public string DefaultFileName => GetDefaultImportFile();

        public string Name
		{
			get => ApplicationObjects.DataDictionary.GetText("P.L.EXTERNALADD");
            set { }
		}

		public UserControl GetInterface()
		{
			if (UserInterface == null)
			{
				UserInterface = new ExternalAddUI();
			}
			return UserInterface;
		}

		/// <summary>
		/// GetInterface must have run first, because the check box is read from the control it
		/// creates.
		/// </summary>
		public override bool Run()
		{
			ImportController = new ExternalAddCtl();
			ImportController.PrintAdded = UserInterface.checkBox1.Checked;
			ProgressBar = new FrmProgressBar(true, Name);
			return base.Run();
		}

		public override bool VerifyFile(string filename)
		{
			int offset = 0;
			int expectedOffset = 0;

			return Genlib.ValidateToRecordLayout(typeof(ExternalAddRL), (new System.IO.FileInfo(filename)).Length, out offset, out expectedOffset);
		}

		protected override IReportEngine GetReportEngine()
		{
			IReportEngine report = null;
			ProcessWorker printWorker = ImportController.GetWorker(999);
			if (printWorker != null)
			{
				report = (printWorker as PrintRecordWorker).Report;
			}
			return report;
		}
	}
}

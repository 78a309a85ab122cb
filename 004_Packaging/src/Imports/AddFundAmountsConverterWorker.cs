/*
 * Drains a shared queue of parsed records on a worker thread and checks each fund code and amount
 * through data-dictionary converters. Valid pairs are stored on the record through AddFundAmount.
 * Converter failures reach Field_ValidationError, which attaches them to currentItem, so that
 * field must point at the record while the converters run. When the queue is empty the worker
 * reports it and blocks on WaitProcess until more work arrives or it is stopped.
 */
using System;
using System.Threading;
using System.Linq;

namespace DradaVia.ED.Gov.Packaging.Imports {
	/// <summary>
	/// Worker to validate the fields read from the import file.  Validation involves ensuring that the fields for the AddFundAmounts
	/// as well as the sub record layouts within either have a valid value.  Invalid values result in the record 
	/// being rejected.
	/// </summary>
	class AddFundAmountsConverterWorker : ProcessWorker{
		private const int PROCWORKERID = 6;
		ImportRecordLayoutBase currentItem;

		public AddFundAmountsConverterWorker(): base(){
			base.ID = PROCWORKERID;
		}

		public override void Start(CancellationToken token){
			while(!token.IsCancellationRequested && !IsStopped){
				if (base.Items.Count > 0) {
					ImportRecordLayoutBase item = null;
					Items.TryDequeue(out item);
					// Records that are not in Waiting status are neither converted nor completed
					// here, but WaitItemComplete is still set for them.
					if (item.Status == ItemStatus.Waiting) {
						AddFundAmountsRL src = item as AddFundAmountsRL;
						DataDictionaryImportFieldConverter dd = new DataDictionaryImportFieldConverter("P.F.CODE", true);
						DataDictionaryImportFieldConverter dd2 = new DataDictionaryImportFieldConverter("P.F.AWARDEDFUNDSAMOUNT", true);
						object code = null;
						object val = null;
						dd.ValidationError += Field_ValidationError;
						dd2.ValidationError += Field_ValidationError;

						if (src != null) {
							currentItem = item;
							//need to validate the funds added
							foreach (var fund in src.AddFundFields.Where(o => o != null)) {
								code = dd.StringToField(fund.FundCode);
								if (code != null) {
									val = dd2.StringToField(fund.FundValue);
									// A null conversion result is mapped to Int32.MinValue, and
									// the pair is not added.
									if ((val != null ? Convert.ToInt32(val) : Int32.MinValue) != Int32.MinValue) {
										src.AddFundAmount(code.ToString(), Convert.ToInt32(val));
									}
								}
							}
							currentItem = null;
							base.OnItemComplete(item, true);
						}
					}
					base.WaitItemComplete.Set();
				}
				else {
					base.OnQueueEmpty();
					if (!IsStopped) {
						base.WaitProcess.WaitOne();
					}
				}
			}
		}

		private void Field_ValidationError(object sender, SingleTypeCancelEventArgs<FieldError> e) {
			FieldError err = e.Data;

			// Known errors are recognised by their localized text and rewritten to name the field,
			// value or code. Any other message is prefixed with the rejection text.
			if (err.Message == ApplicationObjects.DataDictionary.GetText("*.M.INVALID_VALUE2")) {
				if (err.FieldItem == "P.F.AWARDEDFUNDSAMOUNT") {
					err.Message = ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected") + " - " + string.Format(ApplicationObjects.DataDictionary.GetText("P.M.NonNumericAmount"), err.Field, err.Value);
				}
				else {
					err.Message = ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected") + " - " + string.Format(ApplicationObjects.DataDictionary.GetText("P.M.InvalidFundCode"), err.Value);
				}
				
			}
			else if (err.Message ==  ApplicationObjects.DataDictionary.GetText("*.M.ENTRY_REQUIRED")) {
				err.Message = ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected") + " - " + string.Format(ApplicationObjects.DataDictionary.GetText("P.M.EmptyField"), err.Field);
			}
			else {
				err.Message = ApplicationObjects.DataDictionary.GetText("P.M.RecordRejected") + " - " + err.Message + ")";
			}
			currentItem.FieldErrors.Add(err);
		}
	}
}

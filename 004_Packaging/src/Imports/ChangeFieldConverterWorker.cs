/*
 * Applies the change slots of each external change record. It takes records off the shared Items
 * queue and turns each slot's text into a typed value, using a data dictionary converter picked by
 * the slot's numeric field code. It then stores the target table, column and value on the record
 * through AddFieldChange. Converters are built on first use and cached per code. Their validation
 * errors reach the record in progress through the currentItem field and the converterError flag,
 * and that shared state relies on the loop finishing one record before it takes the next. A record
 * with errors is passed on as failed through OnItemComplete.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using FileHelpers;

namespace DradaVia.ED.Gov.Packaging.Imports
{
    internal class ChangeFieldConverterWorker : ProcessWorker
    {
        /// <summary>
        /// Converters cached by change field code. An entry is added only for codes the switch in
        /// ConvertValue knows, so an unknown code never gets one.
        /// </summary>
        private Dictionary<int, DataDictionaryImportFieldConverter> converters = new Dictionary<int, DataDictionaryImportFieldConverter>();
        /// <summary>
        /// Set by Field_ValidationError during a conversion. Start clears it before each slot and
        /// reads it right after ConvertValue to decide whether the converted value may be stored.
        /// </summary>
        private bool converterError;
        /// <summary>
        /// The record whose slots are being converted, so the shared ValidationError handler of the
        /// cached converters knows which record gets each FieldError. It is set only while Start
        /// works on one record and is cleared afterwards, so a validation event outside that window
        /// adds no error to any record.
        /// </summary>
        private ImportRecordLayoutBase currentItem;
        /// <summary>
        /// Maps a change field code to the (table, column) it writes, filled by ConvertValue
        /// alongside the converter. Start uses it both to find where a value goes and, when the key
        /// is absent, to drop the slot. Example: code 6 maps to tbl_A_Demographic, NAMEL.
        /// </summary>
        private Dictionary<int, Tuple<string, string>> changeFieldToDBField = new Dictionary<int, Tuple<string, string>>();

        public ChangeFieldConverterWorker()
        {
            // The ID is the value the controllers here pass to GetWorker to fetch a worker, as
            // they do with 999 for their print worker.
            ID = 5;
        }

        /// <summary>
        /// Runs until the token is cancelled or the worker is stopped. It drains the queue while
        /// items are present and blocks on WaitProcess when it is empty. Every dequeued item
        /// signals WaitItemComplete, whether or not it was processed.
        /// </summary>
        public override void Start(CancellationToken token)
        {
            while (!token.IsCancellationRequested && !IsStopped)
            {
                if (Items.Count > 0)
                {
                    ImportRecordLayoutBase item;
                    Items.TryDequeue(out item);
                    // Only items still in Waiting status are converted. An item in any other
                    // status is taken off the queue and only signals WaitItemComplete below.
                    if (item.Status == ItemStatus.Waiting)
                    {
                        // Change slots exist only on ExternalChangeRL, so items of any other
                        // layout are left as they are.
                        if (item is ExternalChangeRL record)
                        {
                            // Must be set before the first conversion so Field_ValidationError
                            // attaches its errors to this record.
                            currentItem = item;

                            // Slots are handled in file order, so the changes are added to the
                            // record in slot order. A null slot is skipped.
                            foreach (var changeField in record.ChangeFields)
                            {
                                if (changeField != null)
                                {
                                    // A code of int.MinValue is handled as no code. With an empty
                                    // or blank value the slot is ignored. With a value present,
                                    // the record gets a non-warning ENTRY_REQUIRED error on the
                                    // change field.
                                    if (changeField.Field > int.MinValue)
                                    {
                                        // Cleared per slot so that an error from an earlier slot
                                        // doesn't block this one.
                                        converterError = false;
                                        // A null or empty value converts to null without calling
                                        // the converter. It becomes DBNull.Value below, so a known
                                        // code with an empty value still adds a change that writes
                                        // a database null.
                                        var changeFieldValue = ConvertValue(changeField.Field, changeField.Value);

                                        // Worked example: code 9 with a city name converts through
                                        // the B.F.PCITY converter and, with no validation error,
                                        // adds (tbl_A_Demographic, PCITY, value). A code missing
                                        // from the switch, such as 21, has no mapping and is
                                        // dropped without an error.
                                        if (!converterError && changeFieldToDBField.ContainsKey(changeField.Field))
                                            record.AddFieldChange(changeFieldToDBField[changeField.Field].Item1, changeFieldToDBField[changeField.Field].Item2, changeFieldValue ?? DBNull.Value);
                                    }
                                    else if (!string.IsNullOrWhiteSpace(changeField.Value))
                                    {
                                        // This error goes straight onto the record rather than
                                        // through Field_ValidationError, so converterError is not
                                        // touched.
                                        var fieldError = new FieldError();
                                        fieldError.Message = ApplicationObjects.DataDictionary.GetText("*.M.ENTRY_REQUIRED");
                                        fieldError.IsWarning = false;
                                        fieldError.Field = $"{ApplicationObjects.DataDictionary.GetText("P.F.CHANGEFIELD")}";
                                        fieldError.FieldItem = "P.F.CHANGEFIELD";
                                        record.FieldErrors.Add(fieldError);
                                    }
                                }
                            }

                            // Cleared once all slots are done, so later validation events are not
                            // charged to this record.
                            currentItem = null;

                            // HasErrors decides the success flag, so a field error from a
                            // converter or from a slot with a value but no code passes the record
                            // on as failed.
                            OnItemComplete(item, !record.HasErrors);
                        }
                    }

                    // Signalled after every dequeued item, processed or not.
                    WaitItemComplete.Set();
                }
                else
                {
                    // With the queue empty, OnQueueEmpty runs first. The worker then blocks on
                    // WaitProcess unless it has already been stopped, so a stop raised during
                    // OnQueueEmpty doesn't leave it waiting.
                    OnQueueEmpty();

                    if (!IsStopped)
                        WaitProcess.WaitOne();
                }
            }
        }

        /// <summary>
        /// Returns the converted value for one slot, or null when the text is null or empty or the
        /// code has no converter. The first call for a code builds its converter, subscribes
        /// Field_ValidationError, caches the converter and stores the code's target column in
        /// changeFieldToDBField. Later calls for that code reuse all of these.
        /// </summary>
        public object ConvertValue(int changefield, string from)
        {
            object returnValue = null;

            // Unknown codes leave no cache entry, so each call with one runs the switch again and
            // still returns null.
            if (!converters.ContainsKey(changefield))
            {
                DataDictionaryImportFieldConverter converter = null;

                // Each case pairs a data dictionary item name for the converter with the table and
                // column the value is written to. Codes not listed, such as 21, 34 or 304, get
                // neither.
                switch (changefield)
                {
                    case 4:
                        converter = new DataDictionaryImportFieldConverter("B.F.NAMEF", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "NAMEF");
                        break;

                    case 5:
                        converter = new DataDictionaryImportFieldConverter("B.F.NAMEM", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "NAMEM");
                        break;

                    case 6:
                        converter = new DataDictionaryImportFieldConverter("B.F.NAMEL", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "NAMEL");
                        break;

                    case 7:
                        converter = new DataDictionaryImportFieldConverter("B.F.SSNCURR", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "SSNCURR");
                        break;

                    case 8:
                        converter = new DataDictionaryImportFieldConverter("B.F.PADDRESS", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "PADDRESS");
                        break;

                    case 9:
                        converter = new DataDictionaryImportFieldConverter("B.F.PCITY", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "PCITY");
                        break;

                    case 10:
                        converter = new DataDictionaryImportFieldConverter("B.F.PSTATE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "PSTATE");
                        break;

                    case 11:
                        converter = new DataDictionaryImportFieldConverter("B.F.PZIP", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "PZIP");
                        break;

                    case 12:
                        converter = new DataDictionaryImportFieldConverter("B.F.LADDRESS", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LADDRESS");
                        break;

                    case 13:
                        converter = new DataDictionaryImportFieldConverter("B.F.LCITY", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LCITY");
                        break;

                    case 14:
                        converter = new DataDictionaryImportFieldConverter("B.F.LSTATE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LSTATE");
                        break;

                    case 15:
                        converter = new DataDictionaryImportFieldConverter("B.F.LZIP", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LZIP");
                        break;

                    case 16:
                        converter = new DataDictionaryImportFieldConverter("B.F.PPHONE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "PPHONE");
                        break;

                    case 17:
                        converter = new DataDictionaryImportFieldConverter("B.F.LICNUM", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LICNUM");
                        break;

                    case 18:
                        converter = new DataDictionaryImportFieldConverter("B.F.LICSTATE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LICSTATE");
                        break;

                    case 19:
                        converter = new DataDictionaryImportFieldConverter("B.F.STATELEGAL", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "STATELEGAL");
                        break;

                    // Codes 20, 299 and 302 are the only converters built with the yyyyMMdd
                    // pattern, so their slot text is read as eight digits in year, month, day
                    // order.
                    case 20:
                        converter = new DataDictionaryImportFieldConverter("B.F.DOB", false, "yyyyMMdd", string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "DOB");
                        break;

                    // Code 22 reads through the P.F.EFC(1) item but writes the EFC column. From
                    // here on the targets mix tbl_P_Student, tbl_A_Demographic and
                    // tbl_P_StudentTermDef.
                    case 22:
                        converter = new DataDictionaryImportFieldConverter("P.F.EFC(1)", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "EFC");
                        break;

                    case 23:
                        converter = new DataDictionaryImportFieldConverter("P.F.AYPROFILE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "AYPROFILE");
                        break;

                    case 24:
                        converter = new DataDictionaryImportFieldConverter("P.F.DEFAULTSTATUS", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "DEFAULTSTATUS");
                        break;

                    case 25:
                        converter = new DataDictionaryImportFieldConverter("P.F.SAP", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "SAP");
                        break;

                    case 26:
                        converter = new DataDictionaryImportFieldConverter("P.F.BUDCODE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "BUDCODE");
                        break;

                    case 27:
                        converter = new DataDictionaryImportFieldConverter("B.F.DEPENDENCYSTATUS", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "DEPENDENCYSTATUS");
                        break;

                    case 28:
                        converter = new DataDictionaryImportFieldConverter("P.F.VERTYPE", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "VERTYPE");
                        break;

                    // Codes 29 to 33 share the ENROLLSTATUS_IMPORT item and differ only in target
                    // column, ENROLLDESC1 to ENROLLDESC5. Each code still gets its own cached
                    // converter instance.
                    case 29:
                        converter = new DataDictionaryImportFieldConverter("P.F.ENROLLSTATUS_IMPORT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_StudentTermDef", "ENROLLDESC1");
                        break;

                    case 30:
                        converter = new DataDictionaryImportFieldConverter("P.F.ENROLLSTATUS_IMPORT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_StudentTermDef", "ENROLLDESC2");
                        break;

                    case 31:
                        converter = new DataDictionaryImportFieldConverter("P.F.ENROLLSTATUS_IMPORT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_StudentTermDef", "ENROLLDESC3");
                        break;

                    case 32:
                        converter = new DataDictionaryImportFieldConverter("P.F.ENROLLSTATUS_IMPORT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_StudentTermDef", "ENROLLDESC4");
                        break;

                    case 33:
                        converter = new DataDictionaryImportFieldConverter("P.F.ENROLLSTATUS_IMPORT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_StudentTermDef", "ENROLLDESC5");
                        break;

                    case 37:
                        converter = new DataDictionaryImportFieldConverter("P.F.TI", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "TI");
                        break;

                    case 39:
                        converter = new DataDictionaryImportFieldConverter("P.F.YRCOLL(1)", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "YRCOLL");
                        break;

                    // The item name and the column differ here: P.F.HOUSE writes HOUSEPLAN.
                    case 40:
                        converter = new DataDictionaryImportFieldConverter("P.F.HOUSE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "HOUSEPLAN");
                        break;

                    case 43:
                        converter = new DataDictionaryImportFieldConverter("P.F.INTWORKSTUDY", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "INTWORKSTUDY");
                        break;

                    case 44:
                        converter = new DataDictionaryImportFieldConverter("P.F.INTLOAN", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "INTLOAN");
                        break;

                    case 45:
                        converter = new DataDictionaryImportFieldConverter("P.F.AGGSUB", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "AGGSUB");
                        break;

                    case 46:
                        converter = new DataDictionaryImportFieldConverter("P.F.AGGUNSUB", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "AGGUNSUB");
                        break;

                    case 47:
                        converter = new DataDictionaryImportFieldConverter("P.F.AGGPERKINS", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "AGGPERKINS");
                        break;

                    case 52:
                        converter = new DataDictionaryImportFieldConverter("P.F.PKGRSLT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "PKGRSLT");
                        break;

                    case 292:
                        converter = new DataDictionaryImportFieldConverter("P.F.AUTOZERO", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "AUTOZERO");
                        break;

                    case 294:
                        converter = new DataDictionaryImportFieldConverter("P.F.PELLEFC", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "PELLEFC");
                        break;

                    case 295:
                        converter = new DataDictionaryImportFieldConverter("B.F.LPHONE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "LPHONE");
                        break;

                    case 296:
                        converter = new DataDictionaryImportFieldConverter("B.F.PELLSTAT", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_A_Demographic", "PELLSTAT");
                        break;

                    case 298:
                        converter = new DataDictionaryImportFieldConverter("P.F.SIMPNEEDS", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "SIMPNEEDS");
                        break;

                    case 299:
                        converter = new DataDictionaryImportFieldConverter("P.F.ENDDATE", false, "yyyyMMdd", string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "ENDDATE");
                        break;

                    case 300:
                        converter = new DataDictionaryImportFieldConverter("P.F.DEGREE", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "DEGREE");
                        break;

                    case 301:
                        converter = new DataDictionaryImportFieldConverter("P.F.PELL_ELIGIBLE", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "PELL_ELIGIBLE");
                        break;

                    case 302:
                        converter = new DataDictionaryImportFieldConverter("P.F.RECDATE", true, "yyyyMMdd", string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "RECDATE");
                        break;

                    case 303:
                        converter = new DataDictionaryImportFieldConverter("P.F.PC", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "PC");
                        break;

                    case 305:
                        converter = new DataDictionaryImportFieldConverter("P.F.NEXTBATCH", true, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "NEXTBATCH");
                        break;

                    // Another case where the item name and the column differ: STUDENTPELLCOA
                    // writes PELLCOA.
                    case 306:
                        converter = new DataDictionaryImportFieldConverter("P.F.STUDENTPELLCOA", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("Tbl_P_Student", "PELLCOA");
                        break;

                    case 307:
                        converter = new DataDictionaryImportFieldConverter("P.F.PARSTLEGAL(1)", false, string.Empty, string.Empty, true);
                        changeFieldToDBField[changefield] = new Tuple<string, string>("tbl_P_Student", "PARSTLEGAL");
                        break;
                }

                // Only a known code reaches here with a converter. Subscribing once at creation
                // means the handler runs for every later conversion through this cached converter.
                if (converter != null)
                {
                    converter.ValidationError += Field_ValidationError;
                    converters[changefield] = converter;
                }
            }

            // The ContainsKey check keeps an unknown code from throwing, and the empty check means
            // converters never receive empty text.
            if (!string.IsNullOrEmpty(from) && converters.ContainsKey(changefield) && converters[changefield] != null)
                returnValue = converters[changefield].StringToField(from);

            return returnValue;
        }

        /// <summary>
        /// Shared handler for every cached converter. It marks the current slot as failed so Start
        /// skips storing the value, and copies the converter's FieldError onto the record in
        /// progress.
        /// </summary>
        private void Field_ValidationError(object sender, SingleTypeCancelEventArgs<FieldError> e)
        {
            converterError = true;

            if (currentItem != null)
                currentItem.FieldErrors.Add(e.Data);
        }
    }
}

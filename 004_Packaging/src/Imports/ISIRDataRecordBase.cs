/*
 * Holds one ISIR import row plus the outcome flags set while it is processed, and turns that
 * outcome into report lines. GetReportData chooses a layout from the record's state: records with
 * field errors that were not skipped print one block per error, skipped records print a block only
 * when IsPackaged or HighertransactionExists is set, and added records print one line only when
 * PrintList is set. The print worker writes each returned line to its report in order.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace DradaVia.ED.Gov.Packaging.Imports
{
  class ISIRDataRecordBase : ImportDBRecordBase
  {
	#region Properties
	public bool IsPackaged { get; set; }
     
	  public bool HighertransactionExists { get; set; }

	  public bool Overlay { get; set; }

	public bool PrintList { get; set; }
	#endregion
	#region Supporting Methods
	public string[] GetReportData()
    {
      var results = new List<string>();

      //accumulates the fieldErrors in the order added
      if ((this.FieldErrors.Count > 0) && (this.Status != ProcessStatusEnum.Skipped))
      {
        //build a string of all the errors
        foreach (var error in this.FieldErrors)
        {
          // The SSN and name header is repeated for every error, so a record with three errors
          // gives three blocks, each with a header, a field/value line, an optional
          // skipped-message line and a blank separator.
          results.Add(this.DisplaySSNAndAllNames(this.Data["SSNORIG"].ToString(),this.Data["NAMEF"].ToString(),this.Data["NAMEM"].ToString(),this.Data["NAMEL"].ToString()));
          // The field name is left-aligned in a 50-character column so that the values line up.
          results.Add(string.Format("{0,-50}{1}", error.Field, error.Value));

          if (!string.IsNullOrEmpty(error.Message))
          {
            results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.SKIPPED"), error.Message));
          }
          results.Add(string.Empty);
        }
      }
      else if (this.Status == ProcessStatusEnum.Skipped)
      {
		// IsPackaged is checked first, so it wins when both flags are set; a skipped record with
		// neither flag set adds no lines.
		if (this.IsPackaged)
		{
		  results.Add(this.DisplaySSNAndAllNames(this.Data["SSNORIG"].ToString(), this.Data["NAMEF"].ToString(), this.Data["NAMEM"].ToString(), this.Data["NAMEL"].ToString()));
		  results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.SKIPPED"), ApplicationObjects.DataDictionary.GetText("P.L.IMPORTPKGISIRDATASKIPPED(1)")));
		  results.Add(string.Empty);
		}
		else if (this.HighertransactionExists)
		{
		  results.Add(this.DisplaySSNAndAllNames(this.Data["SSNORIG"].ToString(), this.Data["NAMEF"].ToString(), this.Data["NAMEM"].ToString(), this.Data["NAMEL"].ToString()));
          results.Add(string.Format("{0} - {1}", ApplicationObjects.DataDictionary.GetText("*.L.SKIPPED"), ApplicationObjects.DataDictionary.GetText("P.L.IMPORTPKGISIRDATASKIPPED")));
          results.Add(string.Empty);
		}
	  }
      else if (this.Status == ProcessStatusEnum.Added)
      {
		if (this.PrintList)
		{
			// The name is padded to 50 characters so that the Added label starts in the same
			// column as the error values.
			results.Add(string.Format("{0}{1}", DisplaySSNAndAllNames(this.Data["SSNORIG"].ToString(), this.Data["NAMEF"].ToString(), this.Data["NAMEM"].ToString(), this.Data["NAMEL"].ToString()).PadRight(50),
						ApplicationObjects.DataDictionary.GetText("*.L.ADDED")));
		}
     }
	  
      // The array is empty for any other status, or for an Added record when PrintList is false.
      return results.ToArray();
    }

	private string DisplaySSNAndAllNames(string ssn, string namef, string namem, string namel)
	{
	  // Whether the last name is null or empty is passed as the last argument to FormatName.
	  return string.Format("{0}   {1}", Genlib.FormatSSN(ssn), Genlib.FormatName(namef, namem, namel, string.IsNullOrEmpty(namel)));
	}
	#endregion
  }
}

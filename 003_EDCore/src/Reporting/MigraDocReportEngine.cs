/*
 * Builds fixed-width text reports as MigraDoc documents, turning character counts into page points
 * by measuring "W" (or "I") in the default font. A caller starts a document with NewReport or
 * InsertAveryTemplate, then writes lines, headers, footers and tables. Output lands in the current
 * section `body`, or in the list header table while ListHeaderOn is set. The table, text-layout
 * and sub-report helpers return objects whose Commit events append their finished content to that
 * same place. A sub-report is a child engine that collects its own sections and pushes them into
 * the parent's Document when WriteSubReportToReport runs. Most public methods call
 * ValidateReportStarted first, so they throw until a document or sub-report section exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.IO;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Drawing;
using static DradaVia.ED.Gov.PrintingEnum;

namespace DradaVia.ED.Gov
{
	using MigraDoc = MigraDocCore;
	#region Public Classes
	public class MigraDocReportEngine : MigraDocEngineBase, IFixedFormatReportEngine, IReportEngine
	{
		#region Fields
		/// <summary>
		/// The section that currently receives output. In a sub-report it is a free-standing
		/// Section that is not yet in any Document, and WriteSubReportToReport sets it to null.
		/// </summary>
		private Section body;
		/// <summary>
		/// Set by MarkGroup and cleared by StopGroup. While it is set, WriteLine appends to the
		/// paragraph MarkGroup added instead of starting new paragraphs, and list header rows get
		/// KeepWith.
		/// </summary>
		private bool isInGroup;
		/// <summary>
		/// A one-column table of repeating heading rows, created lazily by SetListHeader. While
		/// ListHeaderOn is set it also receives WriteLine rows and committed tables.
		/// </summary>
		private Table listHeader;
		private bool listHeaderOn;
		private bool isSubReport;
		/// <summary>
		/// Only a sub-report engine has this list. It holds the first section plus every section
		/// SectionBreak creates, and SubReport_Commit appends each one to the parent document in
		/// that order.
		/// </summary>
		private List<Section> subReportSections;
		/// <summary>
		/// Set only by InsertAveryTemplate. Dispose hands it to the temp-file registry.
		/// </summary>
		private string tempFile = string.Empty;
		private List<Paragraph> groupItems = new List<Paragraph>();
		#endregion

		#region CTOR/DTOR
		/// <summary>
		/// Uses a monospace font by default because every width and line count here comes from the
		/// size of a single character.
		/// </summary>
		public MigraDocReportEngine()
		{
			DefaultFontName = FontFamily.GenericMonospace.Name;
			DefaultFontSize = 10.0f;
		}
		#endregion

		#region IFixedFormatReportEngine Stuff
		#region Properties
		public event EventHandler<SingleTypeCancelEventArgs<MigraDocReportEngine>> CommitSubReport;

		public string DefaultFontName { get; set; }

		public float DefaultFontSize { get; set; }

		/// <summary>
		/// The change handler runs only when the value actually flips, so setting the same value
		/// twice does not attach or detach the table again.
		/// </summary>
		public bool ListHeaderOn
		{
			get { return listHeaderOn; }
			set
			{
				if (listHeaderOn != value)
				{
					listHeaderOn = value;
					OnListHeaderStateChanged();
				}
			}
		}

		public bool IsSubReport
		{
			get { return isSubReport; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The "####" placeholders are swapped for live page fields. Because "PAGE: ####" is a
		/// prefix of the longer pattern, pIndex anchors both branches. For "Report PAGE: #### OF
		/// ####", pIndex is 7, so the text is "Report PAGE: ", then the page field, then
		/// Substring(17, 4) = " OF ", then the total-pages field, then Substring(25), which is
		/// empty.
		/// </summary>
		public void AddFooter(string footer)
		{
			ValidateReportStarted();

			int pageIndex = footer.IndexOf("PAGE: #### OF ####", StringComparison.InvariantCultureIgnoreCase);
			int pIndex = footer.IndexOf("PAGE: ####", StringComparison.InvariantCultureIgnoreCase);

			Paragraph p = new Paragraph();
			if (pageIndex > -1)
			{
				p.AddText(ChangeSpaces(footer.Substring(0, (pIndex + 6))));
				p.AddPageField();
				p.AddText(ChangeSpaces(footer.Substring((pIndex + 10), 4)));
				p.AddNumPagesField();
				p.AddText(ChangeSpaces(footer.Substring(pIndex + 18)));
			}
			else if (pIndex > -1)
			{
				p.AddText(ChangeSpaces(footer.Substring(0, (pIndex + 6))));
				p.AddPageField();
				p.AddText(ChangeSpaces(footer.Substring((pIndex + 10))));
			}
			else
			{
				p.AddText(ChangeSpaces(footer));
			}
			// Each call adds another paragraph, so repeated calls stack footer lines instead of
			// replacing them.
			body.Footers.Primary.Add(p);
		}

		/// <summary>
		/// The returned table reports its size in characters per line. Nothing reaches the footer
		/// until its Commit event fires.
		/// </summary>
		public IFixedFormatReportTable AddFooterTable(int columns)
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = GetMaxCharactersPerLine();
			MigraDocTable table = new MigraDocTable(size, nCharPerLine, columns, MigraDocTable.TableMode.Table);
			table.Commit += new EventHandler<SingleTypeCancelEventArgs<Table>>(FooterTable_Commit);
			return table;
		}

		public void AddHeader(string header)
		{
			ValidateReportStarted();

			int pageIndex = header.IndexOf("PAGE: #### OF ####", StringComparison.InvariantCultureIgnoreCase);
			int pIndex = header.IndexOf("PAGE: ####", StringComparison.InvariantCultureIgnoreCase);

			Paragraph p = new Paragraph();
			if (pageIndex > -1)
			{
				p.AddText(ChangeSpaces(header.Substring(0, (pIndex + 6))));
				p.AddPageField();
				p.AddText(ChangeSpaces(header.Substring((pIndex + 10), 4)));
				p.AddNumPagesField();
				p.AddText(ChangeSpaces(header.Substring(pIndex + 18)));
			}
			else if (pIndex > -1)
			{
				p.AddText(ChangeSpaces(header.Substring(0, (pIndex + 6))));
				p.AddPageField();
				p.AddText(ChangeSpaces(header.Substring((pIndex + 10))));
			}
			else
			{
				p.AddText(ChangeSpaces(header));
			}
			body.Headers.Primary.Add(p);
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			// Moves the body below the grown header: line height times header lines, plus a
			// quarter inch. For example, 3 header lines at 12 pt give 36 + 18 = 54 pt.
			body.PageSetup.TopMargin = (measurer.MeasureString("I", MigraDoc.DocumentObjectModel.UnitType.Point).Height * CalculateNumberOfHeaderLines()) + Unit.FromInch(0.25);
		}

		public IFixedFormatReportTable AddHeaderTable(int columns)
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = GetMaxCharactersPerLine();
			MigraDocTable table = new MigraDocTable(size, nCharPerLine, columns, MigraDocTable.TableMode.Table);
			table.Commit += new EventHandler<SingleTypeCancelEventArgs<Table>>(HeaderTable_Commit);
			return table;
		}

		/// <summary>
		/// Adds the bookmark text as a nearly invisible paragraph. A tiny white font keeps it from
		/// showing, while its outline level still creates a PDF outline entry that points at this
		/// spot.
		/// </summary>
		public void AddBookmark(string bookmarkname, BookmarkLevel level = BookmarkLevel.Level1)
		{
			ValidateReportStarted();
			Paragraph p = body.AddParagraph();
			p.Format.Font.Size = 0.0001f;
			p.Format.Font.Color = Colors.White;
			p.Format.SpaceBefore = 0;
			p.Format.SpaceAfter = 0;
			p.AddText(bookmarkname);
			switch (level)
			{
				case BookmarkLevel.Level2:
					p.Format.OutlineLevel = OutlineLevel.Level2;
					break;
				case BookmarkLevel.Level3:
					p.Format.OutlineLevel = OutlineLevel.Level3;
					break;
				case BookmarkLevel.Level1:
					p.Format.OutlineLevel = OutlineLevel.Level1;
					break;
			}
		}

		public void ClearFooter()
		{
			ValidateReportStarted();
			body.Footers.Primary.SetNull();
		}

		public void ClearHeader()
		{
			ValidateReportStarted();
			body.Headers.Primary.SetNull();
		}

		/// <summary>
		/// Turning the flag off first lets OnListHeaderStateChanged detach a table that is already
		/// in the body. The table is then cleared and dropped, so the next SetListHeader builds a
		/// fresh one.
		/// </summary>
		public void ClearListHeader()
		{
			ListHeaderOn = false;
			if (null != listHeader)
			{
				listHeader.SetNull();
			}
			listHeader = null;
		}

		public void DoListHeader()
		{
			ListHeaderOn = true;
		}

		public void DoRule(char c = '*')
		{
			ValidateReportStarted();
			WriteLine(GetRule(c));
		}

		/// <summary>
		/// Counts only paragraphs. Header or footer tables add nothing here, unlike
		/// CalculateNumberOfHeaderLines.
		/// </summary>
		public int GetFooterLineCount()
		{
			ValidateReportStarted();
			int footerlinecount = 0;
			if (!body.Footers.Primary.IsNull())
			{
				foreach (DocumentObject dob in body.Footers.Primary.Elements)
				{
					if (dob.GetType() == typeof(Paragraph))
					{
						footerlinecount++;
					}
				}
			}
			return footerlinecount;
		}

		public int GetHeaderLineCount()
		{
			ValidateReportStarted();
			int headerlinecount = 0;
			if (!body.Headers.Primary.IsNull())
			{
				foreach (DocumentObject dob in body.Headers.Primary.Elements)
				{
					if (dob.GetType() == typeof(Paragraph))
					{
						headerlinecount++;
					}
				}
			}
			return headerlinecount;
		}

		public int GetListHeaderLineCount()
		{
			if (null == listHeader)
			{
				return 0;
			}
			return listHeader.Rows.Count;
		}

		/// <summary>
		/// Page width comes from the page format, not from PageSetup.PageWidth. For example, Letter
		/// is 612 pt, minus two 18 pt margins leaves 576 pt; if "W" measures 6 pt, that is 96
		/// characters.
		/// </summary>
		public int GetMaxCharactersPerLine()
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			Unit w;
			Unit h;
			PageSetup.GetPageSize(body.PageSetup.PageFormat, out w, out h);
			return Convert.ToInt32(Math.Floor(((w.Point - body.PageSetup.LeftMargin.Point) - body.PageSetup.RightMargin.Point) / measurer.MeasureString("W", MigraDoc.DocumentObjectModel.UnitType.Point).Width));
		}

		public void SetMargins(double? left, double? top, double? right, double? bottom)
		{
			ValidateReportStarted();
			if (null != body)
			{
				if (left.HasValue)
				{
					body.PageSetup.LeftMargin = new Unit(left.Value, UnitType.Inch);
				}
				if (top.HasValue)
				{
					body.PageSetup.TopMargin = new Unit(top.Value, UnitType.Inch);
				}
				if (right.HasValue)
				{
					body.PageSetup.RightMargin = new Unit(right.Value, UnitType.Inch);
				}
				if (bottom.HasValue)
				{
					body.PageSetup.BottomMargin = new Unit(bottom.Value, UnitType.Inch);
				}
			}
		}

		public int GetMaxLinesPerPage()
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			// Divides the page height, less the header and footer distances, by the line height.
			// For example, (792 − 18 − 18) / 12 = 63 lines.
			return Convert.ToInt32(Math.Floor(((body.PageSetup.PageHeight.Point - body.PageSetup.HeaderDistance.Point) - body.PageSetup.FooterDistance.Point) / measurer.MeasureString("W", MigraDoc.DocumentObjectModel.UnitType.Point).Height));
		}

		/// <summary>
		/// Estimates the current line on the page. A table counts as its row count and any other
		/// body element counts as one line. For example, with 63 maximum lines, 3 header lines and
		/// 1 footer line, 59 lines are available; 70 counted lines give 70 % 59 + 3 = 14.
		/// </summary>
		public int GetLine()
		{
			int lineCount = 0;

			foreach (DocumentObject dob in body.Elements)
			{
				if (dob.GetType() == typeof(Table))
				{
					lineCount += (dob as Table).Rows.Count;
				}
				else
				{
					lineCount += 1;
				}
			}

			int maxLinesPerPage = GetMaxLinesPerPage();
			int hlineCount = GetHeaderLineCount();
			int flineCount = GetFooterLineCount();
			int availableLinesPerPage = maxLinesPerPage - hlineCount - flineCount;

			return ((lineCount % availableLinesPerPage) + hlineCount);
		}

		public string GetRule(char c = '*')
		{
			return new string(c, GetMaxCharactersPerLine());
		}

		/// <summary>
		/// Builds a three-column header table. Row one holds the report date, a fixed title and the
		/// page number. Row two holds the time and module. Then come the title row spanning all
		/// columns, an optional query/sort row, an optional privacy-statement row and a closing
		/// rule of asterisks.
		/// </summary>
		public void InitStandardHeader(string module, string title, string query, string sort, bool printPrivacyStatement)
		{
			ValidateReportStarted();
			MigraDoc.DocumentObjectModel.TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			Table table = null;

			table = body.Headers.Primary.AddTable();
			table.RightPadding = 0;
			table.LeftPadding = 0;
			table.AddColumn().Format.Alignment = ParagraphAlignment.Left;
			table.AddColumn().Format.Alignment = ParagraphAlignment.Center;
			table.AddColumn().Format.Alignment = ParagraphAlignment.Right;

			Row row = table.AddRow();
			row.HeadingFormat = false;

			Paragraph p = new Paragraph();
			p.AddText("Report Date:\u00a0");
			p.AddDateField("MM/dd/yyyy");
			row.Cells[0].Add(p);

			row.Cells[1].AddParagraph("CONTOSO AGENCY");

			p = new Paragraph();
			p.AddText("Page:\u00a0");
			p.AddPageField();
			row.Cells[2].Add(p);

			row = table.AddRow();
			p = new Paragraph();
			p.AddText("Report Time:\u00a0");
			p.AddDateField("HH:mm:ss");
			row.Cells[0].Add(p);

			row.Cells[1].AddParagraph(module);
			row.Cells[2].AddParagraph(string.Empty);

			row = table.AddRow();
			row.Cells[0].AddParagraph(title);
			row.Cells[0].MergeRight = 2;
			row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

			double sortwidth = 0;

			// When a sort is given, the query sits centered in the middle cell and the sort goes
			// in the right cell. With only a query, it spans all three columns.
			if (!string.IsNullOrEmpty(query) || !string.IsNullOrEmpty(sort))
			{
				row = table.AddRow();
				if (!string.IsNullOrEmpty(sort))
				{
					row.Cells[0].AddParagraph(string.Empty);
					if (!string.IsNullOrEmpty(query))
					{
						row.Cells[1].AddParagraph(query);
						row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
					}
					if (!string.IsNullOrEmpty(sort))
					{
						p = new Paragraph();
						p.AddText("Sort: ");
						p.AddText(sort);
						sortwidth = measurer.MeasureString(string.Format("Sort: {0}", sort)).Width;
						row.Cells[2].Add(p);
					}
				}
				else
				{
					row.Cells[0].AddParagraph(query);
					row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
					row.Cells[0].MergeRight = 2;
				}
			}

			if (printPrivacyStatement)
			{
				row = table.AddRow();
				row.Cells[0].AddParagraph("THIS DOCUMENT CONTAINS SENSITIVE INFORMATION PROTECTED BY THE PRIVACY ACT");
				row.Cells[0].MergeRight = 2;
				row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
			}

			row = table.AddRow();
			row.Cells[0].AddParagraph(GetRule('*'));
			row.Cells[0].MergeRight = 2;
			row.Cells[0].Format.Alignment = ParagraphAlignment.Left;

			Unit w;
			Unit h;
			PageSetup.GetPageSize(body.PageSetup.PageFormat, out w, out h);
			double newWidth = w.Point - body.PageSetup.LeftMargin - body.PageSetup.RightMargin;
			// The left column fits the date label. The right column is at least as wide as the
			// left, or as wide as the sort text. The middle column takes the rest of the usable
			// width.
			table.Columns[0].Width = measurer.MeasureString("Report Date: MM/dd/yyyy", UnitType.Point).Width;
			table.Columns[2].Width = Math.Max(table.Columns[0].Width, sortwidth);
			table.Columns[1].Width = newWidth - (table.Columns[0].Width + table.Columns[2].Width);

			// Adjust for when module name is long enough to kick table over into another line of the header
			if (measurer.MeasureString(module, UnitType.Point).Width > table.Columns[1].Width)
			{
				double diff = measurer.MeasureString(module, UnitType.Point).Width - table.Columns[1].Width.Point;
				table.Columns[2].Width -= diff;
				table.Columns[1].Width += diff;
			}

			// Sets the top margin from the row count rather than CalculateNumberOfHeaderLines, at
			// one line height per row plus a quarter inch.
			body.PageSetup.TopMargin = (table.Rows.Count * measurer.MeasureString("I", MigraDoc.DocumentObjectModel.UnitType.Point).Height) + Unit.FromInch(0.25);
		}

		/// <summary>
		/// Starts a group. It drops KeepWithNext on the last paragraph, or on the previous
		/// section's last paragraph when this section has none, so the group does not pull earlier
		/// text along. Errors while doing so are ignored. The new KeepTogether paragraph is where
		/// WriteLine collects the group's lines, so the group stays on one page.
		/// </summary>
		public void MarkGroup()
		{
			isInGroup = true;
			try
			{
				if (null != body.Elements)
				{
					if (null != body.LastParagraph)
					{
						body.LastParagraph.Format.KeepWithNext = false;
					}
					else if (!IsSubReport && (null != body.PreviousSection()) && (null != body.PreviousSection().LastParagraph))
					{
						body.PreviousSection().LastParagraph.Format.KeepWithNext = false;
					}
				}
			}
			catch (Exception) { }
			body.AddParagraph().Format.KeepTogether = true;
		}

		/// <summary>
		/// Does nothing for a sub-report and returns false; a sub-report gets its section from
		/// InsertSubReport instead. Otherwise it creates a Letter document with quarter-inch
		/// margins and distances, applies the default font to the Normal style and opens the first
		/// section. Failures are logged and reported as false.
		/// </summary>
		public override bool NewReport(int startPageNumber = 1)
		{
			bool success = false;
			if (!isSubReport)
			{
				try
				{
					Report = new Document();
					PageSetup g = Report.DefaultPageSetup.Clone();
					g.BottomMargin = Unit.FromInch(0.25);
					g.LeftMargin = Unit.FromInch(0.25);
					g.RightMargin = Unit.FromInch(0.25);
					g.TopMargin = Unit.FromInch(0.25);
					g.PageFormat = PageFormat.Letter;
					g.PageHeight = Unit.FromInch(11);
					g.PageWidth = Unit.FromInch(8.5);
					g.HeaderDistance = Unit.FromInch(0.25);
					g.FooterDistance = Unit.FromInch(0.25);

					Style style = Report.Styles[StyleNames.Normal];
					style.Font.Name = DefaultFontName;
					style.Font.Size = DefaultFontSize;

					body = Report.AddSection();
					body.PageSetup = g;
					success = true;
				}
				catch (Exception ex)
				{
					ApplicationObjects.Logger.LogException(ex, true, ExceptionLoggingEnum.ExceptionType.Error);
					success = false;
				}
			}
			return success;
		}

		public void NextLine(int linesToSkip = 1)
		{
			for (int a = 0; a < linesToSkip; a++)
			{
				WriteLine(string.Empty);
			}
		}

		public void SectionBreak(bool resetpagenumbering)
		{
			// Copies the page setup field by field, so the new section keeps the current page
			// size, margins and distances.
			PageSetup backuppagesetup = new PageSetup();
			backuppagesetup.PageFormat = body.PageSetup.PageFormat;
			backuppagesetup.SectionStart = body.PageSetup.SectionStart;
			backuppagesetup.Orientation = body.PageSetup.Orientation;
			backuppagesetup.PageWidth = body.PageSetup.PageWidth;
			backuppagesetup.PageHeight = body.PageSetup.PageHeight;
			backuppagesetup.TopMargin = body.PageSetup.TopMargin;
			backuppagesetup.BottomMargin = body.PageSetup.BottomMargin;
			backuppagesetup.LeftMargin = body.PageSetup.LeftMargin;
			backuppagesetup.RightMargin = body.PageSetup.RightMargin;
			backuppagesetup.HeaderDistance = body.PageSetup.HeaderDistance;
			backuppagesetup.FooterDistance = body.PageSetup.FooterDistance;
			backuppagesetup.OddAndEvenPagesHeaderFooter = body.PageSetup.OddAndEvenPagesHeaderFooter;
			backuppagesetup.DifferentFirstPageHeaderFooter = body.PageSetup.DifferentFirstPageHeaderFooter;
			backuppagesetup.MirrorMargins = body.PageSetup.MirrorMargins;
			backuppagesetup.HorizontalPageBreak = body.PageSetup.HorizontalPageBreak;

			// A sub-report's sections stay in its own list until it is committed. A top-level
			// report adds the section straight to the document.
			if (isSubReport)
			{
				body = new Section();
				subReportSections.Add(body);
			}
			else
			{
				body = Report.AddSection();
			}
			body.PageSetup = backuppagesetup;
			body.Headers.Primary.SetNull();
			body.Footers.Primary.SetNull();

			if (resetpagenumbering)
			{
				body.PageSetup.StartingNumber = 1;
			}
		}

		/// <summary>
		/// A plain page break keeps both header and footer. Skipping either one needs a new
		/// section, which starts with both cleared, so the kept one is cloned back from the old
		/// section.
		/// </summary>
		public void NextPage(bool outputheader = true, bool outputfooter = true)
		{
			if (!outputheader || !outputfooter)
			{
				Section backup = body;
				SectionBreak(false);
				if (outputheader)
				{
					body.Headers.Primary = backup.Headers.Primary.Clone();
				}
				if (outputfooter)
				{
					body.Footers.Primary = backup.Footers.Primary.Clone();
				}
			}
			else
			{
				body.AddPageBreak();
			}
		}

		/// <summary>
		/// The row index is zero-based, and missing rows are padded with empty heading rows. For
		/// example, calling with lineNum 2 on an empty table adds rows 0 and 1 empty, then appends
		/// row 2 holding the text; a later call with 0 replaces row 0. Heading rows repeat at the
		/// top of each page the table spans.
		/// </summary>
		public void SetListHeader(int lineNum, string line)
		{
			if (null == listHeader)
			{
				Unit w;
				Unit h;
				PageSetup.GetPageSize(body.PageSetup.PageFormat, out w, out h);
				listHeader = new Table();
				// The column width comes from the page format width; margins are not subtracted.
				listHeader.AddColumn(w);
				if (listHeaderOn)
				{
					body.Add(listHeader);
				}
			}

			while (listHeader.Rows.Count < lineNum)
			{
				var row2 = listHeader.Rows.AddRow();
				row2.HeadingFormat = true;
				row2.Cells[0].AddParagraph(string.Empty);
			}

			if (lineNum < listHeader.Rows.Count)
			{
				listHeader.Rows[lineNum].Cells[0].Elements.Clear();
				listHeader.Rows[lineNum].Cells[0].AddParagraph(ChangeSpaces(line));
			}
			else
			{
				var createP = new Paragraph();
				createP.AddText(ChangeSpaces(line));
				var row = listHeader.AddRow();
				row.HeadingFormat = true;
				row.Cells[0].Add(createP);
			}
		}

		/// <summary>
		/// Ends a group by releasing the keep-with link on the last list header row, or the
		/// KeepWithNext on the last paragraph.
		/// </summary>
		public void StopGroup()
		{
			ValidateReportStarted();
			if (ListHeaderOn)
			{
				if (listHeader.Rows.Count > 0)
				{
					listHeader.Rows[listHeader.Rows.Count - 1].KeepWith = 0;
				}
			}
			else if (null != body.LastParagraph)
			{
				body.LastParagraph.Format.KeepWithNext = false;
			}
			else if ((null != body.PreviousSection()) && (null != body.PreviousSection().LastParagraph))
			{
				body.PreviousSection().LastParagraph.Format.KeepWithNext = false;
			}
			isInGroup = false;
		}

		/// <summary>
		/// With the list header on, each line becomes a new table row, and inside a group KeepWith
		/// = 1 ties it to the next row. In a group without the header, the text goes into the
		/// paragraph MarkGroup added, followed by a line break, so MarkGroup must run before this.
		/// </summary>
		public void WriteLine(string data)
		{
			ValidateReportStarted();
			if (ListHeaderOn)
			{
				Row row = listHeader.AddRow();
				row.Cells[0].AddParagraph(ChangeSpaces(data));
				if (isInGroup)
				{
					row.KeepWith = 1;
				}
			}
			else
			{
				if (isInGroup)
				{
					body.LastParagraph.AddText(ChangeSpaces(data));
					body.LastParagraph.AddLineBreak();
				}
				else
				{
					body.AddParagraph(ChangeSpaces(data));
				}
			}
		}

		/// <summary>
		/// Splits text into lines that fit the page width and writes each one through WriteLine,
		/// returning how many lines were written.
		/// </summary>
		public int WriteLineWrap(string data)
		{
			int linesWritten = 0;
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			Unit w;
			Unit h;
			PageSetup.GetPageSize(body.PageSetup.PageFormat, out w, out h);
			double newWidth = w.Point;
			newWidth -= body.PageSetup.LeftMargin.Point;
			newWidth -= body.PageSetup.RightMargin.Point;
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = Convert.ToInt32(Math.Floor(newWidth / size.Width));
			bool isFirstLine = true;
			MatchCollection matches = null;
			bool test = false;
			// Starts at the character estimate and lowers it by one until every captured line,
			// trimmed as it will be written, measures narrower than the usable width. The last set
			// of matches is the one that passed.
			while (!test)
			{
				test = true;
				// Each capture is either the remaining tail of at most n characters, up to n
				// characters ending at whitespace, a comma, period or hyphen, or a hard cut of n
				// characters.
				Regex myReg = new Regex(string.Format("(?<line>(?:.{{1,{0}}}$)|(?>)(?:.{{1,{1}}}(?:\\s|[,.-]))|(?:.{{1,{2}}}))*", nCharPerLine, nCharPerLine, nCharPerLine), RegexOptions.IgnoreCase);
				matches = myReg.Matches(data);
				isFirstLine = true;
				foreach (Match match in matches)
				{
					foreach (Capture c in match.Groups["line"].Captures)
					{
						// The first line keeps its leading spaces so indentation survives. Later
						// lines are trimmed on both ends.
						test = test && (measurer.MeasureString(isFirstLine ? c.Value.TrimEnd() : c.Value.Trim(), UnitType.Point).Width < newWidth);
						isFirstLine = false;
					}
				}
				nCharPerLine--;
			}
			isFirstLine = true;
			foreach (Match match in matches)
			{
				foreach (Capture c in match.Groups["line"].Captures)
				{
					WriteLine(isFirstLine ? c.Value.TrimEnd() : c.Value.Trim());
					isFirstLine = false;
					linesWritten++;
				}
			}
			return linesWritten;
		}
		#endregion
		#endregion

		#region IFixedFormatLayout interface
		#region Methods
		/// <summary>
		/// Builds a left, centre and right column layout. The centre column gets whatever is left.
		/// For example, with 96 characters and side columns of 40 each, the centre gets 16; with
		/// sides of 60 each it gets 0.
		/// </summary>
		public IFixedFormatNewspaper InsertNewspaper(int column1width, int column2width)
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = GetMaxCharactersPerLine();
			MigraDocTable table = new MigraDocTable(size, nCharPerLine);
			table.SetColumnStats(0, column1width, Justification.Left, 0, WrappingMode.Truncate);
			table.SetColumnStats(1, Math.Max(0, nCharPerLine - (column1width + column2width)), Justification.Center, 0, WrappingMode.Truncate); // Math.Max() avoids negative column widths
			table.SetColumnStats(2, column2width, Justification.Left, 0, WrappingMode.Truncate);
			table.Commit += new EventHandler<SingleTypeCancelEventArgs<Table>>(Newspaper_Commit);
			return table;
		}

		public IFixedFormatReportColumns InsertColumns(int columns)
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = GetMaxCharactersPerLine();
			MigraDocTable table = new MigraDocTable(size, nCharPerLine, columns, MigraDocTable.TableMode.Columns);
			table.Commit += new EventHandler<SingleTypeCancelEventArgs<Table>>(Newspaper_Commit);
			return table;
		}

		public IFixedFormatReportTable InsertTable(int columns)
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = GetMaxCharactersPerLine();
			MigraDocTable table = new MigraDocTable(size, nCharPerLine, columns, MigraDocTable.TableMode.Table);
			table.Commit += new EventHandler<SingleTypeCancelEventArgs<Table>>(Newspaper_Commit);
			return table;
		}

		/// <summary>
		/// Works only when no document exists yet; otherwise it returns null. It creates its own
		/// Letter document, writes the still-empty document out as DDL to a temp file and sets page
		/// margins and label grid sizes for the chosen label type.
		/// </summary>
		public IFixedFormatReportTable InsertAveryTemplate(AveryLabelType labeltype)
		{
			IFixedFormatReportTable reporttable = null;
			if (null == Report)
			{
				Report = new Document();
				PageSetup g = Report.DefaultPageSetup.Clone();
				g.PageFormat = PageFormat.Letter;
				g.PageHeight = Unit.FromInch(11);
				g.PageWidth = Unit.FromInch(8.5);

				tempFile = System.IO.Path.GetTempFileName();
				DdlWriter.WriteToFile(Report, tempFile);

				Style style = Report.Styles[StyleNames.Normal];
				style.Font.Name = DefaultFontName;
				style.Font.Size = DefaultFontSize;

				body = Report.AddSection();

				TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
				XSize size = measurer.MeasureString("W", UnitType.Point);

				MigraDocTable table = null;

				switch (labeltype)
				{
					case AveryLabelType.Avery5266:
						g.TopMargin = new Unit(0.5, UnitType.Inch);
						g.LeftMargin = new Unit(0.53, UnitType.Inch);
						g.BottomMargin = new Unit(0, UnitType.Inch);
						g.RightMargin = new Unit(0.53, UnitType.Inch);
						// The characters per line come from this setup's PageWidth, unlike
						// GetMaxCharactersPerLine, which uses the page format.
						table = new MigraDocTable(size, (int)((float)g.PageWidth / size.Width), 15, 2);
						table.SetDefaultRowHeight(new Unit(0.67, UnitType.Inch));
						table.SetDefaultColumnWidth(0, new Unit(4.0, UnitType.Inch));
						table.SetColumnPadding(0, Unit.Empty, new Unit(0.56, UnitType.Inch));
						table.SetDefaultColumnWidth(1, new Unit(3.44, UnitType.Inch));
						break;
					case AveryLabelType.Avery5260:
						g.TopMargin = new Unit(0.5, UnitType.Inch);
						g.HeaderDistance = new Unit(0.0);
						g.FooterDistance = new Unit(0.0);
						g.LeftMargin = new Unit(0.17, UnitType.Inch);
						g.BottomMargin = new Unit(0.00, UnitType.Inch);
						g.RightMargin = new Unit(0.17, UnitType.Inch);
						table = new MigraDocTable(size, (int)((float)g.PageWidth / size.Width), 10, 3);
						table.SetDefaultRowHeight(new Unit(1.00, UnitType.Inch));
						table.SetDefaultColumnWidth(0, new Unit(2.75, UnitType.Inch));
						table.SetColumnPadding(0, Unit.Empty, new Unit(0.12, UnitType.Inch));
						table.SetDefaultColumnWidth(1, new Unit(2.75, UnitType.Inch));
						table.SetColumnPadding(1, Unit.Empty, new Unit(0.12, UnitType.Inch));
						table.SetDefaultColumnWidth(2, new Unit(2.63, UnitType.Inch));
						break;
					case AveryLabelType.Avery5261:
						g.TopMargin = new Unit(0.5, UnitType.Inch);
						g.LeftMargin = new Unit(0.17, UnitType.Inch);
						g.BottomMargin = new Unit(0.00, UnitType.Inch);
						g.RightMargin = new Unit(0.17, UnitType.Inch);
						table = new MigraDocTable(size, (int)((float)g.PageWidth / size.Width), 10, 2);
						table.SetDefaultRowHeight(new Unit(1.00, UnitType.Inch));
						table.SetDefaultColumnWidth(0, new Unit(4.19, UnitType.Inch));
						table.SetColumnPadding(0, Unit.Empty, new Unit(0.19, UnitType.Inch));
						table.SetDefaultColumnWidth(1, new Unit(4.00, UnitType.Inch));
						break;
					case AveryLabelType.Avery2160:
						g.PageFormat = PageFormat.Letter;
						// This label sheet uses a custom 4.5 × 10 inch page, even though the
						// format still says Letter.
						g.PageHeight = Unit.FromInch(10);
						g.PageWidth = Unit.FromInch(4.5);
						g.TopMargin = new Unit(0.24, UnitType.Inch);
						g.LeftMargin = new Unit(0.31, UnitType.Inch);
						g.BottomMargin = new Unit(0.46, UnitType.Inch);
						g.RightMargin = new Unit(0.31, UnitType.Inch);
						table = new MigraDocTable(size, (int)((float)g.PageWidth / size.Width), 9, 1);
						table.SetDefaultRowHeight(new Unit(1.00, UnitType.Inch));
						table.SetDefaultColumnWidth(0, new Unit(2.63, UnitType.Inch));
						break;
				}

				body.PageSetup = g;
				table.Commit += new EventHandler<SingleTypeCancelEventArgs<Table>>(Newspaper_Commit);
				reporttable = table;
			}
			return reporttable;
		}

		/// <summary>
		/// Builds a child engine that shares this engine's fonts and page setup but writes into its
		/// own detached section, with headers and footers cleared. Its commit event is wired to
		/// append its sections to this document, so the caller writes into the child and then calls
		/// its WriteSubReportToReport.
		/// </summary>
		public IFixedFormatReportEngine InsertSubReport(bool resetpagenumbering, string bookmarkname = "")
		{
			MigraDocReportEngine childreport = new MigraDocReportEngine();
			childreport.isSubReport = true;
			childreport.DefaultFontName = DefaultFontName;
			childreport.DefaultFontSize = DefaultFontSize;

			PageSetup backuppagesetup = body.PageSetup.Clone();

			childreport.body = new Section();
			if (!string.IsNullOrEmpty(bookmarkname))
			{
				Paragraph p = childreport.body.AddParagraph();
				p.Format.Font.Size = 0.0001f;
				p.Format.Font.Color = Colors.White;
				p.Format.SpaceBefore = 0;
				p.Format.SpaceAfter = 0;
				p.AddText(bookmarkname);
				p.Format.OutlineLevel = OutlineLevel.Level1;
			}
			childreport.subReportSections = new List<Section>();
			childreport.subReportSections.Add(childreport.body);

			childreport.body.PageSetup = backuppagesetup;
			childreport.body.Headers.Primary.SetNull();
			childreport.body.Footers.Primary.SetNull();
			childreport.CommitSubReport += new EventHandler<SingleTypeCancelEventArgs<MigraDocReportEngine>>(SubReport_Commit);

			if (resetpagenumbering)
			{
				childreport.body.PageSetup.StartingNumber = 1;
			}
			return childreport;
		}

		public IFixedFormatReportTextLayout InsertTextLayout()
		{
			ValidateReportStarted();
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			XSize size = measurer.MeasureString("W", UnitType.Point);
			int nCharPerLine = GetMaxCharactersPerLine();
			MigraDocTextLayout layout = new MigraDocTextLayout(size, nCharPerLine);
			layout.Commit += new EventHandler<SingleTypeCancelEventArgs<List<DocumentObject>>>(TextLayout_Commit);
			return layout;
		}

		/// <summary>
		/// Hands all collected sections to the parent through the event. Clearing body afterwards
		/// makes later calls on this child fail ValidateReportStarted.
		/// </summary>
		public void WriteSubReportToReport()
		{
			if (isSubReport)
			{
				SingleTypeCancelEventArgs<MigraDocReportEngine> e = new SingleTypeCancelEventArgs<MigraDocReportEngine>();
				e.Data = this;
				CommitSubReport?.Invoke(this, e);
				body = null;
			}
		}
		#endregion
		#endregion

		#region IDisposable Support
		/// <summary>
		/// Disposes only once. The Avery temp file is registered for later cleanup rather than
		/// deleted here, and a failure to register it is logged, not thrown.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!DisposedValue)
			{
				if (disposing)
				{
					if (!string.IsNullOrEmpty(tempFile))
					{
						try
						{
							ApplicationObjects.TempFiles.AddFile(tempFile, true);
						}
						catch (Exception ex)
						{
							ApplicationObjects.Logger.LogException(ex, false, ExceptionLoggingEnum.ExceptionType.Error);
						}
					}
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Shared commit target for newspaper, column, table and Avery layouts. While the list
		/// header is on, each committed table is nested in a new header row.
		/// </summary>
		void Newspaper_Commit(object sender, SingleTypeCancelEventArgs<Table> e)
		{
			if (ListHeaderOn)
			{
				listHeader.AddRow().Cells[0].Elements.Add(e.Data);
			}
			else
			{
				body.Elements.Add(e.Data);
			}
		}

		/// <summary>
		/// Recomputes the top margin like AddHeader, because a header table adds lines above the
		/// body.
		/// </summary>
		void HeaderTable_Commit(object sender, SingleTypeCancelEventArgs<Table> e)
		{
			body.Headers.Primary.Elements.Add(e.Data);
			TextMeasurement measurer = new TextMeasurement(CreateMeasureContext(), new MigraDoc.DocumentObjectModel.Font(DefaultFontName, DefaultFontSize));
			body.PageSetup.TopMargin = (measurer.MeasureString("I", MigraDoc.DocumentObjectModel.UnitType.Point).Height * CalculateNumberOfHeaderLines()) + Unit.FromInch(0.25);
		}

		void FooterTable_Commit(object sender, SingleTypeCancelEventArgs<Table> e)
		{
			body.Footers.Primary.Elements.Add(e.Data);
		}

		/// <summary>
		/// Appends the child's sections in the order they were created, after whatever the parent
		/// document already holds.
		/// </summary>
		void SubReport_Commit(object sender, SingleTypeCancelEventArgs<MigraDocReportEngine> e)
		{
			foreach (Section sub in e.Data.subReportSections)
			{
				Report.Add(sub);
			}
		}

		/// <summary>
		/// Routes each committed object to the same place a written line would go. With the list
		/// header on, each object gets its own header row.
		/// </summary>
		void TextLayout_Commit(object sender, SingleTypeCancelEventArgs<List<DocumentObject>> e)
		{
			foreach (DocumentObject dob in e.Data)
			{
				if (ListHeaderOn)
				{
					listHeader.AddRow().Cells[0].Elements.Add(dob);
				}
				else
				{
					body.Elements.Add(dob);
				}
			}
		}

		/// <summary>
		/// A top-level report needs a Document, while a sub-report only needs its current section.
		/// </summary>
		void ValidateReportStarted()
		{
			if ((!IsSubReport && null == Report) || (IsSubReport && null == body))
			{
				throw new InvalidOperationException("Report not initialized");
			}
		}

		/// <summary>
		/// Replaces ordinary spaces with non-breaking spaces so the renderer does not break lines
		/// at them and column positions in the fixed-width text hold.
		/// </summary>
		string ChangeSpaces(string data)
		{
			return data.Replace(' ', '\u00a0');
		}

		/// <summary>
		/// Turning the header on adds the table to the body only if it is not already in a section.
		/// Turning it off swaps in an unattached clone: the attached table stays in place, later
		/// rows go into the copy, and that copy is added at the body's end next time.
		/// </summary>
		void OnListHeaderStateChanged()
		{
			if (ListHeaderOn)
			{
				if ((null != listHeader) && (null == listHeader.Section))
				{
					body.Add(listHeader);
				}
			}
			else
			{
				if ((null != listHeader) && (null != listHeader.Section))
				{
					listHeader = listHeader.Clone();
				}
			}
		}

		/// <summary>
		/// A paragraph counts as one line. A table row counts as the largest number of elements in
		/// any of its cells. For example, cells holding 1, 2 and 1 paragraphs make that row count
		/// as 2 lines.
		/// </summary>
		int CalculateNumberOfHeaderLines()
		{
			int linesOccupied = 0;
			foreach (DocumentObject dob in body.Headers.Primary.Elements)
			{
				if (dob.GetType() == typeof(Paragraph))
				{
					linesOccupied++;
				}
				else if (dob.GetType() == typeof(Table))
				{
					for (int row = 0; row < (dob as Table).Rows.Count; row++)
					{
						int maxCellLinesInRow = 0;
						for (int col = 0; col < (dob as Table).Columns.Count; col++)
						{
							maxCellLinesInRow = Math.Max(maxCellLinesInRow, (dob as Table).Rows[row].Cells[col].Elements.Count);
						}
						linesOccupied += maxCellLinesInRow;
					}
				}
			}
			return linesOccupied;
		}
		#endregion
	}
	#endregion

	#region Non-Public Classes
	#endregion
}

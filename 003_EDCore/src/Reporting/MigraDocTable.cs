using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Drawing;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// A table, columns, newspaper or label sheet of a fixed-format report, laid out in characters
	/// of the report font and handed to the report by the <see cref="Commit"/> event.
	/// </summary>
	public class MigraDocTable : IFixedFormatReportTable, IFixedFormatReportColumns, IFixedFormatNewspaper
	{
		#region Nested Types
		/// <summary>
		/// How the table is used
		/// </summary>
		public enum TableMode
		{
			/// <summary>
			/// A table filled cell by cell; text wraps in its cell unless told otherwise
			/// </summary>
			Table,

			/// <summary>
			/// Columns of lines; text is cut at the column unless told otherwise
			/// </summary>
			Columns
		}

		/// <summary>
		/// Width and Padding count characters of the report font. FixedWidth, LeftPadding and
		/// RightPadding are lengths that replace the character-based values when they are not
		/// empty.
		/// </summary>
		private class ColumnStats
		{
			public int Width;
			public int Padding;
			public PrintingEnum.Justification Justification = PrintingEnum.Justification.Left;
			public PrintingEnum.WrappingMode Wrapping;
			public Unit FixedWidth = Unit.Empty;
			public Unit LeftPadding = Unit.Empty;
			public Unit RightPadding = Unit.Empty;
		}

		/// <summary>
		/// When a cell holds any Tables, they are printed and Text is not. MergeRight counts the
		/// extra columns to the right that the cell spans.
		/// </summary>
		private class CellData
		{
			public object Text;
			public List<Table> Tables = new List<Table>();
			public int MergeRight;
			public PrintingEnum.Justification? Justification;
		}
		#endregion

		#region Fields
		private readonly XSize characterSize;
		private readonly ColumnStats[] columns;
		/// <summary>
		/// Only cells that were written or formatted have an entry. Missing cells print as an empty
		/// paragraph.
		/// </summary>
		private readonly Dictionary<Tuple<int, int>, CellData> cells = new Dictionary<Tuple<int, int>, CellData>();
		private readonly HashSet<int> headerRows = new HashSet<int>();
		private readonly int labelRows;
		private Unit rowHeight = Unit.Empty;
		private int rowCount;
		/// <summary>
		/// A groupStart of -1 means there is no group. A groupEnd of -1 means the group runs to the
		/// last row.
		/// </summary>
		private int groupStart = -1;
		private int groupEnd = -1;
		#endregion

		#region CTOR
		/// <summary>
		/// Creates a table
		/// </summary>
		/// <param name="charactersize">Size of a character of the report font</param>
		/// <param name="charactersperline">Characters that fit on a line</param>
		/// <param name="columncount">Number of columns</param>
		/// <param name="mode">How the table is used</param>
		public MigraDocTable(XSize charactersize, int charactersperline, int columncount, TableMode mode)
		{
			this.characterSize = charactersize;
			// The line is split evenly across the columns and the remainder is left unused. For
			// example, 80 characters in 3 columns gives 26 each, with 2 left over. Math.Max only
			// prevents dividing by zero; with zero columns the array is empty.
			this.columns = Enumerable.Range(0, columncount).Select(c => new ColumnStats
			{
				Width = charactersperline / Math.Max(1, columncount),
				Wrapping = mode == TableMode.Columns ? PrintingEnum.WrappingMode.Truncate : PrintingEnum.WrappingMode.WordWrap
			}).ToArray();
		}

		/// <summary>
		/// Creates a newspaper: a left column, a gap and a right column
		/// </summary>
		/// <param name="charactersize">Size of a character of the report font</param>
		/// <param name="charactersperline">Characters that fit on a line</param>
		public MigraDocTable(XSize charactersize, int charactersperline)
			: this(charactersize, charactersperline, 3, TableMode.Table)
		{
		}

		/// <summary>
		/// Creates a label sheet: each page holds the same number of rows of labels
		/// </summary>
		/// <param name="charactersize">Size of a character of the report font</param>
		/// <param name="charactersperline">Characters that fit on a line</param>
		/// <param name="rows">Rows of labels on a sheet</param>
		/// <param name="columncount">Labels across a sheet</param>
		public MigraDocTable(XSize charactersize, int charactersperline, int rows, int columncount)
			: this(charactersize, charactersperline, columncount, TableMode.Table)
		{
			// The other constructors leave labelRows at 0, which turns off keeping label rows
			// together.
			this.labelRows = rows;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Raised by <see cref="WriteToReport"/> with the finished table
		/// </summary>
		public event EventHandler<SingleTypeCancelEventArgs<Table>> Commit;

		/// <inheritdoc/>
		public int RowCount
		{
			get { return this.rowCount; }
		}
		#endregion

		#region Methods
		/// <inheritdoc/>
		public void AddLine(string left, string right)
		{
			// rowCount is read before either write raises it, so left and right land on the same
			// new row. Column 1 is the gap between them.
			int row = this.rowCount;
			this.InsertText(row, 0, left);
			this.InsertText(row, 2, right);
		}

		/// <inheritdoc/>
		public void InsertText(int row, int column, object text)
		{
			this.GetCell(row, column).Text = text;
			// rowCount is one past the highest row written. Writing row 5 of an empty table prints
			// rows 0 to 4 empty.
			this.rowCount = Math.Max(this.rowCount, row + 1);
		}

		/// <inheritdoc/>
		public void InsertSeparatorLine(int row)
		{
			for (int c = 0; c < this.columns.Length; c++)
			{
				// The dashes fill the column's character width only, not its padding.
				this.InsertText(row, c, new string('-', this.columns[c].Width));
			}
		}

		/// <inheritdoc/>
		public IFixedFormatReportTable InsertTable(int columncount)
		{
			return this.InsertTable(this.rowCount, 0, columncount);
		}

		/// <inheritdoc/>
		public IFixedFormatReportTable InsertTable(int row, int column, int columncount)
		{
			// MergeRight is read now. Merge the cell before inserting a table, or the inner table
			// is sized to a single column.
			CellData cell = this.GetCell(row, column);
			this.rowCount = Math.Max(this.rowCount, row + 1);
			MigraDocTable table = new MigraDocTable(this.characterSize, this.GetSpanWidth(column, cell.MergeRight), columncount, TableMode.Table);
			// The inner table reaches this cell only if its WriteToReport runs before this table's
			// WriteToReport.
			table.Commit += (sender, e) => cell.Tables.Add(e.Data);
			return table;
		}

		/// <inheritdoc/>
		public void MarkGroup(int row, bool start = true)
		{
			if (start)
			{
				this.groupStart = row;
				// Starting a group drops any end set earlier, so the group runs to the last row
				// until an end is marked.
				this.groupEnd = -1;
			}
			else
			{
				this.groupEnd = row;
			}
		}

		/// <inheritdoc/>
		public void MergeCells(int row, int column, int count)
		{
			// The span is clamped to the last column. For example, with 4 columns, column 2 and
			// count 5, MergeRight becomes 1.
			this.GetCell(row, column).MergeRight = Math.Min(count, this.columns.Length - column - 1);
		}

		/// <inheritdoc/>
		public void SetCellJustification(int row, int column, PrintingEnum.Justification justification)
		{
			this.GetCell(row, column).Justification = justification;
		}

		/// <inheritdoc/>
		public void SetColumnStats(int column, int width, PrintingEnum.Justification justification, int padding = 0, PrintingEnum.WrappingMode wrapping = PrintingEnum.WrappingMode.WordWrap)
		{
			ColumnStats stats = this.columns[column];
			stats.Width = width;
			stats.Justification = justification;
			stats.Padding = padding;
			stats.Wrapping = wrapping;
		}

		/// <summary>
		/// Sets the width of a column in a unit of length, instead of characters
		/// </summary>
		public void SetDefaultColumnWidth(int column, Unit width)
		{
			this.columns[column].FixedWidth = width;
		}

		/// <summary>
		/// Sets the padding of a column in units of length; an empty unit leaves that side as it is
		/// </summary>
		public void SetColumnPadding(int column, Unit left, Unit right)
		{
			if (!left.IsEmpty)
			{
				this.columns[column].LeftPadding = left;
			}
			if (!right.IsEmpty)
			{
				this.columns[column].RightPadding = right;
			}
		}

		/// <summary>
		/// Gives every row the same, exact height
		/// </summary>
		public void SetDefaultRowHeight(Unit height)
		{
			this.rowHeight = height;
		}

		/// <inheritdoc/>
		public void SetRowHeader(int row, bool isheader)
		{
			if (isheader)
			{
				this.headerRows.Add(row);
			}
			else
			{
				this.headerRows.Remove(row);
			}
		}

		/// <inheritdoc/>
		public void SetText(int row, int column, object text)
		{
			this.InsertText(row, column, text);
		}

		/// <inheritdoc/>
		public void WriteToReport()
		{
			Table table = new Table();
			// The table adds no padding, so columns measured in characters line up. All padding
			// comes from the columns.
			table.LeftPadding = 0;
			table.RightPadding = 0;
			table.TopPadding = 0;
			table.BottomPadding = 0;
			foreach (ColumnStats stats in this.columns)
			{
				// The column width includes its padding. For example, width 10 plus padding 2 at a
				// 7.2 pt character gives 86.4 pt.
				Column column = table.AddColumn(stats.FixedWidth.IsEmpty ? this.ToUnit(stats.Width + stats.Padding) : stats.FixedWidth);
				column.LeftPadding = stats.LeftPadding.IsEmpty ? this.ToUnit(stats.Padding) : stats.LeftPadding;
				column.RightPadding = stats.RightPadding.IsEmpty ? Unit.Zero : stats.RightPadding;
				column.Format.Alignment = ToAlignment(stats.Justification);
			}

			for (int r = 0; r < this.rowCount; r++)
			{
				Row row = table.AddRow();
				row.HeadingFormat = this.headerRows.Contains(r);
				if (!this.rowHeight.IsEmpty)
				{
					row.Height = this.rowHeight;
					row.HeightRule = RowHeightRule.Exactly;
				}
				// The first row of each block of labelRows keeps with the rest of its block, so a
				// row of labels is not split across pages. For example, labelRows 3 and rowCount 7
				// give KeepWith 2 on row 0, 2 on row 3 and 0 on row 6.
				if (this.labelRows > 0 && r % this.labelRows == 0)
				{
					row.KeepWith = Math.Min(this.labelRows, this.rowCount - r) - 1;
				}

				for (int c = 0; c < this.columns.Length; c++)
				{
					CellData data;
					// For a cell never written, data stays null and the defaults apply.
					this.cells.TryGetValue(Tuple.Create(r, c), out data);
					Cell cell = row.Cells[c];
					if (data != null && data.MergeRight > 0)
					{
						cell.MergeRight = data.MergeRight;
					}
					if (data != null && data.Justification.HasValue)
					{
						cell.Format.Alignment = ToAlignment(data.Justification.Value);
					}
					if (data != null && data.Tables.Count > 0)
					{
						data.Tables.ForEach(t => cell.Elements.Add(t));
					}
					else
					{
						cell.AddParagraph(this.FormatText(data?.Text, c, data?.MergeRight ?? 0));
					}
					// This skips the columns covered by a merge so they get no paragraph of their
					// own.
					c += data?.MergeRight ?? 0;
				}
			}

			if (this.groupStart >= 0 && this.groupStart < this.rowCount)
			{
				// The group ends at groupEnd, clamped to the last row, or at the last row when no
				// end at or after the start was marked. For example, start 2 with no end and 10
				// rows gives KeepWith 7.
				int end = this.groupEnd >= this.groupStart ? Math.Min(this.groupEnd, this.rowCount - 1) : this.rowCount - 1;
				table.Rows[this.groupStart].KeepWith = end - this.groupStart;
			}

			// Without a subscriber, the built table goes nowhere.
			this.Commit?.Invoke(this, new SingleTypeCancelEventArgs<Table> { Data = table });
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Any justification other than Center or Right prints left-aligned.
		/// </summary>
		private static ParagraphAlignment ToAlignment(PrintingEnum.Justification justification)
		{
			switch (justification)
			{
				case PrintingEnum.Justification.Center:
					return ParagraphAlignment.Center;
				case PrintingEnum.Justification.Right:
					return ParagraphAlignment.Right;
				default:
					return ParagraphAlignment.Left;
			}
		}

		private CellData GetCell(int row, int column)
		{
			Tuple<int, int> key = Tuple.Create(row, column);
			CellData cell;
			if (!this.cells.TryGetValue(key, out cell))
			{
				cell = new CellData();
				this.cells.Add(key, cell);
			}
			return cell;
		}

		private int GetSpanWidth(int column, int merged)
		{
			// This sums Width plus Padding over the spanned columns, less the first column's
			// padding, which is the cell's left padding. For example, columns (10,2) and (8,1)
			// merged from column 0 give 12 + 9 - 2 = 19.
			return this.columns.Skip(column).Take(merged + 1).Sum(c => c.Width + c.Padding) - this.columns[column].Padding;
		}

		private string FormatText(object text, int column, int merged)
		{
			string value = Convert.ToString(text, CultureInfo.CurrentCulture) ?? string.Empty;
			if (this.columns[column].Wrapping == PrintingEnum.WrappingMode.Truncate)
			{
				int width = this.GetSpanWidth(column, merged);
				// Text is cut at the span width. Spaces become no-break spaces so the text never
				// wraps and runs of spaces keep their width.
				value = (value.Length > width ? value.Substring(0, width) : value).Replace(' ', '\u00a0');
			}
			return value;
		}

		private Unit ToUnit(int characters)
		{
			// For example, 5 characters at 7.2 pt make 36 pt.
			return Unit.FromPoint(characters * this.characterSize.Width);
		}
		#endregion
	}
}

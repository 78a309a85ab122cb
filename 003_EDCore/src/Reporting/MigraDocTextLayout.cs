using System;
using System.Collections.Generic;
using MigraDocCore.DocumentObjectModel;
using PdfSharpCore.Drawing;

namespace DradaVia.ED.Gov
{
	/// <summary>
	/// Lines of free text of a fixed-format report, each on the report's line grid, handed to
	/// the report by the <see cref="Commit"/> event.
	/// </summary>
	public class MigraDocTextLayout : IFixedFormatReportTextLayout
	{
		#region Fields
		private readonly XSize characterSize;
		private readonly int charactersPerLine;
		private readonly List<DocumentObject> lines = new List<DocumentObject>();
		#endregion

		#region CTOR
		/// <summary>
		/// Creates the text layout
		/// </summary>
		/// <param name="charactersize">Size of a character of the report font</param>
		/// <param name="charactersperline">Characters that fit on a line</param>
		public MigraDocTextLayout(XSize charactersize, int charactersperline)
		{
			this.characterSize = charactersize;
			this.charactersPerLine = charactersperline;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Raised by <see cref="WriteToReport"/> with the lines written
		/// </summary>
		public event EventHandler<SingleTypeCancelEventArgs<List<DocumentObject>>> Commit;
		#endregion

		#region Methods
		/// <inheritdoc/>
		public void WriteLine(string text)
		{
			// The do-while writes one empty line for null or empty text, so blank lines still take
			// their place on the grid.
			string line = text ?? string.Empty;
			do
			{
				Paragraph p = new Paragraph();
				// An exact spacing of one character height keeps every line on the report's line
				// grid.
				p.Format.LineSpacingRule = LineSpacingRule.Exactly;
				p.Format.LineSpacing = Unit.FromPoint(this.characterSize.Height);
				// Text longer than a line is cut into pieces of charactersPerLine. For example,
				// 170 characters at 80 per line give lines of 80, 80 and 10.
				p.AddText(line.Substring(0, Math.Min(line.Length, this.charactersPerLine)).Replace(' ', '\u00a0'));
				this.lines.Add(p);
				line = line.Length > this.charactersPerLine ? line.Substring(this.charactersPerLine) : string.Empty;
			}
			while (line.Length > 0);
		}

		/// <inheritdoc/>
		public void WriteToReport()
		{
			// The list passed is the field itself, so lines written after this call are added to
			// it too.
			this.Commit?.Invoke(this, new SingleTypeCancelEventArgs<List<DocumentObject>> { Data = this.lines });
		}
		#endregion
	}
}
